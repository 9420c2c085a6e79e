/*
 * A touch is taken through OnTouchPress or TakeTouch and marked with foodGo as UserData. OnTouch
 * only watches for its release, and Update moves the liquid while it is held.
 */
using System.Collections.Generic;
using UnityEngine;

// Drags a liquid in a tool: it follows the finger inside the tool until the touch is released; in the mould tool the
// released batter fills the jug.
public class LiquidDrag : MonoBehaviour
{
	private MTouch touch;

	private Transform trans;

	private LiquidFoodGameObject foodGo;

	/// <summary>
	/// This starts as the camera distance at Start, but the tool's GroundDepth replaces it when a
	/// tool exists.
	/// </summary>
	private float DepthToCamera;

	private Vector3 curDragPos;

	private void Start()
	{
		trans = base.transform;
		curDragPos = trans.position;
		foodGo = GetComponent<LiquidFoodGameObject>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
		if (Singleton<GiguJojulja>.Instance != null)
		{
			DepthToCamera = Singleton<GiguJojulja>.Instance.GroundDepth;
		}
	}

	private void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	public void OnTouch(List<MTouch> touches)
	{
		// Presses never arrive here; this only ends the touch already held.
		if (touch == null || touch.State != MTouchState.Release)
		{
			return;
		}
		ReleaseTouch();
	}

	public void OnTouchPress(MTouch touch, Collider collider)
	{
		// A press is refused while another touch is held, so a second finger cannot take the
		// liquid over.
		if (foodGo == null || foodGo.dragDisable || this.touch != null)
		{
			return;
		}
		this.touch = touch;
		touch.Used = true;
		touch.UserData = foodGo;
		curDragPos = trans.position;
	}

	public void TakeTouch(MTouch touch, bool connectToCenter = true)
	{
		if (touch == null)
		{
			return;
		}
		if (foodGo == null)
		{
			// foodGo is looked up here because TakeTouch can run before Start. Unlike
			// OnTouchPress, this path does not set Used.
			foodGo = GetComponent<LiquidFoodGameObject>();
		}
		if (foodGo == null || foodGo.dragDisable)
		{
			return;
		}
		this.touch = touch;
		touch.UserData = foodGo;
		curDragPos = base.transform.position;
	}

	public void ReleaseTouch(bool forget = false)
	{
		// With forget, the touch is handed back unused so other handlers can pick it up.
		if (touch != null && forget)
		{
			touch.UserData = null;
			touch.Used = false;
		}
		touch = null;
		if (foodGo == null)
		{
			return;
		}
		base.gameObject.layer = (Singleton<GiguJojulja>.Instance == null) ? 11 : 13;
		ZubGiMixture jug = Singleton<ZubGiMixture>.Instance;
		// Whenever a jug exists, every release, forgotten or not, passes the liquid's instance and
		// cooked colour to it and starts filling.
		if (jug != null)
		{
			jug.instance = foodGo.Instance;
			jug.UpdateColor(foodGo.Instance.GetColor());
			jug.StartFilling();
		}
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
		// The finger's point at the drag depth is offset by the mesh's bounds centre.
		Vector3 dragTarget = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera, Singleton<SunbanCamera>.Instance.getCam()) + foodGo.Instance.rootAABBCenter;
		if (Singleton<GiguJojulja>.Instance != null)
		{
			Vector2 toolPos = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
			Vector2 target = Maegae2.NewY(dragTarget);
			Vector2 v = target - toolPos;
			float magnitude = v.magnitude;
			float inRadius = Singleton<GiguJojulja>.Instance.toolRadius * 0.5f;
			if (magnitude > inRadius)
			{
				// The target is kept inside half the tool radius on the ground plane. With the
				// tool at (0,0), radius 0.4 and a target of (0.3,0.4), the length is 0.5, so the
				// target is pulled back 0.3 to (0.12,0.16).
				target -= v / magnitude * (magnitude - inRadius);
				dragTarget = new Vector3(target.x, dragTarget.y, target.y);
			}
		}
		curDragPos = Vector3.Lerp(curDragPos, dragTarget, Time.deltaTime * 20f);
		trans.position = curDragPos;
	}
}
