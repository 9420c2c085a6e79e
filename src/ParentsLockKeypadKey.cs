/*
 * Makes one keypad button. It registers with TouchSystem at GUI priority. On a new press whose ray
 * from the GUI camera hits its collider, it raises exactly one event: backspace, OK or close,
 * checked in that order through isDelBtn, isOkBtn and isCloseBtn, or else OnKeyTouched with
 * keyValue. The claimed touch is held until it is released, so a held finger fires only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParentsLockKeypadKey : MonoBehaviour {

	public delegate void ParentsLockKeypadKeyHandler(int keyValue);
	public event ParentsLockKeypadKeyHandler OnKeyTouched;
	
	public delegate void ParentsLockDateBackspaceHandler();
	public event ParentsLockDateBackspaceHandler OnBackspacePressed;
	
	public delegate void ParentsLockOkHandler();
	public event ParentsLockOkHandler OnOkPressed;
	
	public delegate void ParentsLockCloseHandler();
	public event ParentsLockCloseHandler OnClosePressed;


    public int keyValue;
	public bool isDelBtn;
	public bool isOkBtn;
	public bool isCloseBtn;
	
	protected MTouch touch;
	
	private Collider col;
	
	public void Start()
	{
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);		
		col = GetComponentInChildren<Collider>();
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null) {
			touch = TouchSystem.FilterTouch (MTouchState.Press, TouchFilter, false);
			if (touch != null) {  // found that press
				if(isDelBtn)
				{
					if(OnBackspacePressed != null)
						OnBackspacePressed();
				}
				else if(isOkBtn)
				{
					if(OnOkPressed != null)
						OnOkPressed();
				}
				else if(isCloseBtn)
				{
					if(OnClosePressed != null)
						OnClosePressed();
				}				
				else
				{
					if(OnKeyTouched != null)
						OnKeyTouched(keyValue);
				}
			}
		} else {
			if ( touch.State == MTouchState.Release ) {
				touch = null;
			}
		}
	}

	/// <summary>
	/// Accepts a touch only when its ray from the GUI camera hits this key's collider within 1000
	/// units.
	/// </summary>
	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay (Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
	}
}
