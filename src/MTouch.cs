/*
 * Holds one finger's state (current and start screen position, press/hold/release state, frames
 * held, a Used flag and an attached object) and converts its screen position into rays or world
 * points. Most helpers cast a ray from a camera through the touch and intersect it with a plane.
 * The overloads without a camera use TouchSystem.Instance.MainCamera. MTouchProxy keeps these
 * objects in a pool and reuses them, so every field a caller reads must be reset when a touch
 * begins.
 */
using System;
using UnityEngine;

public class MTouch
{
	public int Index;

	public Vector2 Position;
	public Vector2 StartPosition;

	public MTouchState State;

	public int FramesDown;

	public bool Used;

	public int HolderLayer;

	public object UserData;

	/// <summary>
	/// Starts in Release. StartPosition, FramesDown, HolderLayer and UserData keep their default
	/// values until MTouchProxy fills them.
	/// </summary>
	public MTouch()
	{
		this.Index = 0;
		this.Position = Vector2.zero;
		this.State = MTouchState.Release;
		this.Used = false;
	}

	public Vector3 ScreenPositionAtDepth(Camera camera, float depth)
	{
		// The z of the point passed to ScreenToWorldPoint is the distance in world units in front
		// of the camera, not a world z coordinate.
		return camera.ScreenToWorldPoint(new Vector3(this.Position.x, this.Position.y, depth));
	}

	public Vector3 ScreenPositionAtDepth(float depth)
	{
		return TouchSystem.Instance.MainCamera.ScreenToWorldPoint(new Vector3(this.Position.x, this.Position.y, depth));
	}

	public Ray ToRay()
	{
		return TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
	}

	public Ray ToRay(Camera cam)
	{
		return cam.ScreenPointToRay(this.Position);
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float depth)
	{
		// This plane is the world plane z = depth, so depth 0 gives points with z = 0. If the ray
		// is parallel to the plane or points away from it, Raycast returns false. That result is
		// ignored, and the returned point is then taken at whatever distance Raycast reported.
		Plane plane = new Plane(Vector3.forward, new Vector3(0f, 0f, depth));
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtCPosOnPlaneY(Vector3 cPos)
	{
		// A horizontal plane through cPos, so the result always has the same y as cPos.
		Plane plane = new Plane(Vector3.up, cPos);
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnPlaneX(float depth)
	{
		// The world plane x = depth.
		Plane plane = new Plane(new Vector3(1f, 0f, 0f), new Vector3(depth, 0f, 0f));
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnPlaneZ(float depth)
	{
		// Same plane as ScreenPositionAtDepthOnPlane(float): world z = depth.
		Plane plane = new Plane(new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, depth));
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnCameraPlane(float depth)
	{
		Vector3 forward = TouchSystem.Instance.MainCamera.transform.forward;
		Vector3 position = TouchSystem.Instance.MainCamera.transform.position;
		// A plane facing the camera, depth units along its forward axis. Example: a camera at
		// (0,1,-5) looking along +z with depth 1 gives the plane z = -4.
		Plane plane = new Plane(forward, position + forward * depth);
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnCameraPlane(float depth, Camera cam)
	{
		// The plane faces cam, depth units along its forward axis, and the ray is cast from cam.
		Vector3 forward = cam.transform.forward;
		Vector3 position = cam.transform.position;
		Plane plane = new Plane(forward, position + forward * depth);
		Ray ray = cam.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float depth, Camera cam)
	{
		// The normal is the camera's forward axis, and the plane passes through (0,0,depth).
		Plane plane = new Plane(cam.transform.forward, new Vector3(0f, 0f, depth));
		Ray ray = cam.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionAtDepthOnPlaneX(float depth, Camera cam)
	{
		// The world plane x = depth, as in the overload without a camera; the ray is cast from cam.
		Plane plane = new Plane(new Vector3(1f, 0f, 0f), new Vector3(depth, 0f, 0f));
		Ray ray = cam.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public Vector3 ScreenPositionOnPlane(Plane plane)
	{
		Ray ray = TouchSystem.Instance.MainCamera.ScreenPointToRay(this.Position);
		float distance;
		plane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	internal Vector2 ViewPortPosition()
	{
		// Viewport coordinates run from 0 to 1 across the screen. The Vector3 result is narrowed
		// to Vector2, dropping z.
		return TouchSystem.Instance.MainCamera.ScreenToViewportPoint(this.Position);
	}
}
