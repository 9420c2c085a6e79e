/*
 * Drives a bottom tray with three item groups. It slides the tray shelf between shown and hidden
 * heights, lowers the game camera in step, lets a drag on the tray move the plate holder, and
 * switches which group is visible. IsClosed is the shared state: OpenP, CloseP, OnItemChange and
 * ChangeItems set it, and Update eases the shelf toward it every frame. Start must run first,
 * because it records the shelf heights Update uses and registers OnTouch on the tray touch layer.
 * Tab presses go through OnItemChange, which raises the events and, when the tray is open on
 * another tab, closes and reopens it around the swap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomDecoSunbanJojulja : Singleton<BottomDecoSunbanJojulja>
{
    MTouch openTouch;
    MTouch foodTouch;
    MTouch scrollTouch;

    public delegate void BottomSunbanDelegate();
    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;


    public Transform TrayItem43Pipping;
    public Transform TrayItemPipping;

    public Transform TrayItem43Can;
    public Transform TrayItemCan;
    public Transform PlateHolder;
    public Transform ScreenLeftSide;
    public Transform TrayShelf;
    public Transform TrayShelfGeo;
    public Transform TrayStuffHolder;
    public Transform TempSpotHolder;
    public Collider TrayCollider;
    public Collider TrayButtonCollider;
    public int TrayLayer;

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

    public int currentIdx = -1;

    public GameObject ItemA;
    public GameObject ItemB;
    public GameObject ItemC;

    public delegate void OnButtonClickedHandler(int idx);
    public event OnButtonClickedHandler OnButtonClicked;

    public EumsikBoksa bottonDecoBluePrint;

    public GameObject pippingPrefabs;
    public GameObject butPrefabs;

    void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);

        trayOrgY = TrayShelf.localPosition.y;
        // The hidden height is 0.033 below the authored one, and the shelf starts hidden.
        trayHiddenY = trayOrgY - 0.033f;


        Vector3 vec = TrayShelf.localPosition;
        vec.y = trayHiddenY;
        TrayShelf.localPosition = vec;

        trayLength = 20;
        holderOrgX = TrayStuffHolder.localPosition.z;
        plateHolderOrgX = PlateHolder.transform.localPosition.x;
        holderTargetX = holderOrgX + CondimentWidth;
        // Aspects under 1.5 (4:3 is about 1.33) switch to the 43 variants and shift the plate
        // holder 0.015 back on z.
        if (Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
        {
            TrayItemPipping.gameObject.SetActive(false);
            TrayItem43Pipping.gameObject.SetActive(true);

            TrayItemCan.gameObject.SetActive(false);
            TrayItem43Can.gameObject.SetActive(true);

            PlateHolder.transform.localPosition += new Vector3(0, 0, -0.015f);
        }

    }

    /// <summary>
    /// Dropping the scroll touch lets the next OnTouch pick a fresh one.
    /// </summary>
    internal void LoseScrollTouch()
    {
        scrollTouch = null;
    }
    public void CloseP()
    {
        if (OnBottomSunbanClosed != null) OnBottomSunbanClosed();

        IsClosed = true;

        // Each tray button refreshes its look after the state change.
        for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
        }

    }
    public void OpenP()
    {

        Debug.Log("ssss");
        if (OnBottomSunbanOpen != null) OnBottomSunbanOpen();

        IsClosed = false;


        for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
        {
            Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
        }
    }
    internal void ReleaseTouch(MTouch touch)
    {

    }
    void Update()
    {
        Vector3 vec = TrayShelf.localPosition;

        // Eases the shelf toward its target by a 10*dt fraction per frame, so it slides rather
        // than snaps.
        vec.y = Mathf.Lerp(vec.y, (IsClosed) ? (trayHiddenY) : (trayOrgY), Time.deltaTime * 10f);
        TrayShelf.localPosition = vec;

        // The ratio is 0 when hidden and 1 when fully shown. Halfway (0.0165 below trayOrgY) it is
        // 0.5, so with camScrollY 0.05 and scale 1 the camera gets MoveY3(-0.025).
        float scrollRatio = 1f - (Mathf.Abs(vec.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY));

        if (Singleton<GameCamera>.Instance != null)
        {
            float scale = (Singleton<GiguJojulja>.Instance != null) ? Singleton<GiguJojulja>.Instance.trayCamDownOffsetScale : 1f;
            Singleton<GameCamera>.Instance.MoveY3(scrollRatio * camScrollY * scale * -1f);
        }
    }

    void OnTouch(List<MTouch> touches)
    {
        bool buttonTouched = (TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter, true) != null);
        bool outsideTouched = (TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter, true) != null);

        // While closed, this tracks a held touch that is marked used, carries an EumsikMulchae as
        // user data and sits in the bottom 20% of the viewport. The touch is dropped on release or
        // once it leaves that band.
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
                // camera than the shelf, and the holder's position is stored as the base.
                orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
                orgHolder = PlateHolder.transform.localPosition;
                scrollLastPos = Vector3.zero;
            }
        }
        else if (scrollTouch.State == MTouchState.Hold)
        {
            curScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);

            // Holder z follows the drag's z change, doubled: a projected z going from 0.10 to 0.13
            // adds 0.06 to the base.
            float holderZ = orgHolder.z - (orgScrollPos.z - curScrollPos.z) * 2;
            PlateHolder.transform.localPosition = new Vector3(orgHolder.x, orgHolder.y, holderZ);
        }
        else if (scrollTouch.State == MTouchState.Release)
        {
            // Release ends the drag, and the holder stays where it was left.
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

        // Returns true when the ray from the game camera misses the tray collider.
        return !(TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000.0f));
    }
    protected bool TouchButtonFilter(MTouch touch)
    {
        RaycastHit hit;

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

        // Indices 0 to 2 show one group, hide the other two and record currentIdx. Any other value
        // changes nothing.
        switch (idx)
        {
            case 0:
                ItemA.gameObject.SetActive(true);
                ItemB.gameObject.SetActive(false);
                ItemC.gameObject.SetActive(false);
                currentIdx = 0;
                break;

            case 1:
                ItemA.gameObject.SetActive(false);
                ItemB.gameObject.SetActive(true);
                ItemC.gameObject.SetActive(false);
                currentIdx = 1;
                break;
            case 2:
                ItemA.gameObject.SetActive(false);
                ItemB.gameObject.SetActive(false);
                ItemC.gameObject.SetActive(true);
                currentIdx = 2;
                break;
            default:
                break;
        }
    }
    public void OnItemChange(int idx)
    {
        // The open event fires when switching to a different tab or when the tray is closed.
        // Pressing the open tab again closes the tray instead.
        if (OnBottomSunbanOpen != null && (currentIdx != idx || IsClosed)) OnBottomSunbanOpen();
        if (OnButtonClicked != null) OnButtonClicked(idx);
        if (currentIdx == idx && !IsClosed)
        {
            if (OnBottomSunbanClosed != null) OnBottomSunbanClosed();
            IsClosed = true;
            Singleton<GuiJojulja>.Instance.ShowBackBtn();
        }
        else
        {
            StartCoroutine(ChangeItems(idx));
        }
    }
    IEnumerator ChangeItems(int idx)
    {
        if (IsClosed)
        {
            // On a closed tray, the contents are swapped and the tray opens at once, with no
            // slide-down pause.
            SetItems(idx);
            IsClosed = false;
            Singleton<GuiJojulja>.Instance.HideBackBtn();
        }
        else
        {
            IsClosed = true;
            // The tray is open on another tab, so it hides first. The 0.3 s wait lets the shelf
            // slide down to within about e^-3, roughly 5%, of the gap; then the contents are
            // swapped and the tray reopens.
            yield return new WaitForSeconds(0.3f);
            SetItems(idx);
            IsClosed = false;

            for (int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomDecoButton.Count; i++)
            {
                Singleton<GuiJojulja>.Instance.trayBottomDecoButton[i].GetComponent<TrayBottomDecoButton>().ChangeButton();
            }
            Singleton<GuiJojulja>.Instance.HideBackBtn();

        }
        yield return null;

    }
}
