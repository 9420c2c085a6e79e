/*
 * Controls the bottom topping shelf. It slides the shelf between shown and hidden heights, nudges
 * the game camera down in step, lets a drag on the shelf slide the plate holder, and chooses which
 * of three item sets is shown. Buttons call OnItemChange with their index, which raises the open,
 * clicked and closed events as needed and then either closes on a repeat press or runs ChangeItems
 * to swap sets. Update animates from IsClosed, and OpenP, CloseP and ChangeItems pass each change
 * on to the tray buttons through ChangeButton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomTopingSunbanJojulja : Singleton<BottomTopingSunbanJojulja>
{
	private MTouch openTouch;

	private MTouch foodTouch;

	private MTouch scrollTouch;

	public Transform TrayItem43Toping;
	public Transform TrayItemToping;

	public Transform TrayItem43Pipping;
	public Transform TrayItemPipping;

	public Transform TrayItem43Shaking;
	public Transform TrayItemShaking;

	public Transform PlateHolder;

	public Transform ScreenLeftSide;

	public Transform TrayShelf;

	public Transform TrayShelfGeo;

	public Transform TrayStuffHolder;

	public Transform TempSpotHolder;

	public Collider TrayCollider;

	public Collider TrayButtonCollider;

	public int TrayLayer;
    
    public GameObject ItemA;
    public GameObject ItemB;
    public GameObject ItemC;

    public GameObject pippingPrefabs;

	private float trayOrgY;

	private float trayHiddenY;

	public float CondimentWidth;

	private float holderTargetX;

	private float screenLeftSideX;

	private Vector3 orgScrollPos;

	private Vector3 curScrollPos;

	public float camScrollY = 0.05f;

	private float trayLength;

	private float plateHolderOrgX;

	private float holderOrgX;

	private Vector3 orgHolder;

	private float str;

	public float depthLen;

	private Vector3 scrollLastPos;

	public float trayMin;

	public float trayMax;

	private int maXimumPlates = 6;

	public event OnButtonClickedHandler OnButtonClicked;
    public event BottomSunbanDelegate OnBottomSunbanOpen;
    public event BottomSunbanDelegate OnBottomSunbanClosed;

	private void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TRAY);
		trayOrgY = TrayShelf.localPosition.y;
		// The hidden height is 0.033 below the authored one, and the shelf starts hidden because
		// IsClosed starts true.
		trayHiddenY = trayOrgY - 0.033f;
		Vector3 vec = TrayShelf.localPosition;
		vec.y = trayHiddenY;
		TrayShelf.localPosition = vec;
		trayLength = 20f;
		holderOrgX = TrayStuffHolder.localPosition.z;
		plateHolderOrgX = PlateHolder.transform.localPosition.x;
		holderTargetX = holderOrgX + CondimentWidth;
		// An aspect below 1.5 picks the 4:3 layouts: 4:3 is 1.33 and uses them, while 16:9 is 1.78
		// and keeps the defaults. The plate holder is also pulled back 0.015 along z.
		if (Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
		{
			TrayItemPipping.gameObject.SetActive(false);
			TrayItem43Pipping.gameObject.SetActive(true);
			TrayItemToping.gameObject.SetActive(false);
			TrayItem43Toping.gameObject.SetActive(true);
			TrayItemShaking.gameObject.SetActive(false);
			TrayItem43Shaking.gameObject.SetActive(true);
			PlateHolder.transform.localPosition += new Vector3(0f, 0f, -0.015f);
		}
	}

	/// <summary>
	/// Drops the scroll touch so the next OnTouch looks for a new one.
	/// </summary>
	internal void LoseScrollTouch()
	{
		scrollTouch = null;
	}

	public bool IsClosed = true;

    public void CloseP()
    {

        // Listeners run before IsClosed changes, so they still see the open state.
        if (OnBottomSunbanClosed != null)
        {
            OnBottomSunbanClosed();
        }
        IsClosed = true;
		// ChangeButton flips each button's isTrayOn rather than setting it, so every call toggles
		// all buttons once.
		for(int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomTopingButton.Count; i++)
		{
			Singleton<GuiJojulja>.Instance.trayBottomTopingButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
		}
    }
    public void OpenP()
	{
		Debug.Log("ssss");
        if (OnBottomSunbanOpen != null)
        {
            OnBottomSunbanOpen();
        }
		IsClosed = false;

		for(int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomTopingButton.Count; i++)
		{
			Singleton<GuiJojulja>.Instance.trayBottomTopingButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
		}
    }

    internal void ReleaseTouch(MTouch touch)
	{
	}

	private void Update()
	{
		Vector3 vec = TrayShelf.localPosition;
		vec.y = Mathf.Lerp(vec.y, (!IsClosed) ? trayOrgY : trayHiddenY, Time.deltaTime * 10f);
		TrayShelf.localPosition = vec;
		// scrollRatio is 1 at the open height and 0 at the hidden one. Halfway, 0.0165 below,
		// gives 0.5, so with camScrollY 0.05 and scale 1 the camera is moved by -0.025.
		float scrollRatio = 1f - Mathf.Abs(vec.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY);
		if (Singleton<GameCamera>.Instance != null)
		{
			// Without a GiguJojulja instance the offset scale falls back to 1.
			float scale = ((!(Singleton<GiguJojulja>.Instance != null)) ? 1f : Singleton<GiguJojulja>.Instance.trayCamDownOffsetScale);
			Singleton<GameCamera>.Instance.MoveY4(scrollRatio * camScrollY * scale * -1f);
		}
	}

	private void OnTouch(List<MTouch> touches)
	{
		// While the shelf is closed, a held touch becomes openTouch if it is already claimed,
		// carries an EumsikMulchae as UserData and sits in the bottom fifth of the viewport. It is
		// dropped on release or once it leaves that zone.
		if (IsClosed && openTouch == null)
		{
			openTouch = TouchSystem.FilterTouch(MTouchState.Hold, new TouchSystem.TouchCondition(OpenTouchFilter), true);
		}
		if (openTouch != null && (openTouch.State == MTouchState.Release || !OpenTouchFilter(openTouch)))
		{
			openTouch = null;
		}
		// The camera-to-shelf distance, less 0.03, fixes the plane on which drag points are
		// measured, so screen movement maps to distance at the shelf.
		float camDistance = (TrayShelfGeo.position - Singleton<SunbanCamera>.Instance.transform.position).magnitude;
		if (scrollTouch == null)
		{
            scrollTouch = TouchSystem.FilterTouch(new TouchSystem.TouchCondition(TouchFilter), false);
            // A press on the tray collider claims the touch and records the start point and holder
            // position; later drags are measured from these, not frame to frame.
            if (scrollTouch != null && scrollTouch.State == MTouchState.Press)
			{
                scrollTouch.Used = true;
                orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
				orgHolder = PlateHolder.transform.localPosition;
				scrollLastPos = Vector3.zero;
			}
		}
		else if (scrollTouch.State == MTouchState.Hold)
		{
            curScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(camDistance - 0.03f, Singleton<SunbanCamera>.Instance.Cam);
			// Finger movement along x drives the holder's local z in the opposite sense: if the
			// plane point's x drops by 0.02, z rises 0.02 from its start.
			float holderZ = orgHolder.z + (orgScrollPos.x - curScrollPos.x);
			PlateHolder.transform.localPosition = new Vector3(orgHolder.x, orgHolder.y, holderZ);
		}
		else if (scrollTouch.State == MTouchState.Release)
		{
			scrollTouch = null;
		}
	}

	private bool TouchFilter(MTouch touch)
	{
        RaycastHit hitInfo;

		return TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hitInfo, 1000f);
	}

	private bool TouchOutsideFilter(MTouch touch)
	{
        RaycastHit hitInfo;

		return !TrayCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000f);
	}

    protected bool TouchButtonFilter(MTouch touch)
	{
        RaycastHit hitInfo;

		return TrayButtonCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000f);
	}

	private bool OpenTouchFilter(MTouch touch)
	{
		// A viewport y of 0.2 or less is the bottom fifth of the screen.
		return touch.Used && touch.UserData is EumsikMulchae && touch.ViewPortPosition().y <= 0.2;
	}

	public void SetItems(int idx)
	{
		// Only 0, 1 and 2 are handled; any other index leaves the items and currentIdx unchanged.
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
		}
	}

	/// <summary>
	/// Stays -1 until SetItems handles an index, so at first no button's idx matches it.
	/// </summary>
	public int currentIdx = -1;

	public void OnItemChange(int idx)
	{
        // Open is announced when a different index is chosen or the shelf is closed, before the
        // buttons hear OnButtonClicked.
        if (OnBottomSunbanOpen != null && (currentIdx != idx || IsClosed))
        {
            OnBottomSunbanOpen();
        }
        if (OnButtonClicked != null)
        {
			OnButtonClicked(idx);
        }
		// Pressing the selected button while open closes the shelf and shows the back button;
		// every other case goes to ChangeItems.
		if (currentIdx == idx && !IsClosed)
		{
            if (OnBottomSunbanClosed != null)
            {
                OnBottomSunbanClosed();
            }
            IsClosed = true;
			Singleton<GuiJojulja>.Instance.ShowBackBtn();
		}
		else
		{
			StartCoroutine(ChangeItems(idx));
		}
	}

	private IEnumerator ChangeItems(int idx)
	{
		// From closed, the set is swapped and the shelf opened at once.
		if (IsClosed)
		{
			SetItems(idx);
			IsClosed = false;
			Singleton<GuiJojulja>.Instance.HideBackBtn();
		}
		else
		{
			// From open with another index, the shelf is first sent down. At Update's rate of 10
			// per second, 0.3 s leaves roughly e^-3, about 5%, of the travel, so the swap happens
			// while the shelf is nearly hidden.
			IsClosed = true;
			yield return new WaitForSeconds(0.3f);
			SetItems(idx);
			IsClosed = false;
			for(int i = 0; i < Singleton<GuiJojulja>.Instance.trayBottomTopingButton.Count; i++)
			{
				Singleton<GuiJojulja>.Instance.trayBottomTopingButton[i].GetComponent<BottomTopingDecoButton>().ChangeButton();
			}
			Singleton<GuiJojulja>.Instance.HideBackBtn();
		}
		yield return null;
	}

	public delegate void BottomSunbanDelegate();

    public delegate void OnButtonClickedHandler(int idx);
}
