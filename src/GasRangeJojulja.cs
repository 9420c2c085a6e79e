/*
 * Runs a gas-range cooking station. A press on the wheel collider toggles the knob. If table food
 * or tracked liquids exist, MixerStart lights the fire, starts bowl filling, sets bowl textures,
 * copies averaged cooking values into the bowl's liquid and enters Mixing. Update re-blends the
 * color each frame while mixing, and after more than 5 seconds OnMixFinished resets the station,
 * destroys the consumed table food and tracked liquids, and adds the bowl's liquid to the table
 * liquids. Spawn events fill the liquid and can lists that the color, texture and averaging steps
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GasRangeJojulja : Singleton<GasRangeJojulja>
{
	/// <summary>
	/// Update does not read this shake setting.
	/// </summary>
	public float ShakeFrequency = 0.02f;

	/// <summary>
	/// Half-width of the random shake angle from GetShakeRange, giving values in [-1.5, 1.5] by
	/// default.
	/// </summary>
	public float ShakeRotationAmount = 1.5f;

	private Quaternion originalMachineRotation;

	public MixerBowlController mxBowl;

	public GameObject geoPoom;

	public GameObject button;

	/// <summary>
	/// Target rotation that Update eases the machine toward; the Default state keeps it at the
	/// rotation saved in Start.
	/// </summary>
	private Quaternion tragetShakeRotation = Quaternion.identity;

	public GameObject top;

	public Collider WheelCollider;

	[HideInInspector]
	public GasRangeJojulja.State state;

	/// <summary>
	/// Holds the wheel press only while OnTouch handles it and is cleared before OnTouch returns,
	/// so each new press is examined.
	/// </summary>
	private MTouch touch;

	private float buttonTargetY;

	/// <summary>
	/// Knob z angle read in Start; OnMixFinished copies it back into buttonTargetY.
	/// </summary>
	private float buttonOriginY;

	private float buttonCurY;

	/// <summary>
	/// Knob toggle flag; Update eases the knob to 160 degrees when set and to 0 when clear.
	/// </summary>
	private bool isButtonPshd;

	private float lastShakeTime;

	/// <summary>
	/// Seconds spent in Mixing; Default resets it each frame, and passing 5 ends the mix.
	/// </summary>
	private float mixingTime;

	private float rotatingVal;

	private float cameraOffset;

	private float cameraTargetOffset;

	private float cameraYOffset;

	private float cameraTargetYOffset;

	private EumsikJojulja EumsikJojulja;

	public BowlMixture Bw;

	/// <summary>
	/// Liquids registered by spawn events, each instance once; they count toward the color and
	/// cooking-value averages.
	/// </summary>
	public List<LiquidFoodInstance> bowlLqdGrp;

	/// <summary>
	/// Can foods in arrival order; AddTexture puts the textures of the first three into the
	/// _AddTex, _AddTex2 and _AddTex3 slots.
	/// </summary>
	public List<EumsikGakChae> bowlCanGrp;

	public Color curColor;

	public bool liquidFilling;

	public Texture emptyTex;

	public Texture mainTex;

	public bool alertOn;

	/// <summary>
	/// Grows by frame time while alertOn is set and drops to 0 once it is cleared.
	/// </summary>
	private float stackVal;

	/// <summary>
	/// Loop sound handle passed back to PlayLoop every frame and returned to the sound manager in
	/// OnDestroy.
	/// </summary>
	public SoriJeryo rangeCooking;

	public ParticleSystem nambiSmoke;

	public GameObject fireImg;

	private void Start()
	{
		Singleton<BottomSunbanJojulja>.Instance.SetItems(0);
		Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().changeInkButtonOff();
		this.bowlLqdGrp = new List<LiquidFoodInstance>();
		this.bowlCanGrp = new List<EumsikGakChae>();
		// Registers at TOOL touch priority; OnDestroy removes the same handler.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.TOOL);
		this.originalMachineRotation = base.transform.localRotation;
		// Target and origin both start at the knob's current z angle.
		this.buttonTargetY = (this.buttonOriginY = this.button.transform.localRotation.eulerAngles.z);
		// A value of -1 means there is no food to import. Otherwise tray food is spawned and
		// SpawnFoodCo places it after the frame ends.
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			base.StartCoroutine(this.SpawnFoodCo());
		}
		// Resets the shared mixture material so that, with _Blend at 0, only the main texture
		// shows.
		Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetTexture("_MainTex", this.mainTex);
		Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetTexture("_SecTex", this.emptyTex);
		Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetFloat("_Blend", 0f);
		// Cached so OnDestroy unsubscribes from the same instance it subscribed to.
		this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		this.EumsikJojulja.OnFoodGameObjectSpawned += this.OnFoodGameObjectSpawned;
		this.EumsikJojulja.OnLiquidObjectSpawned += this.OnLiquidObjectSpawned;
		this.EumsikJojulja.OnPackObjectSpawned += this.OnPackGameObjectSpawned;
		this.EumsikJojulja.OnCanObjectSpawned += this.OnCanGameObjectSpawned;
	}

	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{
		this.alertOn = true;
	}

	private void OnCanGameObjectSpawned(CanFoodGameObject fgo)
	{
		this.alertOn = true;
		// The Contains check keeps each can once, so the texture slot order stays stable.
		if (!this.bowlCanGrp.Contains(fgo.Instance))
		{
			this.bowlCanGrp.Add(fgo.Instance);
		}
	}

	private void OnPackGameObjectSpawned(PackedFoodGameObject fgo)
	{
	}

	private void OnLiquidObjectSpawned(LiquidFoodGameObject fgo)
	{
		if (!this.bowlLqdGrp.Contains(fgo.Instance))
		{
			this.bowlLqdGrp.Add(fgo.Instance);
		}
	}

	private void OnTouch(List<MTouch> touches)
	{
		if (this.touch == null)
		{
			// Only a press whose ray hits the wheel collider is taken.
			this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.WheelTouchFilter), false);
			if (this.touch != null)
			{
				this.touch.Used = true;
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.gasrangeButton, 1f, -1f);
				// A second press only clears the knob flag; it leaves state and the running mix
				// unchanged.
				if (this.isButtonPshd)
				{
					this.isButtonPshd = false;
				}
				else
				{
					this.isButtonPshd = true;
					// With no table food and no tracked liquid the knob stays pressed, but nothing
					// starts.
					if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 || this.bowlLqdGrp.Count > 0)
					{
						this.touch = null;
						// Back navigation stays blocked until OnMixFinished allows it again.
						Singleton<GiguJojulja>.Instance.isBackAllowed = false;
						base.StartCoroutine(this.MixerStart());
					}
				}
				this.touch = null;
			}
		}
	}

	public void OnBowlInMixer()
	{
	}

	public void OnBowlInTable()
	{
	}

	private void OnMixFinished(EumsikMulchae fgo = null, bool animate = true)
	{
		this.state = GasRangeJojulja.State.Default;
		Singleton<GiguJojulja>.Instance.isBackAllowed = true;
		this.buttonTargetY = this.buttonOriginY;
		this.rotatingVal = 0f;
		// Filling stops first, then the flour check and the texture copy finalize the bowl's
		// liquid.
		this.Bw.StopFilling();
		this.CalculateFlourMixture();
		// Moves the can textures that AddTexture set on the bowl material onto the bowl liquid's
		// front material.
		this.CopyTexture(this.mxBowl.Instance);
		this.fireImg.gameObject.SetActive(false);
		this.isButtonPshd = false;
		this.mxBowl.enableDrag = true;
		this.nambiSmoke.Stop();
		// The color is taken while the food and liquid lists are still full, because
		// CalculateColor averages over them.
		this.curColor = this.CalculateColor();
		this.mxBowl.Instance.SetColor(this.curColor);
		Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().changeInkButtonOn();
		// Reopens the bottom tray if it was closed, with a sound and a button change.
		if (Singleton<BottomSunbanJojulja>.Instance.IsClosed)
		{
			Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f, -1f);
			Singleton<BottomSunbanJojulja>.Instance.Open();
			Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().ChangeButton();
		}
		// Walks from the end so the indexes stay valid if the destroy or clear calls remove the
		// entry from tableFood.
		for (int i = Singleton<EumsikJojulja>.Instance.tableFood.Count - 1; i >= 0; i--)
		{
			EumsikGakChae food = Singleton<EumsikJojulja>.Instance.tableFood[i];
			if (food.Object != null)
			{
				Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(food.Object);
			}
			else
			{
				Singleton<EumsikJojulja>.Instance.ClearFoodInstance(food);
			}
		}
		for (int j = this.bowlLqdGrp.Count - 1; j >= 0; j--)
		{
			LiquidFoodInstance liquid = this.bowlLqdGrp[j];
			if (liquid.Object != null)
			{
				Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(liquid.Object);
			}
			else
			{
				Singleton<EumsikJojulja>.Instance.ClearLiquidInstance(liquid);
			}
		}
		// The local lists are cleared after their objects are disposed, so the next mix starts
		// empty.
		this.bowlLqdGrp.Clear();
		this.bowlCanGrp.Clear();
		// The finished bowl liquid joins the table liquids as a single ingredient.
		Singleton<EumsikJojulja>.Instance.tableLiquidFood.Add(this.mxBowl.Instance);
	}

	private void OnDestroy()
	{
		Debug.Log("OnDestroy!!");
		// Guards the case where Start never ran and no events were subscribed.
		if (this.EumsikJojulja != null)
		{
			this.EumsikJojulja.OnFoodGameObjectSpawned -= this.OnFoodGameObjectSpawned;
			this.EumsikJojulja.OnLiquidObjectSpawned -= this.OnLiquidObjectSpawned;
			this.EumsikJojulja.OnPackObjectSpawned -= this.OnPackGameObjectSpawned;
			this.EumsikJojulja.OnCanObjectSpawned -= this.OnCanGameObjectSpawned;
		}
		if (Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch));
		}
		Singleton<SoriJojulja>.Instance.ReturnLoopSource(this.rangeCooking);
	}

	private void CopyTexture(LiquidFoodInstance fdInst)
	{
		// Reads the three added-texture slots that AddTexture filled on the bowl's material.
		Material bowlMaterial = this.Bw.GetComponent<Renderer>().material;
		Texture addTex = bowlMaterial.GetTexture("_AddTex");
		Texture addTex2 = bowlMaterial.GetTexture("_AddTex2");
		Texture addTex3 = bowlMaterial.GetTexture("_AddTex3");
		fdInst.frontMaterial.SetTexture("_AddTex", addTex);
		fdInst.frontMaterial.SetTexture("_AddTex2", addTex2);
		fdInst.frontMaterial.SetTexture("_AddTex3", addTex3);
	}

	private void CopyFoodCookValue(LiquidFoodInstance fdInst)
	{
		Debug.Log("copyFoodCook!");
		// The divisor counts every table food plus every tracked liquid.
		float count = (float)(Singleton<EumsikJojulja>.Instance.tableFood.Count + this.bowlLqdGrp.Count);
		// With nothing to average the method returns, which avoids dividing by zero.
		if (count == 0f)
		{
			return;
		}
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
		{
			foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				fdInst.AddCookingStateFromFoodinst(food);
			}
		}
		if (this.bowlLqdGrp.Count != 0)
		{
			foreach (LiquidFoodInstance liquid in this.bowlLqdGrp)
			{
				fdInst.AddCookingStateFromLqdFoodinst(liquid);
				Debug.Log("copyFoodCook!AAAAAAAAAAA");
			}
		}
		// Each summed field is divided by the source count; with two sources, a Salty of 3 becomes
		// 1.5.
		fdInst.LiquidColor = fdInst.LiquidColor / count;
		fdInst.LiquidBoiledColor = fdInst.LiquidBoiledColor / count;
		fdInst.LiquidFryedColor = fdInst.LiquidFryedColor / count;
		fdInst.LiquidBakedColor = fdInst.LiquidBakedColor / count;
		fdInst.LiquidDeepFryedColor = fdInst.LiquidDeepFryedColor / count;
		fdInst.foodEvalVal = fdInst.foodEvalVal / count;
		fdInst.Salty = fdInst.Salty / count;
		fdInst.Peppery = fdInst.Peppery / count;
		fdInst.Hot = fdInst.Hot / count;
		fdInst.Sour = fdInst.Sour / count;
		fdInst.Soy = fdInst.Soy / count;
		fdInst.Ketchup = fdInst.Ketchup / count;
		fdInst.Dressing = fdInst.Dressing / count;
		fdInst.Fryed = fdInst.Fryed / count;
		fdInst.Boiled = fdInst.Boiled / count;
		fdInst.Baked = fdInst.Baked / count;
		fdInst.DeepFryed = fdInst.DeepFryed / count;
	}

	private void Update()
	{
		if (this.alertOn)
		{
			this.stackVal += Time.deltaTime;
		}
		else
		{
			this.stackVal = 0f;
		}
		// Only Default and Mixing have per-frame work here.
		switch (this.state)
		{
		case GasRangeJojulja.State.Default:
			this.mixingTime = 0f;
			this.tragetShakeRotation = this.originalMachineRotation;
			break;
		case GasRangeJojulja.State.Mixing:
			this.curColor = this.CalculateColor();
			Singleton<BowlMixture>.Instance.UpdateColor(this.curColor);
			this.mixingTime += Time.deltaTime;
			if (this.mixingTime > 5f)
			{
				// Called from Update after more than 5 seconds of mixing; it sets state back to
				// Default, so it runs once per mix.
				this.OnMixFinished(null, true);
			}
			break;
		}
		// The cooking loop keeps playing every frame but is muted unless the range is mixing.
		float volume = (this.state == GasRangeJojulja.State.Mixing) ? 1f : 0f;
		this.rangeCooking = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<PicaSoriJungsim>.Instance.gasrangeCooking, this.rangeCooking, 1f * volume, 1f);
		// Eases the rotation by deltaTime*15 per frame, about 25% at 60 fps.
		base.transform.localRotation = Quaternion.Lerp(base.transform.localRotation, this.tragetShakeRotation, Time.deltaTime * 15f);
		// Knob eases toward 160 or 0 degrees at deltaTime*3, about 5% per frame at 60 fps.
		this.buttonCurY = Mathf.Lerp(this.buttonCurY, this.isButtonPshd ? 160f : 0f, Time.deltaTime * 3f);
		this.button.transform.localRotation = Quaternion.Euler(0f, 0f, this.buttonCurY);
	}

	private bool WheelTouchFilter(MTouch MTouch)
	{
		RaycastHit hit;
		// The ray uses the touch's default camera and reaches at most 1000 units.
		return this.WheelCollider.Raycast(MTouch.ToRay(), out hit, 1000f);
	}

	private float GetShakeRange()
	{
		return UnityEngine.Random.Range(-this.ShakeRotationAmount, this.ShakeRotationAmount);
	}

	public Color CalculateColor()
	{
		// Starts transparent black so the sum holds only ingredient colors.
		Color color = Color.black;
		color.a = 0f;
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
		{
			foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				color += food.GetLiquidColor();
			}
		}
		if (this.bowlLqdGrp.Count != 0)
		{
			foreach (LiquidFoodInstance liquid in this.bowlLqdGrp)
			{
				color += liquid.GetColor();
			}
		}
		// Averages over the combined count; a red food and a blue liquid give (0.5, 0, 0.5).
		color /= (float)(Singleton<EumsikJojulja>.Instance.tableFood.Count + this.bowlLqdGrp.Count);
		return color;
	}

	public bool CalculateFlourMixture()
	{
		int flourCount = 0;
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
		{
			foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				// A pack that is not a liquid pack counts as flour and marks the bowl mixed rather
				// than soup-like.
				if (food.OriginBlueprint.isPack && !food.OriginBlueprint.isLiquidPack)
				{
					this.mxBowl.Instance.isMixed = true;
					this.mxBowl.Instance.isZup = false;
					flourCount++;
				}
			}
		}
		// With no flour found the flags are reversed: not mixed, soup-like.
		if (flourCount == 0)
		{
			this.mxBowl.Instance.isMixed = false;
			this.mxBowl.Instance.isZup = true;
		}
		return flourCount > 0;
	}

	public void AddTexture()
	{
		Material bowlMaterial = this.Bw.GetComponent<Renderer>().material;
		bowlMaterial.SetTexture("_MainTex", this.mainTex);
		// Every slot is reset to empty first, so can textures from an earlier mix never linger.
		bowlMaterial.SetTexture("_AddTex", this.emptyTex);
		bowlMaterial.SetTexture("_AddTex2", this.emptyTex);
		bowlMaterial.SetTexture("_AddTex3", this.emptyTex);
		// The main texture stays only when a flour mixture is present.
		if (!this.CalculateFlourMixture())
		{
			bowlMaterial.SetTexture("_MainTex", this.emptyTex);
		}
		// Only the first three cans get texture slots; any further cans show nothing.
		if (this.bowlCanGrp.Count > 0)
		{
			bowlMaterial.SetTexture("_AddTex", this.bowlCanGrp[0].OriginBlueprint.AddedTexture);
		}
		if (this.bowlCanGrp.Count > 1)
		{
			bowlMaterial.SetTexture("_AddTex2", this.bowlCanGrp[1].OriginBlueprint.AddedTexture);
		}
		if (this.bowlCanGrp.Count > 2)
		{
			bowlMaterial.SetTexture("_AddTex3", this.bowlCanGrp[2].OriginBlueprint.AddedTexture);
		}
	}

	public void CalculateMixture()
	{
		// Does the texture and cook-value steps and finishes at once, without the timed Mixing
		// state.
		this.AddTexture();
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 || this.bowlLqdGrp.Count > 0)
		{
			if (this.mxBowl.isInMixer)
			{
				this.CopyFoodCookValue(this.mxBowl.Instance);
			}
		}
		this.OnMixFinished(null, true);
	}

	private IEnumerator MixerEmpty()
	{
		// After 0.2 seconds it clears the knob and the alert.
		yield return new WaitForSeconds(0.2f);
		this.isButtonPshd = false;
		this.alertOn = false;
		yield return null;
	}

	private IEnumerator MixerStart()
	{
		this.fireImg.gameObject.SetActive(true);
		this.Bw.StartFilling();
		// Textures are set before the cooking values are copied, and Mixing is set last, before
		// the first yield.
		this.AddTexture();
		this.nambiSmoke.Play();
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 || this.bowlLqdGrp.Count > 0)
		{
			// Cooking values are copied only when the bowl sits in the mixer.
			if (this.mxBowl.isInMixer)
			{
				this.CopyFoodCookValue(this.mxBowl.Instance);
			}
		}
		this.state = GasRangeJojulja.State.Mixing;
		yield return null;
	}

	private IEnumerator MixerEnd()
	{
		yield return null;
	}

	private IEnumerator SpawnFoodCo()
	{
		// Waits until the end of the frame so the food spawned in Start exists before it is
		// placed.
		yield return new WaitForEndOfFrame();
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
		{
			foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				// Packs get their mesh and texture set, are moved to the spawn point and are
				// released from drag.
				if (food.OriginBlueprint.isPack)
				{
					food.packedObject.GetComponent<MeshFilter>().sharedMesh = food.DisplayMesh;
					food.packedObject.GetComponent<Renderer>().material.SetTexture("_MainTex", food.OriginBlueprint.Texture.GetTexture());
					food.packedObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
					food.packedObject.drag.ReleaseTouch(false);
				}
				else if (food.OriginBlueprint.isCan)
				{
					// Cans are also registered here, so imported cans fill texture slots just like
					// spawned ones.
					if (!this.bowlCanGrp.Contains(food))
					{
						this.bowlCanGrp.Add(food);
					}
					food.canObject.GetComponent<Renderer>().material.SetTexture("_MainTex", food.OriginBlueprint.Texture.GetTexture());
					food.canObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
					food.canObject.drag.ReleaseTouch(false);
				}
				else
				{
					food.Object.drag.ReleaseTouch(false);
					food.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
				}
			}
		}
	}

	/// <summary>
	/// Station phases; Update handles only Default and Mixing.
	/// </summary>
	public enum State
	{
		Default,
		PreMixing,
		Mixing,
		EmptyMixing,
		ClosingLid
	}
}
