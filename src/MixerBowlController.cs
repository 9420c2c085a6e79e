// The mixing bowl: holds the mixture's data (Instance) and the holder poured ingredients land in. Once enableDrag is
// set the bowl can be dragged; let go near its place on the stove it goes back there (isInMixer), elsewhere it stays.
using System.Collections.Generic;
using UnityEngine;

public class MixerBowlController : MonoBehaviour
{
	public LiquidFoodInstance Instance;
	public GameObject mixtureHolder;
	public Mesh mixtureMesh;
	public float snapDistance = 0.05f;

	[HideInInspector]
	public bool isInMixer = true;

	[HideInInspector]
	public bool enableDrag;

	private Vector3 homePos;
	private Collider col;
	private MTouch touch;

	void Start()
	{
		Instance = Singleton<EumsikJojulja>.Instance.CreateLiquidInstance(mixtureMesh);
		homePos = transform.position;
		col = GetComponent<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			if (enableDrag)
				touch = TouchSystem.FilterTouch(touches, MTouchState.Press, BowlTouchFilter, true);
		}
		else if (touch.State == MTouchState.Release)
		{
			touch = null;
			isInMixer = (transform.position - homePos).magnitude < snapDistance;
		}
	}

	bool BowlTouchFilter(MTouch t)
	{
		RaycastHit hit;
		return col.Raycast(t.ToRay(), out hit, 1000f);
	}

	void Update()
	{
		if (touch != null)
			transform.position = Vector3.Lerp(transform.position, touch.ScreenPositionAtCPosOnPlaneY(homePos), Time.deltaTime * 15f);
		else if (isInMixer)
			transform.position = Vector3.Lerp(transform.position, homePos, Time.deltaTime * 10f);
	}
}
