/*
 * Animates a liquid mesh that fills, drains and ripples. StartFilling shows the renderer, and
 * Update then raises the level and moves topBone until the level passes 0.9. StartEmptyFilling
 * lets Update lower the level down to a floor set by the molding count. Every frame the shared
 * mesh's vertices are rebuilt from the saved originals with sine and cosine waves, and flat
 * normals are recomputed. OnDestroy puts the original vertices back.
 * Update also eases the colour toward the one UpdateColor gives.
 */
using UnityEngine;

public class ZubGiMixture : Singleton<ZubGiMixture>
{
	public Transform KeyTransform;
	public float res;
	Vector3[] verticesOrg;
	Vector3[] verticesBuffer;

	public Transform topBone;
	public float fill;


	Vector3 orgP;
	float topLen;
	bool isFillStart = false;
	bool isFillEmptyStart = false;

	float curHeight = 0;

	public float MaxWaveHeight = 1;
	public float MaxTimeSpeed = 5;

	Material glassLiquidMat;
	int waterColor;
	Color currentColor;
	Color colorTarget;

	LiquidStream stream;

	float t = 0;

	private Mesh mesh;
	private MeshFilter mf;
	int[] indices;
	Vector3[] normals;
	Vector3[] normalsOrg;
	float magTemp = 0;

	float mag = 0;

	bool isFillingStart = false;
	bool isFillingEmptyStart = false;
	bool isFirstFilling = false;
	float fillingTime = 0;

	public bool isFilled = false;

	public LiquidFoodInstance instance;

	// Use this for initialization
	void Start () 
	{
		// The shared mesh is edited in place, so the original vertices are kept here for building
		// the waves and for restoring on destroy.
		mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;

		verticesOrg = mesh.vertices;

		verticesBuffer = mesh.vertices;

		normals = mesh.normals;
		normalsOrg = mesh.normals;
		indices = mesh.GetIndices (0);

		isFillStart = false;

		orgP = topBone.localPosition;
		topLen = 0.035f;

		curHeight = 0;


		glassLiquidMat = transform.GetComponent<Renderer>().material;
		waterColor = Shader.PropertyToID("_Color");

		// 현재 컬러 설정
		currentColor = glassLiquidMat.color;
		colorTarget = glassLiquidMat.color;
        GetComponent<Renderer>().enabled = false;
		stream = Singleton<LiquidStream>.Instance;

		magTemp = 0;
	}


	void FillUp(float top)
	{
		if (!isFillingStart) {
			isFillingStart = true;
		}

		// Maps fill 0..1 onto the bone's local x, from orgP.y down to -topLen (-0.035).
		float topTemp = MathHelperDonut.Remap (top, 0, 1, orgP.y+0.0f, -topLen);
		float wt = MathHelperDonut.Remap (top, 0, 1, 1, 1.7f);
		topBone.localPosition = new Vector3 (topTemp, topBone.localPosition.y, topBone.localPosition.z);
		// At 1.3 per second from zero, the level passes 0.9 after about 0.7 seconds.
		if (top > 0.9f) {
			StopFilling ();
		}
	}


	void FillDown(float top)
	{
		float topTemp = MathHelperDonut.Remap (top, 1, 0, -topLen, 0);
		float wt = MathHelperDonut.Remap (top, 1, 0, 1.7f, 1);
		topBone.localPosition = new Vector3 (topTemp, topBone.localPosition.y, topBone.localPosition.z);
		if (top < 0) {
			StopEmptyFilling ();
		}
	}


	void GenerateInstance(LiquidFoodInstance liquidFoodInstance)
	{
		if (Singleton<EumsikJojulja> .Instance.tableLiquidFood.Count < 2) {
			Singleton<EumsikJojulja> .Instance.addTableLiquid (liquidFoodInstance);
		}
	}


	internal void RootAddSpiceSplat(Color32 color)
	{

		// Moves the target color 5% toward the spice color while keeping the target's alpha, so
		// red (1,0,0) with blue becomes (0.95,0,0.05).
		float alpha_percent = 0.05f;

		Color cFinal = (Color)color;
		cFinal.a = colorTarget.a;

		colorTarget = Color.Lerp(colorTarget, cFinal, alpha_percent);
	}


