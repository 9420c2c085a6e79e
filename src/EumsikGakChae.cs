using System.Collections.Generic;
using UnityEngine;

// One food made from a blueprint: its game object, mesh, pieces, bounds, and cooking and taste state.
public class EumsikGakChae
{
	// Cooking state: 0 is raw, the EumsikJojulja thresholds are done, twice that is burnt.
	public float Fryed;
	public float Boiled;
	public float Baked;
	public float DeepFryed;
	public float Heat;
	// Taste state, raised by spices and sauces.
	public float Salty;
	public float Peppery;
	public float Hot;
	public float Sour;
	public float Soy;
	public float Ketchup;
	public float Dressing;
	// Colours the food's tint moves towards as each cooking state grows.
	public static readonly Color BoiledColor = new Color(0.9f, 0.85f, 0.75f, 1f);
	public static readonly Color FryedColor = new Color(0.8f, 0.55f, 0.25f, 1f);
	public static readonly Color BakedColor = new Color(0.75f, 0.5f, 0.25f, 1f);
	public static readonly Color DeepFryedColor = new Color(0.85f, 0.6f, 0.2f, 1f);
	// A spice amount above this is too strong for the character.
	public const float OverSpice = 10f;

	public EumsikBoksa OriginBlueprint;
	public EumsikBoksa spawnInstance;
	public int OriginInstanceID;
	public EumsikMulchae Object;
	public PackedFoodGameObject packedObject;
	public CanFoodGameObject canObject;
	public EumsikGakChae rootFoodInstance;
	public List<EumsikGakChae> subFoodInstances = new List<EumsikGakChae>();
	public Matrix4x4 subFoodMatrix = Matrix4x4.identity;
	public Matrix4x4 objectTransform = Matrix4x4.identity;
	public Mesh DisplayMesh;
	public Material frontMaterial;
	public Vector2[] HullTriangles;
	public float HullArea;
	public Bounds rootAABB;
	public Vector3 rootAABBCenter;
	public Vector3 rootAABBSize;
	public bool Sliced;
	public bool isPiece;
	public bool isCreamed;
	public bool isTulFood;
	public bool isChocolateFood;
	public bool isMildaeFood;
	public bool isDecoFood;
	public int chocoIdx;
	public List<int> chocolateIdxLst;

	Color modColor = Color.white;
	float modBlend;
	Color splatColor = Color.clear;
	Vector2 splatOffset;
	bool ownMesh;

	public EumsikGakChae(EumsikBoksa blueprint, int originInstanceID, bool fromBlueprint)
	{
		OriginBlueprint = blueprint;
		OriginInstanceID = originInstanceID;
		rootFoodInstance = this;
		spawnInstance = blueprint.spawnInstance;
		isChocolateFood = blueprint.isChocolateFood;
		isMildaeFood = blueprint.isMildaeFood;
		isDecoFood = blueprint.isDecoFood;
		chocoIdx = blueprint.chocoIdx;
		if (fromBlueprint)
		{
			DisplayMesh = blueprint.DisplayMesh;
			RootComputeAABB();
		}
	}

	public void RootApplyToolEffect(float delta, GiguHyogwa effect)
	{
		switch (effect)
		{
		case GiguHyogwa.FRYING: Fryed += delta; Tint(FryedColor, delta); break;
		case GiguHyogwa.BOILING: Boiled += delta; break;
		case GiguHyogwa.BAKEING: Baked += delta; Tint(BakedColor, delta); break;
		case GiguHyogwa.DEEPFRYING: DeepFryed += delta; Tint(DeepFryedColor, delta); break;
		}
		Heat = Mathf.Min(1f, Heat + delta);
		foreach (EumsikGakChae sub in subFoodInstances)
			sub.RootApplyToolEffect(delta, effect);
	}

	void Tint(Color color, float amount)
	{
		modColor = Color.Lerp(modColor, color, amount);
		modBlend = Mathf.Min(1f, modBlend + amount);
	}

