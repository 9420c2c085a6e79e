using UnityEngine;

// Root of the kitchen view: holds the kitchen camera pose.
public class JubangViewRootController : Singleton<JubangViewRootController>
{
	public Camera jubangCam;
}
