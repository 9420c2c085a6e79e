/*
 * Scales the front bar's x to current/max and stores that fraction; 3 of 4 gives 0.75.
 */
using UnityEngine;

public class GaugeBar : MonoBehaviour
{
	public GameObject gaugeFront;

	public float heartVal;

	public void Set(float max, float current)
	{
		this.gaugeFront.transform.localScale = new Vector3(current / max, this.gaugeFront.transform.localScale.y, this.gaugeFront.transform.localScale.z);
		this.heartVal = current / max;
	}
}
