// Which scene is loaded (set on the scene's object); OnSceneLoaded is raised a frame after it starts, once every object of the scene has started.
using System.Collections;

public class SceneLoader : Singleton<SceneLoader>
{
	public enum SceneList
	{
		JuBang,
		Sikdang
	}

	public delegate void SceneLoaderHandler();

	public event SceneLoaderHandler OnSceneLoaded;

	public SceneList currentScene;

	IEnumerator Start()
	{
		yield return null;
		if (OnSceneLoaded != null)
			OnSceneLoaded();
	}
}
