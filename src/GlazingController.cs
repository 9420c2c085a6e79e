/*
 * Runs the glazing station, where two levers and a slide handle are dragged by touch. OnTouch only
 * claims or releases one touch per control, found by raycasting against that control's collider.
 * Update reads each claimed touch's Hold state, then eases, clamps and applies the angles and
 * positions. Pulling either lever far enough turns the turntable 90°, and holding the slide down
 * grows the liquid stream and paints vertex colours onto meshes on the decoCream layer under the
 * ray points. Start registers the touch delegate; OnDestroy removes it and resets the camera
 * offsets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GlazingController : Singleton<GlazingController>
{
	EumsikJojulja EumsikJojulja;

    MTouch touch;

    public GameObject joyStick;
    public GameObject joyStickHeader;
    float JoyStickRot;
    float JoyStickTargetRot;
    Quaternion JoyStickOriginRot;
    public Collider JoyStickCollider;
    float touchDeltaDist;
    MTouch joystickTouch;
    Vector2 firstPrePos, prePos;
    public bool isRotaing = false;

    public GameObject joyStickB;
    public GameObject joyStickBHeader;
    float JoyStickBRot;
    float JoyStickBTargetRot;
    Quaternion JoyStickBOriginRot;
    public Collider JoyStickBCollider;
    float touchBDeltaDist;
    MTouch joystickBTouch;
    Vector2 firstPrePosB, prePosB;

    public Collider ButtonCollider;

    float cameraTargetOffset;
    float cameraOffset;
    float cameraTargetOffsetZ;
    float cameraOffsetZ;

    public GameObject glazingRotGeo;
    float glCurRotY;
    float glTargetRotY;
    float glOriginRotY;
    bool isRotGeoMoved, isRotGeoMovedB;

    public GameObject glazingSlideGeo;
    public GameObject glazerGeo;
    public GameObject glazingLqdObj;
    public Vector3 glazingLqdOriginScale;
    public float glazingLqdCurY;

    public Collider glazingSlideCol;
    float slideTouchDeltaDist;
    MTouch slideTouch;
    Vector2 firstSlidePrePos, slidePrePos;
    float slideCurYPos, slideOriginYPos;
    bool glazingLqdOn;


    public GameObject slotA, slotB, slotC, slotD;

    public Transform rayPointA;
    public Transform rayPointB;

    public List<Transform> glazingRayPointList;

    Transform curDonut;

    public GlazingLiquid glLiquid;

    public GlazingLiquid prLiquid;
    public Collider glazingCol;
    public Collider pressureCol;


    public GlazingPressure glPressure;
    public Color curColor;

    public bool isCamPosA = true;

    public SoriJeryo glazingLoop;

	/// <summary>
	/// Records the rest rotations, slide height and liquid scale that Update eases back to. An
	/// autoFoodImport other than -1 from GiguLoader spawns that tray food.
	/// </summary>
	void Start ()
	{
        Singleton<BottomSunbanJojulja>.Instance.SetItems(0);

		this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(this.OnTouch, TouchWoosun.TOOL);

        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }

        JoyStickOriginRot = joyStick.transform.localRotation;
        JoyStickBOriginRot = joyStickB.transform.localRotation;

        glOriginRotY = glCurRotY = glTargetRotY = glazingRotGeo.transform.localRotation.eulerAngles.y;
        slideCurYPos = slideOriginYPos = glazingSlideGeo.transform.localPosition.y;
        glazingLqdOriginScale = glazingLqdObj.transform.localScale;
        glazingLqdObj.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", curColor);
	}

    /// <summary>
    /// Waits until the end of the frame so the spawned food exists, then releases each table item's
    /// drag with ReleaseTouch(false).
    /// </summary>
    IEnumerator SpawnFoodCo()
    {
        yield return new WaitForEndOfFrame();
        if(EumsikJojulja.Instance.tableFood.Count > 0)
        {
            foreach (EumsikGakChae ff in EumsikJojulja.Instance.tableFood)
            {
                ff.Object.drag.ReleaseTouch(false);
            }
        }
    }

    void OnTouch(List<MTouch> touches)
    {
        #region Slide Touch

        // Each control keeps one touch from its Press until its Release. A free control looks for
        // a new press on its collider each call, and a held one is dropped only when its touch
        // reports Release.
        if (slideTouch == null)
        {
            // Released
            slideTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, SlideTouchFilter);

            if (slideTouch != null)
            {
                firstSlidePrePos = slideTouch.Position;
                this.SlideOn();
                // Liquid flow stays on from this press until the release, whether or not Update
                // sees Hold.
                glazingLqdOn = true;

                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.glazerFulling, 1);

            }
        } 
        else if (slideTouch.State == MTouchState.Release)
        {
            glazingLqdOn = false;
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.glazerGlazing, 2);

            slideTouch = null;
        }

        #endregion

        #region Joystick Touch
        
        if (joystickTouch == null)
        {
            // Released
            joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickTouchFilter);
            
            if (joystickTouch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.glazerLever);
                firstPrePos = joystickTouch.Position;
            }
            
        } else if (joystickTouch.State == MTouchState.Release)
        {
            joystickTouch = null;
        }


        #endregion

        #region Joystick B Touch
        
        if (joystickBTouch == null)
        {
            // Released
            joystickBTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickBTouchFilter);
            
            if (joystickBTouch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.glazerLever);
                firstPrePosB = joystickBTouch.Position;
            }
            
        } else
        {
            // This return only ends OnTouch, because this region is the last one.
            if (joystickBTouch.State != MTouchState.Release)
                return;

            joystickBTouch = null;
        }
        
        
        #endregion

    }

    bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return this.ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000);
    }

    /// <summary>
    /// The filters accept a touch whose ray hits the control's collider within 1000 units.
    /// </summary>
    bool JoyStickTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return this.JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000);
    }

    bool JoyStickBTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return this.JoyStickBCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000);
    }

    bool SlideTouchFilter(MTouch MTouch)
    {
        RaycastHit hit;
        return this.glazingSlideCol.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000);
    }

    /// <summary>
    /// Sets whether Update eases the camera offsets to 0 (position A) or toward the tool's tray
    /// offsets.
    /// </summary>
    public void SetCamPosAOn()
    {
        isCamPosA = true;
    }

    public void SetCamPosAOff()
    {
        isCamPosA = false;
    }

    /// <summary>
    /// Only advances the target angle by 90°, and the target grows without bound. Update eases
    /// glCurRotY toward it.
    /// </summary>
    void RotateCenterRotGeo()
    {
        glTargetRotY = glTargetRotY + 90f;
    }

    float joyStickLen = 25f;
    float joyStickBLen = 25f;

	void Update ()
	{
        if (joystickTouch == null)
        {
            // JoyStickTargetRot is never assigned in this class, so a released lever eases toward
            // 0. The clamp below then holds it at -19, which is above -23 and re-arms the
            // turntable.
            JoyStickRot = Mathf.Lerp(JoyStickRot, JoyStickTargetRot, Time.deltaTime * 5f);
        }
        else if (joystickTouch.State == MTouchState.Hold)
        {
            Vector2 a = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);
            // Measured against 1.5 times the starting y, so the value depends on where the finger
            // began. For example, a touch at y 400 that has not moved gives 400 - 600 = -200, the
            // start of the input range.
            touchDeltaDist = joystickTouch.Position.y - (firstPrePos.y * 1.5f);
            Vector2 dir = (joystickTouch.Position - prePos).normalized;

            // Remap gets the input range -200..-650 and the output range -20..-65 degrees.
            float rotY = MathHelperDonut.Remap(touchDeltaDist, -200f, -650f, -20f, -65f);
            JoyStickRot = rotY;

            // isRotaing is true while the latest movement points down the screen.
            if(dir.y < 0)
                this.isRotaing = true;
            else
                this.isRotaing = false;
            
            prePos = joystickTouch.Position;
        }

            // This clamp runs every frame, held or not. Values above -20 are pinned to -19, and
            // values below -65 are pinned to -64.
            if(JoyStickRot > -20)
                JoyStickRot = -19f;

            if(JoyStickRot < -65f)
                JoyStickRot = -64f;

            // The turntable turns once when the lever passes -48 and is re-armed only after the
            // lever comes back above -23, so one pull gives one 90° step.
            if(JoyStickRot < -48f && isRotGeoMoved == false)
            {
                RotateCenterRotGeo();
                isRotGeoMoved = true;
            }

            if(JoyStickRot > -23)
                isRotGeoMoved = false;


        joyStick.transform.localRotation = Quaternion.Euler(JoyStickRot, 
                                                         JoyStickOriginRot.eulerAngles.y, 
                                                         JoyStickOriginRot.eulerAngles.z);


        if (joystickBTouch == null)
        {
            JoyStickBRot = Mathf.Lerp(JoyStickBRot, JoyStickBTargetRot, Time.deltaTime * 5f);
        }
        else if (joystickBTouch.State == MTouchState.Hold)
        {
            Vector2 a = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickBHeader.transform.position);
            touchDeltaDist = joystickBTouch.Position.y - (firstPrePosB.y * 1.5f);
            Vector2 dir = (joystickBTouch.Position - prePosB).normalized;

            // Lever B mirrors A with positive angles. Its output is 20..65, the turntable triggers
            // above 48 and re-arms below 23, and a released lever settles at 19.
            float rotY = MathHelperDonut.Remap(touchDeltaDist, -200f, -650f, 20f, 65f);
            JoyStickBRot = rotY;

            prePosB = joystickBTouch.Position;
        }


        if(JoyStickBRot < 20)
            JoyStickBRot = 19f;

        if(JoyStickBRot > 65f)
            JoyStickBRot = 64f;

        if(JoyStickBRot > 48f && isRotGeoMovedB == false)
        {
            RotateCenterRotGeo();
            isRotGeoMovedB = true;
        }
        
        if(JoyStickBRot < 23)
            isRotGeoMovedB = false;

        joyStickB.transform.localRotation = Quaternion.Euler(JoyStickBRot, 
                                                         JoyStickBOriginRot.eulerAngles.y, 
                                                         JoyStickBOriginRot.eulerAngles.z);
        if(slideTouch == null)
        {
            slideCurYPos = Mathf.Lerp(slideCurYPos, slideOriginYPos, Time.deltaTime * 5f);
        }
        else if(slideTouch.State == MTouchState.Hold)
        {
            Vector2 a = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);
            // Unlike the levers, the slide uses the plain difference from the starting y.
            touchDeltaDist = slideTouch.Position.y - (firstSlidePrePos.y);
            // The input range 23..-300 maps to heights from slideOriginYPos down to -0.00247. Any
            // result above the rest height is pinned 0.00002 below it.
            slideCurYPos = MathHelperDonut.Remap(touchDeltaDist, 23f, -300f, slideOriginYPos, -0.00247f);
            if(slideCurYPos > slideOriginYPos)
                slideCurYPos = slideOriginYPos - 0.00002f;

            slidePrePos = slideTouch.Position;

            // Paints only while the slide is held, once per frame.
            Glazing();
        }

        glazingSlideGeo.transform.localPosition = new Vector3(glazingSlideGeo.transform.localPosition.x, slideCurYPos, glazingSlideGeo.transform.localPosition.z);
        // The glazer's x follows the slide height: the rest height maps to 0 and -0.00247 maps to
        // 0.00366.
        float glazerCurX = MathHelperDonut.Remap(slideCurYPos, slideOriginYPos, -0.00247f, 0f, 0.00366f);
        glazerGeo.transform.localPosition = new Vector3(glazerCurX, glazerGeo.transform.localPosition.y, glazerGeo.transform.localPosition.z);

        // While flow is on, the stream's y scale eases toward five times its rest value and
        // ripples at full height. When flow is off, the scale eases back and the ripple is 0.
        glazingLqdCurY = Mathf.Lerp(glazingLqdCurY, glazingLqdOn ? glazingLqdOriginScale.y * 5f : glazingLqdOriginScale.y, Time.deltaTime * 15f);
        glazingLqdObj.transform.GetChild(0).GetComponent<GlazerLqd>().MaxWaveHeight = glazingLqdOn ? glazingLqdObj.transform.GetChild(0).GetComponent<GlazerLqd>().OriginMaxWaveHeight : 0f;
        glazingLqdObj.transform.localScale = new Vector3(glazingLqdOriginScale.x, glazingLqdCurY, glazingLqdOriginScale.z);
            
        // PlayLoop runs every frame and gets its previous handle back, at volume 0.5 during flow
        // and 0 otherwise.
        glazingLoop = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<PicaSoriJungsim>.Instance.glazerGlazingLoop, glazingLoop, glazingLqdOn ? 0.5f : 0f);

        glCurRotY = Mathf.Lerp(glCurRotY, glTargetRotY, Time.deltaTime * 5f);
        glazingRotGeo.transform.localRotation = Quaternion.Euler(glazingRotGeo.transform.localRotation.eulerAngles.x, 
                                                                 glCurRotY, 
                                                                 glazingRotGeo.transform.localRotation.eulerAngles.z);
        // MoveX and MoveZ are called every frame with eased offsets. The offsets head toward the
        // tool's tray offsets when position A is off, and toward 0 otherwise.
        if(!isCamPosA)
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = GiguJojulja.Instance != null ? GiguJojulja.Instance.trayCamLeftOffsetScale: 0;
                cameraTargetOffsetZ = GiguJojulja.Instance != null ? GiguJojulja.Instance.trayCamZOffsetScale: 0;
            }
        }
        else
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = 0;
                cameraTargetOffsetZ = 0;              
            }
        }

        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveX(cameraOffset);

        cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
	}

    void SlideOn()
    {
        // Casts 0.054 units upward from rayPointB. If several hits carry GlazingHolder, the last
        // one in the array wins, and RaycastAll returns hits in no fixed order.
        RaycastHit[] hits = Physics.RaycastAll(rayPointB.transform.position, Vector3.up, 0.054f);
        Transform holderTrans = null;

        for(int i=0; i<hits.Length; i++)
        {
            RaycastHit hit = hits[i];
            if(hit.collider.transform.GetComponent<GlazingHolder>() != null)
            {
                holderTrans = hit.collider.transform;
            }
        }

        // Expects the holder's first child to hold the item as its own first child. That item's
        // first child is moved to layer 16.
        if(holderTrans != null && holderTrans.transform.GetChild(0).childCount != 0)
        {
            curDonut = holderTrans.transform.GetChild(0).GetChild(0);
            curDonut.GetChild(0).gameObject.layer = 16;
        }
    }

    void Glazing()
    {
        for (int i = 0; i < glazingRayPointList.Count; i++)
        {
            RaycastHit hit;
            Ray jubangRay = new Ray(glazingRayPointList[i].position, Vector3.down);
            
            // Each ray point casts straight down with no distance limit and hits only the
            // decoCream layer.
            if (Physics.Raycast(jubangRay, out hit, float.PositiveInfinity, (1 << LayerMask.NameToLayer("decoCream"))))
            {
                EumsikMulchae ingreDient = hit.collider.GetComponent<EumsikMulchae>();
                RootAddSpiceSplat(hit, curColor);
            }
        }
       
    }

    internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
    {
        // Moves the hit point into the collider's local space. Each vertex is scaled by
        // localScale.x and shifted -0.02 in z, and it is recoloured if it lies within about 0.0316
        // units of the point (squared distance under 0.001).
        Matrix4x4 t = hit.collider.transform.localToWorldMatrix.inverse;
        Vector3 pt = t.MultiplyPoint(hit.point);
        Vector3[] vertices = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        Color32[] colors = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;
        
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 a = pt - ( (vertices[i] * hit.collider.transform.localScale.x) + new Vector3(0, 0, -0.02f));
            float sqrMag = a.sqrMagnitude;
            if (sqrMag < 0.001f)
            {
                colors[i].r = color.r;
                colors[i].g = color.g;
                colors[i].b = color.b;
                colors[i].a = 255;
            }
        }
        // Colours are read from sharedMesh but written through mesh, which gives the object its
        // own copy on first use. sharedMesh then returns that copy, so later splats build on
        // earlier ones.
        hit.collider.GetComponent<MeshFilter>().mesh.colors32 = colors;
    }

    /// <summary>
    /// Removes the touch delegate and sets the camera offsets to 0, so they do not carry over to
    /// the next view.
    /// </summary>
    private void OnDestroy()
    {
        if (TouchSystem.Instance != null)
        {
            TouchSystem.Instance.RemoveTouchDelegate(this.OnTouch);
        }

        if (this.EumsikJojulja != null)
        {
            this.EumsikJojulja.OnFoodGameObjectSpawned -= this.OnFoodGameObjectSpawned;
        }

        Singleton<GameCamera>.Instance.MoveX(0);
        Singleton<GameCamera>.Instance.MoveZ(0);
    }

    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
    }
}
