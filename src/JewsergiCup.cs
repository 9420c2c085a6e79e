// The juicer's cup: the juice's data (Instance), and whether the cup stands in the juicer.
using UnityEngine;

public class JewsergiCup : MonoBehaviour
{
	public LiquidFoodInstance Instance;
	public Mesh juiceMesh;
	public bool isInJewSergi = true;

	void Start()
	{
		Instance = Singleton<EumsikJojulja>.Instance.CreateLiquidInstance(juiceMesh);
	}
}
