/*
 * Init stores the liquid instance, its spot and its scale, then waits until the end of the frame
 * before registering at TRAY_ITEMS priority. A drag starts through StartFullDrag, and the liquid's
 * own handler only drops the touch on release. While dragged, the liquid follows the finger. Once
 * a tray liquid's finger leaves TrayCollider, it detaches from its spot, respawns as table liquid
 * with the same touch and destroys itself. When not dragged, it eases back to its local origin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A liquid lying on a tray plate: drawn through its instance, dragged off the tray it becomes table liquid again.
public class TrayLiquidFood : MonoBehaviour
{
	[HideInInspector] public LiquidFoodInstance Instance;
	[HideInInspector] public SunbanJijum Spot;

	Transform trans;
	MTouch touch;
	float scale = 1f;
	bool isJubangFood;

	void Awake()
	{
		trans = transform;
	}

	public void Init(LiquidFoodInstance instance, SunbanJijum spot, float fgoScale = 1f, bool isJubangTableFood = false)
	{
		Instance = instance;
		Spot = spot;
		scale = fgoScale;
		isJubangFood = isJubangTableFood;
		StartCoroutine(StartCO());
	}

	public void Render(ref int renderQueue, ref int topRenderQueue)
	{
		float scaleValue = isJubangFood ? Singleton<EumsikJojulja>.Instance.JubangTableFoodScale : Singleton<EumsikJojulja>.Instance.TrayFoodScale;
		// A dragged liquid draws at EumsikJojulja's top queue so it lies over the plates;
		// otherwise it uses the caller's running counter.
		Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * scaleValue * scale);
		if (touch != null)
			Instance.RootRender(ref matrix, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue);
		else
			Instance.RootRender(ref matrix, gameObject.layer, ref renderQueue);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch != null && touch.State == MTouchState.Release)
			touch = null;
	}

	void Update()
	{
		if (touch == null)
		{
			trans.localPosition = Vector3.Lerp(trans.localPosition, Vector3.zero, 10f * Time.deltaTime);
			return;
		}
		// The follow depth is 1.0 in the Sikdang scene and 0.33 otherwise, and liftOffset raises
		// the target above the finger.
		float depth = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 1.0f : 0.33f;
		Vector3 destination = touch.ScreenPositionAtDepthOnCameraPlane(depth, Singleton<SunbanCamera>.Instance.getCam());
		destination.y += Singleton<EumsikJojulja>.Instance.liftOffset;
		trans.position = Vector3.Lerp(trans.position, destination, 10f * Time.deltaTime);

		RaycastHit hit;
		// Table-food liquids never leave the tray this way; for tray liquids the check runs on
		// every frame of the drag.
		if (isJubangFood || Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
			return;
		Spot.DetachLiquid(this);
		Spot.SpawnLiquid(this, touch);
		touch = null;
		Destroy(gameObject);
	}

	internal void StartFullDrag(MTouch touch)
	{
		this.touch = touch;
		touch.Used = true;
		touch.UserData = this;
		// Stops the tray's scroll so the plates do not slide while this liquid is dragged.
		Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
	}

	internal void SwitchPlate(SunbanJijum spot)
	{
		Spot = spot;
	}

	IEnumerator StartCO()
	{
		yield return new WaitForEndOfFrame();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
}
