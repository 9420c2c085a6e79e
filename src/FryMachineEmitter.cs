/*
 * Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class FryMachineEmitter : MonoBehaviour
{
	
	void Start ()
	{

	}
	
	void Update ()
	{
	
	}
}
