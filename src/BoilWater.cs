/*
 * Ripples a mesh surface every frame and fades its material colour toward a target colour kept on
 * NambiJojulja. Start works on a clone of the mesh and caches its vertices, indices and normals.
 * Update then rewrites heights, flat normals and colour.
 */
using UnityEngine;

public class BoilWater : MonoBehaviour
{
	public float WarmupTime = 1.0f;
	public float MaxWaveHeight = 1.0f;
	public float MaxTimeSpeed = 5.0f;
	public float res;

	MeshFilter mf;
	Mesh mesh;
	Vector3[] verticesOrg;
	Vector3[] verticesBuffer;
	public AnimationCurve WarmUpCurve;
	int[] indices;
	Vector3[] normals;
	Material mat;
	int _Color;
	int _KeyColor;
	int _KeyDir;
	Matrix4x4 l2w;
	float t;
	float startTime;
	EumsikGakChae coloringFoodInstance;
	Color colorTarget;
	Color currentColor;
	float switchColorTime;
	NambiJojulja bc;
	int waterColor;
	// Use this for initialization
	void Start ()
	{
		mf = GetComponent<MeshFilter> ();
		mesh = mf.mesh.Clone ();
		mesh.MarkDynamic ();
		indices = mesh.GetIndices (0);
		normals = mesh.normals;
		verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
		mf.mesh = mesh;

		mat = GetComponent<Renderer> ().material;
		waterColor = Shader.PropertyToID ("_Color");

		l2w = transform.localToWorldMatrix;

		t = 0;
		startTime = Time.time;

		bc = Singleton<NambiJojulja>.Instance;
		currentColor = colorTarget = bc.tgcolor;
	}

	// Update is called once per frame
	void Update ()
	{
		float warmupFactor = 1.0f;

		t += Time.deltaTime * (MaxTimeSpeed * (warmupFactor));
		float maxWaveHeight = (MaxWaveHeight * (warmupFactor));
		for (int i = 0; i < verticesOrg.Length; i++) {
			var v = verticesOrg [i];

			// Height is sin(x*res+t)*H + cos(y*res+t)*H, so it spans -2H to 2H. At x=y=0 and t=0
			// it equals H.
			v.z = Mathf.Sin (v.x * res + t) * maxWaveHeight;
			v.z += Mathf.Cos (v.y * res + t) * maxWaveHeight;

			verticesBuffer [i] = v;
		}

		mesh.vertices = verticesBuffer;

		// Assumes the indices form triangles. A vertex shared by several triangles keeps the
		// normal of the last triangle listed, which gives a faceted look.
		for (int i = 0; i < indices.Length; i += 3) {
			int i0 = indices [0 + i];
			int i1 = indices [1 + i];
			int i2 = indices [2 + i];
			var v0 = verticesBuffer [i0];
			var v01 = verticesBuffer [i1] - v0;
			var v02 = verticesBuffer [i2] - v0;

			var normal = Vector3.Cross (v01, v02).normalized;

			normals [i0] = normal;
			normals [i1] = normal;
			normals [i2] = normal;
		}

		mesh.normals = normals;

		colorTarget = bc.tgcolor;
		// The fraction 3*dt closes about 5% of the remaining colour gap per frame at 60 fps.
		currentColor = Color.Lerp (currentColor, colorTarget, 3 * Time.deltaTime);

		mat.SetColor (waterColor, currentColor);
	}

	public void UpdateColor (Color currentColor)
	{
		// Writes the shared target, which the next Update reads.
		bc.tgcolor = currentColor;
	}
}
