/*
 * Singleton that runs the pot. It listens for EumsikJojulja spawn events. Each spawned solid food
 * gets a NambiEumsik three frames later. A spawned liquid, when it is the only table liquid,
 * creates a LiquidFoodInstance in tgcolor. Every frame, BoilingPercentage moves 0.01 toward 1
 * while isButtonPshd is set and toward 0 otherwise. While it is set, foods and liquids near the
 * tool's height receive CookingEffect. Start can also import a tray food and move the table food
 * to the spawn point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NambiJojulja : Singleton<NambiJojulja>
{
	private EumsikJojulja EumsikJojulja;

	public Transform tool;

	public float CookingDuration = 10f;

	public Collider ButtonCollider;

	public GiguBupoom ComponentToAttach;

	private MTouch touch;

	public bool isButtonPshd;

	private float pshdPosY;

	private float origPosY;

	public GiguHyogwa CookingEffect;

	public float BoilingPercentage;

	private float startTime;

	public Color tgcolor;

	public ParticleSystem[] BoilParticles;

	public SoriJeryo boilingAudio;

	private void Start()
	{
		this.isButtonPshd = false;
		this.pshdPosY = this.origPosY - 0.0004f;
		this.EumsikJojulja = EumsikJojulja.Instance;
		// Both handlers are removed in OnDestroy.
		this.EumsikJojulja.OnFoodGameObjectSpawned += this.OnFoodGameObjectSpawned;
		this.EumsikJojulja.OnLiquidObjectSpawned += this.OnLiquiudObjectSpawned;
		if (GiguLoader.Instance.autoFoodImport != -1)
		{
			SunbanJojulja.Instance.SpawnTrayFood(GiguLoader.Instance.autoFoodImport);
			// The coroutine waits two frames after SpawnTrayFood before moving the table food.
			base.StartCoroutine(this.SpawnFoodCo());
		}
	}

	private void OnDestroy()
	{
		if (this.EumsikJojulja != null)
		{
			this.EumsikJojulja.OnFoodGameObjectSpawned -= this.OnFoodGameObjectSpawned;
			this.EumsikJojulja.OnLiquidObjectSpawned -= this.OnLiquiudObjectSpawned;
		}
		this.boilingAudio.Source.volume = 0f;
	}

	private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
	{
		base.StartCoroutine(this.SpawnFoodDelay(fgo));
		// The first solid food spawned turns heating on. No code in this file turns it off again.
		if (!this.isButtonPshd)
		{
			this.isButtonPshd = true;
		}
	}

	private void OnLiquiudObjectSpawned(LiquidFoodGameObject fgo)
	{
		// Runs only when exactly one table liquid exists at the moment of the event.
		if (EumsikJojulja.Instance.tableLiquidFood.Count == 1)
		{
			LiquidFoodInstance liquidFoodInstance = new LiquidFoodInstance(this.tgcolor);
			EumsikJojulja.Instance.addTableLiquid(liquidFoodInstance);
			liquidFoodInstance.AddCookingStateFromLqdFoodinst(fgo.Instance);
			liquidFoodInstance.Boiled = 5f;
			liquidFoodInstance.Heat = 1f;
		}
	}

	private void updateFryingPercentage()
	{
		float percentage = this.BoilingPercentage;
		if (this.isButtonPshd)
		{
			// The step is per frame, not scaled by time. Going from 0 to 1 takes 100 frames, about
			// 1.7 seconds at 60 fps.
			percentage += 0.01f;
		}
		else
		{
			percentage -= 0.01f;
		}
		// Clamped to 0..1, because NambiEumsik uses it as a Lerp factor and a force scale.
		this.BoilingPercentage = Mathf.Clamp(percentage, 0f, 1f);
	}

	private void Update()
	{
		this.updateFryingPercentage();
		if (EumsikJojulja.Instance.tableLiquidFood.Count == 1)
		{
			// The color is pushed again every frame, as long as exactly one table liquid exists.
			EumsikJojulja.Instance.tableLiquidFood[0].SetColor(this.tgcolor);
		}
		if (this.isButtonPshd)
		{
			this.ApplyCookiingEffect();
		}
	}

	protected void ApplyCookiingEffect()
	{
		// The fraction of CookingDuration that passed this frame. With a duration of 10 and a
		// frame of 0.02 seconds, that is 0.002.
		float perSec = Time.deltaTime / this.CookingDuration;
		foreach (EumsikGakChae eumsikGakChae in this.EumsikJojulja.activeFood)
		{
			if (eumsikGakChae.Object == null)
			{
				continue;
			}
			// A solid counts as in the pot when it is within 1 unit above the tool, or anywhere
			// below it. Liquids use a 0.1 margin instead.
			if (eumsikGakChae.Object.transform.position.y < this.tool.position.y + 1f)
			{
				eumsikGakChae.RootApplyToolEffect(perSec, this.CookingEffect);
				eumsikGakChae.AddBoiledColor();
			}
		}
		foreach (LiquidFoodInstance liquidFoodInstance in this.EumsikJojulja.tableLiquidFood)
		{
			if (liquidFoodInstance.Object == null)
			{
				continue;
			}
			if (liquidFoodInstance.Object.transform.position.y < this.tool.position.y + 0.1f)
			{
				Debug.Log(this.CookingEffect);
				liquidFoodInstance.RootApplyToolEffect(perSec, this.CookingEffect);
			}
		}
	}

	private IEnumerator SpawnFoodDelay(EumsikMulchae fgo)
	{
		// Three end-of-frame waits pass before NambiEumsik is added. Its Start reads the Rigidbody
		// and EumsikKkulGi from the spawned object.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		fgo.gameObject.AddComponent<NambiEumsik>();
		yield break;
	}

	private IEnumerator SpawnFoodCo()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (EumsikJojulja.Instance.tableFood.Count > 0)
		{
			foreach (EumsikGakChae working in EumsikJojulja.Instance.tableFood)
			{
				// Every table food is moved to GiguJojulja's spawn point and released from its
				// drag.
				working.Object.trans.position = GiguJojulja.Instance.spawnPos.position;
				working.Object.drag.ReleaseTouch(false);
			}
		}
		if (EumsikJojulja.Instance.tableLiquidFood.Count > 0)
		{
			// Only the first table liquid is moved.
			LiquidFoodInstance work = EumsikJojulja.Instance.tableLiquidFood[0];
			work.Object.trans.position = GiguJojulja.Instance.spawnPos.position;
			work.Object.drag.ReleaseTouch(false);
		}
		yield return null;
		yield break;
	}
}
