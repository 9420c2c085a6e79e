/*
 * Drives touch dragging of one food object. It registers with the touch system at FOOD priority
 * and claims a press through OnTouchPress or TakeTouch. While a touch is held, Update eases
 * curDragPos toward the touch point, and the sibling EumsikMulchae copies that into the transform
 * in FixedUpdate while isDragging is false. A second press becomes the pinch touch. On release,
 * OnTouch calls ReleaseTouch, which can snap the object into a controller slot, hands it back to
 * the Rigidbody and picks its layer. Holding still for over a second away from the tray starts a
 * group drag of every table food.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EumsikKkulGi : MonoBehaviour
{
	public delegate void FoodDragDelegate();

	/// <summary>
	/// Primary finger. Non-null means this object is held, which is all that Dragging reports.
	/// </summary>
	private MTouch touch;

	/// <summary>
	/// Second finger taken while the primary is held. HasAllTouches is true only when both are set.
	/// </summary>
	private MTouch pinchTouch;

	private MTouch foodTouch;

	/// <summary>
	/// Seconds since the primary touch was claimed; Update compares it with LiftingDelay so the
	/// lift fires once per touch.
	/// </summary>
	private float timeSinceTouch;

	private Transform trans;

	private EumsikMulchae foodGo;

	private Collider col;

	private Collider convxCol;

	private Rigidbody rb;

	private int attachFrames;

	[HideInInspector]
	public bool ignoreAttaching;

	private bool attachToCenter = true;

	private EumsikJojulja EumsikJojulja;

	private float currentLiftOffset;

	private EumsikGakChae firstTouchFoodInstance;

	private Vector3 firstTouchPos;

	private bool waitingTouch;

	private bool ignoreLifting;

	/// <summary>
	/// Smoothed drag target. EumsikMulchae.FixedUpdate moves the transform toward it whenever
	/// isDragging is false.
	/// </summary>
	public Vector3 curDragPos;

	private float touchToPinchBaseDistance;

	/// <summary>
	/// Distance from the camera at which the touch is projected. Start replaces it with the ground
	/// depth when GiguJojulja exists.
	/// </summary>
	private float DepthToCamera;

	private float toolGroundDepth;

	/// <summary>
	/// curDragPos from the previous Update, used to detect that the finger is holding still.
	/// </summary>
	private Vector3 longPressStackPos = default(Vector3);

	/// <summary>
	/// Seconds of near-stillness; once this passes 1, StartFoolDrag runs.
	/// </summary>
	private float longPressTime;

	/// <summary>
	/// Latches after a long press so it fires once per touch. ReleaseTouch clears it.
	/// </summary>
	private bool longPressing;

	/// <summary>
	/// True while the Rigidbody moves the object and EumsikMulchae skips its position update. It is
	/// false while a touch holds the body kinematic.
	/// </summary>
	public bool isDragging;

	public bool cutted;

	/// <summary>
	/// When true, Update projects the touch onto a horizontal plane at the tool's position instead
	/// of at camera depth.
	/// </summary>
	public bool isToolFoodDraging;

	public MTouch Touch
	{
		get
		{
			return touch;
		}
		set
		{
			touch = value;
		}
	}

	public FoodDragDelegate OnTouchReleased;

	public FoodDragDelegate OnTouchPressed;

	private void Start()
	{
		trans = base.transform;
		curDragPos = trans.position;
		col = GetComponent<BoxCollider>();
		convxCol = GetComponent<SphereCollider>();
		foodGo = GetComponent<EumsikMulchae>();
		rb = GetComponent<Rigidbody>();
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		longPressTime = 0f;
		// Registering here means OnTouch runs on every touch frame, so a release is noticed even
		// for touches claimed through TakeTouch.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
		// By default the depth is the current distance to the game camera. GiguJojulja's ground
		// depth overrides it below.
		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
		if (Singleton<GiguJojulja>.Instance != null)
		{
			DepthToCamera = Singleton<GiguJojulja>.Instance.GroundDepth;
		}
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			rb.constraints = RigidbodyConstraints.FreezePositionX;
		}
		// Objects created with quickInit start non-kinematic with isDragging true, so physics
		// moves them at once. Other objects stay kinematic until released.
		rb.isKinematic = true;
		isDragging = false;
		if (foodGo.quickInit)
		{
			rb.isKinematic = false;
			isDragging = true;
		}
		else
		{
			rb.isKinematic = true;
			isDragging = false;
		}
	}

	/// <summary>
	/// Acts only when the held touch has reached Release. With no held touch, or any other state,
	/// it returns; otherwise it re-enables attaching and releases the object.
	/// </summary>
	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null || touch.State != MTouchState.Release)
		{
			return;
		}
		ignoreAttaching = false;
		StopAttaching();
		ReleaseTouch();
	}

	/// <summary>
	/// The first press claims the touch, marks it Used, stores this food as UserData and makes the
	/// body kinematic. Clearing isDragging lets EumsikMulchae follow curDragPos, which is seeded at
	/// the current position so nothing jumps. A press while held becomes pinchTouch, and a third
	/// press is ignored. OnTouchPressed fires for the first and second press.
	/// </summary>
	public void OnTouchPress(MTouch touch, Collider collider)
	{
		if (foodGo == null)
		{
			return;
		}
		if (this.touch == null)
		{
			EumsikGakChae eumsikGakChae = foodGo.FindFoodInstanceForCollider(collider);
			this.touch = touch;
			timeSinceTouch = 0f;
			touch.Used = true;
			touch.UserData = GetComponent<EumsikMulchae>();
			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(0f);
			Vector3 colliderPos = (Vector3)eumsikGakChae.GetColliderPos();
			Vector3 touchAtFoodDepth = Maegae3.New(firstTouchPos, colliderPos.z);
			foodGo.FindFoodInstanceForCollider(collider);
			if (rb != null)
			{
				rb.isKinematic = true;
				rb.detectCollisions = true;
			}
			isDragging = false;
			curDragPos = trans.position;
		}
		else
		{
			if (pinchTouch != null)
			{
				return;
			}
			Vector3 firstFingerPos = this.touch.ScreenPositionAtDepthOnPlane(0f);
			pinchTouch = touch;
			pinchTouch.Used = true;
			// Base pinch distance uses only x and y: the first finger at depth 0 and the second at
			// the ground depth, or at 0 without GiguJojulja.
			touchToPinchBaseDistance = Vector2.Distance(firstFingerPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.GroundDepth : 0f));
		}
		if (this.OnTouchPressed != null)
		{
			this.OnTouchPressed();
		}
	}

	public bool Dragging()
	{
		return touch != null;
	}

	private void Update()
	{
		if (touch == null)
		{
			return;
		}
		if (Singleton<GiguJojulja>.Instance != null && !Singleton<GiguJojulja>.Instance.AllowFoodDrag)
		{
			return;
		}
		// The lift fires only on the frame where the timer crosses LiftingDelay. Example with a
		// delay of 0.2: the previous value 0.19 and the new value 0.21 fire it; on the next frame
		// the previous value is 0.21, so it does not repeat.
		float prevTimeSinceTouch = timeSinceTouch;
		timeSinceTouch += Time.deltaTime;
		if (prevTimeSinceTouch <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay)
		{
			Vector3 position = touch.ScreenPositionAtDepthOnPlane(0f);
			currentLiftOffset = 0f;
			firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(position);
			foodGo.SelectPop();
		}
		// The target is the touch projected at DepthToCamera through the SunbanCamera camera,
		// offset by the food's root AABB center.
		Vector3 dragTarget = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera, Singleton<SunbanCamera>.Instance.getCam()) + foodGo.Instance.rootAABBCenter;
		if (isToolFoodDraging)
		{
			dragTarget = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position);
		}
		// Without GiguJojulja the drag eases at rate 20 per second and is clamped to y ≥ 0.25 and
		// -0.5 ≤ z ≤ 0.05. The long-press check is skipped.
		if (Singleton<GiguJojulja>.Instance == null)
		{
			curDragPos = Vector3.Lerp(curDragPos, dragTarget, Time.deltaTime * 20f);
			if (curDragPos.y < 0.25f)
			{
				curDragPos.y = 0.25f;
			}
			if (curDragPos.z < -0.5f)
			{
				curDragPos.z = -0.5f;
			}
			if (curDragPos.z > 0.05f)
			{
				curDragPos.z = 0.05f;
			}
			return;
		}
		Vector2 toolPos = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
		Vector2 target = Maegae2.NewY(dragTarget);
		Vector2 v = target - toolPos;
		float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;
		float magnitude = v.magnitude;
		float inRadius = toolRadius * 0.5f;
		if (magnitude > inRadius)
		{
			Vector2 overshoot = v / magnitude * (magnitude - inRadius);
			target -= overshoot;
			dragTarget = new Vector3(target.x, dragTarget.y, target.y);
		}
		// Lerp factor deltaTime·20: at 60 fps each frame covers about a third of the remaining
		// distance.
		curDragPos = Vector3.Lerp(curDragPos, dragTarget, Time.deltaTime * 20f);
		// Stillness counts only if curDragPos moved less than 0.005 since the last frame, no long
		// press is active and the touch ray misses the tray collider within 1000 units. Any
		// movement or a tray hit resets the timer.
		if ((longPressStackPos - curDragPos).magnitude < 0.005f && !longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out var _, 1000f))
		{
			longPressTime += Time.deltaTime;
			if (longPressTime > 1f)
			{
				longPressing = true;
				StartFoolDrag();
			}
		}
		else
		{
			longPressTime = 0f;
		}
		longPressStackPos = curDragPos;
	}

	private void OnPinch()
	{
		ignoreAttaching = true;
	}

	/// <summary>
	/// Hands over an existing touch without OnTouchPress; a null touch is ignored. It fetches
	/// EumsikMulchae if not cached. With connectToCenter false it needs GiguJojulja, records the
	/// touch at ground depth and switches Update to the tool-plane projection.
	/// </summary>
	public void TakeTouch(MTouch touch, bool connectToCenter = true)
	{
		if (touch != null)
		{
			this.touch = touch;
			timeSinceTouch = 0f;
			if (foodGo == null)
			{
				foodGo = GetComponent<EumsikMulchae>();
			}
			if (foodGo != null)
			{
				firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(0f));
				waitingTouch = true;
				attachToCenter = connectToCenter;
				touch.UserData = foodGo;
				if (!connectToCenter)
				{
					firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
					ignoreLifting = true;
					isToolFoodDraging = true;
				}
			}
		}
	}

	/// <summary>
	/// Runs in this order: slot snapping, the eat check, clearing touch state, restoring physics,
	/// choosing the layer, then OnTouchReleased. In each slot block, chocoIdx values 1 to 4 choose
	/// slots A to D. The object is placed 0.03 above the slot, parented to it and given the
	/// blueprint's release rotation; any other chocoIdx leaves the transform as it is.
	/// </summary>
	public void ReleaseTouch(bool forget = false)
	{
		if (Singleton<GiguJojulja>.Instance != null)
		{
			if (Singleton<TopingDomaJojulja>.Instance != null)
			{
				int chocoIdx = trans.GetComponent<EumsikMulchae>().Instance.chocoIdx;
				Vector3 localScale = trans.localScale;
				switch (chocoIdx)
				{
				case 1:
					trans.position = Singleton<TopingDomaJojulja>.Instance.SlotA.transform.position + new Vector3(0f, 0.03f, 0f);
					trans.SetParent(Singleton<TopingDomaJojulja>.Instance.SlotA.transform);
					trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
					break;
				case 2:
					trans.position = Singleton<TopingDomaJojulja>.Instance.SlotB.transform.position + new Vector3(0f, 0.03f, 0f);
					trans.SetParent(Singleton<TopingDomaJojulja>.Instance.SlotB.transform);
					trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
					break;
				case 3:
					trans.position = Singleton<TopingDomaJojulja>.Instance.SlotC.transform.position + new Vector3(0f, 0.03f, 0f);
					trans.SetParent(Singleton<TopingDomaJojulja>.Instance.SlotC.transform);
					trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
					break;
				case 4:
					trans.position = Singleton<TopingDomaJojulja>.Instance.SlotD.transform.position + new Vector3(0f, 0.03f, 0f);
					trans.SetParent(Singleton<TopingDomaJojulja>.Instance.SlotD.transform);
					trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
					break;
				}
			}
			isToolFoodDraging = true;
		}
		if (Singleton<GiguJojulja>.Instance != null && Singleton<PackageJojulja>.Instance != null)
		{
			switch (trans.GetComponent<EumsikMulchae>().Instance.chocoIdx)
			{
			case 1:
				trans.position = Singleton<PackageJojulja>.Instance.SlotA.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<PackageJojulja>.Instance.SlotA.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 2:
				trans.position = Singleton<PackageJojulja>.Instance.SlotB.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<PackageJojulja>.Instance.SlotB.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 3:
				trans.position = Singleton<PackageJojulja>.Instance.SlotC.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<PackageJojulja>.Instance.SlotC.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 4:
				trans.position = Singleton<PackageJojulja>.Instance.SlotD.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<PackageJojulja>.Instance.SlotD.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			}
			// Package and DecoDish snapping also set a uniform local scale of 13.3.
			trans.localScale = new Vector3(13.3f, 13.3f, 13.3f);
			isToolFoodDraging = true;
		}
		if (Singleton<GiguJojulja>.Instance != null && Singleton<DecoDishJojulja>.Instance != null)
		{
			switch (trans.GetComponent<EumsikMulchae>().Instance.chocoIdx)
			{
			case 1:
				trans.position = Singleton<DecoDishJojulja>.Instance.SlotA.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotA.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 2:
				trans.position = Singleton<DecoDishJojulja>.Instance.SlotB.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotB.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 3:
				trans.position = Singleton<DecoDishJojulja>.Instance.SlotC.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotC.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			case 4:
				trans.position = Singleton<DecoDishJojulja>.Instance.SlotD.transform.position + new Vector3(0f, 0.03f, 0f);
				trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotD.transform);
				trans.localRotation = Quaternion.Euler(trans.GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
				break;
			}
			trans.localScale = new Vector3(13.3f, 13.3f, 13.3f);
			isToolFoodDraging = true;
		}
		if (foodGo == null)
		{
			return;
		}
		// In the Sikdang scene, a release whose ray hits JuingongLip's inner collider destroys
		// this food, unless JuingongJojulja ignores it. The rest of the method still runs.
		if (touch != null && Singleton<JuingongLip>.Instance.InnerCollider.Raycast(touch.ToRay(), out var _, 1000f) && Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang && !Singleton<JuingongJojulja>.Instance.WillIngoreFood(foodGo.Instance))
		{
			Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(foodGo);
		}
		// With forget, the touch is returned unclaimed: UserData is cleared and Used is reset, so
		// another handler can take it.
		if (touch != null && forget)
		{
			touch.UserData = null;
			touch.Used = false;
		}
		touch = null;
		pinchTouch = null;
		firstTouchFoodInstance = null;
		longPressing = false;
		ignoreLifting = false;
		// The body goes non-kinematic and isDragging becomes true, so physics moves the object and
		// EumsikMulchae stops overriding its position.
		if (rb != null)
		{
			rb.detectCollisions = true;
			rb.isKinematic = false;
		}
		isDragging = true;
		// Empties the group selection built by StartFoolDrag.
		Singleton<SunbanJojulja>.Instance.selFgoGrp.Clear();
		// The layer depends on which controllers exist. In the tool case without DecoDish or
		// TopingDoma, the first child gets the same layer.
		if (Singleton<GiguJojulja>.Instance == null)
		{
			base.gameObject.layer = 11;
		}
		else if (Singleton<DecoDishJojulja>.Instance != null || Singleton<TopingDomaJojulja>.Instance != null)
		{
			base.gameObject.layer = 15;
		}
		else
		{
			base.gameObject.layer = 13;
			if (base.transform.childCount != 0)
			{
				base.transform.GetChild(0).gameObject.layer = 13;
			}
		}
		if (this.OnTouchReleased != null)
		{
			this.OnTouchReleased();
		}
	}

	public bool HasAllTouches()
	{
		if (touch != null)
		{
			return pinchTouch != null;
		}
		return false;
	}

	private void StopAttaching()
	{
		attachFrames = 0;
	}

	/// <summary>
	/// Does nothing while MeltingJojulja exists. It plays the long-press sound and opens the tray
	/// if it is closed. It then presses this touch onto every table food with this object's box
	/// collider. Each food takes the touch as its primary, or as its pinch if it already holds one,
	/// per OnTouchPress. Every food is added to selFgoGrp without duplicates.
	/// </summary>
	public void StartFoolDrag()
	{
		if (Singleton<MeltingJojulja>.Instance != null)
		{
			return;
		}
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FoodLongPress, 0.3f, -1f);
		if (Singleton<SunbanJojulja>.Instance.IsClosed)
		{
			Singleton<SunbanJojulja>.Instance.Open();
			Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
			Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
		}
		isToolFoodDraging = false;
		foreach (EumsikGakChae item in EumsikJojulja.tableFood)
		{
			item.Object.drag.isToolFoodDraging = false;
			item.Object.drag.OnTouchPress(touch, col);
			if (!Singleton<SunbanJojulja>.Instance.selFgoGrp.Contains(item.Object))
			{
				Singleton<SunbanJojulja>.Instance.selFgoGrp.Add(item.Object);
			}
		}
	}
}
