/*
 * Handles a tray decoration that the player presses, holds and drags. While dragging at full
 * strength, it snaps onto surfaces on the "decoObj" layer under the finger. Releasing over such a
 * surface spawns decoPrefab as a child of that surface at the item's current pose. Start, OnTouch
 * and LongTouch share the touch, dragState, curRot and attachScale fields the same way the cream
 * tool does. Update drives motion from them and returns the item to its saved local pose once
 * touch is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomTrayDecoItem : MonoBehaviour
{
	private enum DragState
	{
		LIMITED,
		FULL
	}

	private bool started;

	private Transform trans;

	private BoxCollider boxCol;

	private MTouch touch;

	private Vector3 orgPos;

	private Quaternion orgRot;

	private Quaternion curRot;

	private Quaternion upsideDownRot;

	private Vector3 orgScale;

	private Vector3 lastP;

	private float lastDiff;

	private float lastShake;

	private bool waitingForSound;

	private bool outsideTray;

	private float lastDrip;

	public float SoundEffectDelay;

	private DragState dragState;

	private Vector2 firstTouchPos;

	private bool longPressing;

	private Vector3 targetAttachScale;

	private Vector3 attachScale;

	private bool isFirst = true;

	public Vector3 Onrotation;

	public GameObject emitPos;

	/// <summary>
	/// Last decoObj surface hit recorded while dragging.
	/// </summary>
	private RaycastHit currentHit;

	/// <summary>
	/// Multiplier applied to the rest scale while the item is dragged off the tray, e.g. 0.5 halves
	/// it.
	/// </summary>
	public float targetScale;

	public GameObject decoPrefab;

	public GameObject playBtn;

	private bool isPossible = true;

	public bool isExItem;

	public int ExItemNum;

	private void Start()
	{
		started = true;
		boxCol = GetComponent<BoxCollider>();
		trans = base.transform;
		orgPos = trans.localPosition;
		orgRot = trans.localRotation;
		orgScale = trans.localScale;
		curRot = trans.localRotation;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;
		trans = base.transform;

		UpdatePossible();
	}

	private void OnBottomSunbanOpen()
	{
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            isPossible = true;
            if (playBtn != null)
            {
                Destroy(playBtn);
            }
        }
    }

    private void OnBottomSunbanClosed()
    {
    }
    private void UpdatePossible()
    {
    }

    private void OnTrayClose()
	{
	}

	private bool CheckTouch(MTouch touch)
	{
		return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out var hitInfo, 1000f);
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}

		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
			if (touch == null || longPressing)
			{
				return;
			}
			// Sends the press to the parent's second child, which is expected to carry the
			// PlayAdsButton made by SpawnPlayBtn, and drops the touch.
			if (transform.parent.childCount > 1)
			{
				Debug.Log("Dddd");
				transform.parent.GetChild(1).GetComponent<PlayAdsButton>().OnRelease();
				touch = null;
                return;
            }

            if (!isPossible)
            {
                return;
            }

            dragState = DragState.LIMITED;
            touch.Used = true;
            touch.UserData = this;
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);


            StartCoroutine("LongTouch");
		}
		else if (touch.State == MTouchState.Release)
		{
			// On release, casts from the touch's screen point against decoObj. On a hit, the copy
			// takes the item's world pose, which Update last snapped to the surface.
			Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(touch.Position);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoObj")))
			{
				GameObject deco = Instantiate(decoPrefab, hitInfo.collider.transform);
				deco.transform.position = base.transform.position;
				deco.transform.rotation = base.transform.rotation;
				StopLongPress();
			}
			// Clearing touch lets Update ease the item back to its rest pose on later frames.
			touch = null;
			lastP = Vector3.zero;
		}
	}

	private void StopLongPress()
	{
		StopCoroutine("LongTouch");
		longPressing = false;
	}

	public void SpawnPlayBtn()
	{
        if (LocalDataController.Instance.GetUnlockItem() == 1)
            return;

        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
		playBtn.layer = 10;
		Vector3 pos = trans.position;
		pos.y += 0.0035f;
		playBtn.transform.localPosition = new Vector3(0.0006f, -0.0002f, 0.0023f);
		playBtn.transform.localScale = new Vector3(0.006f, 0.006f, 0.006f);
		playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180f, 90f, 180f));
		playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;
	}

	public void UnlockItem()
	{
		isPossible = true;
	}

	private void Update()
	{
		if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}
		float downScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
		// Uses targetScale rather than TrayItemDownScale for the dragged size.
		targetAttachScale = new Vector3(orgScale.x * targetScale, orgScale.y * targetScale, orgScale.z * targetScale);
		Quaternion localRotation = trans.localRotation;
		attachScale = trans.localScale;
		float lerpT = Time.deltaTime * 30f;
		if (touch != null)
		{
			Vector3 position = trans.position;
			if (dragState == DragState.FULL)
			{
				if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out var _, 1000f))
				{
					if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed)
					{
						Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
						Singleton<GuiJojulja>.Instance.ShowBackBtn();
					}
					upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
					Vector3 aimPos;
					if (Singleton<GiguJojulja>.Instance.TrayParallel)
					{
						aimPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0f, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0f));
					}
					else
					{
						aimPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
					}
					position = Vector3.Lerp(position, aimPos, lerpT);
					curRot = Quaternion.Slerp(curRot, upsideDownRot, lerpT);
					attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpT);
					float diff;
					bool turnedBack;
					if (Singleton<GiguJojulja>.Instance.TrayParallel)
					{
						diff = lastP.z - position.z;
						turnedBack = (diff > 0f && lastDiff < 0f);
					}
					else
					{
						diff = lastP.x - position.x;
						turnedBack = (diff < 0f && lastDiff > 0f);
					}
					lastDiff = diff;
					lastP = position;
				}
				else
				{
					Vector3 aimPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
					position = Vector3.Lerp(position, aimPos, lerpT);
					curRot = Quaternion.Slerp(curRot, orgRot, lerpT);
					attachScale = Vector3.Lerp(attachScale, orgScale, lerpT);
					lastP = Vector3.zero;
				}


				// Runs on every FULL frame, whatever the touch state. When the finger is over a
				// decoObj surface, the item jumps to the hit point instead of the lerped follow
				// position.
				Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(touch.Position);
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoObj")))
				{
					// FromToRotation turns local -Z onto the surface normal; a normal of (0,0,-1)
					// gives no turn. Multiplying by the inverse parent rotation makes it local,
					// because curRot is written to localRotation.
					curRot = Quaternion.Inverse(trans.parent.rotation) * Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), hitInfo.normal);
					position = hitInfo.point;
					currentHit = hitInfo;
				}

			}
			trans.position = position;
		}
		else
		{
			// With no touch, position and rotation ease to rest at deltaTime × 12.5, about 0.21
			// per frame at 60 fps, while scale uses the faster lerpT.
			Vector3 localPosition = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
			curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
			attachScale = Vector3.Lerp(attachScale, orgScale, lerpT);
			trans.localPosition = localPosition;
			lastP = Vector3.zero;
		}
		trans.localRotation = curRot;
		trans.localScale = attachScale;
	}

	/// <summary>
	/// Promotes the drag to FULL only if the touch is still held 0.1 s after the press.
	/// </summary>
	private IEnumerator LongTouch()
	{
		yield return new WaitForSeconds(0.1f);
		if (touch != null && touch.State == MTouchState.Hold)
		{
			dragState = DragState.FULL;
		}
		yield return null;
	}
}
