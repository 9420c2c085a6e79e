using UnityEngine;

// A cup on the kitchen table that the character drinks from.
public class JubangTableCup : MonoBehaviour
{
	[HideInInspector] public LiquidFoodInstance Instance;
}
