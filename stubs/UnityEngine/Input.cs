// Stand-in for Unity's Input: touches, keys and acceleration as set through the Host.
namespace UnityEngine
{
	public class Input
	{
		public static Touch[] touches => (Touch[])Host.touches.Clone();
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
		public static Vector3 acceleration => Host.Acceleration;
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }
}
