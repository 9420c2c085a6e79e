using UnityEngine;

// A food's blueprint, set on a prefab: its meshes, texture, scales, liquid colour, kind and packaging.
public class EumsikBoksa : MonoBehaviour
{
	public EumsikJongryu Type;
	public Mesh DisplayMesh;
	public Mesh HullMesh;
	public EumsikBoksaTexture Texture = new EumsikBoksaTexture();
	public Texture AddedTexture;
	public Color LiquidColor = Color.white;
	public float Scale = 1f;
	public float trayScale = 1f;
	public float tulBreadScale = 1f;
	public float mildaeBreadScale = 1f;
	public float ColMeshSCale = 1f;
	public Vector3 SikdangColMeshScale = Vector3.one;
	public Vector3 localReleaseRot;
	public float FridgeFoodDragOffset;
	public float packageY;
	public bool isCan;
	public bool isCanFood;
	public bool isPack;
	public bool isLiquidPack;
	public bool isCandyTul;
	public GameObject CreamObject;
	public GameObject CreamObjectB;
	// Copied onto each food made from it.
	public bool isChocolateFood;
	public bool isMildaeFood;
	public bool isDecoFood;
	public int chocoIdx;
	public EumsikBoksa spawnInstance;
}
