/*
 * Drives the bottom tray holding the inkItems, tulItems and packageItems groups. It slides the
 * tray shelf in and out, lowers the game camera to match and scrolls the plate holder with a drag.
 * It also closes the tray when a press lands outside it on none of the object types it checks for.
 * IsClosed is the state everything keys on: Open and Close set it, toggle the back button and,
 * when MoldingJojulja exists, switch its main tul between default and ready. Start records the
 * shelf heights Update needs and registers OnTouch on the tray touch layer, so it must run before
 * either is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BottomSunbanJojulja : Singleton<BottomSunbanJojulja>
{
    MTouch openTouch;
    MTouch foodTouch;
    MTouch scrollTouch;

    public delegate void BottomSunbanDelegate();
    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;

    public Transform InkItem43;
    public Transform InkItem;

    public Transform TrayItem43;
    public Transform TrayItem;
    public Transform MildaeTrayItem43;
    public Transform MildaeTrayItem;
    public Transform PlateHolder;
    public Transform ScreenLeftSide;
    public Transform TrayShelf;
    public Transform TrayShelfGeo;
    Transform TrayStuffHolder;
    public Transform TempSpotHolder;
    public Collider TrayCollider;
    public Collider TrayButtonCollider;
    public int TrayLayer;
    public GameObject pippingPrefabs;

    public GameObject inkItems;
    public GameObject tulItems;
    public GameObject packageItems;

    float trayOrgY;
    float trayHiddenY;

    public float CondimentWidth;
    float holderTargetX;
    float screenLeftSideX;

    public float camScrollY = 0.05f;

    Vector3 orgScrollPos, curScrollPos;
    float trayLength;
    float plateHolderOrgX, holderOrgX;
    Vector3 orgHolder;
    float str;

    public float depthLen = 0f;

    int maXimumPlates = 6;

    public bool IsClosed = true;

    Vector3 scrollLastPos;

    public float trayMin, trayMax;

    void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);

        trayOrgY = TrayShelf.localPosition.y;
        // The shelf hides 0.033 below its authored height and starts there.
        trayHiddenY = trayOrgY - 0.033f;


        Vector3 vec = TrayShelf.localPosition;
        vec.y = trayHiddenY;
        TrayShelf.localPosition = vec;

        trayLength = 20;
        plateHolderOrgX = PlateHolder.transform.localPosition.x;
        // Below an aspect of 1.5 (e.g. 4:3), the 43 variants of InkItem, TrayItem and
        // MildaeTrayItem are shown, and the plate holder moves 0.015 back on z.
        if (Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
        {
            InkItem.gameObject.SetActive(false);
            InkItem43.gameObject.SetActive(true);

            TrayItem.gameObject.SetActive(false);
            TrayItem43.gameObject.SetActive(true);

            PlateHolder.transform.localPosition += new Vector3(0, 0, -0.015f);

            MildaeTrayItem.gameObject.SetActive(false);
            MildaeTrayItem43.gameObject.SetActive(true);
        }

    }

    internal void LoseScrollTouch()
    {
        scrollTouch = null;
    }
    public void Close()
    {
        IsClosed = true;
        Singleton<GuiJojulja>.Instance.ShowBackBtn();

        if (Singleton<MoldingJojulja>.Instance != null)
        {
            Singleton<MoldingJojulja>.Instance.SetMainTulReady();
        }
    }
    public void Open()
    {
        if (OnBottomSunbanOpen != null) OnBottomSunbanOpen();
        if (Singleton<MoldingJojulja>.Instance != null)
        {
            Singleton<MoldingJojulja>.Instance.SetMainTulDefault();
        }

        IsClosed = false;
        Singleton<GuiJojulja>.Instance.HideBackBtn();
    }
    internal void ReleaseTouch(MTouch touch)
    {

    }


    void Update()
    {
        Vector3 vec = TrayShelf.localPosition;

        // This uses the same easing as the other bottom tray, but the camera offset goes through
        // MoveY2. Fully open with camScrollY 0.05 and scale 1, it gives MoveY2(-0.05).
        vec.y = Mathf.Lerp(vec.y, (IsClosed) ? (trayHiddenY) : (trayOrgY), Time.deltaTime * 10f);
        TrayShelf.localPosition = vec;

        float scrollRatio = 1f - (Mathf.Abs(vec.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY));

        if (Singleton<GameCamera>.Instance != null)
        {
            float scale = (Singleton<GiguJojulja>.Instance != null) ? Singleton<GiguJojulja>.Instance.trayCamDownOffsetScale : 1f;
            Singleton<GameCamera>.Instance.MoveY2(scrollRatio * camScrollY * scale * -1f);
        }
    }

    void OnTouch(List<MTouch> touches)
    {
        bool buttonTouched = (TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter, true) != null);
        bool outsideTouched = (TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter, true) != null);

        // Auto-close is considered for a press outside the tray that is not on the tray button,
        // and only while no drag is active.
        if (!buttonTouched)
        {
            if (outsideTouched && scrollTouch == null)
            {
                int rayCount = 0;
                // Every current touch is raycast through everything it crosses. Each hit on an
                // EumsikMulchae, JewsergiCup, MixerBowlController or Tul adds to the count, so one
                // object with two of these components counts twice; only a count of zero matters.
                foreach (MTouch touch in touches)
                {
                    RaycastHit[] rhits = Physics.RaycastAll(touch.ToRay());
                    foreach (RaycastHit rhit in rhits)
                    {
                        if (rhit.transform.GetComponent<EumsikMulchae>() != null) rayCount++;
                        if (rhit.transform.GetComponent<JewsergiCup>() != null) rayCount++;
                        if (rhit.transform.GetComponent<MixerBowlController>() != null) rayCount++;
                        if (rhit.transform.GetComponent<Tul>() != null) rayCount++;
                    }
                }

                // With none of those objects under any touch and the tray open, it plays the
                // button animation, calls trayOffF on the glazing button if a GlazingController
                // exists, and then calls Close.
                if (rayCount == 0 && !IsClosed)
                {
                    Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().trayP.transform.GetComponent<Animation>().Play("buttonAnim");
                    if (Singleton<GlazingController>.Instance != null)
                    {
                        Singleton<GuiJojulja>.Instance.glazingButton.GetComponent<GlazingToolButton>().trayOffF();
                    }
                    Close();
                }

            }
        }

        // While closed, this tracks a held, used touch that carries an EumsikMulchae and sits in
        // the bottom 20% of the viewport. Touches that are released or leave that band are
        // dropped.
        if (IsClosed && openTouch == null)
            openTouch = TouchSystem.FilterTouch(MTouchState.Hold, OpenTouchFilter, true);

        if (openTouch != null)
            if (openTouch.State == MTouchState.Release || !OpenTouchFilter(openTouch))
                openTouch = null;

        float camDistance = (TrayShelfGeo.position - Singleton<SunbanCamera>.Instance.transform.position).magnitude;
        if (scrollTouch == null)
        {
            scrollTouch = TouchSystem.FilterTouch(TouchFilter, false);
            if (scrollTouch != null && scrollTouch.State == MTouchState.Press)
            {
                scrollTouch.Used = true;

                // At the start of a drag, the point is projected onto a plane 0.03 nearer the
                // sunban camera than the shelf, and the holder's position is kept as the base.
                orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
                orgHolder = PlateHolder.transform.localPosition;
                scrollLastPos = Vector3.zero;
            }
        }
        else if (scrollTouch.State == MTouchState.Hold)
        {
            curScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);

            float holderZ = 0;


            // Unlike the other bottom tray, holder z follows the drag's x change at 1:1 with the
            // sign inverted: x going from 0.20 to 0.15 adds 0.05.
            holderZ = orgHolder.z + (orgScrollPos.x - curScrollPos.x) * 1;
            PlateHolder.transform.localPosition = new Vector3(orgHolder.x, orgHolder.y, holderZ);
        }
        else if (scrollTouch.State == MTouchState.Release)
        {
            // Release frees the slot so that a new press can start the next drag.
            scrollTouch = null;
        }
    }

    bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;

        return TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000.0f);
    }
    bool TouchOutsideFilter(MTouch touch)
    {
        RaycastHit hit;

        // Returns true when the game camera's ray misses the tray collider; this is what lets a
        // press count as outside.
        return !(TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000.0f));
    }
    protected bool TouchButtonFilter(MTouch touch)
    {
        RaycastHit hit;

        // Button hits are tested with a ray from the GUI camera.
        return TrayButtonCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
    }

    bool OpenTouchFilter(MTouch touch)
    {
        return
            touch.Used &&
                touch.UserData is EumsikMulchae &&
                touch.ViewPortPosition().y <= 0.2f;
    }
    public void SetItems(int idx)
    {

        // Indices 0 to 2 show one of inkItems, tulItems or packageItems alone. Other values leave
        // all three as they are, and no index is stored.
        switch (idx)
        {
            case 0:
                inkItems.gameObject.SetActive(true);
                tulItems.gameObject.SetActive(false);
                packageItems.gameObject.SetActive(false);
                break;

            case 1:
                inkItems.gameObject.SetActive(false);
                tulItems.gameObject.SetActive(true);
                packageItems.gameObject.SetActive(false);
                break;
            case 2:
                inkItems.gameObject.SetActive(false);
                tulItems.gameObject.SetActive(false);
                packageItems.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }
}
