/*
 * Start stores the shelf's rest position and hides the shelf by HiddenOffset, and Update eases it
 * between the two according to IsClosed. Touches arrive at TRAY priority, late in TouchSystem's
 * order, so item drags have already claimed theirs. A press on TrayCollider starts a scroll that
 * slides PlateHolder along its local z by the finger's x travel. A finger carrying a selected
 * table group that is released over the tray sends the group to the tray. LateUpdate renders every
 * plate with one shared render-queue counter.
 */
using UnityEngine;
using System.Collections.Generic;

// Side tray: slides its shelf open and closed, scrolls its plates and turns a plate's food back into table food.
public class SunbanJojulja : Singleton<SunbanJojulja>
{
	public Transform TrayShelf;
	public Transform PlateHolder;
	public Collider TrayCollider;
	public Vector3 HiddenOffset = new Vector3(0f, -0.033f, 0f);
	public float depthLen = 0f;

	public GameObject TrayFoodPrefab;
	public GameObject TrayTulFoodPrefab;
	public GameObject TrayLiquidFoodPrefab;
	public GameObject TrayLiquid;
	public GameObject TrayMixtureMesh;

	public bool IsClosed = true;

	[HideInInspector] public List<EumsikMulchae> selFgoGrp = new List<EumsikMulchae>();
	[HideInInspector] public LiquidFoodGameObject selLiquid;

	List<JubangPlate> plates;
	MTouch scrollTouch, groupTouch;
	Vector3 shelfOrg, orgScrollPos, orgHolder;

	/// <summary>
	/// Plates are gathered once, on first use, from PlateHolder's children, so plates added later
	/// are not seen.
	/// </summary>
	List<JubangPlate> Plates
	{
		get
		{
			if (plates == null)
				plates = new List<JubangPlate>(PlateHolder.GetComponentsInChildren<JubangPlate>());
			return plates;
		}
	}

	void Start()
	{
		shelfOrg = TrayShelf.localPosition;
		TrayShelf.localPosition = shelfOrg + HiddenOffset;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	public void Open()
	{
		IsClosed = false;
	}

	public void Close()
	{
		IsClosed = true;
		scrollTouch = null;
	}

	internal void ReleaseTouch(MTouch touch)
	{
		if (scrollTouch == touch)
			scrollTouch = null;
	}

	internal void LoseScrollTouch()
	{
		scrollTouch = null;
	}

	public SunbanJijum FindEmptySpot()
	{
		// An empty plate holds neither foods nor liquids. The result is null when every plate
		// holds something.
		return Plates.Find(p => p.GetTrayFoods().Count == 0 && p.GetTrayLiquids().Count == 0);
	}

	public SunbanJijum FindClosestAvailablePlateForFood(EumsikGakChae food, Vector3 position)
	{
		SunbanJijum best = null;
		float bestDist = float.MaxValue;
		foreach (JubangPlate p in Plates)
		{
			// A plate already holding this food counts as available, so the food can stay on its
			// own plate. Other plates must be empty. Squared distances are compared, which gives
			// the same order without a square root.
			bool holdsFood = p.GetTrayFoods().Exists(f => f.Instance == food);
			if (!holdsFood && (p.GetTrayFoods().Count != 0 || p.GetTrayLiquids().Count != 0))
				continue;
			float dist = (p.transform.position - position).sqrMagnitude;
			if (dist < bestDist)
			{
				bestDist = dist;
				best = p;
			}
		}
		return best;
	}

	public void SpawnTrayFood(int idx)
	{
		JubangPlate plate = Plates[idx];
		// Iterates over a copy, so changes to the plate's list during the spawns cannot break the
		// loop. Tul, pack and can foods are checked in that order before the plain spawn.
		foreach (SunbanEumsik tf in new List<SunbanEumsik>(plate.GetTrayFoods()))
		{
			if (tf.isTulFood)
				plate.SpawnTulFoodI(tf, null, tf.transform.GetChild(0).gameObject);
			else if (tf.Instance.OriginBlueprint.isPack)
				plate.SpawnPackFoodI(tf, null);
			else if (tf.Instance.OriginBlueprint.isCan)
				plate.SpawnCanFoodI(tf, null);
			else
				plate.SpawnFoodI(tf, null);
			Destroy(tf.gameObject);
		}
		foreach (TrayLiquidFood tl in new List<TrayLiquidFood>(plate.GetTrayLiquids()))
		{
			plate.SpawnLiquidI(tl, null);
			Destroy(tl.gameObject);
		}
	}

	void Update()
	{
		TrayShelf.localPosition = Vector3.Lerp(TrayShelf.localPosition, IsClosed ? shelfOrg + HiddenOffset : shelfOrg, Time.deltaTime * 10f);
	}

	void LateUpdate()
	{
		int top = Singleton<EumsikJojulja>.Instance.TopRenderQueue;
		foreach (JubangPlate p in Plates)
			p.Render(ref top);
	}

	void OnTouch(List<MTouch> touches)
	{
		if (IsClosed)
			return;
		// The long-pressed table group (selFgoGrp, cleared by the food's own release before this runs) goes onto a plate when its finger lets go over the tray.
		if (groupTouch != null && groupTouch.State == MTouchState.Release && TouchFilter(groupTouch))
			Singleton<EumsikJojulja>.Instance.RestoreTableFoodToTray();
		// The touch is kept for the next frame so that its Release can be checked above. It is the
		// first touch whose UserData is one of the selected table foods.
		groupTouch = touches.Find(t => t.UserData is EumsikMulchae && selFgoGrp.Contains((EumsikMulchae)t.UserData));
		Camera cam = Singleton<SunbanCamera>.Instance.getCam();
		if (scrollTouch == null)
		{
			scrollTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, false);
			if (scrollTouch != null)
			{
				orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(depthLen, cam);
				orgHolder = PlateHolder.localPosition;
			}
		}
		else if (scrollTouch.State == MTouchState.Release)
		{
			scrollTouch = null;
		}
		else
		{
			Vector3 cur = scrollTouch.ScreenPositionAtDepthOnCameraPlane(depthLen, cam);
			// Moving the finger 0.1 units left at depthLen puts the holder 0.1 further along +z.
			// The offset is taken from the press positions rather than added per frame, so it
			// cannot drift.
			PlateHolder.localPosition = new Vector3(orgHolder.x, orgHolder.y, orgHolder.z + orgScrollPos.x - cur.x);
		}
	}

	bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return TrayCollider.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()), out hit, 1000f);
	}
}
