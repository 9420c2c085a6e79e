/*
 * Attached to each spawned food by the oven. Between `SetRigid` and five seconds after
 * `FinishRigid`, the food's Z is locked each physics step to a fixed offset from the oven pan, so
 * it travels in and out with the pan. Oven smoke is emitted at its position every fifth frame
 * during that time and stopped otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObeunFood : MonoBehaviour
{
	EumsikMulchae fgo;
	Transform trans;

	Rigidbody rigid;
	bool isReleased;
	float offsetZ;

	float t;
	float waveHeight;
	Vector3 noise;

	bool isAttached;

	float random;

	Vector2 BoilingGitterSpeed = new Vector2(1.0f, 6.5f);
	Vector2 BoilingGitterAmount = new Vector2(0f, 0.1f);

	Transform obeunPan;


	void Start()
	{
		trans = transform;
		fgo = trans.GetComponent<EumsikMulchae>();

		rigid = GetComponent<Rigidbody>();

		offsetZ = 0;

		obeunPan = Singleton<ObeunJojulja>.Instance.ObeunPan.transform;
	}

	public void SetRigid()
	{
		rigid.constraints = (RigidbodyConstraints.FreezePositionZ);
		isReleased = true;
		// Records the food's Z distance from the pan at release time. `FixedUpdate` keeps this
		// distance as the pan moves.
		offsetZ = obeunPan.position.z - trans.position.z;
	}

	public void FinishRigid()
	{
		rigid.constraints = (RigidbodyConstraints.None);
		// The Z constraint is lifted at once. The pan-follow and the smoke continue until the
		// coroutine clears `isReleased` five seconds later.
		StartCoroutine("DelaySmoke");
	}

	private void FixedUpdate()
	{
		if (isReleased == true)
		{
			trans.position = new Vector3(trans.position.x,
				trans.position.y,
				obeunPan.position.z - offsetZ);
		}
	}

	private void Update()
	{
		if (isReleased == true)
		{
			// Every fifth frame keeps the emission rate independent of the touch or physics state.
			if (Time.frameCount % 5 == 0)
			{
				Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke, trans.position);
			}
		}
		else
		{
			Singleton<ParticleHub>.Instance.StopEffect(ref Singleton<ParticleHub>.Instance.OvenFoodSmoke);
		}
	}

	IEnumerator DelaySmoke()
	{
		yield return new WaitForSeconds(5f);
		isReleased = false;
		yield return null;
	}
}
