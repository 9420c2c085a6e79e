/*
 * Holds two positions, AdPosition and DefPosition, with no behavior of its own.
 */
using UnityEngine;

public class CamAdPosition : MonoBehaviour {
	public Vector3 AdPosition;	
	public Vector3 DefPosition;
}
