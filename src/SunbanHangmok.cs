/*
 * Drives a spice shaker sitting on the tray. A press on its box collider starts a LIMITED drag,
 * and the LongTouch coroutine upgrades it to FULL if the touch is still held after 0.1 seconds. In
 * full drag, once the finger leaves the tray collider, Update closes the tray, tilts and shrinks
 * the shaker, and watches its sideways motion for a change of direction. Each reversal plays the
 * pepper sound and sphere-casts below the emitter, seasoning any food, liquid, cup or boiling
 * water hit, or emitting plain particles when nothing is hit. Without a touch the shaker eases
 * back to its original local pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SunbanHangmok : MonoBehaviour
{
    bool started = false;

    //Particle
    public int ShakeEmitRate = 10;
    public float ShakeIntervalSpeed = 0.1f;

    /// <summary>
    /// The taste added, with a weight of 2, to food, liquid and table-liquid targets hit by a
    /// shake.
    /// </summary>
    public SpiceTaste taste;

    public ParticleSystem particleSystem;
    /// <summary>
    /// Emits 10 particles for each spiceable component hit; particleSystem fires only when nothing
    /// spiceable is hit, and its angle is offset while shaking.
    /// </summary>
    public ParticleSystem burstParticleSystem;

    public float UpsideDownAngle = 120f;

    Transform trans;

    BoxCollider boxCol;

    //Splatter
    public bool UseSplat = false;
    /// <summary>
    /// Splat colour when UseSplat is on, and also the colour that boiling water drifts toward,
    /// whether or not UseSplat is set.
    /// </summary>
    public Color SplatColor;

    public bool UseLiquidColor = true;
    public Color LiquidColor = Color.white;

    public SoriHyogwa pepper;

    MTouch touch;

    /// <summary>
    /// Original local pose, captured in Start; the shaker returns to it when released or when it is
    /// back over the tray.
    /// </summary>
    Vector3 orgPos;
    Quaternion orgRot;
    Quaternion orgParticleRot;
    /// <summary>
    /// Recomputed on every full-drag frame off the tray, from orgRot and the GiguJojulja angle
    /// offsets.
    /// </summary>
    Quaternion upsideDownRot;

    Vector3 orgScale;


    /// <summary>
    /// Previous position and movement, used to detect a reversal; lastP is zeroed whenever the
    /// shaker is not shaking, so the first shaking frame measures against the origin.
    /// </summary>
    Vector3 lastP;
    float lastDiff;
    float lastShake;

    bool waitingForSound;

    bool outsideTray;

    float lastDrip;

    //For Collision Detection;
    public float SoundEffectDelay = 0;

    DragState dragState;
    enum DragState { LIMITED, FULL };


    //User Interactive;
    Vector2 firstTouchPos;
    bool longPressing;

    /// <summary>
    /// The shrunken scale used while shaking, and the scale written back at the end of each frame.
    /// </summary>
    Vector3 targetAttachScale;
    Vector3 attachScale;

    void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();

        trans = transform;

        orgPos = trans.localPosition;
        orgRot = trans.localRotation;
        orgScale = trans.localScale;
        // Cached so the tilt offset is always added to the original particle angle instead of
        // building up frame after frame.
        orgParticleRot = particleSystem.transform.localRotation;

        //Add Touch
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
    }

    private void OnTrayClose()
    {
    }

    //First Touch Needs to interact with Hangmok
    private bool CheckTouch(MTouch touch)
    {
        RaycastHit hit;

        // Casts the ray through the tray camera; only touches that hit the shaker's own box
        // collider within 1000 units qualify.
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000f);
    }


    public void OnTouch(List<MTouch> touches)
    {
        if(Singleton<GiguJojulja>.Instance == null) return;

        if(touch == null)
        {
            // Takes a touch in Press state that passes CheckTouch; the drag starts in LIMITED,
            // where Update only writes back the current position.
            touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(CheckTouch), false);
            if(touch == null || longPressing) return;

            dragState = DragState.LIMITED;

            touch.Used = true;
            touch.UserData = this;

            waitingForSound = true;

            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);

            // Started by name, so StopLongPress can stop it by name on release.
            StartCoroutine("LongTouch");

        }
        else if(touch.State == MTouchState.Release)
        {
            // Release drops the touch and resets lastP, so the next shake tracks reversals from
            // scratch.
            touch = null;
            lastP = Vector3.zero;
            StopLongPress();
        }
    }

	void StopLongPress()
	{
		StopCoroutine("LongTouch");
		longPressing = false;
	}
	void OnParticleHit(ParticleDelegate dl, ref ParticleCollisionEvent collisionEvent)
	{

	}

	void SpiceFgoFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        EumsikMulchae food = collider.GetComponent<EumsikMulchae>();
        // Uses a fixed weight of 2; when enabled, the splat lands at the given intersection.
        food.Instance.RootAddSpiceTaste(taste, 2f);

		if (UseSplat)
			food.Instance.RootAddSpiceSplat(SplatColor, intersection, projectIntersection);
    }
    void SpiceLqdFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        LiquidFoodGameObject food = collider.GetComponent<LiquidFoodGameObject>();
        
        // Liquid objects without an instance are skipped.
        if(food.Instance == null)
        {
            return;
        }

        food.Instance.RootAddSpiceTaste(taste, 2f);
        

        if(UseSplat)
            food.Instance.RootAddSpiceSplat(SplatColor, intersection, projectIntersection);
    }
        void SpiceCwFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        CupWater cup = collider.GetComponent<CupWater>();

        // The taste goes to the first entry of tableLiquidFood, not to the cup; if the list is
        // empty nothing happens, not even the splat.
        if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count == 0)
        {
            return;
        }

        Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].RootAddSpiceTaste(taste, 2f);

        if(UseSplat)
            cup.RootAddSpiceSplat(SplatColor);
    }

    void SpiceBwFromCollider(Collider collider, float amount, Vector3 intersection, bool projectIntersection)
    {
        BoilWater bw = collider.GetComponent<BoilWater>();
        NambiJojulja nJojulja = Singleton<NambiJojulja>.Instance;

        // Each hit moves the pot's target colour 5% toward SplatColor and keeps its current alpha;
        // for example, red at 0 heading to 1 reaches 0.05 after one hit and 0.0975 after two.
        float step     = 0.05f;
        Color splatCol = SplatColor;
        splatCol.a     = nJojulja.tgcolor.a;
        nJojulja.tgcolor = Color.Lerp(nJojulja.tgcolor, splatCol, step);
    }
    void Update()
    {
        if(Singleton<GiguJojulja>.Instance == null) return;
        // The target scale while shaking is orgScale shrunk uniformly by TrayItemDownScale; a
        // value of 0.5 halves each axis.
        float trayScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * trayScale, orgScale.y * trayScale, orgScale.z * trayScale);
        // Starts from the current pose; the branches below replace these values, and they are
        // written back at the end of Update.
        Quaternion targetRotation = trans.localRotation;
        attachScale = trans.localScale;

        // The lerp factor runs at 30 per second, giving 0.5 at 60 fps; above 1, Unity's Lerp and
        // Slerp clamp it, so the shaker snaps straight to its target.
        float deltaTime = Time.deltaTime * 30f;

        if(touch != null)
        {
            Vector3 currentPos = trans.position;

            if(dragState == DragState.FULL)
            {
                RaycastHit hit;
                // A miss means the finger is off the tray, and shaking happens only then.
                if(!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
                {
                    // The button animations play only while the tray is still open; Close is then
                    // called on every frame the shaker stays off the tray.
                    if(!Singleton<SunbanJojulja>.Instance.IsClosed)
                    {
                        Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().trayP.transform.GetComponent<Animation>().Play("buttonAnim");
                        
                        if(Singleton<GlazingController>.Instance != null)
                            Singleton<GuiJojulja>.Instance.glazingButton.GetComponent<GlazingToolButton>().trayOnF();
                    }

                    Singleton<SunbanJojulja>.Instance.Close();

                    upsideDownRot = orgRot * Quaternion.Euler(Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetX, 0, Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetZ);

                    Vector3 v;

                    // With TrayParallel set, the touch is projected relative to the tool position
                    // raised by TrayItemParallelOffsetY; otherwise onto a camera plane at depthLen
                    // plus 0.5 plus the depth offset.
                    if(Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        v = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0f, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0f));
                    }
                    else
                    {
                        v = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }

                    // Only the emitter's x angle gets the offset.
                    Quaternion particle = Quaternion.Euler(orgParticleRot.eulerAngles.x + Singleton<GiguJojulja>.Instance.TrayItemParticleOffsetX, orgParticleRot.eulerAngles.y, orgParticleRot.eulerAngles.z);

                    particleSystem.transform.localRotation = particle;

                    currentPos = Vector3.Lerp(currentPos, v, deltaTime);
                    targetRotation = Quaternion.Slerp(targetRotation, upsideDownRot, deltaTime);
                    attachScale = Vector3.Lerp(attachScale, targetAttachScale, deltaTime);

                    float diff;

                    bool emit = false;

                    // A shake is a reversal of motion: in parallel mode, z switches from
                    // increasing to decreasing; otherwise, x switches from decreasing to
                    // increasing. For example, x going 0.50, 0.40, 0.45 gives diffs of 0.10 then
                    // −0.05, so the third frame emits.
                    if(Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        diff = lastP.z - currentPos.z;
                        emit = diff > 0 && lastDiff < 0;
                    }
                    else
                    {   
                        diff = lastP.x - currentPos.x;
                        emit = diff < 0 && lastDiff > 0;
                    }

                    if(emit )
                    {
                        Singleton<SoriJojulja>.Instance.PlayEffect(pepper, 0.6f, -1f);

                        //Burst
                        int col = 0;

                        // Sweeps a sphere of radius 0.03 down 100 units from one unit above the
                        // emitter; a collider carrying several of the checked components is
                        // seasoned once per component.
                        RaycastHit[] array = Physics.SphereCastAll(particleSystem.transform.position + Vector3.up, 0.03f, Vector3.down, 100);
                        
                        for(int i = 0; i < array.Length; i++)
                        {
                            if(array[i].collider.GetComponent<EumsikMulchae>() != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceFgoFromCollider(array[i].collider, 5, burstParticleSystem.transform.position, true);
                                col++;
                            }

                            if(array[i].collider.GetComponent<LiquidFoodGameObject>() != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceLqdFromCollider(array[i].collider, 5, burstParticleSystem.transform.position, true);
                                col++;
                            }

                            if(array[i].collider.GetComponent<CupWater>() != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceCwFromCollider(array[i].collider, 5, burstParticleSystem.transform.position, true);
                                col++;
                            }
                            if(array[i].collider.GetComponent<BoilWater>() != null)
                            {
                                burstParticleSystem.Emit(10);
                                SpiceBwFromCollider(array[i].collider, 5, burstParticleSystem.transform.position, true);
                                col++;
                            }
                        }

                        // Plain shake particles appear only when nothing spiceable was under the
                        // shaker.
                        if(col == 0)
                        {
                            particleSystem.Emit(ShakeEmitRate);
                        }
                    }
                    
                    lastDiff = diff;
                    lastP = currentPos;
                }
                else {
                    // Back over the tray, the shaker follows the finger at depthLen plus 0.3 and
                    // returns to its original rotation and scale.
                    Vector3 v = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    currentPos = Vector3.Lerp(currentPos, v, deltaTime);
                    targetRotation = Quaternion.Slerp(targetRotation, orgRot, deltaTime);
                    attachScale = Vector3.Lerp(attachScale, orgScale, deltaTime);
                    
                    lastP = Vector3.zero;
                }
            }
            // World position is written only while a touch is held; in LIMITED the unchanged
            // position is written back.
            trans.position = currentPos;
        }
        else {
            // A released shaker eases back in local space at 12.5 per second, while its scale uses
            // the 30-per-second factor.
            Vector3 p = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            targetRotation = Quaternion.Slerp(targetRotation, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, deltaTime);
            trans.localPosition = p;

            lastP = Vector3.zero;
        }
        trans.localRotation = targetRotation;
        trans.localScale = attachScale;
    }


    IEnumerator LongTouch()
    {
        // After 0.1 seconds, a touch still in Hold upgrades the drag to FULL; any other state
        // leaves it LIMITED.
        yield return new WaitForSeconds(0.1f);

        if (touch != null && touch.State == MTouchState.Hold)
        {
                dragState = DragState.FULL;
        }

        yield return null;
    }
}
