/*
 * Holds per-tool scene settings as public fields that other code reads, such as allowed food
 * kinds, tray and camera offsets, the spawn point and the back-button flags. Start snaps the game
 * camera to targetCam's position and rotation. DestroyTool notifies subscribers and then removes
 * the tool object.
 */
using System;
using UnityEngine;

public class GiguJojulja : Singleton<GiguJojulja>
{
	public bool NotAllowLiquid;

	public bool AllowCan;

	public bool AllowPack;

	public bool AllowCanFood;

	public bool AllowChocoTul;

	public bool AllowChocoFood;

	public bool AllowDecoFood;

	public bool AllowMixedFood;

	public bool AllowFoodInnerCollision;

	public bool AbsorbExtraFoodPieces = true;

	public bool AllowFoodDrag = true;

	public float TrayItemDepthOffset;

	public float TrayItemAngleOffsetX;

	public float TrayItemAngleOffsetZ;

	public float TrayItemParticleOffsetX;

	public float TrayItemParallelOffsetY;

	public float TrayItemThresholdOffset;

	public bool AttachingFoodEnabled = true;

	public bool AllowFoodSmoke;

	public bool FoodZOnGround;

	public float GroundDepth;

	public float TrayItemDownScale = 1f;

	public float BottomTrayItemDownScale = 1f;

	public float TrayCameraOffset = -4f;

	public bool TrayParallel = true;

	public float trayCamDownOffsetScale = 1f;

	public float trayCamLeftOffsetScale = 1f;

	public float trayCamZOffsetScale = 1f;

	public float CamLeftOffsetScale = 1f;

	public float CamDownOffsetScale = 1f;

	public float CamZOffsetScale = 1f;

	public float foodScale;

	public Transform targetCam;

	public float toolRadius;

	public Transform tool;

	public Transform toolGigu;

	public Transform spawnPos;

	public bool sliceLimit;

	public GameObject liquid;

	public bool isDoma;

	public bool isBackBtnLimit;

	/// <summary>
	/// The gas range clears this while mixing and sets it again when the mix finishes.
	/// </summary>
	public bool isBackAllowed;

	public event GiguJojulja.OnToolDestroyDL OnToolDestroyed;

	private void Awake()
	{
		// Attaching is always off after Awake, whatever the inspector holds.
		this.AttachingFoodEnabled = false;
	}

	private void Start()
	{
		this.MoveCameraDirectly(Singleton<GameCamera>.Instance.getCam(), this.targetCam.GetComponent<Camera>());
		Singleton<GameCamera>.Instance.OrgPos = this.targetCam.transform.localPosition;
	}

	public void MoveCameraDirectly(Camera movingCamera, Camera targetCamera)
	{
		// OrgPos stores the target's local position, while the animation position uses its world
		// position.
		Singleton<GameCamera>.Instance.OrgPos = this.targetCam.transform.localPosition;
		Singleton<GameCamera>.Instance.SetAnimationPos(targetCamera.transform.position);
		movingCamera.transform.rotation = targetCamera.transform.rotation;
	}

	public void DestroyTool()
	{
		// The null check skips the event when nothing is subscribed; subscribers run before the
		// object is destroyed.
		if (this.OnToolDestroyed != null)
		{
			this.OnToolDestroyed();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public delegate void OnToolDestroyDL();
}
