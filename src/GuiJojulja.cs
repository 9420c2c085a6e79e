/*
 * Switches GUI button visibility as play moves between the Sikdang and JuBang scenes and tool
 * views. On Start it subscribes to SceneLoader scene loads and to GiguLoader tool load and destroy
 * events. It then fades in from white and shows the Sikdang buttons when the fade clears, and
 * enables the banner bar and ad routine when the stored ads mode is 0. Tool events toggle the
 * tray, back and bottom tray buttons according to which tool singletons exist. The shop panel
 * hides the current view's buttons and restores them when closed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gui jojulja.
/// GUI 관련일 관리.
/// 식당 갔다 작업실 갔다 할 때, 버튼 활성화 등등
/// </summary>

public class GuiJojulja : Singleton<GuiJojulja> 
{
	public bool isPaidApps;

	public GameObject trayRootButton;
	public GameObject trayBottomButton;
	public List<GameObject> trayBottomDecoButton;
	public List<GameObject> trayBottomTopingButton;


	public GameObject backButton;
	public GameObject plateBackButton;
	public GameObject plateDeCoButton;
	public GameObject plateDoneButton;
	public GameObject moveToJubangButton;
	public GameObject homeButton;
	public GameObject watchAdUI;
	public GameObject congratsAdUI;
	public GameObject decoSceneButton;
	public GameObject shopButton;
	public GameObject parentsLockPopup;
	public GameObject shop;
	public GameObject shopExitButton;
	public GameObject boxcloseButton;
	public GameObject coinPocketButton;
	public GameObject breadBubble;
	public GameObject bannerBottomBar;
	public GameObject heartButton;
	
	public FadingJojulja FadingJojulja;
	
	[HideInInspector]
	public JubangPlate selectedTrayPlate;
	public int selectedTrayPlateIdx;

	/// <summary>
	/// Set by ShowShopUI and cleared by HideShopUI; this class never reads it.
	/// </summary>
	public bool isShopOpen = false;

	//shop
	public GameObject playButton;
	public GameObject lockButton;
	public GameObject getNewItem;
	public GameObject need20heart;
	// 선택된 컨텐츠 오브젝트
	public GameObject curSelectedItem;
	public List<BottomTrayItem> trayItemList;

	public GameObject recipeButton;
	public GameObject glazingButton;
	public GameObject shakerPrefab;
	public bool isReceipeOpen;

	void Start()
	{
		Init();
		// Subscribed before the fade starts, so the clear event reaches ShowSikdangBtn.
		FadingJojulja.FadedToClear += ShowSikdangBtn;
		FadingJojulja.FadeToClearFromWhite();

		// Ads mode 0 turns on the bottom banner bar and starts the ad routine; any other value
		// skips both.
		if(LocalDataController.Instance.GetAdsMode() == 0)
        {
			SetAdUI();
			AdmobJojulja.Instance.ShowAdRoutine();
		}

	}


	public void InitButtonScale()
	{
		Camera cam = Singleton<GameCamera>.Instance.getCam ();
		// Screens narrower than 3:2 (aspect below 1.5, e.g. 4:3 at 1.33) shrink these buttons to
		// 80%; for home and shop only the first child is scaled. Scaling multiplies, so a second
		// call leaves them at 64%.
		if(Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
		{
			trayRootButton.transform.localScale *= 0.8f;
			trayBottomButton.transform.localScale *= 0.8f;
			plateBackButton.transform.localScale *= 0.8f;
			plateDeCoButton.transform.localScale *= 0.8f;
			plateDoneButton.transform.localScale *= 0.8f;
			decoSceneButton.transform.localScale *= 0.8f;
			homeButton.transform.GetChild(0).transform.localScale *= 0.8f;
			shopButton.transform.GetChild(0).transform.localScale *= 0.8f;
			boxcloseButton.transform.localScale *= 0.8f;
			heartButton.transform.localScale *= 0.8f;
			glazingButton.transform.localScale *= 0.8f;
		}
	}

	public void SetAdUI()
	{
		bannerBottomBar.gameObject.SetActive(true);
	}

	public void SetAdUIOff()
	{
		bannerBottomBar.gameObject.SetActive(false);
	}

	public void Init()
	{
		// Each call adds all three handlers again, so calling Init twice makes each event run its
		// handler twice.
		Singleton<SceneLoader>.Instance.OnSceneLoaded += new SceneLoader.SceneLoaderHandler(OnSceneLoaded);
		Singleton<GiguLoader>.Instance.OnToolDestroyed += new GiguLoader.ToolLoaderDL(OnToolDestroyed);
		Singleton<GiguLoader>.Instance.OnToolLoaded += new GiguLoader.ToolLoaderDL(OnToolLoaded);
	}

	void OnToolLoaded()
	{
		// On tool entry, the tray, back and coin pocket buttons appear. Bottom tray buttons depend
		// on which singletons exist: the single bottom button for MoldingJojulja, PackageJojulja
		// or GasRangeJojulja, and the button lists for DecoDishJojulja and TopingDomaJojulja.
		ShowTrayBtn();
		ShowBackBtn();
		coinPocketButton.gameObject.SetActive(true);

		// Compares GiguLoader's scene name string, not the SceneLoader enum the other methods use.
		// In JuBang the plate deco button shows with its idle animation; otherwise its hint colour
		// is cleared and it is hidden.
		if(Singleton<GiguLoader>.Instance.currentScene == "JuBang")
		{
			plateDeCoButton.GetComponent<plateDeCoButton>().anim.CrossFadeQueued("buttonAnimIdle", 0.5f, QueueMode.PlayNow);
			plateDeCoButton.SetActive(true);
		}
		else
		{
			plateDeCoButton.GetComponent<plateDeCoButton>().SetHintColorOff();
			plateDeCoButton.SetActive(false);	
		}
		if(Singleton<MoldingJojulja>.Instance != null ||
		   Singleton<PackageJojulja>.Instance != null ||
		   Singleton<GasRangeJojulja>.Instance != null)
		{
		   	Debug.Log("dddd");
			ShowBottomTrayBtn();		
		}
		if(Singleton<DecoDishJojulja>.Instance != null)
		{
			ShowDecoBottomTrayBtn();
		}
		if(Singleton<TopingDomaJojulja>.Instance != null)
		{
			ShowTopingBottomTrayBtn();
		}
	}

	void OnToolDestroyed()
	{
		// Hides every tool button and the coin pocket, then shows plateDeCoButton again whatever
		// the scene.
		HideBackBtn();
		HideTrayBtn();
		HideBottomTrayBtn();
		HideDecoBottomTrayBtn();
		HideTopingBottomTrayBtn();
		coinPocketButton.gameObject.SetActive(false);
		if(Singleton<MoldingJojulja>.Instance != null ||
		   Singleton<PackageJojulja>.Instance != null ||
		   Singleton<GasRangeJojulja>.Instance != null)
		{
			HideBottomTrayBtn();
		}
		plateDeCoButton.SetActive(true);
	}
	void OnSceneLoaded()
	{
		// Entering JuBang shows the plate deco button and hides the Sikdang buttons; entering
		// Sikdang shows them; other scenes change nothing.
		if(Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.JuBang)
		{
			plateDeCoButton.SetActive(true);
			HideSikdangBtn();
		}
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			ShowSikdangBtn();
		}
	}
	void OnSceneFinished()
	{
		Debug.Log("OnSceneFinished");
	}

	public void ShowSikdangBtn()
	{
		// Does nothing outside Sikdang, so when the fade-clear event calls it in another scene it
		// has no effect.
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			moveToJubangButton.SetActive(true);
			homeButton.SetActive(true);
			shopButton.SetActive(true);
			heartButton.SetActive(true);
			recipeButton.SetActive(true);
		}
	}

	public void HideSikdangBtn()
	{
		// Hides the same five buttons ShowSikdangBtn shows, in any scene.
		moveToJubangButton.SetActive(false);
		homeButton.SetActive(false);
		shopButton.SetActive(false);
		heartButton.SetActive(false);
		recipeButton.SetActive(false);
	}

	public void ShowAdsUI()
	{
		// The ad offer appears only in Sikdang, while HideAdsUI works in any scene; the congrats
		// panel below follows the same rule.
		if(Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			watchAdUI.SetActive(true);
		}
	}
	public void HideAdsUI()
	{
		watchAdUI.SetActive(false);
	}


/// <summary>
/// Opens the shop and its exit button, then hides what would overlap. In Sikdang that is the five
/// Sikdang buttons; while MoldingJojulja exists, the tray, back and bottom tray buttons; otherwise
/// plateDeCoButton. HideShopUI re-checks these three cases at close, so if the scene or tool
/// changes while the shop is open, it restores a different set.
/// </summary>
public void ShowShopUI()
	{
		isShopOpen = true;


		shop.gameObject.SetActive(true);
		shopExitButton.gameObject.SetActive(true);


		if(Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			moveToJubangButton.gameObject.SetActive(false);
			shopButton.gameObject.SetActive(false);
			homeButton.gameObject.SetActive(false);
			heartButton.gameObject.SetActive(false);
			recipeButton.gameObject.SetActive(false);
		}
		else if(Singleton<MoldingJojulja>.Instance != null)
		{
			HideBottomTrayBtn();
			HideTrayBtn();
			HideBackBtn();
		}
		else
		{
			plateDeCoButton.gameObject.SetActive(false);	
		}
	}
	public void HideShopUI()
	{
		isShopOpen = false;

		shop.gameObject.SetActive(false);
		shopExitButton.gameObject.SetActive(false);


		if(Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			moveToJubangButton.gameObject.SetActive(true);
			homeButton.gameObject.SetActive(true);
			shopButton.gameObject.SetActive(true);
			heartButton.gameObject.SetActive(true);
			recipeButton.gameObject.SetActive(true);
		}
		else if(Singleton<MoldingJojulja>.Instance != null)
		{
			trayBottomButton.GetComponent<TrayBottomButton>().OnRelease();
			ShowBottomTrayBtn();		
			ShowTrayBtn();
			ShowBackBtn();
		}
		else
		{
			plateDeCoButton.gameObject.SetActive(true);	
		}
	}


	public void ShowCongratsUI()
	{
		if(Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			congratsAdUI.SetActive(true);

		}
	}
	public void HideCongratsUI()
	{
		congratsAdUI.SetActive(false);
	}

	public void ShowTrayBtn()
	{
		trayRootButton.SetActive(true);
		// boxcloseButton and glazingButton join the tray only while DecoDishJojulja or
		// GlazingController exists; HideTrayBtn hides all three regardless.
		if(Singleton<DecoDishJojulja>.Instance != null)
		{
			boxcloseButton.SetActive(true);
		}
		if(Singleton<GlazingController>.Instance != null)
		{
			glazingButton.SetActive(true);
		}
	}

	public void HideTrayBtn()
	{
		trayRootButton.SetActive(false);
		boxcloseButton.SetActive(false);
		glazingButton.SetActive(false);
	}

	public void ShowBottomTrayBtn()
	{
		trayBottomButton.SetActive(true);
	}

	public void HideBottomTrayBtn()
	{
		trayBottomButton.SetActive(false);
	}

	public void ShowDecoBottomTrayBtn()
	{
		// The whole list is walked, so an empty list changes nothing; the hide and topping loops
		// work the same way.
		for (int i = 0; i < trayBottomDecoButton.Count; i++) 
		{
			trayBottomDecoButton[i].SetActive(true);
		}
	}
	public void HideDecoBottomTrayBtn()
	{
		for (int i = 0; i < trayBottomDecoButton.Count; i++) {
			trayBottomDecoButton[i].SetActive(false);
		}
	}

	public void ShowTopingBottomTrayBtn()
	{
		for (int i = 0; i < trayBottomTopingButton.Count; i++) 
		{
			trayBottomTopingButton[i].SetActive(true);
		}
	}
	public void HideTopingBottomTrayBtn()
	{
		for (int i = 0; i < trayBottomTopingButton.Count; i++) {
			trayBottomTopingButton[i].SetActive(false);
		}
	}



	public void ShowBackBtn()
	{
		backButton.SetActive(true);
	}

	public void HideBackBtn()
	{
		backButton.SetActive(false);
	}

}
