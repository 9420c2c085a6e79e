/*
 * Lets a sauce bottle on the bottom topping tray be pressed and dragged off the tray, then tints
 * the gas range's Bw with targetColor on release. Start stores the resting local pose, colours two
 * child meshes with targetColor and registers OnTouch with TouchSystem and with the topping tray's
 * open event. OnTouch claims a press on the box collider and starts LongTouch, which promotes
 * dragState to FULL after a 0.1 second hold. Update eases position, rotation and scale toward the
 * touch while FULL, or back to the stored pose once touch is cleared. Extra items stay locked
 * behind a play button until isPossible is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BottomTraySauceItem : MonoBehaviour
{
    private bool started;

    private Transform trans;

    private BoxCollider boxCol;

    public bool UseSplat;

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

    private BottomTraySauceItem.DragState dragState;

    private Vector2 firstTouchPos;

    private bool longPressing;

    private Vector3 targetAttachScale;

    private Vector3 attachScale;

    /// <summary>
    /// Multiplier for the off-tray size; for example, 0.8 turns an orgScale of (1,1,1) into
    /// (0.8,0.8,0.8) in Update.
    /// </summary>
    public float targetScale;

    public Vector3 Onrotation;

    public int ShakeEmitRate = 10;

    public float ShakeIntervalSpeed = 0.1f;

    public float UpsideDownAngle = 120f;

    public EumsikBoksa spawnBluePrint;

    public GameObject playBtn;

    public bool isExItem;

    public int ExItemNum;

    /// <summary>
    /// Defaults to false, and UpdatePossible changes it only for extra items, so other bottles need
    /// a serialized true or the global unlock flag from OnBottomSunbanOpen.
    /// </summary>
    public bool isPossible = false;

    public Color targetColor;

    public Color subTargetColor;

    public Color subTargetColorB;

    public List<Color> targetColorList;

    private void Start()
    {
        started = true;
        boxCol = GetComponent<BoxCollider>();
        trans = transform;
        orgPos = trans.localPosition;
        orgRot = trans.localRotation;
        curRot = trans.localRotation;
        orgScale = trans.localScale;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TRAY_ITEMS);
        Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;
        // One block sets _Color on children 2 and 1, so the item relies on those child indexes
        // holding MeshRenderers.
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        materialPropertyBlock.SetColor(Shader.PropertyToID("_Color"), targetColor);
        trans.GetChild(2).transform.GetComponent<MeshRenderer>().SetPropertyBlock(materialPropertyBlock);
        trans.GetChild(1).transform.GetComponent<MeshRenderer>().SetPropertyBlock(materialPropertyBlock);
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

    /// <summary>
    /// A locked extra item is marked unusable and, unless the global unlock flag is 1, gets a play
    /// button; an unlocked one becomes usable.
    /// </summary>
    private void UpdatePossible()
    {
        if (isExItem)
        {
            if (!LocalDataController.Instance.ExSaucePossible(ExItemNum))
            {
                if (LocalDataController.Instance.GetUnlockItem() != 1)
                {
                    SpawnPlayBtn();
                }
                isPossible = false;
            }
            else
            {
                isPossible = true;
            }
        }
    }

    public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        // The button becomes a sibling of the bottle, which OnTouch detects through the parent's
        // childCount.
        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
        playBtn.layer = 10;

        Vector3 p = trans.position;
        p.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.0091f, 0.0045f, -0.0008f);
        playBtn.transform.localScale = new Vector3(0.003474401f, 0.003474401f, 0.003474401f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));

        playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;
    }

    /// <summary>
    /// Makes the bottle usable at once and stores ExItemNum through SetSauce.
    /// </summary>
    public void UnlockItem()
    {
        isPossible = true;
        LocalDataController.Instance.SetSauce(ExItemNum);
    }
    private void OnTrayClose()
    {
    }

    private bool CheckTouch(MTouch touch)
    {
        RaycastHit raycastHit;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out raycastHit, 1000f);
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;
        // A null touch means a new press is looked for; otherwise only the owned touch's release
        // is handled.
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
            if (touch == null || longPressing)
            {
                return;
            }

            // Assumes the sibling at index 1 is the play button, forwards the press to it and
            // drops the touch without dragging.
            if (this.transform.parent.childCount > 1)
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

            // Each accepted press starts LIMITED and is marked used and owned by this bottle
            // before LongTouch is started by name.
            dragState = DragState.LIMITED;
            touch.Used = true;
            touch.UserData = this;
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<BottomDecoSunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            StartCoroutine("LongTouch");
        }
        else if (touch.State == MTouchState.Release)
        {
            // No raycast is made here, so the colour and FlowLiquid sound apply on any release
            // while GasRangeJojulja exists.
            if (Singleton<GasRangeJojulja>.Instance != null)
            {
                Singleton<GasRangeJojulja>.Instance.Bw.UpdateColor(targetColor);
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.FlowLiquid, 1f, -1f);
            }
            touch = null;
            lastP = Vector3.zero;
            // Stopping LongTouch keeps a tap shorter than 0.1 seconds in LIMITED.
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
        { return; }
        float downScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * targetScale, orgScale.y * targetScale, orgScale.z * targetScale);
        Quaternion localRotation = trans.localRotation;
        attachScale = trans.localScale;
        // At 60 fps lerpT is 0.5, halving the gap each frame; Lerp and Slerp clamp it at 1, so
        // slow frames snap straight to the target.
        float lerpT = Time.deltaTime * 30f;

        if (touch != null)
        {
            Vector3 position = trans.position;
            if (dragState == DragState.LIMITED)
            {
            }
            // Only FULL moves the bottle; while LIMITED, the position is written back unchanged.
            if (dragState == DragState.FULL)
            {
                RaycastHit raycastHit;
                if (!Singleton<BottomTopingSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out raycastHit, 1000f))
                {
                    // The IsClosed check runs CloseP and ShowBackBtn once when the finger first
                    // leaves the tray.
                    if (!Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed)
                    {
                        Singleton<BottomTopingSunbanJojulja>.Instance.CloseP();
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
                        // The depth is depthLen + 0.5 + TrayItemDepthOffset, taken from
                        // BottomDecoSunbanJojulja; for example, 2 + 0.5 + 0.2 gives 2.7.
                        aimPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<BottomDecoSunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }
                    position = Vector3.Lerp(position, aimPos, lerpT);
                    curRot = Quaternion.Slerp(curRot, upsideDownRot, lerpT);
                    attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpT);

                }
                else
                {
                    // Over the tray, the bottle follows at the shallower depthLen + 0.3 and
                    // returns to its resting rotation and scale.
                    Vector3 aimPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<BottomDecoSunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    position = Vector3.Lerp(position, aimPos, lerpT);
                    curRot = Quaternion.Slerp(curRot, orgRot, lerpT);
                    attachScale = Vector3.Lerp(attachScale, orgScale, lerpT);
                    lastP = Vector3.zero;
                }
            }

            trans.position = position;
        }
        else
        {
            // The return to orgPos and orgRot uses deltaTime × 12.5, about 0.21 per frame at 60
            // fps, while the scale still uses lerpT.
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
    /// After 0.1 seconds, sets FULL only if the owned touch is still in Hold.
    /// </summary>
    private IEnumerator LongTouch()
    {
        yield return new WaitForSeconds(0.1f);
        if (touch != null && touch.State == MTouchState.Hold)
        {
            dragState = DragState.FULL;
        }
        yield return null;
        yield break;
    }

    private enum DragState
    {
        LIMITED,
        FULL
    }
}
