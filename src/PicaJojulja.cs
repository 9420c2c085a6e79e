/*
 * Handles the Escape key, which Unity also reports for the Android back button. It saves the last
 * time, raises OnAndroidBackPressed, and in the Sikdang scene fades to white. When FadingJojulja
 * signals that the fade is done, SetScene destroys both ad objects, loads the Doip level and fades
 * back to clear.
 */
using UnityEngine;

public class PicaJojulja : Singleton <PicaJojulja> 
{
	public FadingJojulja FadingJojulja;
    
	private GiguLoader tl;

	[HideInInspector]
	public bool FridgeHasAutoOpen = false;

	public int giguAdCounter = 0;
	public int sceneAdCounter = 0;

	[HideInInspector]
	public float StoredYOffset = -1f;

	public bool hasPressedBackButton {get; set;}

	public delegate void BackButtonDelegate();
    
	public event BackButtonDelegate OnAndroidBackPressed;
    
	// Use this for initialization
	void Start () 
	{
		tl = Singleton<GiguLoader>.Instance;
		// This subscription is what links FadeToWhite to the scene change in SetScene.
		FadingJojulja.FadedToWhite += SetScene;
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Singleton<DataJaryo>.Instance.SaveLastTime();
			if (OnAndroidBackPressed != null) 
			{
				OnAndroidBackPressed.Invoke();
			}
			if( Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang )
			{
				MoveToDoip();
			}
		}
	}

	public void MoveToDoip()
	{
		FadeToWhite();
	}

	void SetScene()
	{
		Destroy(AdmobJojulja.Instance.gameObject);
		Destroy(AdmobJojuljaBanner.Instance.gameObject);
		Application.LoadLevel("Doip");
		FadeToClear();
	}

	public void FadeToClear()
	{
		FadingJojulja.FadeToClearFromWhite();
	}

	public void FadeToWhite()
	{
		FadingJojulja.FadeToWhite();
	}
}
