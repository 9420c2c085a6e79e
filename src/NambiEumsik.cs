/*
 * Added to a food object in the pot. Once the food sinks below y = 0.35, it is locked vertically
 * and made to bob around a wave height that rises and oscillates faster as NambiJojulja's
 * BoilingPercentage grows. A Perlin-noise sideways force is added to it as well. Update computes
 * the wave height and the noise. FixedUpdate applies them while the food is locked and not being
 * dragged. A press on the EumsikKkulGi on the same object calls FinishRigid, which unlocks it.
 */
using System;
using UnityEngine;

public class NambiEumsik : GiguBupoom
{
	private EumsikMulchae fgo;

	private Transform trans;

	private Rigidbody rigid;

	private bool isReleased;

	private float offsetY;

	private float t;

	private NambiJojulja boiler;

	private float waveHeight;

	private Vector3 noise;

	private bool isAttached;

	private float random;

	private float spawnTime;

	private float floatY;

	private float cookingTime;

	private float origY;

	private EumsikKkulGi EumsikKkulGi;

	private Vector2 BoilingGitterSpeed = new Vector2(1f, 6.5f);

	private Vector2 BoilingGitterAmount = new Vector2(0f, 0.1f);

	private void Start()
	{
		this.trans = base.transform;
		this.fgo = this.trans.GetComponent<EumsikMulchae>();
		this.rigid = base.GetComponent<Rigidbody>();
		this.offsetY = 0f;
		this.boiler = NambiJojulja.Instance;
		this.EumsikKkulGi = this.trans.GetComponent<EumsikKkulGi>();
		this.random = UnityEngine.Random.Range(-1f, 1f);
		// Subscribed in Start, so the EumsikKkulGi must already be on the object when this
		// component starts.
		this.EumsikKkulGi.OnTouchPressed += this.FinishRigid;
	}

	public void SetRigid()
	{
		// Y is frozen so physics leaves the height alone. FixedUpdate then writes the height
		// directly. origY is the height at the moment of locking.
		this.rigid.constraints = RigidbodyConstraints.FreezePositionY;
		this.origY = this.trans.position.y;
		this.isReleased = true;
		this.spawnTime = 0f;
	}

	public void FinishRigid()
	{
		this.rigid.constraints = RigidbodyConstraints.None;
		this.isReleased = false;
	}

	private void Update()
	{
		// After FinishRigid unlocks the food, it locks again on the next frame if it is still
		// below 0.35. That resets spawnTime and origY.
		if (this.trans.position.y < 0.35f && !this.isReleased)
		{
			this.SetRigid();
		}
		if (this.isReleased)
		{
			this.spawnTime += Time.deltaTime;
			// cookingTime is used as a Lerp factor, and Lerp clamps it at 1. Two seconds after
			// locking, the food sits exactly on waveHeight. At 1 second it moves halfway from its
			// current y each step.
			this.cookingTime = this.spawnTime / 2f;
		}
		float noiseX = Mathf.PerlinNoise(Time.time * 1f, this.random * 10f);
		float noiseZ = Mathf.PerlinNoise(this.random * 10f, Time.time * 1f);
		float pushX = MathHelperDonut.Remap01(noiseX, -1f, 1f);
		float pushZ = MathHelperDonut.Remap01(noiseZ, -1f, 1f);
		// Scaled by BoilingPercentage, so there is no sideways push when the pot is cold.
		this.noise = new Vector3(pushX, 0f, pushZ) * 0.005f * this.boiler.BoilingPercentage;
		Vector3 position = this.trans.position;
		float phaseStep = Mathf.Lerp(0f, 0.06f, this.boiler.BoilingPercentage);
		// The phase advances by deltaTime times the boil fraction, plus a per-frame constant of up
		// to 0.06. At full boil and 60 fps, that is about 0.077 per frame.
		this.t += Time.deltaTime * this.boiler.BoilingPercentage + phaseStep;
		float boilRise = Mathf.Lerp(0f, 0.03f, this.boiler.BoilingPercentage);
		float bob = Mathf.Lerp(0.005f, -0.005f, (1f + Mathf.Sin(this.t)) / 2f);
		// At full boil this ranges from origY + 0.025 to origY + 0.035. When cold, it ranges from
		// origY - 0.005 to origY + 0.005.
		this.waveHeight = this.origY + boilRise + bob;
	}

	private void FixedUpdate()
	{
		// Computed every physics step, but used only while the food is locked and not being
		// dragged.
		float newY = Mathf.Lerp(this.trans.position.y, this.waveHeight, this.cookingTime);
		if (this.isReleased && !this.EumsikKkulGi.Dragging())
		{
			this.trans.position = new Vector3(this.trans.position.x, newY, this.trans.position.z);
			this.rigid.AddForce(this.noise);
		}
	}
}
