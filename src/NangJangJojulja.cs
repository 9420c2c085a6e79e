/*
 * Runs a sliding fridge that opens and closes along Z and scrolls its shelves along Y, driven by
 * one touch held in `touch`. `OnTouch` picks up and releases that touch and decides open or
 * closed. `Update` then either follows the held touch or eases toward the rest position that
 * `IsClosed` selects. Each frame it also derives an open progress that fires `OnFrigdeClosed`,
 * slides the game camera and feeds `Animating`. `QuickOpen` and `QuickClose` switch the shop,
 * heart and recipe buttons and play the door sounds. `LateUpdate` hands render queue counters to
 * every child food spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NangJangJojulja : Singleton<NangJangJojulja>
{
	public GameObject PlayAdsButton;
	public GameObject FoodSpawnerRoot;
	public GameObject FridgeFoodPrefab;
	public GameObject FridgeBody;

	private Transform trans;
	public Collider FridgeArea;
	public Collider FridgeOpenArea;

	[HideInInspector]
	public bool IsClosed = true;

	public Collider col;

	private MTouch touch;
	private Vector3 prevTouchPos;
	private Vector3 touchOrgPos;
	private float DepthToCamera;
	private Vector3 orgPos;
	public float SlideOutDist = 5;

	public float CameraScroll = 3;

	private bool wasOpen;
	private float touchDirectionZ;
	private float closedZ;
	private float maxZ;

	private float tapTimer;
	/// <summary>
	/// `TakeDrag` sets 0, which is neither 1 nor -1, so the next frame goes straight to the shelf
	/// scroll branch.
	/// </summary>
	private int dragDir = 0; // 1 = drag, -1 = detecting, otherwise scroll

	// Fridge scroll
	private Vector3 scrollLastPos;

	private float doorRot;
	/// <summary>
	/// Static, so the value is shared by all instances of this class. It is set when the user
	/// closes the fridge by a tap or by a drag release.
	/// </summary>
	private static bool UserHasClosed;
	public AnimationCurve RubberCurve;

	public float MaxScrollY;
	private float fridgeTargetY;
	private float minY;
	private float maxY;
	private float lastProg;
	private float lastScrollTargetY;
	private enum Direction
	{
		Down = 0,
		Up = 1,
	}

	public bool fridgeSelected;
	public delegate void FrigdeDelegate();

	public event FrigdeDelegate OnFrigdeOpen;
	public event FrigdeDelegate OnFrigdeClosed;

	public float fridgeAdoffsetY = 0;

	void Awake()
	{
		FoodSpawnerRoot.SetActive(true);
	}

	private void Start()
	{

		// Places the fridge in depth where a ray through a point at 92% of the screen width on the
		// top screen edge meets a plane 0.8 units in front of the camera. Only Z is taken from
		// that hit point.
		Vector2 spot = new Vector2(Screen.width - Screen.width * 0.08f, Screen.height);
		Vector3 endPlaneNormal = Singleton<TouchSystem>.Instance.MainCamera.transform.forward;
		Vector3 endPlanePos = Singleton<TouchSystem>.Instance.MainCamera.transform.position;
		var endPlane = new Plane(endPlaneNormal, endPlanePos + (endPlaneNormal * 0.8f));

		var ray = Singleton<TouchSystem>.Instance.MainCamera.ScreenPointToRay(spot);
		float distance;
		endPlane.Raycast(ray, out distance);

		transform.position = new Vector3(transform.position.x, transform.position.y, ray.GetPoint(distance).z);

		trans = transform;

		closedZ = trans.position.z;
		maxZ = closedZ + SlideOutDist;

		// In ads mode 0 the scroll range and the starting target are both lowered by 0.06. Because
		// `maxY` is computed from `minY`, the whole range shifts down.
		if (LocalDataController.Instance.GetAdsMode() == 0)
		{
			fridgeAdoffsetY = -0.06f;
		}

		fridgeTargetY = trans.position.y + fridgeAdoffsetY;

		minY = trans.position.y + fridgeAdoffsetY;
		maxY = minY + MaxScrollY;

		doorRot = 0;

		// Distance from the fridge to the game camera, used as the depth at which screen touches
		// are turned into world positions. Start and drag positions therefore share one plane.
		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;

		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES);
		// Touch handling is registered first. After a delay, the coroutine may open the fridge
		// without any touch.
		StartCoroutine(InitiallyOpen());
	}

	/// <summary>
	/// Resets `touch` to null, so `Update` stops following the finger and eases the fridge back to
	/// `closedZ`. Every child spawner is told to release its touch.
	/// </summary>
	void QuickClose()
	{
		Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();
		Singleton<GuiJojulja>.Instance.heartButton.GetComponent<HeartButton>().buttonOn();
		Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOn();

		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FridgeClose, 1.0f);
		touch = null;
		IsClosed = true;
		foreach (NangjangEumsikSpawner Spawner in GetComponentsInChildren<NangjangEumsikSpawner>())
		{
			Spawner.ReleaseTouch();
		}
	}

	public void QuickOpen()
	{
		Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOff();
		Singleton<GuiJojulja>.Instance.heartButton.GetComponent<HeartButton>().buttonOff();
		Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOff();
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FridgeOpen, 0.8f);
		IsClosed = false;
	}

	/// <summary>
	/// `lastProg` is the Z progress remapped so the first half of the slide counts as 0. A slide of
	/// 95% of `SlideOutDist` gives (0.95 - 0.5) * 2 = 0.9, so this returns true until the fridge is
	/// more than 95% out.
	/// </summary>
	public bool Animating()
	{
		return (lastProg < 0.9f);
	}

	private void Update()
	{
		Vector3 v3_TargetPos = trans.position;

		if (touch != null)
		{
			tapTimer += Time.deltaTime;

			Vector3 v3_CurrentPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);

			// The gesture stays undecided until the finger moves more than 0.01 units. If the Z
			// movement is larger than the Y movement it becomes a slide drag (1); otherwise it
			// becomes a scroll (2).
			if (dragDir == -1)
			{
				Vector3 v3_MovedPos = touchOrgPos - v3_CurrentPos;

				if (v3_MovedPos.magnitude > 0.01f)
				{
					dragDir = Mathf.Abs(v3_MovedPos.z) > Mathf.Abs(v3_MovedPos.y) ? 1 : 2;
				}
			}
			else if (dragDir == 1)
			{
				// `touchDirectionZ` keeps the sign of the last frame's motion. After release, a
				// negative value sends the fridge to `closedZ` even when `IsClosed` is false.
				v3_TargetPos.z = Mathf.Clamp(orgPos.z + (v3_CurrentPos.z - touchOrgPos.z), maxZ, closedZ);
				touchDirectionZ = trans.position.z - v3_TargetPos.z;
				trans.position = Vector3.Lerp(trans.position, v3_TargetPos, Time.deltaTime * 10);
			}
			else
			{
				// The shelf follows the finger in Y, but any overshoot past the limits is halved.
				// For example, with `minY` 0 and a raw target of -0.2, the target becomes -0.1.
				fridgeTargetY = orgPos.y + (v3_CurrentPos.y - touchOrgPos.y);

				// Add Rubber Effect Up and Down
				if (fridgeTargetY < minY)
				{
					fridgeTargetY = minY - (minY - fridgeTargetY) * 0.5f;
				}

				if (fridgeTargetY > maxY)
				{
					fridgeTargetY = maxY + (fridgeTargetY - maxY) * 0.5f;
				}

				v3_TargetPos.y = fridgeTargetY;
				lastScrollTargetY = fridgeTargetY;
				trans.position = v3_TargetPos;
				// Pushes the timer far past the 0.2 second tap limit, so releasing after any
				// scroll frame is never read as a tap.
				tapTimer += float.MaxValue;
			}

			prevTouchPos = v3_CurrentPos;
		}
		else
		{
			// When the fridge has not reached the second half of its slide, this forces the
			// direction positive. The closed or open rest position then depends only on
			// `IsClosed`.
			if (lastProg == 0)
			{
				touchDirectionZ = 1;
			}

			if (IsClosed || touchDirectionZ < 0)
			{
				v3_TargetPos.z = closedZ;
			}
			else
			{
				v3_TargetPos.z = maxZ;
			}

			// Clamping here removes the rubber overshoot once the finger lifts, so the shelf eases
			// back inside `minY`..`maxY`.
			fridgeTargetY = Mathf.Clamp(fridgeTargetY, minY, maxY);

			v3_TargetPos.y = fridgeTargetY;
			trans.position = Vector3.Lerp(trans.position, v3_TargetPos, Time.deltaTime * 7);
		}

		// Example: with the fridge 0.75 of `SlideOutDist` out, the result is (0.75 - 0.5) * 2 =
		// 0.5.
		float prog = Mathf.Clamp01((((trans.position.z - closedZ) / SlideOutDist) - 0.5f) * 2);
		lastProg = prog;

		float prog2 = (trans.position.z - closedZ) / SlideOutDist;

		// `wasOpen` makes `OnFrigdeClosed` fire once per cycle. It fires when the raw slide
		// fraction drops below 0.1 after having been above it.
		if (prog2 < 0.1f && wasOpen)
		{
			wasOpen = false;

			if (OnFrigdeClosed != null)
				OnFrigdeClosed();
		}

		if (prog2 > 0.1f)
		{
			wasOpen = true;
		}

		var brot = FridgeBody.transform.position;
		// Pins the fridge body to world Y 0 each frame, so shelf scrolling does not move it
		// vertically.
		FridgeBody.transform.position = new Vector3(brot.x, 0, brot.z);

		// The camera pans only in the Sikdang scene. Elsewhere the factor is 0, so `MoveX`
		// receives 0.
		var xm = Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang ? 1 : 0;
		Singleton<GameCamera>.Instance.MoveX(prog2 * -CameraScroll * xm);
	}

	/// <summary>
	/// Accepts touches that hit `col` or are in any state other than Press. A fresh press elsewhere
	/// therefore fails this filter.
	/// </summary>
	bool CloseFridgeFilter(MTouch touch)
	{
		RaycastHit hit;

		if (col.Raycast(touch.ToRay(), out hit, 1000) == true)
			return true;

		return touch.State != MTouchState.Press;
	}

	bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000);
	}

	bool TouchOpenFilter(MTouch touch)
	{
		RaycastHit hit;
		return FridgeOpenArea.Raycast(touch.ToRay(), out hit, 1000);
	}

	public void OnTouch(List<MTouch> touches)
	{
		// While the shop is shown, touches are ignored.
		if (Singleton<GuiJojulja>.Instance.shop.gameObject.activeSelf == true)
			return;

		if (!IsClosed)
		{
			// A null result from `FilterTouch` with this filter closes the open fridge.
			var yupFilter = TouchSystem.FilterTouch(touches, CloseFridgeFilter);
			if (yupFilter == null)
			{
				QuickClose();
			}
		}

		if (touch == null)
		{
			// When several pressed touches hit `col`, the last one in the list is kept.
			for (int i = 0; i < touches.Count; i++)
			{
				var tch = touches[i];

				if (tch.State != MTouchState.Press)
					continue;

				RaycastHit hit;
				if (col.Raycast(tch.ToRay(), out hit, 1000) == true)
				{
					touch = tch;
				}
			}

			// Checked before `touch` is tested, so the open sound and button switching below
			// happen only for a press that hits both `col` and `FridgeOpenArea` while the fridge
			// is closed.
			MTouch openTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOpenFilter, false);

			if (touch != null)
			{
				touch.Used = true;
				// Convert Mouse pos to local worldspace
				touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
				orgPos = trans.position;

				// Reset the Timer
				tapTimer = 0;
				prevTouchPos = touchOrgPos;
				// A closed fridge starts a slide drag at once. An open one waits for the movement
				// check in `Update`.
				dragDir = (IsClosed == false) ? -1 : 1;
				scrollLastPos = Vector3.zero;


				if (openTouch != null && IsClosed == true)
				{
					Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FridgeOpen, 0.8f);
					Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOff();
					Singleton<GuiJojulja>.Instance.heartButton.GetComponent<HeartButton>().buttonOff();
					Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOff();
				}

				if (OnFrigdeOpen != null)
					OnFrigdeOpen();
			}
		}
		else if (touch != null && touch.State == MTouchState.Release)
		{
			// Convert Mouse pos to local worldspace
			Vector3 currentPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
			touch = null;

			// Detect Tap
			if (tapTimer < 0.2f)
			{
				// A release under 0.2 seconds toggles the state. If the toggle opens the fridge,
				// it falls through to `OnFrigdeOpen` below.
				IsClosed = !IsClosed;
				if (IsClosed == true)
				{
					QuickClose();
					UserHasClosed = true;
				}
			}
			else
			{
				if (dragDir == 1)
				{
					// Only a slide drag can change the state here. Moving more than 0.03 units
					// toward +Z closes; any other slide leaves the fridge open.
					IsClosed = (currentPos - touchOrgPos).z > 0.03f;
				}

				if (IsClosed == true)
				{
					UserHasClosed = true;

					QuickClose();
					Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();
					Singleton<GuiJojulja>.Instance.heartButton.GetComponent<HeartButton>().buttonOn();
					Singleton<GuiJojulja>.Instance.recipeButton.GetComponent<RecipeUI>().buttonOn();
				}
			}

			if (IsClosed == false)
			{
				if (OnFrigdeOpen != null)
					OnFrigdeOpen();
			}
		}
		else if (fridgeSelected == true)
		{
			touch = null;
		}
	}

	/// <summary>
	/// Only sets the flag. `Update` then slides the fridge back to `closedZ` once no touch is held.
	/// </summary>
	public void DropedFood()
	{
		IsClosed = true;
	}

	public void LateUpdate()
	{
		// The same two counters are passed by reference through each spawner in child order, so
		// what one spawner leaves in them is what the next one starts from.
		int queue = EumsikJojulja.RenderBase;
		int TopQueue = EumsikJojulja.MaxRenderQueue;

		foreach (NangjangEumsikSpawner ns in GetComponentsInChildren<NangjangEumsikSpawner>())
		{
			ns.Render(ref queue, ref TopQueue);
		}
	}

	/// <summary>
	/// Ignored while a touch is already held. Otherwise it takes over the touch with the same setup
	/// as `OnTouch`, but starts in scroll mode.
	/// </summary>
	internal void TakeDrag(MTouch touch)
	{
		if (this.touch != null)
			return;

		this.touch = touch;
		touch.Used = true;

		// Convert Mouse pos to local worldspace
		touchOrgPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera);
		orgPos = trans.position;

		// Reset the Timer
		tapTimer = 0;
		prevTouchPos = touchOrgPos;
		scrollLastPos = Vector3.zero;
		dragDir = 0;
	}


	/// <summary>
	/// Dropping the touch makes `Update` switch to easing toward the rest position on the next
	/// frame.
	/// </summary>
	internal void LoseScrollTouch()
	{
		touch = null;
	}

	/// <summary>
	/// Two seconds after start, in the Sikdang scene only, opens the fridge if it is still closed.
	/// </summary>
	IEnumerator InitiallyOpen()
	{
		yield return new WaitForSeconds(2f);

		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			if (IsClosed == true)
			{
				QuickOpen();
			}
		}

		yield return null;
	}
}
