/*
 * Base for a collider-backed GUI button. On Start it registers OnTouch with the TouchSystem at GUI
 * priority. It claims a press whose ray hits its collider and keeps that touch in the touch field,
 * so only one touch is tracked at a time. When that touch is released still over the collider, it
 * calls the virtual OnRelease, which subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButton : MonoBehaviour
{
	protected MTouch touch;
	protected Collider col;
	/// <summary>
	/// While true, OnTouch returns at once: no new press is claimed and a held touch is never
	/// released or cleared.
	/// </summary>
	protected bool LockTouch;
	public bool AllowDragOut;
	/// <summary>
	/// Screen position of the claimed press at depth 0, recorded for subclasses; this class does
	/// not read it.
	/// </summary>
	protected Vector3 orgTouchPos;
	
	void Start()
	{
		col = GetComponent<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}
	
	void OnDestroy()
	{
		// Unregistering is skipped when the TouchSystem instance is already null, as during
		// teardown.
		if( Singleton<TouchSystem>.Instance == null )
			return;
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
	public void OnTouch(List<MTouch> touches)
	{
		if (LockTouch)
			return;
		
		if( touch == null)
		{
			// press 된 touch 가 있는가
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch == null)
				return;

			touch.Used = true;
			orgTouchPos = touch.ScreenPositionAtDepthOnPlane(0);
		}
		else if (touch.State == MTouchState.Release)
		{
			// OnRelease fires only if the finger is still over the collider, so dragging off
			// cancels the click; the touch is dropped either way.
			if( TouchFilter(touch) ) 
			{
				OnRelease();
			}
			touch = null;
		}
	}
	
	protected virtual void OnRelease()
	{

	}
	
	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		// Casts the touch ray from the SunbanCamera against this collider alone, out to 1000
		// units.
		return col.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000);
	}
}
