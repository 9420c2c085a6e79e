/*
 * A box item on the bottom tray that the player can drag; dropping it on the dish's box collider
 * paints the take-out box with this item's texture and records it in EumsikJojulja. A press starts
 * LongTouch, which after 0.1 s of holding switches dragState from LIMITED to FULL. Only in FULL
 * does Update move the item: it follows the finger over the tray, or, once off the tray collider,
 * closes the BottomDecoSunbanJojulja tray and is carried tilted and shrunk. Extra items stay
 * locked until LocalDataController reports them possible, and a play button beside them takes
 * their presses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomTrayBoxItem : MonoBehaviour
{
	/// <summary>
	/// LIMITED keeps the item where it is while pressed; FULL lets Update move it with the finger.
	/// </summary>
	private enum DragState
	{
		LIMITED = 0,
		FULL = 1,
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

	private bool isFirst = true;

	private DragState dragState;

	private Vector2 firstTouchPos;

	private bool longPressing;

	private Vector3 targetAttachScale;

	private Vector3 attachScale;
	public Vector3 Onrotation;
    public int idx;
    public bool isPossible= true;
    private List<Vector3> readMeshVertex;
    public GameObject readMeshVertexObject;
    private float decoRotYVal;
    public GameObject playBtn;
    public bool isExItem;
    public int ExItemNum;
    private Collider curCollider;
    public Texture boxTexture;
	
    private void Start()
	{
		started = true;
		boxCol = GetComponent<BoxCollider>();
        trans = GetComponent<Transform>();
		orgPos = trans.localPosition;
		orgRot = trans.localRotation;
		orgScale = trans.localScale;
		curRot = orgRot;
        readMeshVertex = new List<Vector3>();

		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TRAY_ITEMS);

		Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;
        // A property block sets _MainTex on the first two child renderers without changing their
        // shared material.
        MaterialPropertyBlock props = new MaterialPropertyBlock();
        props.SetTexture(Shader.PropertyToID("_MainTex"), boxTexture);
        trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(props);
        trans.GetChild(1).transform.GetComponent<MeshRenderer>().SetPropertyBlock(props);
        UpdatePossible();
    }

    void OnBottomSunbanOpen()
    {
        // When GetUnlockItem returns 1, opening the tray unlocks the item and removes its play
        // button.
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            isPossible = true;
            if(playBtn!=null)
            Destroy(playBtn);
        }
          
    }

    void OnBottomSunbanClosed()
    {
       
    }

    private void UpdatePossible()
    {
        // Only extra items can be locked. A locked one gets a play button unless GetUnlockItem
        // returns 1, in which case it stays locked with no button until the tray opens.
        if(isExItem){
            if(!LocalDataController.Instance.ExDecoBoxPossible(ExItemNum)){
                if (LocalDataController.Instance.GetUnlockItem() != 1)
                {
                    SpawnPlayBtn();
                }
                
                this.isPossible = false;
            }else
            {
                isPossible = true;
            }
        }
    }

    public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
            return;
        // The button is parented to this item's parent, making it a sibling; OnTouch checks
        // whether the parent has more than one child to route presses to it. Its local offset,
        // scale and rotation are fixed values, and curObj links it back to this item.
        playBtn = Instantiate<GameObject>(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
        playBtn.layer = 10;
        Vector3 inTrayP = trans.position;
        inTrayP.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.015f, 0.0043f, -0.0035f);
        playBtn.transform.localScale = new Vector3(0.003474401f, 0.003474401f, 0.003474401f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
        playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;

    }

   public void UnlockItem()
    {
        isPossible = true;
        LocalDataController.Instance.SetDecoBox(ExItemNum);
    }

    private void OnTrayClose()
	{
	}

	private bool CheckTouch(MTouch touch)
	{
		RaycastHit hitInfo;

        // Ray from the tray camera against this item's box collider, up to 1000 units.
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hitInfo, 1000f);
	}

	public void OnTouch(List<MTouch> touches)
	{
		// Nothing runs until a GiguJojulja instance exists; Update has the same guard.
		if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(CheckTouch), false);
			if (touch == null || longPressing)
			{
				return;
			}
            // While a play button sits beside the item, the press goes to that button and the
            // touch is dropped, so the item itself is not dragged.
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
			// The touch is claimed and tagged with this item before the 0.1 s LongTouch timer
			// starts; until the timer fires, dragState stays LIMITED.
			touch.Used = true;
			touch.UserData = this;
			waitingForSound = true;
			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            StartCoroutine("LongTouch");
        }
		else if (touch.State == MTouchState.Release)
		{
            if (Singleton<DecoDishJojulja>.Instance != null)
            {
                RaycastHit hitInfo;
                // A release over the dish's box collider, cast from the game camera, applies the
                // texture to the take-out box's first three children and the first child of its
                // fourth. Using .material gives each renderer its own material copy.
                if (Singleton<DecoDishJojulja>.Instance.boxCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000f))
                {
                    var boxval = Singleton<DecoDishJojulja>.Instance.togoBox.transform;

                    boxval.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.boxTexture);
                    boxval.GetChild(1).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.boxTexture);
                    boxval.GetChild(2).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.boxTexture);
                    boxval.GetChild(3).GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.boxTexture);
                    
                    Singleton<EumsikJojulja>.Instance.curTogoBoxTexture = this.boxTexture;
                }
            }
            // Every release resets the drag state and stops the long-press timer, whether or not
            // the box was dropped on the dish.
            isFirst = true;
            touch = null;
			lastP = Vector3.zero;
            curCollider = null;
            StopLongPress();
		}
	}

    private void StopLongPress()
    {
        // Stopping by name only affects coroutines started by name, which matches the string-based
        // start in OnTouch, so both must use the same name.
        StopCoroutine("LongTouch");
        longPressing = false;
    }

    private void Update()
	{
        if (Singleton<GiguJojulja>.Instance == null)
		{
			return;
		}
		float trayItemDownScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
		// Target scale while carried is orgScale times TrayItemDownScale, so (2,2,2) with 0.5
		// becomes (1,1,1).
		targetAttachScale = new Vector3(orgScale.x * trayItemDownScale, orgScale.y * trayItemDownScale, orgScale.z * trayItemDownScale);
		attachScale = trans.localScale;
		// Blend factor per frame: at 60 fps t is 0.5, so each frame closes half the remaining gap.
		float t = Time.deltaTime * 30f;
		if (touch != null)
		{
			Vector3 position = trans.position;
			// In LIMITED the position is written back unchanged, so the item stays put until
			// LongTouch upgrades the drag.
			if (dragState == DragState.FULL)
			{
				RaycastHit hitInfo;
                // Off the tray collider, the tray is closed if open and the item is carried at the
                // tool height when TrayParallel is set, or at a fixed depth from the camera
                // otherwise. It is also turned toward Onrotation and shrunk.
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hitInfo, 1000f))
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
					position = Vector3.Lerp(position, aimPos, t);
					curRot = Quaternion.Slerp(curRot, upsideDownRot, t);
					attachScale = Vector3.Lerp(attachScale, targetAttachScale, t);
					// diff is the movement since the previous frame, along z for the parallel
					// layout or x otherwise, and is kept in lastDiff.
					float diff;
					if (Singleton<GiguJojulja>.Instance.TrayParallel)
					{
						diff = lastP.z - position.z;
					}
					else
					{
						diff = lastP.x - position.x;
					}
					lastDiff = diff;
					lastP = position;
				}
				else
				{
					// Over the tray, the item follows the finger at depthLen + 0.3 rather than the
					// carried depth and returns to its original rotation and scale.
					Vector3 to = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
					position = Vector3.Lerp(position, to, t);
					curRot = Quaternion.Slerp(curRot, orgRot, t);
					attachScale = Vector3.Lerp(attachScale, orgScale, t);
					lastP = Vector3.zero;
				}
			}
			trans.position = position;
		}
		else
		{
			// With no touch, the item eases back to its original local pose at the slower rate of
			// 12.5 per second.
			Vector3 localPosition = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
			curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
			attachScale = Vector3.Lerp(attachScale, orgScale, t);
			trans.localPosition = localPosition;
			lastP = Vector3.zero;
		}
		trans.localRotation = curRot;
		trans.localScale = attachScale;
	}

	private IEnumerator LongTouch()
	{
		// A touch still held after 0.1 s turns on full dragging; one released earlier leaves the
		// drag LIMITED.
		yield return new WaitForSeconds(0.1f);
		if (touch != null && touch.State == MTouchState.Hold)
		{
			dragState = DragState.FULL;
		}
		yield return null;
	}
}
