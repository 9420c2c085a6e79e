/*
 * Drives the main game camera. Start caches it, hands it to the TouchSystem as MainCamera and
 * picks a field of view from the aspect ratio. Each Update eases the local position toward OrgPos
 * plus the summed Move offsets in the camera's own axes, unless animating; a FollowCam then
 * overrides the pose. X and Y offsets are cleared after every Update, so MoveX and MoveY must be
 * called each frame, while Y2, Y3, Y4 and Z persist.
 */
using UnityEngine;

public class GameCamera : Singleton <GameCamera>
{
    Camera cam;
    public Transform FollowCam;
    [HideInInspector]
    public Transform trans;

    public Vector3 OrgPos;

    private float moveOffsetX;
    private float moveOffsetY;
    private float moveOffsetY2;
    private float moveOffsetY3;
    private float moveOffsetY4;
    private float moveOffsetZ;

    private Vector3 Offset;

    private bool animateing = false;

    private Vector3 animationPos;

    // Use this for initialization
    void Start()
    {
        cam = this.GetComponent<Camera>();
        trans = transform;
        Singleton<TouchSystem>.Instance.MainCamera = cam;
        OrgPos = trans.localPosition;
        Offset = Vector3.zero;

        // Example: 1920×1080 has an aspect of about 1.78 and gets 23; a 4:3 screen (1.33) gets 28
        // in JuBang and 24 elsewhere.
        if (cam.aspect >= 1.7)//16:9
        {
            Debug.Log("16:9");
            cam.fieldOfView = 23;
        }
        else if (cam.aspect >= 1.5)//3:2
        {
            Debug.Log("3:2");
            cam.fieldOfView = 23;//1440x960
        }
        else//4:3
        {
            if (Singleton<GiguLoader>.Instance.currentScene == "JuBang") {
                cam.fieldOfView = 28;
            }else {
                cam.fieldOfView = 24;
            }
            
            Debug.Log("4:3");
        }

        Singleton<GuiJojulja>.Instance.InitButtonScale();
    }

    // Update is called once per frame
    void Update()
    {
        if (animateing)
        {
        }
        else
        {
            // Lerp factor is deltaTime × 20, about a third of the gap per frame at 60 fps; y and z
            // use half that rate.
            Offset.x = Mathf.Lerp(Offset.x, moveOffsetX, Time.deltaTime * 20);
            Offset.y = Mathf.Lerp(Offset.y, moveOffsetY + moveOffsetY2 + moveOffsetY3 + moveOffsetY4, Time.deltaTime * 10);
            Offset.z = Mathf.Lerp(Offset.z, moveOffsetZ, Time.deltaTime * 10);
            trans.localPosition = OrgPos + trans.TransformDirection(Offset);

        }



        if (FollowCam != null)
        {
            // Copies the followed transform's world pose after the offset step, so following wins
            // over offsets.
            trans.position = FollowCam.position;
            trans.rotation = FollowCam.rotation;

        }

        moveOffsetX = 0;
        moveOffsetY = 0;

    }


    /// <summary>
    /// Each Move call also ends animation mode, resuming offset easing.
    /// </summary>
    public void MoveX (float x) {
        animateing = false;
        moveOffsetX = x;
    }

    internal void MoveY(float y)
    {
        animateing = false;
        moveOffsetY = y;
    }

    internal void MoveY2(float y)
    {
        animateing = false;
        moveOffsetY2 = y;
    }

    internal void MoveY3(float y)
    {
        animateing = false;
        moveOffsetY3 = y;
    }

    internal void MoveY4(float y)
    {
        animateing = false;
        moveOffsetY4 = y;
    }

    internal void MoveZ(float z)
    {
        animateing = false;
        moveOffsetZ = z;
    }

    /// <summary>
    /// Input: Screen position, a reference 3D point.
    /// Returns the world position corresponding to the input screen position.
    /// </summary>
    public Vector2 ScreenToWorldPoint(Vector2 screenPos, Vector3 projectionPlane)
    {
        // The ray starts on the near plane, so the ray distance is the plane's z minus (camera z
        // + near plane): a camera at z −10 with near 0.3 and plane z 0 gives 9.7. Only x and y
        // are returned.
        float z = projectionPlane.z - (trans.position.z + cam.nearClipPlane);

        return cam.ScreenPointToRay(screenPos).GetPoint(z);
    }

    /// <summary>
    /// Stops offset easing until a Move call or SetAnimationFalse.
    /// </summary>
    public void SetAnimationPos (Vector3 p) {
        animateing = true;
        animationPos = p;
    }

    public float extraMove;

    public void SetAnimationFalse()
    {
        animateing = false;
    }

 

	/// <summary>
	/// Makes the current local position, including any eased offset, the new rest position.
	/// </summary>
	public void SetOrigP()
	{
		OrgPos= trans.localPosition ;
	}

    public Camera getCam()
    {
        return cam;
    }
}
