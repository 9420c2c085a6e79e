// The piping machine's head: the top of its hose line.
using UnityEngine;

public class PipperController : MonoBehaviour
{
	public GameObject lineTopTrs;
}
