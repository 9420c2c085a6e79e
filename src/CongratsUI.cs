/*
 * Closes the congratulations UI on presses received under TouchWoosun.GUI. A press on hideCol only
 * hides it, while a press on getItCol hides it and quick-opens NangJangJojulja. The get-it touch
 * is kept until Release, so a held press triggers once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CongratsUI : MonoBehaviour
{
    public Collider getItCol;
    public Collider hideCol;
    protected MTouch touch;

    public void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
    }
    public void OnTouch(List<MTouch> touches)
    {
        MTouch touch;
        // Both filters cast through the GUICamera, and this hide check runs on every call even
        // while a get-it touch is held.
        touch = TouchSystem.FilterTouch(MTouchState.Press, HideTouchFilter, false);
        if (touch != null)
        {
            Singleton<GuiJojulja>.Instance.HideCongratsUI();
        }
        if (this.touch == null)
        {
            this.touch = TouchSystem.FilterTouch(MTouchState.Press, GetItTouchFilter, false);
            if (this.touch != null)
            {
                Singleton<GuiJojulja>.Instance.HideCongratsUI();
                Singleton<NangJangJojulja>.Instance.QuickOpen();
            }
        }
        else
        {
            if (this.touch.State == MTouchState.Release)
            {
                this.touch = null;
            }
        }
    }    
    protected bool GetItTouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return getItCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
    }

    protected bool HideTouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return hideCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
    }
}
