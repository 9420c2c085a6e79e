/*
 * Makes a tray item that the player presses, holds and drags out of a bottom tray to shake powder
 * onto meshes. OnTouch claims a press that hits the box collider and starts LongTouch, which after
 * 0.1 s of holding switches the drag state to FULL. Update then moves, turns and shrinks the item
 * toward the touch each frame, and eases it back to the pose saved in Start once the touch is
 * released. While the item is shaken outside the tray, it emits particles and tints nearby
 * vertices of PowderMesh colliders through RootAddSpiceSplat. A locked extra item shows a play
 * button and ignores drags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayParticleItem : MonoBehaviour
{

	private bool started = false;
	private Transform trans;
	
	private BoxCollider boxCol;
	
	private MTouch touch = null;
	private Vector3 orgPos;
	
	private Quaternion orgRot;
	
	private Quaternion curRot;
	private Quaternion upsideDownRot;
	private Vector3 orgScale;
	
	private Vector3 lastP; 
	private float lastDiff;
	
	private float lastShake;
	private bool waitingForSound;
	
	private bool outsideTray = false;
	private float lastDrip = 0.0f;
	
	public float SoundEffectDelay = 0.0f;
	
	private DragState dragState;
	
	private Vector2 firstTouchPos;
	private bool longPressing;
	
	private Vector3 targetAttachScale;
	private Vector3 attachScale;
	
	private bool isFirst = true;

	public Vector3 Onrotation = Vector3.zero;
	
	public int idx;
	
	private List<Vector3> readMeshVertex;
	public GameObject readMeshVertexObject;
	
	private float decoRotYVal = 0 ;
	
	public GameObject playBtn;
	
	public bool isPossible = true;

	public bool isExItem;
	public int ExItemNum;

	private Collider curCollider;
	
	public Texture boxTexture;
	public Color targetBagColor;

	public Color targetColor;
	public Color subTargetColor;

	public ParticleSystem particleSystem;
	public int ShakeEmitRate;

	/// <summary>
	/// Saves the starting local pose that Update returns to and registers OnTouch in the touch
	/// system's tray-item group. It also tints the first child through a property block, which
	/// leaves the material asset itself unchanged.
	/// </summary>
	void Start ()
	{
		this.started = true;

		boxCol = GetComponent<BoxCollider> ();
		this.trans = this.transform;
		orgPos = trans.localPosition;
		orgRot = trans.localRotation;
		orgScale = trans.localScale;
		curRot = orgRot;

		readMeshVertex = new List<Vector3>();

		Singleton<TouchSystem>.Instance.AddTouchDelegate (OnTouch, TouchWoosun.TRAY_ITEMS);
		Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
		Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;

		MaterialPropertyBlock prop = new MaterialPropertyBlock();
		prop.SetColor("_Color", targetColor);
		trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(prop);
	

		UpdatePossible();
	}

	/// <summary>
	/// Runs when the tray opens: an unlock flag of 1 from saved data makes the item usable and
	/// removes its play button.
	/// </summary>
	void OnBottomSunbanOpen()
	{

		if(LocalDataController.Instance.GetUnlockItem() == 1)
		{
			isPossible = true;
			if(this.playBtn != null)
			{
				Destroy(this.playBtn);
			}
		}
	}

	void OnBottomSunbanClosed()
	{

	}

	/// <summary>
	/// Only extra items can be locked. One whose powder is not yet available rejects drags and gets
	/// a play button unless the unlock flag is 1; other items keep isPossible as set.
	/// </summary>
	void UpdatePossible()
	{

		if(isExItem)
		{
			if(!LocalDataController.Instance.ExTopingPowderPossible(ExItemNum))
			{
				if(LocalDataController.Instance.GetUnlockItem() != 1)
				{
					SpawnPlayBtn();
				}
				isPossible = false;

			}else
			{
				isPossible = true;
			}
		}
	}

	public void SpawnPlayBtn()
	{
		if(LocalDataController.Instance.GetUnlockItem() == 1)
		{
			return;
		}
		// The button becomes a sibling of this item under the same parent, which is what OnTouch
		// detects through the parent's child count.
		playBtn = GameObject.Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent) as GameObject;
		playBtn.layer = 10;

		playBtn.transform.localPosition = new Vector3(0.0083f, 0.0012f, -0.0003f);

		playBtn.transform.localScale = new Vector3(0.003474401f, 0.003474401f, 0.003474401f);
		playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));

		playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;

	}

	public void HideGeo()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void ShowGeo()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}

	}

	public void UnlockItem()
	{
		isPossible = true;
		LocalDataController.Instance.SetTopingPowder(ExItemNum);
	}

	void OnTrayClose()
	{

	}
	
	/// <summary>
	/// Hit test for TouchSystem.FilterTouch: a press counts only if its camera ray meets this
	/// item's box collider within 1000 units.
	/// </summary>
	bool CheckTouch (MTouch touch)
	{
		RaycastHit hit;
		return	boxCol.Raycast (touch.ToRay (Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000);
	}
	
	/// <summary>
	/// A new press is taken only while no touch is held. A release clears the touch, the last
	/// position and the collider, and stops the long-press coroutine, so the next press starts
	/// fresh.
	/// </summary>
	public void OnTouch (List<MTouch> touches) {
		if (Singleton<GiguJojulja>.Instance == null)
			return;

		if (touch == null) {
			touch = TouchSystem.FilterTouch (MTouchState.Press, CheckTouch);
			if (touch == null || this.longPressing)
				return;

			// A second child under the parent means a play button sits beside the item, so the
			// press is handed to the button and dropped here.
			if(transform.parent.childCount > 1)
			{
				playBtn.GetComponent<PlayAdsButton>().OnRelease();
				touch = null;
				return;
			}

			if(!isPossible)
			{
				return;
			}
			
			// Starts limited: until LongTouch promotes it, Update leaves the item where it is.
			dragState = DragState.LIMITED;
			
			touch.Used = true;
			touch.UserData = this;
			this.waitingForSound = true;
			this.firstTouchPos = (Vector2)touch.ScreenPositionAtDepthOnPlane (Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
			
			StartCoroutine ("LongTouch");
		} else if (touch.State == MTouchState.Release) {
			this.isFirst = true;
			touch = null;
			this.lastP = Vector3.zero;
			curCollider = null;
			StopLongPress();
		}
	}
	
	void StopLongPress () {
		StopCoroutine ("LongTouch");
		
		this.longPressing = false;
	}


	/// <summary>
	/// Converts the hit point into the collider's local space. Each vertex, scaled by the
	/// collider's x scale and shifted 0.02 back on z, is tinted when its squared distance to the
	/// hit is below 0.001 (about 0.032 units). RGB moves 3% toward color and alpha 10% toward 255,
	/// and the byte cast truncates, so a red of 100 aiming at 200 becomes 103.
	/// </summary>
	void RootAddSpiceSplat(Collider collider, Vector3 point, Color32 color)
	{
		Matrix4x4 tToWorld = collider.transform.localToWorldMatrix;
		Matrix4x4 worldToT = tToWorld.inverse;
		Vector3 tLocalHit = worldToT.MultiplyPoint(point);

		Vector3 [] vertexUnits = collider.GetComponent<MeshFilter>().sharedMesh.vertices;
		Color32[] colors32 = collider.GetComponent<MeshFilter>().sharedMesh.colors32;
		for (int i=0; i<vertexUnits.Length; i++) {
			
			float dist = ( tLocalHit - ((vertexUnits[i]*(collider.transform.localScale.x)) + new Vector3(0, 0, -0.02f))).sqrMagnitude ;
			
			if (dist < 0.001f) {
				colors32[i].r = (byte) Mathf.Lerp ( (float)colors32[i].r, (float)color.r, 0.03f);
				colors32[i].g = (byte) Mathf.Lerp ( (float)colors32[i].g, (float)color.g, 0.03f);
				colors32[i].b = (byte) Mathf.Lerp ( (float)colors32[i].b, (float)color.b, 0.03f);
				colors32[i].a = (byte) Mathf.Lerp ( (float)colors32[i].a, 255, 0.1f);
			}
			
			
		}

		// Assigning through MeshFilter.mesh gives this filter its own mesh instance instead of
		// editing the shared asset.
		collider.GetComponent<MeshFilter>().mesh.colors32 = colors32;

	}
	

	/// <summary>
	/// Rebuilds the shrunk target scale (orgScale times TrayItemDownScale) every frame and starts
	/// from the current scale, so a frame that does not ease the scale keeps it. lerpT is 30 times
	/// the frame time, which is 0.5 at 60 fps; Lerp and Slerp clamp it to 1 on slow frames.
	/// </summary>
	void Update () {
		if (Singleton<GiguJojulja>.Instance == null) {
			return;
		}
		
		float touchRate = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
																		
		targetAttachScale =	new Vector3 (orgScale.x * touchRate, orgScale.y * touchRate, orgScale.z * touchRate);
		
		attachScale = trans.localScale;
		float lerpT = Time.deltaTime * 30;
		
		if (touch != null) {
			Vector3 pos = trans.position;
			
			// In the limited state pos stays the current position, so a freshly pressed item does
			// not move.
			if (dragState == DragState.FULL) {

				RaycastHit hit;
				// A touch ray that misses the tray collider means the item was dragged out. The
				// tray is closed if it is open, and the item turns toward Onrotation, shrinks and
				// follows the finger.
				if( Singleton<BottomTopingSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000) == false )
				{

					if(Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed == false)
					{
						Singleton<BottomTopingSunbanJojulja>.Instance.CloseP();
						Singleton<GuiJojulja>.Instance.ShowBackBtn();
					}
					
					upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
					
				
					Vector3 aimPos;
					// TrayParallel puts the target on a horizontal plane at the tool's height plus
					// an offset; otherwise the target lies at a fixed depth in front of the
					// camera.
					if( Singleton<GiguJojulja>.Instance.TrayParallel )
					{
						aimPos = touch.ScreenPositionAtCPosOnPlaneY((Singleton<GiguJojulja>.Instance.tool.position + 
																	 new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0 )));
					}
					else
					{
						aimPos = touch.ScreenPositionAtDepthOnCameraPlane ( (Singleton<SunbanJojulja>.Instance.depthLen + 0.5f) + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset , Singleton<SunbanCamera>.Instance.getCam());
					}
					
					pos = Vector3.Lerp (pos, aimPos, lerpT);
					
					curRot = Quaternion.Slerp (curRot, upsideDownRot, lerpT);
					
					attachScale = Vector3.Lerp ( attachScale, targetAttachScale, lerpT);
					

					// A positive diff means the item moved toward lower z since the last frame.
					// lastP is zero after a release or a frame over the tray, so the first diff is
					// measured from the origin.
					float diff = lastP.z - pos.z;

					// Moving more than 0.003 in one frame emits ShakeEmitRate particles. It also
					// sphere-casts straight down from 1 unit above the emitter with radius 0.03
					// and tints every PowderMesh hit.
					if(diff > 0.003f)
					{
						SpawnParticle();

						RaycastHit[] hits = Physics.SphereCastAll(particleSystem.transform.position + Vector3.up, 0.03f, Vector3.down, 100f);
						
						for (int i = 0; i < hits.Length; i++)
						{
							if(hits[i].collider.GetComponent<PowderMesh>() != null)
							{									
								RootAddSpiceSplat(hits[i].collider, hits[i].point, subTargetColor);
							}
						}
					}

					// A reversal plays the shake sound. For example, a frame moving +0.005
					// followed by one at -0.001 gives lastDiff > 0 and diff < -0.0005, so the
					// effect fires once per back-and-forth.
					bool step = (diff < -0.0005f && lastDiff > 0f);
					if(step)
					{
						Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.decoShakingH, 1.0f,-1.0f);
					}
					
					this.lastDiff = diff;
					this.lastP = pos;
				}
				else
				{
					// Still over the tray: the item follows the finger at a shallower depth and
					// eases back to its original rotation and scale.
					Vector3 aimPos = touch.ScreenPositionAtDepthOnCameraPlane ( (Singleton<SunbanJojulja>.Instance.depthLen + 0.3f), Singleton<SunbanCamera>.Instance.getCam());
					pos = Vector3.Lerp (pos, aimPos, lerpT);
					curRot = Quaternion.Slerp (curRot, orgRot, lerpT);
					attachScale = Vector3.Lerp ( attachScale, orgScale, lerpT);
					this.lastP = Vector3.zero;
				}
			}
			
			trans.position = pos;
		} else {
			// With no touch, the item eases back to its saved local position and rotation at 12.5
			// times the frame time.
			Vector3 targetPos = Vector3.Lerp (trans.localPosition, this.orgPos, Time.deltaTime * 12.5f);
			curRot = Quaternion.Slerp (curRot, this.orgRot, Time.deltaTime * 12.5f);
			attachScale = Vector3.Lerp ( attachScale, orgScale, lerpT);
			
			trans.localPosition = targetPos;
			this.lastP = Vector3.zero;
		}
		
		trans.localRotation = curRot;
		trans.localScale = attachScale;
		
	}

	void SpawnParticle()
	{
		particleSystem.Emit(ShakeEmitRate);
	}
	
	/// <summary>
	/// Promotes the drag to FULL only if the same touch is still held 0.1 s after the press; a
	/// quick tap stays LIMITED and never moves the item.
	/// </summary>
	IEnumerator LongTouch () {
		yield return new WaitForSeconds (0.1f);
		if (touch != null && touch.State == MTouchState.Hold) {
			this.dragState		=	DragState.FULL;
			

		}
		yield return null;
	}
	
	enum DragState {
		LIMITED,
		FULL,
	}
}