	// The pot's water pales the food as it boils.
	public void AddBoiledColor()
	{
		float b = Mathf.Clamp01(Boiled);
		modColor = Color.Lerp(modColor, BoiledColor, b);
		modBlend = Mathf.Max(modBlend, b);
		foreach (EumsikGakChae sub in subFoodInstances)
			sub.AddBoiledColor();
	}

	// Baking puffs the food up around its centre; the first deform gives it its own mesh.
	public void DeformingMesh(float amount)
	{
		if (DisplayMesh == null)
			return;
		if (!ownMesh)
		{
			DisplayMesh = CopyMesh(DisplayMesh);
			ownMesh = true;
		}
		Vector3[] verts = DisplayMesh.vertices;
		Vector3 c = DisplayMesh.bounds.center;
		for (int i = 0; i < verts.Length; i++)
			verts[i] += (verts[i] - c) * amount;
		DisplayMesh.vertices = verts;
		DisplayMesh.RecalculateBounds();
		RootComputeAABB();
	}

	static Mesh CopyMesh(Mesh src)
	{
		Mesh m = new Mesh();
		m.vertices = src.vertices;
		m.normals = src.normals;
		m.uv = src.uv;
		m.colors32 = src.colors32;
		m.triangles = src.triangles;
		m.RecalculateBounds();
		return m;
	}

	public void CopyCookingState(EumsikGakChae other)
	{
		Fryed = other.Fryed; Boiled = other.Boiled; Baked = other.Baked; DeepFryed = other.DeepFryed; Heat = other.Heat;
		Salty = other.Salty; Peppery = other.Peppery; Hot = other.Hot; Sour = other.Sour;
		Soy = other.Soy; Ketchup = other.Ketchup; Dressing = other.Dressing;
		modColor = other.modColor; modBlend = other.modBlend;
		splatColor = other.splatColor; splatOffset = other.splatOffset;
	}

	public void RootAddSpiceTaste(SpiceTaste taste, float amount)
	{
		switch (taste)
		{
		case SpiceTaste.SALTY: Salty += amount; break;
		case SpiceTaste.PEPPERY: Peppery += amount; break;
		case SpiceTaste.HOT: Hot += amount; break;
		case SpiceTaste.SOUR: Sour += amount; break;
		case SpiceTaste.SOY: Soy += amount; break;
		case SpiceTaste.KETCHUP: Ketchup += amount; break;
		case SpiceTaste.DRESSING: Dressing += amount; break;
		}
	}

	// Places the splat where the spice landed, as an offset over the food's bounds; a world position is projected into the food first.
	public void RootAddSpiceSplat(Color color, Vector3 position, bool projectFromWorld)
	{
		if (projectFromWorld && Object != null)
			position = (Object.transform.localToWorldMatrix * objectTransform).inverse.MultiplyPoint(position);
		Vector3 min = rootAABB.min, size = rootAABB.size;
		float u = size.x > 0f ? (position.x - min.x) / size.x : 0.5f;
		float v = size.y > 0f ? (position.y - min.y) / size.y : 0.5f;
		splatOffset = new Vector2(0.5f - u, 0.5f - v);
		splatColor = color;
	}

	public Color GetLiquidColor()
	{
		return OriginBlueprint.LiquidColor * Color.Lerp(Color.white, modColor, modBlend);
	}

	public Vector3? GetColliderPos()
	{
		if (Object == null)
			return null;
		return Object.transform.TransformPoint(rootAABBCenter);
	}

	public void RootComputeAABB()
	{
		bool any = false;
		Bounds b = new Bounds();
		Encapsulate(ref b, ref any, Matrix4x4.identity);
		rootAABB = b;
		rootAABBCenter = b.center;
		rootAABBSize = b.size;
	}

