/*
 * Lets the player pick up and move a food object with a finger. OnTouchPress claims the first
 * touch (and a second one as pinchTouch) and makes the body kinematic. While a touch is held,
 * Update eases curDragPos toward the finger and clamps it, and a still hold off the tray runs
 * StartFoolDrag. OnTouch waits for the held touch to reach Release and then calls ReleaseTouch,
 * which hands the body back to physics and fires OnTouchReleased.
 */
using UnityEngine;
using System.Collections.Generic;
using Glaz3;

public class BreadFoodDrag : MonoBehaviour {
	public delegate void FoodDragDelegate();
	
	bool attachToCenter = true;
	
	MTouch touch;
	MTouch pinchTouch;
	MTouch foodTouch;

	/// <summary>
	/// Seconds since the current touch was taken; Update compares it with
	/// EumsikJojulja.LiftingDelay.
	/// </summary>
	float timeSinceTouch;

	Transform trans;
	
	EumsikMulchae foodGo;
	Collider col;
	Collider convxCol;
	Rigidbody rb;
	int attachFrames;
	
	[HideInInspector]
	public bool ignoreAttaching;
	
	EumsikJojulja EumsikJojulja;

	float currentLiftOffset;

	EumsikGakChae firstTouchFoodInstance;

	Vector3 firstTouchPos;

	bool waitingTouch;
	public Vector3 curDragPos;

	float touchToPinchBaseDistance;
	
	float DepthToCamera;
	float toolGroundDepth;

	bool ignoreLifting;

	Vector3 longPressStackPos;
	float longPressTime;
	bool longPressing;

	/// <summary>
	/// True while the body is left to physics (after a release, or from quickInit) and false while
	/// a finger holds it.
	/// </summary>
	public bool isDragging;
	public bool cutted;
	public bool isToolFoodDraging;

	public MTouch Touch {
		get {
			return touch;
		}
		set {
			touch = value;
		}
	}

	void Start () {
		trans = transform;
		curDragPos = trans.position;
		
		col = GetComponent<BoxCollider> ();
		convxCol = GetComponent<SphereCollider> ();
		
		foodGo = GetComponent<EumsikMulchae> ();
		
		rb = GetComponent<Rigidbody> ();
		EumsikJojulja = EumsikJojulja.Instance;

		longPressTime = 0;

		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
		// The camera distance is only a fallback: when a GiguJojulja exists, its GroundDepth
		// replaces it.
		DepthToCamera = (trans.position - GameCamera.Instance.transform.position).magnitude;
		if (GiguJojulja.Instance != null){
			float groundDepth = GiguJojulja.Instance.GroundDepth;
			DepthToCamera = groundDepth;
		}

		// In the Sikdang scene the body may not move along X.
		if (SceneLoader.Instance.currentScene == SceneLoader.SceneList.Sikdang)
			rb.constraints = RigidbodyConstraints.FreezePositionX;
		rb.isKinematic = true;
		
		isDragging = false;
		
		// A quickInit food starts out under physics, as if it had just been released.
		if (foodGo.quickInit){
			rb.isKinematic = false;
			isDragging = true;
		}else{
			rb.isKinematic = true;
			isDragging = false;
		}
	}

	/// <summary>
	/// Reacts only when this object holds a touch that has reached Release; any other touch state
	/// leaves it alone.
	/// </summary>
	public void OnTouch(List<MTouch> touches) {
		if (touch == null || touch.State != MTouchState.Release) {
			return;
		}
		
		ignoreAttaching = false;
		StopAttaching();
		
		ReleaseTouch();
	}
	
	
	public FoodDragDelegate OnTouchReleased;
	public void OnTouchPress(MTouch touch, Collider collider)
	{
		if(foodGo == null)
			return;

		// The first touch becomes the primary drag touch; a second one is taken as the pinch
		// touch, and any further touch is ignored.
		if (this.touch == null) {
			EumsikGakChae newFood = foodGo.FindFoodInstanceForCollider(collider);
			
			this.touch = touch;
			timeSinceTouch = 0;
			touch.Used = true;
			touch.UserData = GetComponent<EumsikMulchae>();

			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(0);
			Vector3 foodCenter = (Vector3)newFood.GetColliderPos();
			Vector3 touchCenter = Maegae3.New(firstTouchPos, foodCenter.z);

			EumsikGakChae topmostInstance = foodGo.FindFoodInstanceForCollider(collider);
			
			rb.isKinematic = true;
			rb.detectCollisions = true;
			
			isDragging = false;
			
			curDragPos = trans.position;
		} else {
			if (pinchTouch != null)
				return;
			
			Vector3 firstPos = this.touch.ScreenPositionAtDepthOnPlane(0);
			pinchTouch = touch;
			pinchTouch.Used = true;
			
			// The pinch baseline is the screen-plane distance between the primary touch and the
			// new touch, measured at GroundDepth when a GiguJojulja exists.
			touchToPinchBaseDistance = Vector2.Distance(firstPos, touch.ScreenPositionAtDepthOnPlane(GiguJojulja.Instance != null ? GiguJojulja.Instance.GroundDepth : 0f));
		}

		if (OnTouchPressed != null){
			OnTouchPressed();
		}
	}
	
