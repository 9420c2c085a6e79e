/*
 * Singleton that exposes the GUI Camera through getCam, which buttons use for touch raycasts.
 */
using UnityEngine;

public class GUICamera: Singleton<GUICamera> {

	public Camera Cam;

	void Start()
	{
		Cam = GetComponent<Camera>();
	}

	void Update()
	{
	}

	public Camera getCam()
	{
		return Cam;
	}
}
