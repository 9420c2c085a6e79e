/*
 * Lets a fridge shelf item be pressed, dragged and dropped. A press on its collider claims the
 * touch, starts a LIMITED drag and runs a 0.2-second LongPress coroutine. Holding still, or moving
 * more than 1 unit sideways, switches the drag to FULL, and the item then follows the finger.
 * While the drag is LIMITED, mostly vertical movement hands the touch to NangJangJojulja.TakeDrag.
 * On release, the item becomes table food if dropped outside both the mouth and the fridge, or is
 * removed if the character accepts it at the mouth. Otherwise it eases back to its shelf slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NangjangDragable : MonoBehaviour
{
	private Collider col;

	[HideInInspector]
	public MTouch touch;

	private Vector3 prevPos;

	[HideInInspector]
	public Vector3 OrgPos;

	private Transform trans;

	private float tapTime;

	private NangJangJojulja NangJangJojulja;

	private int normalRenderQueue;

	private Transform originalParentTransform;

	private Vector3 orgTouchPos;

	private NangjangDragable.DragState dragState;

	private bool longPressing;

	private float prevDistanceToOrigin;

	private float DepthToCamera;

	private void Start()
	{
		this.col = base.GetComponent<Collider>();
		this.trans = base.transform;
		// Registered at the TouchWoosun.SHELVES_FOOD priority and removed in OnDestroy.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(this.OnTouch, TouchWoosun.SHELVES_FOOD);
		this.NangJangJojulja = NangJangJojulja.Instance;
		this.DepthToCamera = 1f;
		this.originalParentTransform = this.trans.parent;
	}

	private void OnDestroy()
	{
		// TouchSystem may already be gone when this object is destroyed.
		if (Singleton<TouchSystem>.Instance == null)
		{
			return;
		}
		// A new delegate for the same method and target compares equal to the one that was
		// registered, so this removes the original.
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(this.OnTouch);
	}

	private void OnTouch(List<MTouch> touches)
	{
		if (this.touch == null)
		{
			// New presses are ignored while the fridge is animating.
			if (this.NangJangJojulja.Animating())
			{
				return;
			}
			this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, this.TouchFilter, false);
			if (this.touch == null || this.longPressing)
			{
				return;
			}
			// When the spawner has a play button, the press is forwarded to
			// PlayAdsButton.OnRelease and the touch is not claimed.
			if (this.trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn != null)
			{
				this.trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn.GetComponent<PlayAdsButton>().OnRelease();
				this.touch = null;
				return;
			}
			this.touch.Used = true;
			this.touch.UserData = base.GetComponent<NangjangEumsik>();
			this.tapTime = Time.time;
			// The press point is taken on the world plane z = 0. Update and the long-press checks
			// measure movement from it.
			this.orgTouchPos = (this.prevPos = this.touch.ScreenPositionAtDepthOnPlane(0f));
			this.dragState = NangjangDragable.DragState.LIMITED;
			base.StartCoroutine("LongPress");
		}
		else if (this.touch.State == MTouchState.Release)
		{
			// Dropping does nothing while the table already holds 10 or more foods. The item
			// simply returns to its slot.
			if (Singleton<EumsikJojulja>.Instance.tableFood.Count < 10)
			{
				if (this.trans.parent.GetComponent<NangjangEumsikSpawner>().playBtn != null)
				{
					return;
				}
				if (this.TouchOutsideEatBoundFilter(this.touch) && this.TouchOutsideFridgeFilter(this.touch))
				{
					// A random direction with x in 0.2..1 and y in 0.5..1, scaled to length 10.
					// For example, (0.6, 0.8) becomes (6, 8).
					Vector2 initialVel = new Vector2(UnityEngine.Random.Range(0.2f, 1f), UnityEngine.Random.Range(0.5f, 1f));
					base.GetComponent<NangjangEumsik>().SpawnFood(null, initialVel.normalized * 10f);
					base.GetComponent<NangjangEumsik>().spawner.DeleteCurrentFoodd();
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else if (!this.TouchOutsideEatBoundFilter(this.touch) && !Singleton<JuingongJojulja>.Instance.WillIngoreFood(base.GetComponent<NangjangEumsik>().GetFoodInstance()))
				{
					base.GetComponent<NangjangEumsik>().spawner.DeleteCurrentFoodd();
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			// Runs on every release, whatever happened to the item.
			this.Release();
		}
		else if (this.touch.State == MTouchState.Hold && this.longPressing)
		{
			Vector3 touchPos = this.touch.ScreenPositionAtDepthOnPlane(0f);
			// During the long-press window, more than 0.5 units of vertical movement cancels the
			// long press.
			if (Mathf.Abs(touchPos.y - this.orgTouchPos.y) > 0.5f)
			{
				this.StopLongPress();
			}
			if (Mathf.Abs(touchPos.x - this.orgTouchPos.x) <= 1f || this.touch == null)
			{
				return;
			}
			// More than 1 unit of horizontal movement skips the wait and starts the full drag at
			// once.
			this.SetFullDrag();
			this.StopLongPress();
		}
	}

	private bool TouchInsideIngreFilter(MTouch touch)
	{
		Ray ray = touch.ToRay();
		RaycastHit hit;
		return Singleton<IngreController>.Instance.IngreArea.Raycast(ray, out hit, 1000f);
	}

	private bool TouchOutsideEatBoundFilter(MTouch touch)
	{
		Ray ray = touch.ToRay();
		RaycastHit hit;
		return !Singleton<JuingongLip>.Instance.InnerCollider.Raycast(ray, out hit, 1000f);
	}

	private bool TouchOutsideFridgeFilter(MTouch touch)
	{
		Ray ray = touch.ToRay();
		RaycastHit hit;
		return !Singleton<NangJangJojulja>.Instance.FridgeArea.Raycast(ray, out hit, 1000f);
	}

	private void Update()
	{
		if (this.touch != null)
		{
			Vector3 position = this.trans.transform.position;
			// The drag depth is measured from the camera. It is 0.2 closer inside the fridge area
			// and 0.05 farther outside it, plus the food's own FridgeFoodDragOffset.
			float depthOffset = -0.2f;
			if (this.TouchOutsideFridgeFilter(this.touch))
			{
				depthOffset = 0.05f;
			}
			Vector3 dragPos = this.touch.ScreenPositionAtDepthOnCameraPlane(this.DepthToCamera + depthOffset + base.GetComponent<NangjangEumsik>().GetFoodInstance().OriginBlueprint.FridgeFoodDragOffset);
			// Keeps the dragged item at y 0.28 or higher.
			dragPos.y = ((dragPos.y >= 0.28f) ? dragPos.y : 0.28f);
			if (this.dragState == NangjangDragable.DragState.LIMITED)
			{
				Vector3 moved = this.orgTouchPos - dragPos;
				// Hands the touch off when vertical movement is more than twice the horizontal.
				// For example, dx 0.1 and dy 0.3 give 20 < 30. The check runs every frame while
				// the drag is LIMITED, and the item does not move in that state.
				if (Mathf.Abs(moved.x * 200f) < Mathf.Abs(moved.y * 100f))
				{
					Singleton<NangJangJojulja>.Instance.TakeDrag(this.touch);
					return;
				}
			}
			if (this.dragState == NangjangDragable.DragState.FULL)
			{
				// At 60 fps the factor is 0.5, so the item covers half the remaining gap each
				// frame.
				this.trans.transform.position = Vector3.Lerp(position, dragPos, Time.deltaTime * 30f);
				Bounds bounds = Singleton<NangJangJojulja>.Instance.FridgeArea.bounds;
			}
		}
		else
		{
			// With no touch, the item eases back to its parent's origin, covering about a third of
			// the gap per frame at 60 fps.
			this.trans.transform.localPosition = Vector3.Lerp(this.trans.transform.localPosition, Vector3.zero, Time.deltaTime * 20f);
		}
	}

	private void SetUpDraging(MTouch touch)
	{
	}

	private void SetFullDrag()
	{
		this.SetUpDraging(this.touch);
		this.dragState = NangjangDragable.DragState.FULL;
	}

	public void Release()
	{
		if (this.touch == null)
		{
			return;
		}
		this.StopLongPress();
		// Clears the fridge selection that LongPress set.
		NangJangJojulja.Instance.fridgeSelected = false;
		this.touch = null;
	}

	private void StopLongPress()
	{
		base.StopCoroutine("LongPress");
		this.longPressing = false;
	}

	private bool TouchFilter(MTouch touch)
	{
		Ray ray = touch.ToRay();
		RaycastHit hit;
		return this.col.Raycast(ray, out hit, 1000f);
	}

	internal bool IsDraging()
	{
		// True only during a FULL drag. NangjangEumsik uses it to pick its render queue.
		return this.touch != null && this.dragState == NangjangDragable.DragState.FULL;
	}

	private IEnumerator LongPress()
	{
		// longPressing stays true after the wait ends, until StopLongPress runs.
		this.longPressing = true;
		yield return new WaitForSeconds(0.2f);
		// The touch must still be held after 0.2 seconds to become a full drag.
		if (this.touch != null && this.touch.State == MTouchState.Hold)
		{
			NangJangJojulja.Instance.fridgeSelected = true;
			this.dragState = NangjangDragable.DragState.FULL;
		}
		yield return null;
		yield break;
	}

	private enum DragState
	{
		LIMITED,
		FULL
	}
}
