// Which scene is loaded (set on the scene's object); OnSceneLoaded is raised when it starts.
using UnityEngine;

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

	void Start()
	{
		if (OnSceneLoaded != null)
			OnSceneLoaded();
	}
}
