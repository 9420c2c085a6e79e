using UnityEngine;

// Kitchen table: the plate-food prefab and the layer of table food.
public class JubangTableController : Singleton<JubangTableController>
{
	public GameObject JpFoodPrefab;
	public int JTLayer;
}
