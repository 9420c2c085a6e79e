/*
 * Drives one piping tool on the tray: the player presses it, holds it and drags it, and while held
 * it paints vertex colours onto meshes on the "decoCream" layer. Start saves the rest pose,
 * registers OnTouch and the panel open/close handlers, and spawns the piping prefab whose third
 * child becomes emitPos. OnTouch claims a press that hits this item's box collider and starts
 * LongTouch. LongTouch switches dragState to FULL if the touch is still held after 0.1 s. Update
 * reads touch, dragState, curRot and attachScale each frame to move, turn and scale the item.
 * After a release clears touch, Update eases the item back to its saved local pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomTrayCream : MonoBehaviour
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

	/// <summary>
	/// Rotation written to localRotation at the end of every Update that reaches that step; each
	/// frame's Slerp starts from it, so turns build up over frames.
	/// </summary>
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

	/// <summary>
	/// Set to LIMITED on each new press. While LIMITED, Update rewrites the same position, rotation
	/// and scale, so the item stays put until LongTouch promotes it to FULL.
	/// </summary>
	private DragState dragState;

	private Vector2 firstTouchPos;

	private bool longPressing;

	private Vector3 targetAttachScale;

	private Vector3 attachScale;

	private bool isFirst = true;

	public Vector3 Onrotation;

	public GameObject emitPos;

	public GameObject pippingMesh;

    public Color color;

    public Color pippingColor;

	public float radius;

	public int idx;

	private List<Vector3> readMeshVertex;

	public GameObject readMeshVertexObject;

	private float decoRotYVal;

	private GameObject meshComponent;

	public GameObject pippingHolder;

	public bool isBut;

	private bool isPossible = true;

	public GameObject playBtn;

	public bool isExItem;

	public int ExItemNum;

	private bool soundOn;
    /// <summary>
    /// Seconds spent painting since the piping sound last started. Past 2 s it resets, together
    /// with soundOn, so the sound can play again.
    /// </summary>
    float stackTime;

    private void Start()
	{
		started = true;
		boxCol = GetComponent<BoxCollider>();
		trans = base.transform;
		orgPos = trans.localPosition;
		orgRot = trans.localRotation;
		orgScale = trans.localScale;
		curRot = orgRot;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;
        // Must run before painting starts, because it replaces emitPos with the spawned prefab's
        // third child.
        SpawnPipping();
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

	public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
            return;

        // Parenting the button to the item's parent raises the parent's child count above 1.
        // OnTouch checks that count to send presses to the button instead of starting a drag.
        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
		playBtn.layer = 10;
		Vector3 pos = trans.position;
		pos.y += 0.0035f;
		playBtn.transform.localPosition = new Vector3(0.0083f, -0.0002f, 0.0023f);
		playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
		playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180f, 90f, 180f));
		playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;
	}

	public void UnlockItem()
	{
		isPossible = true;
	}

	private void OnTrayClose()
	{
	}

	/// <summary>
	/// Picks butPrefabs or pippingPrefabs by isBut and zeroes its local transform so it sits on
	/// pippingHolder. The prefab needs at least three children: child 0 is tinted with color and
	/// child 2 is the emit point.
	/// </summary>
	private void SpawnPipping()
	{
		GameObject pipping;
		if (isBut)
		{
			pipping = Instantiate(Singleton<BottomDecoSunbanJojulja>.Instance.butPrefabs, pippingHolder.transform);
		}
		else
		{
			pipping = Instantiate(Singleton<BottomDecoSunbanJojulja>.Instance.pippingPrefabs, pippingHolder.transform);
		}
		pipping.transform.localPosition = Vector3.zero;
		pipping.transform.localRotation = Quaternion.Euler(Vector3.zero);
		pipping.transform.localScale = Vector3.one;
		// Reading Renderer.material gives this renderer its own material instance, so the tint
		// does not reach other users of the shared material.
		pipping.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", color);
		emitPos = pipping.transform.GetChild(2).gameObject;
	}

	private bool CheckTouch(MTouch touch)
	{
		// Only whether the ray hits this item's box collider within 1000 units matters; the hit
		// details are discarded.
		return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out var hitInfo, 1000f);
	}

	public void OnTouch(List<MTouch> touches)
	{
		if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}

		// A new press is only looked for while no touch is held; later calls only watch the
		// claimed touch for its release.
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
			if (touch == null || longPressing)
			{
				return;
			}
			// While a sibling such as the play button exists, the press goes to that button's
			// OnRelease and the touch is dropped, so no drag begins.
			if (transform.parent.childCount > 1)
			{
                playBtn.GetComponent<PlayAdsButton>().OnRelease();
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
			// Started by name so that StopLongPress can stop it by the same name.
			StartCoroutine("LongTouch");
		}
		else if (touch.State == MTouchState.Release)
		{
			// Resetting soundOn makes the first hit of the next drag start the piping sound again.
			isFirst = true;
			touch = null;
			lastP = Vector3.zero;
			soundOn = false;
			StopLongPress();
		}
	}

	private void StopLongPress()
	{
		StopCoroutine("LongTouch");
		longPressing = false;
	}

	private void Update()
	{
		if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}
		float downScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
		// Dragged scale is the rest scale times TrayItemDownScale, e.g. orgScale (2,2,2) with
		// downScale 0.5 gives (1,1,1).
		targetAttachScale = new Vector3(orgScale.x * downScale, orgScale.y * downScale, orgScale.z * downScale);
		Quaternion localRotation = trans.localRotation;
		attachScale = trans.localScale;
		// At 60 fps lerpT is about 0.5, so the item closes half the gap each frame. At 30 fps or
		// slower it reaches 1, and Lerp/Slerp clamp it, so the item snaps.
		float lerpT = Time.deltaTime * 30f;
		if (touch != null)
		{
			Vector3 position = trans.position;
			if (dragState == DragState.FULL)
			{
				// The touch ray has left the tray collider. The panel is closed once and the back
				// button shown, then the item follows the touch on the work plane, turns to
				// Onrotation and shrinks.
				if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out var _, 1000f))
				{
					if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed)
					{
						Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
						Singleton<GuiJojulja>.Instance.ShowBackBtn();
					}
					upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
					Vector3 aimPos;
					// TrayParallel picks the target plane: a horizontal plane at the tool's height
					// plus an offset, or a camera-facing plane at depthLen + 0.5 plus an offset.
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
					// Still over the tray: the item follows the touch at depthLen + 0.3 and keeps
					// its rest rotation and scale.
					Vector3 aimPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
					position = Vector3.Lerp(position, aimPos, lerpT);
					curRot = Quaternion.Slerp(curRot, orgRot, lerpT);
					attachScale = Vector3.Lerp(attachScale, orgScale, lerpT);
					lastP = Vector3.zero;
				}

                // On any frame that is not Hold, this return also skips the final position,
                // rotation and scale writes.
                if (touch.State != MTouchState.Hold)
                    return;

				// Projects the emit point to the screen and casts from the game camera through
				// that pixel, so the paint lands on whatever is visible behind the nozzle.
				Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(emitPos.transform.position));
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoCream")))
				{
					EumsikMulchae component = hitInfo.collider.GetComponent<EumsikMulchae>();
					RootAddSpiceSplat(hitInfo, (Color32)pippingColor);
					this.stackTime += Time.deltaTime;
					if (!this.soundOn)
					{
						Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.pipping, 3f, -1f);
						this.soundOn = true;
					}
					if (this.stackTime > 2f)
					{
						this.stackTime = 0f;
						this.soundOn = false;
					}
				} 
			}

            trans.position = position;
		} 
		else
        {
            Vector3 localPosition = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerpT);
            trans.localPosition = localPosition;
            lastP = Vector3.zero;
        }

		trans.localRotation = curRot;
		trans.localScale = attachScale;
	}

	internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
	{
		// The hit point is moved into the collider's local space so it can be compared with raw
		// mesh vertices.
		Matrix4x4 worldToLocalMatrix = hit.collider.transform.localToWorldMatrix.inverse;
		Vector3 localHit = worldToLocalMatrix.MultiplyPoint(hit.point);
		Vector3[] vertices = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
		Color32[] colors = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;
		for (int j = 0; j < vertices.Length; j++)
		{
			// Vertices are scaled only by localScale.x. The 0.0001 squared-distance limit
			// recolours vertices within 0.01 units of the hit; alpha is forced to 255.
			float sqrMagnitude = (localHit - vertices[j] * hit.collider.transform.localScale.x).sqrMagnitude;
			if (sqrMagnitude < 0.0001f)
			{
				colors[j].r = color.r;
				colors[j].g = color.g;
				colors[j].b = color.b;
				colors[j].a = 255;
			}
		}
		// The colours are written to sharedMesh, so every object using that mesh shows the paint.
		hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32 = colors;
	}


	/// <summary>
	/// If the touch is released or gone after 0.1 s, dragState stays LIMITED for the rest of that
	/// press.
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