	// Update is called once per frame
	void Update ()
    { 
		float vTemp = 0;
        if (vTemp > magTemp)
		{
			magTemp = vTemp;
		}

		// mag eases toward 1 while filling but is capped at 0.005, so the wave factor mag * 2000
		// below reaches at most 10.
		mag = Mathf.Clamp(Mathf.Lerp(mag,isFillStart ? 1 : magTemp, Time.deltaTime),0,0.005f);

		if (isFillStart) {
			if ( curHeight < 1 ) {
				curHeight += 1.3f * Time.deltaTime ;
				FillUp (curHeight);
			}
		}

		// Draining stops at (4 - moldingCnt) / 4, so one molding leaves the level at 0.75 and four
		// drain it to zero.
		if ( isFillEmptyStart  && curHeight > (4 - Singleton<MoldingJojulja>.Instance.jsg.moldingCnt ) / 4f) {
			curHeight -= 1f * Time.deltaTime;
			FillDown (curHeight);
		} 

		float wt = 1;
		
		t += Time.deltaTime * (MaxTimeSpeed * wt);

		float MaxWaveHeight_inv = (MaxWaveHeight * wt) * (mag * 2000);

		for (int i = 0; i < verticesOrg.Length; i++)
		{
			Vector3 v = verticesOrg [i];
			// Each vertex is offset from its original height rather than from last frame's, so the
			// waves never build up over time.
			v.y = v.y + Mathf.Sin (v.x * res + t) * MaxWaveHeight_inv * 1;
			v.y += Mathf.Cos (v.z * res + t) * MaxWaveHeight_inv * 1;
			verticesBuffer [i] = v;

		}

		// 메쉬 버텍스 설정	
		mesh.vertices = verticesBuffer;


		//메쉬 그림자 노말 계산
		for (int i = 0; i < indices.Length; i += 3) {
			// Each triangle writes its face normal to all three of its vertices, so a shared
			// vertex keeps the normal of the last triangle that uses it.
			var i0 = indices [i];
			var i1 = indices [i + 1];
			var i2 = indices [i + 2];

			Vector3 p0 = verticesBuffer [i0];
			Vector3 p1 = verticesBuffer [i1];
			Vector3 p2 = verticesBuffer [i2];

			Vector3 d1 = p1 - p0;
			Vector3 d2 = p2 - p0;

			Vector3 normal = Vector3.Cross (d1, d2).normalized;

			normals [i0] = normal;
			normals [i1] = normal;
			normals [i2] = normal;
		}

		mesh.normals = normals;

		currentColor = Color.Lerp (currentColor, colorTarget, 3 * Time.deltaTime);
		glassLiquidMat.SetColor (waterColor, currentColor);
		magTemp *= 0.95f;
	}

	void OnDestroy()
	{
        // Restores the shared mesh, whose vertices the waves have overwritten.
        mesh.vertices = verticesOrg;
        mesh.normals = normalsOrg;
    }


	public void UpdateColor(Color currentColor)
	{
		colorTarget = currentColor;
	}

	public Color GetColor()
	{
		return currentColor;
	}



	public void StartFilling()
	{
		GetComponent<Renderer> ().enabled = true;
		if (!isFirstFilling) {
			isFirstFilling = true;
		}
		isFilled = true;
		isFillStart = true;
	}

	public void StopFilling()
	{
		isFillStart = false;
		fillingTime = 0;
	}

	public void StopEmptyFilling()
	{
		isFillEmptyStart = false;
	}

	public void StartEmptyFilling()
	{
		isFillEmptyStart = true;
	}

	public void InitFilling()
	{
		Singleton<EumsikJojulja> .Instance.tableLiquidFood.Clear ();
		topBone.localPosition = new Vector3(orgP.x,topBone.localPosition.y,topBone.localPosition.z);
        GetComponent<Renderer>().enabled = false;
		isFirstFilling = false;
		isFilled = false;
		curHeight = 0;
	}

	public bool IsFilling()
	{
		return isFillStart;
	}

	public bool IsFilled()
	{
		return curHeight > 0;
	}
}
