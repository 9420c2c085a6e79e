// A strand of piped cream: the blueprint it becomes on a plate.
using UnityEngine;

public class PippingMesh : MonoBehaviour
{
	public EumsikBoksa pippingPrint;
}
