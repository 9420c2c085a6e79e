/*
 * Turns a box into a tappable ads trigger: a press hit through the game camera shows the ads UI
 * once per press. RleaseGiftBox plays the drop animation at once, and DeleteGiftBox stops the
 * animation and puts the box back at the position saved in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftBoxController : Singleton<GiftBoxController>
{
	private Vector3 originBoxPos;

	private Collider Col;

	private MTouch touch;

	private Transform trans;

	private EumsikGakChae EumsikGakChae;

	private Animation anim;

	private void Awake()
	{
		// Saved in Awake, before anything can move the box, so DeleteGiftBox has the starting
		// position to restore.
		this.originBoxPos = base.transform.localPosition;
	}

	private void Start()
	{
		this.Col = base.GetComponent<Collider>();
		this.anim = base.GetComponent<Animation>();
		this.trans = base.transform;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.TRAY_ITEMS);
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (this.touch == null)
		{
			this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.TouchFilter), true);
			if (this.touch != null)
			{
				Singleton<GuiJojulja>.Instance.ShowAdsUI();
				Debug.Log("clicked!");
			}
		}
		else if (this.touch.State == MTouchState.Release)
		{
			this.touch = null;
		}
	}

	private bool TouchFilter(MTouch filterTouch)
	{
		RaycastHit hit;
		return this.Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f);
	}

	public void RleaseGiftBox()
	{
		base.StartCoroutine(this.ReleaseGiftBoxCo());
	}

	public void DeleteGiftBox()
	{
		this.anim.Stop();
		this.trans.localPosition = this.originBoxPos;
	}

	private IEnumerator ReleaseGiftBoxCo()
	{
		// PlayNow starts the drop at once with a 0.3 second crossfade.
		this.anim.CrossFadeQueued("giftBoxDown", 0.3f, QueueMode.PlayNow);
		yield return null;
	}
}
