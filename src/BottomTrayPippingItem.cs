/*
 * Makes a piping tray item that the player holds and drags out of a bottom tray to pipe cream onto
 * decorated objects. Start records guide points, spawns the nozzle under pippingHolder and checks
 * whether the item is locked. OnTouch claims a press on the box collider, and LongTouch promotes
 * it to FULL after 0.1 s of holding. In the FULL state, Update moves the item with the finger and,
 * while the touch is held, raycasts from the nozzle tip onto the decoObj layer and has
 * CreamController build a piping mesh on the hit object. A release clears the touch, so the item
 * eases back to its start pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayPippingItem : MonoBehaviour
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

	public GameObject emitPos;
	public GameObject pippingMesh;
	public Color color;
	public float radius;
	
	public int idx;
	
	private List<Vector3> readMeshVertex;
	public GameObject readMeshVertexObject;
	
	private float decoRotYVal = 0 ;
	
	private GameObject meshComponent;
	
	public GameObject pippingHolder;
	
	public bool isBut;
	
	public GameObject playBtn;
	
	private bool isPossible = true;

	public bool isExItem;
	public int ExItemNum;

	private Collider curCollider;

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

		// The world positions of the guide object's children are read once here and later handed
		// to CreamController as its vertex list; the list is not refreshed afterwards.
		for (int i = 0; i < readMeshVertexObject.transform.childCount; i++)
		{
			readMeshVertex.Add(readMeshVertexObject.transform.GetChild(i).transform.position);
		}
		
		Singleton<TouchSystem>.Instance.AddTouchDelegate (OnTouch, TouchWoosun.TRAY_ITEMS);
		Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
		Singleton<BottomTopingSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;

		// The nozzle has to exist before Update runs, because emitPos is taken from it.
		SpawnPipping();

		UpdatePossible();
	}

	/// <summary>
	/// Runs when the tray opens: an unlock flag of 1 makes the item usable, removes its play button
	/// and re-enables its children.
	/// </summary>
	void OnBottomSunbanOpen()
	{

		if(LocalDataController.Instance.GetUnlockItem() == 1)
		{
			isPossible = true;
			if(this.playBtn != null)
			{
				Destroy(this.playBtn);
				ShowGeo();
			}
		}
	}

	void OnBottomSunbanClosed()
	{

	}

	/// <summary>
	/// A locked extra item rejects drags and gets a play button unless the unlock flag is 1; an
	/// unlocked one has its children shown.
	/// </summary>
	void UpdatePossible()
	{

		if(isExItem)
		{
			if(!LocalDataController.Instance.ExTopingPipperPossible(ExItemNum))
			{
				if(LocalDataController.Instance.GetUnlockItem() != 1)
				{
					SpawnPlayBtn();
				}
				isPossible = false;

			}else
			{
				isPossible = true;
				ShowGeo();
			}
		}
	}

	public void SpawnPlayBtn()
	{
		if(LocalDataController.Instance.GetUnlockItem() == 1)
		{
			return;
		}
		playBtn = GameObject.Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent) as GameObject;
		playBtn.layer = 10;

		playBtn.transform.localPosition = new Vector3(0.0083f, 0.0032f, 0.0005f);

		playBtn.transform.localScale = new Vector3(0.003212546f, 0.003212546f, 0.003212546f);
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
		LocalDataController.Instance.SetTopingPipper(ExItemNum);
	}

	void OnTrayClose()
	{

	}

	private void SpawnPipping()
	{
		// Places the nozzle prefab at the holder's local origin and tints it. Reading material
		// gives that renderer its own material copy.
		GameObject prefabPip = GameObject.Instantiate (Singleton<BottomTopingSunbanJojulja>.Instance.pippingPrefabs ,pippingHolder.transform);
		prefabPip.transform.localPosition = Vector3.zero;
		prefabPip.transform.localRotation = Quaternion.Euler(Vector3.zero);
		prefabPip.transform.localScale = Vector3.one;
		prefabPip.transform.GetComponent<MeshRenderer>().material.SetColor("_Color", this.color);

		// The nozzle's second child (index 1) becomes emitPos, the point that piping rays are cast
		// from.
		emitPos = prefabPip.transform.GetChild(1).gameObject;
	}
	
	/// <summary>
	/// Press hit test for FilterTouch against this item's box collider, within 1000 units.
	/// </summary>
	bool CheckTouch (MTouch touch)
	{
		RaycastHit hit;
		return	boxCol.Raycast (touch.ToRay (Singleton<SunbanCamera>.Instance.Cam), out hit, 1000);
	}
	
	/// <summary>
	/// Starts a drag only while no touch is held. The release branch also clears curCollider, so
	/// the next press starts a new piping mesh instead of reusing the old one.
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
	/// lerpT is 30 times the frame time, which is 0.5 at 60 fps; Lerp and Slerp clamp it to 1 on
	/// slow frames. The target scale is orgScale times TrayItemDownScale.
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
			
			if (dragState == DragState.FULL) {

				RaycastHit hit;
				// A touch ray that misses the tray collider means the item was dragged out: the
				// tray is closed if open, and the item turns, shrinks and follows the finger.
				if( Singleton<BottomTopingSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000) == false )
				{

					if(Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed == false)
					{
						Singleton<BottomTopingSunbanJojulja>.Instance.CloseP();
						Singleton<GuiJojulja>.Instance.ShowBackBtn();
					}
					
					upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
					
				
					Vector3 aimPos;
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
					
					float diff;
					// The measured axis follows the drag plane: z when TrayParallel, x when the
					// item moves on the camera plane.
					if( Singleton<GiguJojulja>.Instance.TrayParallel )
					{
						diff = lastP.z - pos.z;
					}
					else
					{
						diff = lastP.x - pos.x;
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


				// Piping needs a held touch. In any other state the method returns here, before
				// this frame's position, rotation and scale are written.
				if(touch.State != MTouchState.Hold)
					return;

				RaycastHit hitInfo;
				// Projects the nozzle tip to the screen with GameCamera and casts a ray back
				// through that pixel, hitting only colliders on the decoObj layer.
				Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(emitPos.transform.position));

				if ( Physics.Raycast (ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer ("decoObj")) ) 
				{

					// On every hit, CreamController is set to this item's radius and guide points,
					// and divVal is set to the number of guide points.
					Singleton<CreamController>.Instance.SetRadius(radius);
					Singleton<CreamController>.Instance.SetVertexList(readMeshVertex);
					Singleton<CreamController>.Instance.divVal = readMeshVertex.Count;

					// A collider other than the last one gets a new piping mesh parented to it,
					// built with true. Hitting the same collider again rebuilds the current mesh
					// with false.
					if( curCollider != hitInfo.collider )
					{
						meshComponent = GameObject.Instantiate(pippingMesh, hitInfo.collider.transform);
						meshComponent.GetComponent<Renderer>().material.SetColor("_Color", this.color);
						meshComponent.transform.GetComponent<MeshFilter> ().mesh = Singleton<CreamController>.Instance.PippingMesh(hitInfo, meshComponent, true);
						curCollider = hitInfo.collider;

						if(isFirst)
						{
							isFirst = false;
						}
					}
					else if ( curCollider == hitInfo.collider && curCollider != null ) 
					{

						meshComponent.transform.GetComponent<MeshFilter> ().mesh = Singleton<CreamController>.Instance.PippingMesh(hitInfo, meshComponent, false);

					}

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
	
	
	/// <summary>
	/// Promotes the drag to FULL only if the same touch is still held 0.1 s after the press, so a
	/// quick tap neither moves the item nor pipes.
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
