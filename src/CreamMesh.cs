// A cream topping set on a chocolate food: its height and depth on the food, and the blueprint it becomes on a plate.
using UnityEngine;

public class CreamMesh : MonoBehaviour
{
	public float offsetY;
	public float offsetZ;
	public EumsikBoksa creamPrint;
}
