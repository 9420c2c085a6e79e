using UnityEngine;

// A liquid: its mesh and material, the colours its cooking states give, cooking and taste values, mixing, rendering and evaluation.
// A tool mixing into a liquid adds every ingredient in one frame and divides by their count, so the first add of a frame empties it.
public class LiquidFoodInstance
{
	public LiquidFoodGameObject Object;
	public Mesh DisplayMesh;
	public Material frontMaterial;
	public Vector3 rootAABBCenter;
	public bool isMixed;
	public bool isZup;
	// The liquid's own colour, and the colours it moves towards as each cooking state gets done.
	public Color LiquidColor;
	public Color LiquidBoiledColor;
	public Color LiquidFryedColor;
	public Color LiquidBakedColor;
	public Color LiquidDeepFryedColor;
	// Cooking state as in EumsikGakChae; boiling never burns a liquid.
	public float Fryed;
	public float Boiled;
	public float Baked;
	public float DeepFryed;
	public float Heat;
	public float Salty;
	public float Peppery;
	public float Hot;
	public float Sour;
	public float Soy;
	public float Ketchup;
	public float Dressing;
	// The cooking quality its ingredients brought in (0 raw, 1 done, below 0 burnt), averaged by the mixing tool.
	public float foodEvalVal;

	int mixFrame = -1;

