/*
 * Stores the upper and bottom joint lists and their lengths; Start and Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreadMorphingMesh : MonoBehaviour {
	public List<GameObject> upperJointLst;
	public List<GameObject> bottomJointLst;
	
	public float upperLength;
	public float bottomLength;
	
	void Start () {
		
	}
	
	
	void Update () {
	
	}
}