	public FoodDragDelegate OnTouchPressed;
	
	public bool Dragging() {
		return touch != null;
	}
	
	void Update () {
		if (touch != null) {
			float timeBefore = timeSinceTouch;
			timeSinceTouch += Time.deltaTime;
			
			// Both tests together pick out the one frame where the timer crosses the delay, so the
			// pop runs once. For example, with a delay of 0.5 and 0.48 before the frame and 0.51
			// after, it fires; on the next frame 0.51 is already past 0.5.
			if(timeBefore <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay){
				Vector3 currentTouchPos = touch.ScreenPositionAtDepthOnPlane(0);

				currentLiftOffset = 0;

				firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(currentTouchPos);

				foodGo.SelectPop();
			}
			
			Vector3 worldTouch;
			
			worldTouch = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera, SunbanCamera.Instance.getCam());
			// Shifts the projected point by the root AABB center of the food.
			worldTouch += foodGo.Instance.rootAABBCenter;

			// For tool food dragging, the target is the touch on the tool's horizontal plane,
			// raised by 0.03.
			if (isToolFoodDraging) {
				worldTouch = touch.ScreenPositionAtCPosOnPlaneY(GiguJojulja.Instance.tool.position) + new Vector3(0, 0.03f, 0);
			}
			
			// Without a GiguJojulja the food follows the finger freely. A lerp factor of
			// deltaTime*20 closes about a third of the gap per frame at 60 fps.
			if (GiguJojulja.Instance == null) {
				//A free standing food for dragging
				
				curDragPos = Vector3.Lerp(curDragPos, worldTouch, Time.deltaTime*20);
				
				// Keeps the free food at height 0.25 or above and its z between -0.5 and 0.05.
				if(curDragPos.y < 0.25f)
					curDragPos.y = 0.25f;
				
				if(curDragPos.z < -0.5f)
					curDragPos.z = -0.5f;
				
				if(curDragPos.z > 0.05f)
					curDragPos.z = 0.05f;

				
				// Returning here skips the circular clamp and the long-press check.
				return;
			}
			
			//circular clamping
			
			Vector2 toolPosition = Maegae2.NewY(GiguJojulja.Instance.tool.position);
			Vector2 currentTouch = Maegae2.NewY(worldTouch);
			
			// The 2D y of these vectors is written back into world z below, so the clamp works in
			// the horizontal plane around the tool.
			Vector2 touchToTool = currentTouch - toolPosition;
			
			float toolRadius = GiguJojulja.Instance.toolRadius;
			
			float distance = touchToTool.magnitude;
			
			// The allowed circle is half the tool radius. With a toolRadius of 0.4 the range is
			// 0.2, and a touch 0.5 away is pulled back by 0.3 along its direction.
			float range = toolRadius * 0.5f;
			
			
			//distance가 교주 원 반지름보다 길아졌을 경우
			//반지름과 distance 의 차이만큼 빼준다.
			if (distance > range) {
				
				Vector2 movementDirection = (touchToTool / distance);
				
				Vector2 movement = movementDirection * (distance - range);
				
				currentTouch -= movement;
				
				worldTouch = new Vector3(currentTouch.x, worldTouch.y, currentTouch.y);
			}
			
			curDragPos = Vector3.Lerp(curDragPos, worldTouch, Time.deltaTime*20);
			
			
			// long press 시 접시위로 올라오도록...
			
			RaycastHit hit;

			// Counts a hold only while curDragPos moved less than 0.005 since the last frame and
			// the touch ray misses the tray collider; any larger move resets the timer.
			if ((longPressStackPos - curDragPos).magnitude < 0.005f && !longPressing
			    && !SunbanJojulja.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f)) {
				longPressTime += Time.deltaTime;
				// After more than one second of holding, the long press starts once; longPressing
				// stays true until ReleaseTouch.
				if (longPressTime > 1f) {
					longPressing = true;
					StartFoolDrag();
				}
			} else {
				longPressTime = 0;
			}

