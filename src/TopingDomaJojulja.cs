// The topping board tool: four slots the foods are set in.
using UnityEngine;

public class TopingDomaJojulja : Singleton<TopingDomaJojulja>
{
	public GameObject SlotA;
	public GameObject SlotB;
	public GameObject SlotC;
	public GameObject SlotD;
}