	public LiquidFoodInstance(Mesh mesh, int id, bool fromMesh)
	{
		frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.MixtureMaterial);
		Paint(Color.white);
		if (fromMesh)
		{
			DisplayMesh = mesh;
			rootAABBCenter = mesh.bounds.center;
		}
	}

	public LiquidFoodInstance(Color color)
	{
		frontMaterial = new Material(Singleton<EumsikJojulja>.Instance.Liquid);
		Paint(color);
	}

	// The colour and what each cooking state turns it into, as EumsikGakChae tints a food.
	void Paint(Color c)
	{
		LiquidColor = c;
		LiquidBoiledColor = c * EumsikGakChae.BoiledColor;
		LiquidFryedColor = c * EumsikGakChae.FryedColor;
		LiquidBakedColor = c * EumsikGakChae.BakedColor;
		LiquidDeepFryedColor = c * EumsikGakChae.DeepFryedColor;
	}

	void BeginMix()
	{
		if (mixFrame == Time.frameCount)
			return;
		mixFrame = Time.frameCount;
		LiquidColor = LiquidBoiledColor = LiquidFryedColor = LiquidBakedColor = LiquidDeepFryedColor = Color.clear;
		Fryed = Boiled = Baked = DeepFryed = Heat = 0f;
		Salty = Peppery = Hot = Sour = Soy = Ketchup = Dressing = 0f;
		foodEvalVal = 0f;
	}

	public Color GetColor()
	{
		EumsikJojulja ej = Singleton<EumsikJojulja>.Instance;
		Color c = LiquidColor;
		c = Color.Lerp(c, LiquidBoiledColor, Boiled / ej.BoiledThreshold);
		c = Color.Lerp(c, LiquidFryedColor, Fryed / ej.FryedThreshold);
		c = Color.Lerp(c, LiquidBakedColor, Baked / ej.BakedThreshold);
		c = Color.Lerp(c, LiquidDeepFryedColor, DeepFryed / ej.DeepFrydedThreshold);
		c.a = LiquidColor.a;
		return c;
	}

	public void SetColor(Color color)
	{
		Paint(color);
	}

	// Adds a food's share: its raw liquid colour and what it turns into per cooking state, its cooking, taste and cooking quality.
	public void AddCookingStateFromFoodinst(EumsikGakChae food)
	{
		BeginMix();
		Color c = food.OriginBlueprint.LiquidColor;
		LiquidColor += c;
		LiquidBoiledColor += c * EumsikGakChae.BoiledColor;
		LiquidFryedColor += c * EumsikGakChae.FryedColor;
		LiquidBakedColor += c * EumsikGakChae.BakedColor;
		LiquidDeepFryedColor += c * EumsikGakChae.DeepFryedColor;
		Fryed += food.Fryed;
		Boiled += food.Boiled;
		Baked += food.Baked;
		DeepFryed += food.DeepFryed;
		Heat = Mathf.Max(Heat, food.Heat);
		Salty += food.Salty;
		Peppery += food.Peppery;
		Hot += food.Hot;
		Sour += food.Sour;
		Soy += food.Soy;
		Ketchup += food.Ketchup;
		Dressing += food.Dressing;
		foodEvalVal += Cook(food.Fryed, food.Boiled, food.Baked, food.DeepFryed, false);
	}

	public void AddCookingStateFromLqdFoodinst(LiquidFoodInstance liquid)
	{
		BeginMix();
		LiquidColor += liquid.LiquidColor;
		LiquidBoiledColor += liquid.LiquidBoiledColor;
		LiquidFryedColor += liquid.LiquidFryedColor;
		LiquidBakedColor += liquid.LiquidBakedColor;
		LiquidDeepFryedColor += liquid.LiquidDeepFryedColor;
		Fryed += liquid.Fryed;
		Boiled += liquid.Boiled;
		Baked += liquid.Baked;
		DeepFryed += liquid.DeepFryed;
		Heat = Mathf.Max(Heat, liquid.Heat);
		Salty += liquid.Salty;
		Peppery += liquid.Peppery;
		Hot += liquid.Hot;
		Sour += liquid.Sour;
		Soy += liquid.Soy;
		Ketchup += liquid.Ketchup;
		Dressing += liquid.Dressing;
		foodEvalVal += liquid.Quality(false);
	}

	public void RootApplyToolEffect(float delta, GiguHyogwa effect)
	{
		switch (effect)
		{
		case GiguHyogwa.FRYING: Fryed += delta; break;
		case GiguHyogwa.BOILING: Boiled += delta; break;
		case GiguHyogwa.BAKEING: Baked += delta; break;
		case GiguHyogwa.DEEPFRYING: DeepFryed += delta; break;
		}
		Heat = Mathf.Min(1f, Heat + delta);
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

	// A splat dissolves in a liquid: the colour moves a little towards it, keeping the liquid's alpha.
	public void RootAddSpiceSplat(Color color, Vector3 position, bool projectFromWorld)
	{
		color.a = LiquidColor.a;
		LiquidColor = Color.Lerp(LiquidColor, color, 0.05f);
		if (Object != null)
		{
			color.a = Object.tgColor.a;
			Object.tgColor = Color.Lerp(Object.tgColor, color, 0.05f);
		}
	}

	// Draws the liquid's mesh with its cooked colour on the next render queue.
	public void RootRender(ref Matrix4x4 matrix, int layer, ref int renderQueue)
	{
		if (DisplayMesh == null)
			return;
		frontMaterial.SetColor("_Color", GetColor());
		frontMaterial.renderQueue = renderQueue++;
		Graphics.DrawMesh(DisplayMesh, matrix, frontMaterial, layer);
	}

	// The strongest spice over EumsikGakChae.OverSpice, or NEUTRAL.
	public EumsikGop RootEvaluateOverSpice()
	{
		EumsikGop result = EumsikGop.NEUTRAL;
		float max = EumsikGakChae.OverSpice;
		if (Salty > max) { max = Salty; result = EumsikGop.SALTY; }
		if (Peppery > max) { max = Peppery; result = EumsikGop.PEPPERY; }
		if (Hot > max) { max = Hot; result = EumsikGop.HOT; }
		if (Sour > max) { result = EumsikGop.SOUR; }
		return result;
	}

	// Scored on EumsikGakChae's scale; a mixed liquid also weighs in its ingredients' cooking quality unless raw values are asked for.
	public float RootEvaluateFood(JuingongEumsikPyungga evaluation, bool useRawValues)
	{
		float cook = Quality(useRawValues);
		float seasoning = Mathf.Clamp01((Salty + Peppery + Hot + Sour + Soy + Ketchup + Dressing) / EumsikGakChae.OverSpice);
		float mid = (evaluation.Neutral + evaluation.Like) * 0.5f;
		return mid + (evaluation.Love - mid + 0.05f) * cook + 0.1f * seasoning + 0.05f * Heat;
	}

	float Quality(bool useRawValues)
	{
		float cook = Cook(Fryed, Boiled, Baked, DeepFryed, true);
		return (useRawValues || mixFrame < 0) ? cook : (cook + foodEvalVal) * 0.5f;
	}

	// How done the most cooked state is: 0 raw, 1 done at the EumsikJojulja threshold, falling below 0 when burnt.
	float Cook(float fryed, float boiled, float baked, float deepFryed, bool liquid)
	{
		EumsikJojulja ej = Singleton<EumsikJojulja>.Instance;
		float b = boiled / ej.BoiledThreshold;
		float done = Mathf.Max(Mathf.Max(fryed / ej.FryedThreshold, liquid ? Mathf.Min(1f, b) : b),
			Mathf.Max(baked / ej.BakedThreshold, deepFryed / ej.DeepFrydedThreshold));
		return done <= 1f ? done : 1f - 3f * (done - 1f);
	}
}