			longPressStackPos = curDragPos;
		}
	}
	
	void OnPinch()
	{
		ignoreAttaching = true;
	}

	/// <summary>
	/// Takes over a touch that came from elsewhere and marks it as owned by this food.
	/// </summary>
	public void TakeTouch(MTouch touch, bool connectToCenter = true){
		if(touch == null)
			return;
		
		this.touch = touch;
		timeSinceTouch = 0;
		
		if(foodGo == null)
			foodGo = GetComponent<EumsikMulchae>();
		
		if(foodGo == null)
			return;
		
		firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(0));
		
		waitingTouch = true;
		
		attachToCenter = connectToCenter;

		touch.UserData = foodGo;
		
		// With connectToCenter false, records the touch's ground-depth position and turns on
		// ignoreLifting.
		if (connectToCenter)
			return;
		
		firstTouchPos = touch.ScreenPositionAtDepthOnPlane(GiguJojulja.Instance.GroundDepth);
		ignoreLifting = true;
	}

	/// <summary>
	/// Ends the drag. With forget true, the touch is also marked unused and its UserData cleared.
	/// </summary>
	public void ReleaseTouch(bool forget = false) {
		if(GiguJojulja.Instance != null){
			isToolFoodDraging = true;}


		
		if(foodGo == null)
			return;

		RaycastHit hit;
			
		// In Sikdang, dropping the food where the touch ray hits the JuingongLip inner collider
		// destroys it unless JuingongJojulja ignores it. The reset below still runs afterwards.
		if (touch != null && JuingongLip.Instance.InnerCollider.Raycast(touch.ToRay(),out hit,1000f)
			&& SceneLoader.Instance.currentScene == SceneLoader.SceneList.Sikdang && !JuingongJojulja.Instance.WillIngoreFood(foodGo.Instance)) {
			EumsikJojulja.Instance.DestroyFoodGameObject(foodGo);
		}
		
		if(touch != null && forget){
			touch.UserData = null;
			touch.Used = false;
		}
			
		touch = null;
		pinchTouch = null;
		
		firstTouchFoodInstance = null;
		longPressing = false;
		ignoreLifting = false;
		rb.detectCollisions = true;
		// Returns the body to physics and clears the tray selection group.
		rb.isKinematic = false;
		
		isDragging = true;
		SunbanJojulja.Instance.selFgoGrp.Clear();
		
		// Layer 13 is used when a GiguJojulja exists, layer 11 otherwise.
		if (GiguJojulja.Instance != null){
			gameObject.layer = 13;

		}else{
			gameObject.layer = 11;}


		
		if(OnTouchReleased != null){
			OnTouchReleased();}
	}
	
	
	/// <summary>
	/// True only when both the primary touch and the pinch touch are held.
	/// </summary>
	public bool HasAllTouches() {
		if (touch == null)
			return false;
		
		return pinchTouch != null;
	}
	
	void StopAttaching() {
		attachFrames = 0;
	}

	/// <summary>
	/// Opens the tray if it is closed and refreshes its buttons. Then it presses every table food
	/// with this touch and this object's box collider, and adds each food to selFgoGrp once.
	/// </summary>
	public void StartFoolDrag(){
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FoodLongPress,0.3f);

		if (Singleton<SunbanJojulja>.Instance.IsClosed) {
			Singleton<SunbanJojulja>.Instance.Open();
			
			Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
			Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
			if(GlazingController.Instance != null)
			Singleton<GuiJojulja>.Instance.glazingButton.GetComponent<ShareButton>().ChangeButton();
		}


		isToolFoodDraging = false;

		// A food with no touch of its own takes this touch as its primary; one already holding a
		// touch takes it as its pinch touch.
		foreach (EumsikGakChae food in EumsikJojulja.tableFood) {
			food.Object.drag.isToolFoodDraging = false;

			food.Object.drag.OnTouchPress(touch, col);
			if (!Singleton<SunbanJojulja>.Instance.selFgoGrp.Contains(food.Object))
				Singleton<SunbanJojulja>.Instance.selFgoGrp.Add(food.Object);
		}
	}
	
	
}
