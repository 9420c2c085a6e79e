// Stand-in for Unity's Application: scene loading through the builders registered with the Host; URLs and quit are recorded.
namespace UnityEngine
{
	public class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static void LoadLevel(string name) { Host.Load(name, false); }
		public static void LoadLevelAdditive(string name) { Host.Load(name, true); }
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
		public static void Quit() { Host.QuitCalled = true; }
	}
}
