// Added to a chilled mould once the fridge has turned it over: the hands show and shake it until the sweets drop
// out, then the fridge carries it off.
using UnityEngine;

public class MainTulShaker : MonoBehaviour
{
	public GameObject leftHand;
	public GameObject rightHand;
	public float shakeTime = 1.5f;
	public float shakeAngle = 8f;

	private Quaternion orgRot;
	private float t;

	void Start()
	{
		orgRot = transform.localRotation;
		leftHand.GetComponent<MeshRenderer>().enabled = true;
		rightHand.GetComponent<MeshRenderer>().enabled = true;
	}

	void Update()
	{
		t += Time.deltaTime;
		transform.localRotation = orgRot * Quaternion.Euler(0f, 0f, Mathf.Sin(t * 40f) * shakeAngle);
		if (t < shakeTime)
			return;
		transform.localRotation = orgRot;
		enabled = false;
		Singleton<RefrigerController>.Instance.SetTulEmitFinished();
	}
}
