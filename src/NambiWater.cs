/*
 * The liquid surface in the pot. Start caches the mesh's vertices, normals and indices, the
 * material's _Color property id and the pan's position. Other code sets a target color, a fading
 * flag and a filling flag. StartFilling also makes the renderer visible. IsFilled reports whether
 * curHeight has risen above zero.
 */
using UnityEngine;

public class NambiWater : MonoBehaviour
{
	public float WarmupTime = 1f;

	public float MaxWaveHeight = 1f;

	public float MaxTimeSpeed = 5f;

	public float res;

	private Vector3[] verticesOrg;

	private Vector3[] verticesBuffer;

	public Transform topBone;

	public float fill;

	private Vector3 orgP;

	private float topLen;

	private bool isFillStart;

	private float curHeight;

	private Material glassLiquidMat;

	private int waterColor;

	private Color currentColor;

	private Color colorTarget;

	private float t;

	private Mesh mesh;

	private MeshFilter mf;

	private int[] indices;

	private Vector3[] normals;

	private float magTemp;

	private float mag;

	private bool isFading;

	private LiquidFoodGameObject lqdFgo;

	private Transform panTransfrom;

	private Vector3 panTempPos;

	private void Start()
	{
		// This requires a LiquidFoodGameObject on the parent and a SkinnedMeshRenderer on this
		// object.
		this.lqdFgo = base.transform.parent.GetComponent<LiquidFoodGameObject>();
		this.mesh = base.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		// Mesh.vertices returns a new array on each call, so verticesOrg and verticesBuffer are
		// separate arrays.
		this.verticesOrg = this.mesh.vertices;
		this.verticesBuffer = this.mesh.vertices;
		this.normals = this.mesh.normals;
		this.indices = this.mesh.GetIndices(0);
		this.isFillStart = false;
		this.topLen = 0.07f;
		this.curHeight = 0f;
		this.isFillStart = false;
		// Renderer.material gives this renderer its own material instance, so color changes affect
		// only this liquid.
		this.glassLiquidMat = base.transform.GetComponent<Renderer>().material;
		// The property id is cached once, so later color writes avoid a string lookup.
		this.waterColor = Shader.PropertyToID("_Color");
		this.panTransfrom = GiguJojulja.Instance.toolGigu;
		this.panTempPos = this.panTransfrom.position;
		this.magTemp = 0f;
	}

	private void Update()
	{
	}

	public void SetFade()
	{
		this.isFading = true;
	}

	public void UpdateColor(Color currentColor)
	{
		this.colorTarget = currentColor;
	}

	public Color GetColor()
	{
		return this.currentColor;
	}

	public void StartFilling()
	{
		// The renderer is switched on here, so the liquid stays hidden until filling starts.
		base.GetComponent<Renderer>().enabled = true;
		this.isFillStart = true;
	}

	public void StopFilling()
	{
		this.isFillStart = false;
	}

	public void InitFilling()
	{
	}

	public bool IsFilled()
	{
		// curHeight is set to 0 in Start, so this is false until the height grows.
		return this.curHeight > 0f;
	}
}
