/*
 * Each frame keeps this object on the target's x and y and turns its local negative X axis toward
 * targetB, so it spans the two points like a wire.
 */
using UnityEngine;

public class WireFollow : MonoBehaviour {

	public Transform target;
	public Transform targetB;
	PipperController pp;
	bool isPipper = false;
	// Use this for initialization
	void Start () {
		if (Singleton<PippingMachineController>.Instance != null)
		{
            pp = Singleton<PippingMachineController>.Instance.pipperController;
            isPipper = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// When the pipping machine singleton exists, depth comes from the pipper's line top
		// instead of from the target.
		float z = isPipper ? pp.lineTopTrs.transform.position.z : target.transform.position.z;
		transform.position = new Vector3(target.transform.position.x,target.transform.position.y,z);
		Vector3 dir =  (targetB.transform.position - target.transform.position).normalized;
		transform.rotation = Quaternion.FromToRotation (new Vector3(-1,0 ,0),dir);
	}
}
