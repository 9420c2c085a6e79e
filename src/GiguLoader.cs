/*
 * Switches between additively loaded scenes behind a white fade. Load hides the GUI buttons,
 * ignores the call if a load is running or the scene is already current, records the target and
 * fades to white. FadingJojulja's FadedToWhite event then calls SetScene, which starts the fade
 * back to clear, tears down the current tool, loads the target or moves the camera, and updates
 * currentScene. FadedToClear calls LoadFinished, which clears loadingScene and raises
 * OnToolLoaded. Start must run first, because it subscribes to both fade events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class GiguLoader : Singleton<GiguLoader>
{
    /// <summary>
    /// Holds the tool captured by DestroyTool so that the events and teardown run on it. It is set
    /// back to null once the tool is destroyed.
    /// </summary>
    GiguJojulja lastToolRoot;

    public string CharacterViewScene;
    public string JubangScene;
    public string DefaultScene;
    public string currentScene;
    string targetScene;
    public string beforeScene;

    /// <summary>
    /// Set from an accepted Load until LoadFinished runs after the fade to clear. While it is set,
    /// further Load calls are ignored.
    /// </summary>
    bool loadingScene;

    public GameObject trayRootButton;
    public GameObject backButton;

    public FadingJojulja FadingJojulja;

    /// <summary>
    /// A value of -1 means no food to import. Load stores the caller's value, DestroyTool resets it
    /// to -1, and GlazingController.Start reads it to spawn tray food.
    /// </summary>
    public int autoFoodImport = -1;

    public delegate void ToolLoaderDL();

    public event ToolLoaderDL OnToolWillBeDestroyed;
    public event ToolLoaderDL OnToolDestroyed;
    public event ToolLoaderDL OnToolLoaded;

    /// <summary>
    /// Loads the character view additively at startup and hooks the fade callbacks. Without these
    /// subscriptions, no scene change would get past the white fade.
    /// </summary>
    void Start()
    {
        Application.LoadLevelAdditive(CharacterViewScene);
        currentScene = CharacterViewScene;
        FadingJojulja.FadedToWhite += this.SetScene;
        FadingJojulja.FadedToClear += this.LoadFinished;
    }

	public void Load(string sceneName, int autoFoodImport = -1)
	{
        Singleton<GuiJojulja>.Instance.plateDeCoButton.SetActive(false);
        Singleton<GuiJojulja>.Instance.backButton.SetActive(false);
        Singleton<GuiJojulja>.Instance.trayRootButton.SetActive(false);
        Singleton<GuiJojulja>.Instance.glazingButton.SetActive(false);
        // The buttons above stay hidden even when the request is rejected here as a duplicate or
        // as arriving during a load.
        if (loadingScene || sceneName == currentScene)
            return;

        Singleton<TrayToolButton>.Instance.jplate.Clear();

        loadingScene = true;
        this.autoFoodImport = autoFoodImport;
        this.targetScene = sceneName;

        // start fading to white

        FadeToWhite();

	}

    void SetScene()
    {
        // The fade to clear starts first, so it runs while the new scene loads. In ads mode the
        // coroutine may show an interstitial before the fade.
        if (LocalDataController.Instance.GetAdsMode() == (float)InAppToggles.Mode.Ads_On)
            StartCoroutine(FadeToClearAdCo());
        else
            FadeToClear();

        Singleton<SoriJojulja>.Instance.StopAllEffects();

        if (targetScene == null)
            return;

        if(!Singleton<SunbanJojulja>.Instance.IsClosed) 
            Singleton<SunbanJojulja>.Instance.Close();

        beforeScene = currentScene;

        // JubangScene is never loaded in this branch. Only the tool is torn down and the camera
        // moves to that view's camera.
        if (targetScene == JubangScene)
        {
            if (LocalDataController.Instance.GetAdsMode() == (float)InAppToggles.Mode.Ads_On)
            {
                AdmobJojuljaBanner.Instance.gameObject.SetActive(true);
                AdmobJojuljaBanner.Instance.ShowBanner();
                Singleton<GuiJojulja>.Instance.bannerBottomBar.gameObject.SetActive (true);
            }

            if (GiguJojulja.Instance != null)
            {
                DestroyTool();
            }

            Transform targetCam = JubangViewRootController.Instance.jubangCam.transform;
            MoveCamera(targetCam);
        }
        else
        {
            if (LocalDataController.Instance.GetAdsMode() == (float)InAppToggles.Mode.Ads_On)
            {
                AdmobJojuljaBanner.Instance.gameObject.SetActive(false);
                Singleton<GuiJojulja>.Instance.bannerBottomBar.gameObject.SetActive (false);
            }

            Application.LoadLevelAdditive(targetScene);

            // The instance seen here can still be the outgoing tool. DelayCo repeats the camera
            // move one frame later, once the additive load has had a frame to bring in the new
            // tool.
            if (GiguJojulja.Instance != null)
            {
                DestroyTool();
                Transform targetCam = GiguJojulja.Instance.targetCam;
                MoveCamera(targetCam);
            }
        }

        this.currentScene = this.targetScene;
        
        StartCoroutine(DelayCo());
    }

    public void FadeToClear()
    {
        FadingJojulja.FadeToClearFromWhite();
    }

    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }

    public void DestroyTool()
    {
        if (GiguJojulja.Instance != null)
        {
            this.lastToolRoot = GiguJojulja.Instance;
        }

        this.autoFoodImport = -1;

        // Listeners get both notifications before the tool's own DestroyTool runs, so they can
        // still reach it.
        if (lastToolRoot != null)
        {   
            if (OnToolWillBeDestroyed != null)
                OnToolWillBeDestroyed();
            
            if (OnToolDestroyed != null)
                OnToolDestroyed();
            
            this.lastToolRoot.DestroyTool();
            this.lastToolRoot = null;
        }
    }

    /// <summary>
    /// Requires a CamAdPosition component on targetCam. The position is written to
    /// GameCamera.OrgPos rather than to the transform, and the ad-layout position is used when ads
    /// are on. The rotation is applied at once.
    /// </summary>
    public void MoveCamera(Transform targetCam)
    {
        Vector3 AdPos = targetCam.transform.GetComponent<CamAdPosition> ().AdPosition;
        Vector3 DefPos = targetCam.transform.GetComponent<CamAdPosition> ().DefPosition;

        Singleton<GameCamera>.Instance.OrgPos = 
            (LocalDataController.Instance.GetAdsMode() == (float)InAppToggles.Mode.Ads_On) ? AdPos : DefPos ;

        Singleton<GameCamera>.Instance.transform.rotation = targetCam.transform.rotation;
    }

    public void LoadFinished()
    {
        // The flag is cleared on every fade to clear, even when no tool is present. OnToolLoaded
        // fires only when a tool exists.
        loadingScene = false;
        if(GiguJojulja.Instance == null)
            return;
        
        if(OnToolLoaded == null)
            return;
        
        OnToolLoaded();
    }

    IEnumerator FadeToClearAdCo()
    {
        AdmobJojulja.Instance.LoadAd();

        // Starting from 0, three scene changes raise the counter to 3, and the fourth shows an ad
        // and resets it. An ad therefore appears on every fourth change, with 1 s before it and
        // 0.5 s after.
        if (Singleton<PicaJojulja>.Instance.sceneAdCounter == 3)
        {
            yield return new WaitForSeconds(1f);
            AdmobJojulja.Instance.ShowAd();
            Singleton<PicaJojulja>.Instance.sceneAdCounter = 0;
            yield return new WaitForSeconds(0.5f);
        }
        else
            Singleton<PicaJojulja>.Instance.sceneAdCounter++;
        
        FadeToClear();

        yield return null;
    }

    IEnumerator DelayCo()
    {
        yield return null;
        if (GiguJojulja.Instance != null)
            MoveCamera(GiguJojulja.Instance.targetCam);
    }
}
