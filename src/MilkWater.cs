// The milk poured into the mixing bowl: gives the bowl liquid fresh data drawn from this mesh.
using UnityEngine;

public class MilkWater : MonoBehaviour
{
	public LiquidFoodInstance GenerateInstance()
	{
		LiquidFoodInstance instance = Singleton<EumsikJojulja>.Instance.CreateLiquidInstance(GetComponent<SkinnedMeshRenderer>().sharedMesh);
		instance.Object = transform.parent.GetComponent<LiquidFoodGameObject>();
		return instance;
	}
}
