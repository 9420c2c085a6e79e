// A stand-in for the Unity engine: renderers, materials and textures as plain data; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public static int PropertyToID(string name)
		{
			lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
		}
		/// <summary>
		/// Any name yields a shader here, created on first request and cached, whereas Unity
		/// returns null when no shader by that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			lock (found) { if (!found.TryGetValue(name, out Shader s) || s == null) found[name] = s = new Shader { name = name }; return s; }
		}
	}

	public class Texture : Object { }
	/// <summary>
	/// Width and height are ignored in this stub, unlike Unity, where they set the texture's size.
	/// </summary>
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are ignored here, whereas Unity builds the sprite from that part of
		/// the texture and that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class MaterialPropertyBlock
	{
		internal Dictionary<int, object> p = new Dictionary<int, object>();
		public void SetColor(string name, Color value) => p[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => p[nameID] = value;
		public void SetTexture(string name, Texture value) => p[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => p[nameID] = value;
		public void SetFloat(string name, float value) => p[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => p[nameID] = value;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => p.TryGetValue(nameID, out object v) ? (Color)v : default;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => p.TryGetValue(nameID, out object v) ? (Texture)v : null;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int nameID) => p.TryGetValue(nameID, out object v) ? (float)v : 0f;
		public void Clear() => p.Clear();
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> p = new Dictionary<int, object>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; p = new Dictionary<int, object>(source.p); name = source.name; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string name, Color color) => SetColor(Shader.PropertyToID(name), color);
		public void SetColor(int nameID, Color color) => p[nameID] = color;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => p.TryGetValue(nameID, out object v) ? (Color)v : Color.white;
		public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
		public void SetTexture(int nameID, Texture value) => p[nameID] = value;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => p.TryGetValue(nameID, out object v) ? (Texture)v : null;
		public void SetFloat(string name, float value) => p[Shader.PropertyToID(name)] = value;
		public float GetFloat(string name) => p.TryGetValue(Shader.PropertyToID(name), out object v) ? (float)v : 0f;
		public void SetTextureOffset(string name, Vector2 value) => p[Shader.PropertyToID(name + "_ST")] = value;
	}

	public class Renderer : Component
	{
		Material mat; int? owner;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get => mat; set { mat = value; owner = null; } }
		public Material material
		{
			get
			{
				if (mat != null && owner != GetInstanceID()) { mat = new Material(mat) { name = mat.name + " (Instance)" }; owner = GetInstanceID(); }
				return mat;
			}
			set { mat = value; owner = GetInstanceID(); }
		}
		// Rendering is not rebuilt: nothing reads the block back.
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public sealed class Graphics
	{
		/// <summary>
		/// Both overloads have empty bodies, so nothing is drawn, unlike Unity, which draws the
		/// mesh that frame.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
	}
}