	void Encapsulate(ref Bounds b, ref bool any, Matrix4x4 m)
	{
		if (DisplayMesh != null)
		{
			Bounds mb = DisplayMesh.bounds;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = m.MultiplyPoint(mb.center + Vector3.Scale(mb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
				if (any)
					b.Encapsulate(p);
				else
					b = new Bounds(p, Vector3.zero);
				any = true;
			}
		}
		foreach (EumsikGakChae sub in subFoodInstances)
			sub.Encapsulate(ref b, ref any, m * sub.subFoodMatrix);
	}

	// Draws the food with the next render queue, then its sub-foods placed by their matrices.
	public void RootRender(ref Matrix4x4 matrix, int layer, ref int renderQueue, bool withSubFoods)
	{
		if (DisplayMesh != null)
		{
			if (frontMaterial == null)
			{
				frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.FoodFrontMaterial);
				frontMaterial.SetTexture("_MainTex", OriginBlueprint.Texture.GetTexture());
			}
			frontMaterial.SetColor("_ModColor", modColor);
			frontMaterial.SetFloat("_ModColorBlend", modBlend);
			frontMaterial.SetColor("_SplatColor", splatColor);
			frontMaterial.SetTextureOffset("_SplatTex", splatOffset);
			frontMaterial.renderQueue = renderQueue++;
			Graphics.DrawMesh(DisplayMesh, matrix * objectTransform, frontMaterial, layer);
		}
		if (!withSubFoods)
			return;
		foreach (EumsikGakChae sub in subFoodInstances)
		{
			Matrix4x4 m = matrix * sub.subFoodMatrix;
			sub.RootRender(ref m, layer, ref renderQueue, true);
		}
	}

	// The strongest spice over the limit in the food and its sub-foods, or NEUTRAL.
	public EumsikGop RootEvaluateOverSpice(JuingongEumsikPyungga evaluation)
	{
		float[] t = new float[7];
		GatherTaste(t);
		EumsikGop result = EumsikGop.NEUTRAL;
		float max = OverSpice;
		EumsikGop[] gops = { EumsikGop.SALTY, EumsikGop.PEPPERY, EumsikGop.HOT, EumsikGop.SOUR };
		for (int i = 0; i < gops.Length; i++)
		{
			if (t[i] > max)
			{
				max = t[i];
				result = gops[i];
			}
		}
		return result;
	}

	void GatherTaste(float[] t)
	{
		t[0] += Salty; t[1] += Peppery; t[2] += Hot; t[3] += Sour; t[4] += Soy; t[5] += Ketchup; t[6] += Dressing;
		foreach (EumsikGakChae sub in subFoodInstances)
			sub.GatherTaste(t);
	}

	// A score around the evaluation's bands: raw food is neutral, done food is loved, burnt food is ignored; seasoning and warmth add a little.
	// With raw values only this food counts, otherwise the mean over it and its sub-foods.
	public float RootEvaluateFood(JuingongEumsikPyungga evaluation, bool useRawValues)
	{
		if (useRawValues || subFoodInstances.Count == 0)
			return Score(evaluation);
		float sum = Score(evaluation);
		foreach (EumsikGakChae sub in subFoodInstances)
			sum += sub.RootEvaluateFood(evaluation, false);
		return sum / (subFoodInstances.Count + 1);
	}

	float Score(JuingongEumsikPyungga e)
	{
		EumsikJojulja ej = Singleton<EumsikJojulja>.Instance;
		float done = Mathf.Max(Mathf.Max(Fryed / ej.FryedThreshold, Boiled / ej.BoiledThreshold),
			Mathf.Max(Baked / ej.BakedThreshold, DeepFryed / ej.DeepFrydedThreshold));
		float cook = done <= 1f ? done : 1f - 3f * (done - 1f);
		float seasoning = Mathf.Clamp01((Salty + Peppery + Hot + Sour + Soy + Ketchup + Dressing) / OverSpice);
		float mid = (e.Neutral + e.Like) * 0.5f;
		return mid + (e.Love - mid + 0.05f) * cook + 0.1f * seasoning + 0.05f * Heat;
	}
}
