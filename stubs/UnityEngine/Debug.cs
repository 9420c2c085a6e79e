// Stand-in for Unity's Debug: messages go to the console; line drawing draws nothing.
using System;

namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		internal static void Exception(Exception e) { Console.Error.WriteLine("Error: " + e); }
	}
}
