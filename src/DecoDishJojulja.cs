// The decoration-dish tool: four slots the foods are set in, and the take-out box with its collider.
using UnityEngine;

public class DecoDishJojulja : Singleton<DecoDishJojulja>
{
	public Collider boxCollider;
	public GameObject togoBox;
	public GameObject SlotA;
	public GameObject SlotB;
	public GameObject SlotC;
	public GameObject SlotD;
}
