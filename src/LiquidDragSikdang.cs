/*
 * OnTouch takes a free press that hits this object's collider, then waits for that touch's
 * release. Update eases the liquid towards the finger while held and towards foodGo.holder
 * otherwise, so holder must be set.
 */
using System.Collections.Generic;
using UnityEngine;

// Drags a restaurant liquid: it follows the finger; released at the mouth it is drunk, elsewhere it goes back to its holder.
public class LiquidDragSikdang : MonoBehaviour
{
	MTouch touch;
	LiquidFoodGameObjectSikdang foodGo;
	Collider col;
	float depthToCamera;

	void Start()
	{
		foodGo = GetComponent<LiquidFoodGameObjectSikdang>();
		col = GetComponent<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	public void TakeTouch(MTouch touch, bool connectToCenter = true)
	{
		this.touch = touch;
		touch.Used = true;
		touch.UserData = GetComponent<LiquidFoodGameObjectSikdang>();
		// The depth is fixed at pickup, so the liquid moves on a camera plane at its starting
		// distance.
		depthToCamera = (transform.position - Singleton<SunbanCamera>.Instance.getCam().transform.position).magnitude;
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			MTouch t = TouchSystem.FilterTouch(touches, MTouchState.Press, PressFilter, false);
			if (t != null)
				TakeTouch(t);
			return;
		}
		if (touch.State != MTouchState.Release)
			return;
		RaycastHit hit;
		JuingongLip lip = Singleton<JuingongLip>.Instance;
		// Only a release whose ray hits the lip's InnerCollider within 1000 units counts as
		// drinking.
		if (lip != null && lip.InnerCollider.Raycast(touch.ToRay(), out hit, 1000f))
		{
			Singleton<EumsikJojulja>.Instance.DestroyLiquidObject(foodGo.Instance);
			Destroy(gameObject);
		}
		// The touch is cleared either way, and Update then pulls an undrunk liquid back to its
		// holder.
		touch = null;
	}

	bool PressFilter(MTouch t)
	{
		RaycastHit hit;
		return col != null && col.Raycast(t.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000f);
	}

	void Update()
	{
		Vector3 target = (touch != null)
			? touch.ScreenPositionAtDepthOnCameraPlane(depthToCamera, Singleton<SunbanCamera>.Instance.getCam())
			: foodGo.holder.position;
		// A factor of deltaTime × 20 moves it about a third of the way each frame at 60 fps.
		transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 20f);
	}
}
