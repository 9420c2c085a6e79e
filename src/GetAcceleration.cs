/*
 * Detects device shakes. Each frame a low-pass average of the acceleration is subtracted from the
 * raw reading. curDeltaAcceleration holds that difference only when its squared length reaches the
 * threshold, and zero otherwise.
 */
using UnityEngine;

public class GetAcceleration : Singleton<GetAcceleration>
{
	private float accelerometerUpdateInterval;

	private float lowPassKernelWidthInSeconds;

	private float shakeDetectionThreshold;

	private float lowPassFilterFactor;

	private Vector3 acceleration = Vector3.zero;

	private Vector3 lowPassValue = Vector3.zero;

	private Vector3 deltaAcceleration = Vector3.zero;

	public Vector3 curDeltaAcceleration = Vector3.zero;

	private void Start()
	{
		this.accelerometerUpdateInterval = 0.016666668f;
		this.lowPassKernelWidthInSeconds = 1f;
		this.shakeDetectionThreshold = 2f;
		// 0.016666668 / 1 is the Lerp factor, so the average moves about 1.7% toward each reading.
		this.lowPassFilterFactor = this.accelerometerUpdateInterval / this.lowPassKernelWidthInSeconds;
		// Squared from 2 to 4 so Update can compare it with sqrMagnitude without a square root.
		this.shakeDetectionThreshold *= this.shakeDetectionThreshold;
		this.lowPassValue = Input.acceleration;
	}

	private void Update()
	{
		this.acceleration = Input.acceleration;
		this.lowPassValue = Vector3.Lerp(this.lowPassValue, this.acceleration, this.lowPassFilterFactor);
		this.deltaAcceleration = this.acceleration - this.lowPassValue;
		if (this.deltaAcceleration.sqrMagnitude >= this.shakeDetectionThreshold)
		{
			this.curDeltaAcceleration = this.deltaAcceleration;
			Debug.Log(this.deltaAcceleration.x + " " + this.deltaAcceleration.y);
		}
		else
		{
			this.curDeltaAcceleration = Vector3.zero;
		}
	}
}
