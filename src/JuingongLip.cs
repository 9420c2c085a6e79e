/*
 * Tracks touches that bring food onto the character's mouth and hands them to the JuingongJojulja
 * singleton. OnTouch, registered at LAST priority with TouchSystem, adopts holding touches whose
 * ray hits InnerCollider. When a touch is released it is fed to Eat or EatLqd, and a touch that
 * leaves OuterCollider while held is dropped. The getters report what the first tracked touch
 * carries, which Update in JuingongJojulja polls each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class JuingongLip : Singleton<JuingongLip> {

	public Collider InnerCollider;
	public Collider OuterCollider;
	
	private Transform trans;
		
	private JuingongJojulja cc;
	
	public Transform mouth;
	
	/// <summary>
	/// Touches currently held over the mouth, in the order they were adopted; only the first is
	/// reported by the getters.
	/// </summary>
	private List<MTouch> foodTouches;
	
	private MTouch touch = null;
	
	// Use this for initialization
	void Start()
	{
		touch = null;		
		trans = transform;
	
		// The delegate is removed in OnDestroy.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
		
		foodTouches = new List< MTouch > ();
		
		cc = Singleton<JuingongJojulja>.Instance;
	}

	void OnDestroy()
	{
		// Skips removal when TouchSystem no longer exists.
		if( Singleton<TouchSystem>.Instance == null ) return;
		
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
			
	public void OnTouch(List< MTouch > touches) {		
        foreach (MTouch touch in touches)
        {
            // Cup touches are shifted up by a seventh of screen height before any raycast; on a
            // 1920-pixel-tall screen that is 274 pixels, by integer division.
            JubangTableCup cup = touch.UserData as JubangTableCup;
            if (cup != null)
            {
                touch.Position += new Vector2 (0, Screen.height / 7);
            }
        }
		
		// Adopts a holding touch only if its ray hits the inner mouth collider.
		MTouch touchFood = TouchSystem.FilterTouch(MTouchState.Hold, TouchFilter, true);
		if( touchFood != null ) {							
			foodTouches.Add( touchFood );
		}
		
		List<MTouch> removeTouches = null;

		RaycastHit hit;
		// A touch can be both fed and dropped in one pass, so removals are collected and applied
		// after the loop.
		foreach (MTouch touch in foodTouches) {
			if (touch.State == MTouchState.Release) {
				// eat food from dqfPan
				NangjangEumsik dqfFood = touch.UserData as NangjangEumsik;
				if( dqfFood != null ) {
                    cc.Eat(dqfFood.GetFoodInstance() );
                }
		
				EumsikMulchae dofFood = touch.UserData as EumsikMulchae;
				if( dofFood != null ) {
                    cc.Eat(dofFood.Instance);                    
                }
                LiquidFoodGameObjectSikdang dlfFood = touch.UserData as LiquidFoodGameObjectSikdang;
                if (dlfFood != null)
                {
                    cc.EatLqd(dlfFood.Instance);
                }

                if (removeTouches == null) {
					removeTouches = new List<MTouch>();					
				}
				
				removeTouches.Add( touch );
			}else if( (touch.State == MTouchState.Hold) && !OuterCollider.Raycast( touch.ToRay(), out hit, 1000f)) {
				// drop food when it's mouth went out of mouth.
				if (removeTouches == null) {
					removeTouches = new List<MTouch>();					
				}
				
				removeTouches.Add( touch );				
			}
		}

		if (removeTouches == null) {
			return;
		}
		foreach (MTouch removeTouch in removeTouches) {			
			foodTouches.Remove( removeTouch );			
		}		
	}
    
	/// <summary>
	/// Ray tested up to 1000 units against InnerCollider only.
	/// </summary>
	bool TouchFilter( MTouch touch ) {	
		RaycastHit hit;
		return InnerCollider.Raycast( touch.ToRay(), out hit, 1000f );
	}

    internal JubangPlateFood GotJpFood()
    {
        if (foodTouches.Count == 0)
        {
            return null;
        }

        // Null when the first tracked touch carries another type.
        return foodTouches[0].UserData as JubangPlateFood;
    }
	internal NangjangEumsik GotFrFood()
	{
		if (foodTouches.Count == 0) {
			return null;
		}
		
		return foodTouches[0].UserData as NangjangEumsik;	
	}
	internal EumsikMulchae GotFgFood()
	{
		if (foodTouches.Count == 0) {
			return null;
		}
		
		return foodTouches[0].UserData as EumsikMulchae;	
	}
    internal LiquidFoodGameObjectSikdang GotFglqdFood()
    {
        if (foodTouches.Count == 0)
        {
            return null;
        }

        return foodTouches[0].UserData as LiquidFoodGameObjectSikdang;
    }

    internal JubangTableCup GotjpCupFood()
    {
        if (foodTouches.Count == 0)
        {
            return null;
        }

        return foodTouches[0].UserData as JubangTableCup;
    }
}
