/*
 * Drives one tray-choice button on the GUI layer. A press on its collider asks the shared
 * BottomTopingSunbanJojulja to switch to this button's idx, and that controller calls back through
 * OnButtonClicked and ChangeButton. Start subscribes to the controller event, places the button
 * near the top-right of the screen and registers for GUI touches. ChangeButton flips isTrayOn, and
 * Update eases the trayP child toward a raised or original height from that flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class BottomTopingDecoButton : MonoBehaviour
{
	protected MTouch touch;

	private bool isVisible;
    private Animation animation;
    public Collider col;
    public Transform trayOn;
    public Transform trayOff;
    public Transform trayP;
    private Vector3 orgP;
    private Vector3 downP;
    private Vector3 targetP;
    public bool isBottom;
    public int idx;
    private float moveY=0.2f;
    private bool isTrayOn = true;

	private void Start()
	{
		Singleton<BottomTopingSunbanJojulja>.Instance.OnButtonClicked += new BottomTopingSunbanJojulja.OnButtonClickedHandler(OnOtherButtonClicked);
        animation = GetComponentInChildren<Animation>();
		isVisible = false;
        isTrayOn = false;
        orgP = trayP.localPosition;
        downP = orgP + new Vector3(0, 0.30f, 0);
        targetP = orgP;

        // Screen point 90% across the width on the top edge; on a 1000-pixel-wide screen x is 900.
        // It is cast onto a plane 0.3 units in front of the GUI camera, and only the hit's x and z
        // are taken, so the button keeps its own height.
        var sp = new Vector2(Screen.width-Screen.width*0.1f, Screen.height);
        var normal = Singleton<GUICamera>.Instance.getCam().transform.forward;
        var cp = Singleton<GUICamera>.Instance.getCam().transform.position;
        Plane plane = new Plane(normal, cp + normal * 0.3f);
        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(sp);
        float enter;
        plane.Raycast(ray, out enter);
        transform.position = new Vector3(ray.GetPoint(enter).x, transform.position.y, ray.GetPoint(enter).z);

		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.GUI);
	}

    public void OnTouch(List<MTouch> touches)
    {
        // Only a fresh press that hits col is taken. It is acted on at once as if released, so no
        // hold or drag is tracked.
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(TouchFilter), false);
            if (touch != null)
            {
                OnRelease();
                touch = null;
            }
        }
    }

	public void OnRelease()
	{
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f, -1);
		// OnItemChange raises OnButtonClicked, which this button also subscribed to in Start, so
		// OnOtherButtonClicked runs for it as well before the branch below.
		Singleton<BottomTopingSunbanJojulja>.Instance.OnItemChange(idx);
		
        // isTrayOn is not changed here; both branches play the same animation and differ only in
        // the open or close sound.
        if(!isTrayOn)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.TrayOpen, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
           
        }else
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.TrayClose, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
        }
        touch = null;
	}

    public void OnOtherButtonClicked(int idx)
    {
        if (!isTrayOn)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.TrayOpen, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
        }
        else
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.TrayClose, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
        }
    }

    public void Update()
    {
        var p = trayP.localPosition;
        // Exponential ease in which each frame covers deltaTime*10 of the remaining gap, about a
        // sixth at 60 fps.
        p.y = Mathf.Lerp(p.y, isTrayOn ? downP.y : orgP.y, Time.deltaTime * 10.0f);
        trayP.localPosition = p;
    }

    public void ChangeButton()
    {
       

        if(isTrayOn){
            trayOffF();
        }else
        {
            trayOnF();
        }
    }

    public void ChangePos()
    {
        if (isTrayOn)
        {
            isTrayOn = false;
        }

        else
        {
            isTrayOn = true;
        }
    }

    private void trayOnF()
    {
        // Only the button matching the controller's current selection swaps its visible tray
        // object; every button records the flag.
        if (Singleton<BottomTopingSunbanJojulja>.Instance.currentIdx == idx)
        {
            trayOff.gameObject.SetActive(false);
            trayOn.gameObject.SetActive(true);
        }
        isTrayOn = true;
    }

    private void trayOffF()
    {
        if (Singleton<BottomTopingSunbanJojulja>.Instance.currentIdx == idx)
        {
            trayOff.gameObject.SetActive(true);
            trayOn.gameObject.SetActive(false);
        }
        isTrayOn = false;
    }

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hitInfo;

		return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000f);
	}

	public void Show()
	{
		// Returns early only when already visible and the controller is closed; in every other
		// case isVisible becomes true.
		if (isVisible && Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed)
		{
			return;
		}

		isVisible = true;
	}

	public void Hide()
	{
		// Returns early only when already hidden and the controller is open; in every other case
		// isVisible becomes false.
		if (!isVisible && !Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed)
		{
			return;
		}

		isVisible = false;
	}

	public bool IsVisible()
	{
		return (isVisible);
	}
}
