// A stand-in for the Unity engine: a rigid body that only integrates velocity, gravity and forces (no collision response).
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		Vector3 force;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 velocity { get; set; }
		public void AddForce(Vector3 force) { if (!isKinematic) this.force += force; }
		public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));

		/// <summary>
		/// The FreezeRotation flags have no effect here, because the body never turns, while Unity
		/// also integrates angular velocity.
		/// </summary>
		internal override void EngineFixedUpdate()
		{
			Vector3 f = force; force = Vector3.zero;
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			Vector3 v = velocity + (useGravity ? Physics.gravity : Vector3.zero) * dt + f * (dt / mass);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			velocity = v;
			transform.position += v * dt;
		}
	}
}
