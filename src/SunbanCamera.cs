// The tray camera; Cam is set in Awake so that other objects' Start can use it.
using UnityEngine;

public class SunbanCamera : Singleton<SunbanCamera>
{
	public Camera Cam;

	void Awake()
	{
		Cam = GetComponent<Camera>();
	}

	public Camera getCam()
	{
		return Cam;
	}
}
