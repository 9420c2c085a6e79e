/*
 * Runs an oven whose hatch and pan are toggled by tapping the hatch or body. A release while the
 * last direction is Down closes the oven; otherwise it opens. The open and close coroutines are
 * started and stopped by name, so one can cancel the other. `Update` eases the hatch angle and pan
 * depth toward targets those coroutines set. While `isClosed` is true, it applies baking to the
 * table food until `CookingDuration` elapses and then reopens. Every spawned food gets an
 * `ObeunFood` so it rides with the pan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ObeunJojulja : Singleton<ObeunJojulja>
{

	public float CookingDuration = 5f; //!< cooking duration
	float CookingTime;


	MTouch touch;

	public Collider HatchCollider;
	public Collider BodyCollider;
	public Transform Hatch;
	public Transform ObeunPan;
	public GiguBupoom ComponentToAttach;

	enum Direction
	{
		Up = 0,
		Down,
		None,
	}

	Direction direction;
	Direction prevDirection;
	float targetRotation;
	float targetRotationX;
	float originalXRot;
	float animateDoorTime;

	float originalPanZ;
	float targetPanZOffset;
	float panZOffset;

	EumsikJojulja EumsikJojulja;
	public bool isClosed;
	public bool liquidFilling;
	public Texture ovenOffTexture;
	public Texture ovenOnTexture;
	public Transform ovenBody;
	Material ovenBodyMat;

	public bool isMoving;

	public SoriJeryo ovenIngAudio;
	public ParticleEffect ovenFoodSmokeParticle;
	public ParticleEffect jubangFoodSmokeParticle;


	void Awake()
	{
		animateDoorTime = 0;
	}

	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{
		// Hooked to the food manager's spawn event in `Start`, so food spawned after that is
		// handled by `ObeunFood`.
		fgo.gameObject.AddComponent<ObeunFood>();
	}

	void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES);

		direction = Direction.Down;
		prevDirection = Direction.Down;
		originalXRot = 0;
		// Starts closed at 120 degrees. The `Open` coroutine started below moves the target to
		// 78.5.
		targetRotation = 120;

		originalPanZ = ObeunPan.localPosition.z;
		targetPanZOffset = 0.0052f;
		panZOffset = 0;

		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;

		ovenBodyMat = ovenBody.GetComponent<Renderer>().material;

		StartCoroutine("Open");
		StartCoroutine(DelaySpawnFoodCo());
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}

		if (EumsikJojulja != null)
		{
			EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
		}
	}

	void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			// The touch is claimed on press and held until release, and the open or close decision
			// is made only at release.
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, false);

			if (touch == null)
				return;

			touch.Used = true;
		}
		else
		{
			if (touch.State == MTouchState.Release)
			{
				touch = null;

				// `prevDirection` is Down after `Open` and Up once `Close` has rotated the hatch.
				// A tap during the first 0.5 seconds of closing therefore still reads as Down.
				if (prevDirection == Direction.Down)
				{
					if (Singleton<EumsikJojulja>.Instance.GetTableFood().Count > 0)
						StartCoroutine("SetRigid");
					StopCoroutine("Open");
					StartCoroutine("Close");
				}
				else
				{
					Singleton<SoriJojulja>.Instance.StopAllEffects();

					// Stopping `Close` first keeps it from later setting `isClosed`, which would
					// restart cooking after this open.
					StopCoroutine("Close");
					StartCoroutine("Open");

					if (Singleton<EumsikJojulja>.Instance.GetTableFood().Count > 0)
						StartCoroutine("FinishRigid");
				}
			}
		}
	}

	void OnRelease()
	{
	}

	bool TouchFilter(MTouch MTouch)
	{
		RaycastHit hit;
		return HatchCollider.Raycast(MTouch.ToRay(), out hit, 1000) || BodyCollider.Raycast(MTouch.ToRay(), out hit, 1000);
	}

	void Update()
	{
		Vector3 hatchRot = Hatch.localEulerAngles;
		// `LerpAngle` takes the short way around 360 degrees, so the hatch eases toward the target
		// from any current angle.
		hatchRot.y = Mathf.LerpAngle(hatchRot.y, targetRotation, Time.deltaTime * 5.0f);
		Hatch.localEulerAngles = hatchRot;

		// Animate Oven Pan

		Vector3 rcpanPos = ObeunPan.localPosition;
		// The eased offset is written directly as the pan's local Z, not added to its starting Z.
		panZOffset = Mathf.Lerp(panZOffset, targetPanZOffset, Time.deltaTime * 3.0f);
		rcpanPos.z = panZOffset;
		ObeunPan.localPosition = rcpanPos;

		if (isClosed == true)
		{
			// Cooking continues only while closed. Passing `CookingDuration` calls `CookFinised`,
			// which starts the opening.
			CookingTime += Time.deltaTime;
			ApplyCookiingEffect();

			if (CookingTime > CookingDuration)
			{
				CookFinised();
			}
		}

		if (isClosed)
			return;
	}

	void ForceOpen()
	{
		isClosed = false;
		CookingTime = 0f;

		direction = Direction.Down;
		prevDirection = Direction.Down;
		
		targetRotation = 78.5f;
	}

	void CookFinised()
	{
		StartCoroutine("Open");
		StartCoroutine("FinishRigid");
		CookingTime = 0f;
	}

	protected void ApplyCookiingEffect()
	{
		// Each frame applies its share of the whole duration. With a duration of 5 seconds and a
		// 0.02 second frame, delta is 0.004 and the bake totals 1.0 over the full cook, while mesh
		// deforming gets a quarter of that.
		float delta = Time.deltaTime / CookingDuration;

		foreach (var food in Singleton<EumsikJojulja>.Instance.activeFood)
		{
			food.RootApplyToolEffect(delta, GiguHyogwa.BAKEING);
			food.DeformingMesh(delta / 4.0f);
		}

		foreach (var food in EumsikJojulja.tableLiquidFood)
		{
			food.RootApplyToolEffect(delta, GiguHyogwa.BAKEING);
		}
	}

	IEnumerator Open()
	{
		isClosed = false;
		isMoving = true;
		CookingTime = 0f;

		direction = Direction.Down;
		prevDirection = Direction.Down;
		targetRotation = 78.5f;

		// The hatch starts opening at once, and the pan slides out to 0.016 after 0.3 seconds.
		yield return new WaitForSeconds(0.3f);
		targetPanZOffset = 0.016f;

		isMoving = false;

		yield return null;
	}

	/// <summary>
	/// The pan slides in first, the hatch closes 0.5 seconds later, and cooking starts one second
	/// after that, when `isClosed` becomes true.
	/// </summary>
	IEnumerator Close()
	{
		isMoving = true;

		targetPanZOffset = 0.0052f;
		yield return new WaitForSeconds(0.5f);
		direction = Direction.Up;
		prevDirection = Direction.Up;
		targetRotation = 0;

		yield return new WaitForSeconds(1.0f);
		isClosed = true;
		isMoving = false;

		// Clears the `isTulFood` flag on all table food once the oven has shut.
		for (int i = 0; i < Singleton<EumsikJojulja>.Instance.tableFood.Count; i++ )
		{
			if (Singleton<EumsikJojulja>.Instance.tableFood[i].isTulFood)
			{
				Debug.Log("TulFood!!!!");
				Singleton<EumsikJojulja>.Instance.tableFood[i].isTulFood = false;
			}
		}

		yield return null;
	}

	IEnumerator FinishRigid()
	{
		yield return new WaitForSeconds(0.6f);
		foreach (var food in Singleton<EumsikJojulja>.Instance.GetTableFood())
		{
			if (food.Object.GetComponent<ObeunFood>() != null)
			{
				var script = food.Object.GetComponent<ObeunFood>();
				script.FinishRigid();
			}
		}

		yield return null;
	}

	IEnumerator SetRigid()
	{
		foreach (var food in Singleton<EumsikJojulja>.Instance.GetTableFood())
		{
			if (food.Object.GetComponent<ObeunFood>() != null)
			{
				var script = food.Object.GetComponent<ObeunFood>();
				script.SetRigid();
			}
		}

		yield return null;
	}

	IEnumerator DelaySpawnFoodCo()
	{
		yield return new WaitForSeconds(1.0f);
		// After one second, food is spawned on the tray only when the loader's `autoFoodImport` is
		// not -1.
		if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}

		yield return null;
	}

	IEnumerator SpawnFoodCo()
	{
		// Waits until the end of the frame, so the food spawned on the tray is in `tableFood`
		// before it is moved to the spawn point and its drag released.
		yield return new WaitForEndOfFrame();
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
		{
			foreach (var eumsik in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				eumsik.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
				eumsik.Object.drag.ReleaseTouch(false);

				// Food flagged `isMildaeFood` is also turned 90 degrees around Y.
				if (eumsik.isMildaeFood == true)
				{
					eumsik.Object.trans.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
				}
			}
		}

		yield return null;
	}
}
