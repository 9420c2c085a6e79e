/*
 * Runs the title screen. On start it fades in from white and plays the music, then half a second
 * later schedules the cross-promotion panel to appear after another 0.8 s. Touch handlers are
 * hooked onto child objects by fixed child index, so reordering those children changes which
 * button opens which store page. The start button is blocked while the promotion panel or list is
 * open; otherwise it picks the character, plays the play animation, fades to white and loads the
 * next scene. Escape quits the application.
 */
using UnityEngine;
using System.Collections;

public class Scene__SeonTak : MonoBehaviour
{
	[SerializeField]
	private GameObject startButton;
    public  GameObject playButton;
    
    public  GameObject crossPromotion;
    public GameObject crossPromotionIcon;
    public GameObject crossPromotionList;
    public GameObject rateUsIcon;

    /// <summary>
    /// Starts true, so the start button stays blocked until the promotion panel's exit button is
    /// pressed.
    /// </summary>
    private bool OnProssPromo = true;
    /// <summary>
    /// True while the promotion list is open; this also blocks the start button.
    /// </summary>
    private bool OnProssPromoList;

    public FadingJojulja FadingJojulja;
    public Transform Table;
    public Transform TableAdd;
    public Transform TableAddObj;
    private Material TableAddMtl;
    private float trayTime;

    public AudioSource audiosource;
    public GameObject admobRectBanner;

    void Start()
    {
        InitializeScene();
        StartCoroutine(SwitchDelayedClear());
    }

    public void InitializeScene()
	{
        // the detect touch
        startButton.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchStartButton;

        // Child 0 of the promotion panel is its exit button, and a touch on the panel itself opens
        // a store page.
        crossPromotion.transform.GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionExitButton;
        crossPromotion.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotion;

        crossPromotionIcon.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionList;
        rateUsIcon.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchRateUsPromotion;

        // Child 0 of the list closes it. The seven entries under child 1 each open a store page,
        // in child order A to G.
        crossPromotionList.transform.GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListExitButton;
        crossPromotionList.transform.GetChild(1).GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonA;
        crossPromotionList.transform.GetChild(1).GetChild(1).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonB;
        crossPromotionList.transform.GetChild(1).GetChild(2).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonC;
        crossPromotionList.transform.GetChild(1).GetChild(3).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonD;
        crossPromotionList.transform.GetChild(1).GetChild(4).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonE;
        crossPromotionList.transform.GetChild(1).GetChild(5).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonF;
        crossPromotionList.transform.GetChild(1).GetChild(6).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonG;

    }


    /// <summary>
    /// Each handler of this kind opens a store page through Application.OpenURL with a market URI.
    /// </summary>
    private void OnTouchRateUsPromotion(UnityInputDetectorTouch touch)
    {
        // Open candy link
        Application.OpenURL("market://details?id=com.example.candy");
        Debug.Log("donut");
    }

    private void OnTouchCrossPromotion(UnityInputDetectorTouch touch)
    {
        // Open hospital link
        Application.OpenURL("market://details?id=com.example.hospital");
        Debug.Log("donut");
    }

    private void OnTouchCrossPromotionExitButton(UnityInputDetectorTouch touch)
    {
        Debug.Log("touchPromoExit");
        crossPromotion.gameObject.SetActive(false);
        // Clearing this flag unblocks the start button.
        OnProssPromo = false;
    }

    private void OnTouchCrossPromotionList(UnityInputDetectorTouch touch)
    {
        // 크로스 프로모션 리스트
        crossPromotionList.gameObject.SetActive(true);
        OnProssPromoList = true;
    }

    private void OnTouchCrossPromotionListExitButton(UnityInputDetectorTouch touch)
    {
        crossPromotionList.gameObject.SetActive(false);
        OnProssPromoList = false;
    }

    private void OnTouchCrossPromotionListButtonA(UnityInputDetectorTouch touch)
    {
        // Open kitchen link
        Application.OpenURL("market://details?id=com.example.kitchen");
        Debug.Log("kitchenOpen");
    }

    private void OnTouchCrossPromotionListButtonB(UnityInputDetectorTouch touch)
    {
        // Open Bakery link
        Application.OpenURL("market://details?id=com.example.bakery");
        Debug.Log("bakeryOpen");
    }

    private void OnTouchCrossPromotionListButtonC(UnityInputDetectorTouch touch)
    {
        // Open donut link
        Application.OpenURL("market://details?id=com.example.donut");
        Debug.Log("donutOpen");
    }

    private void OnTouchCrossPromotionListButtonD(UnityInputDetectorTouch touch)
    {
        // Open chocolate link
        Application.OpenURL("market://details?id=com.example.chocolate");
        Debug.Log("chocolateOpen");
    }

    private void OnTouchCrossPromotionListButtonE(UnityInputDetectorTouch touch)
    {
        // Open lollipop link
        Application.OpenURL("market://details?id=com.example.lollipop");
        Debug.Log("chocolateOpen");
    }

    private void OnTouchCrossPromotionListButtonF(UnityInputDetectorTouch touch)
    {
        // Open candy link
        Application.OpenURL("market://details?id=com.example.candy");
        Debug.Log("candyOpen");
    }

    private void OnTouchCrossPromotionListButtonG(UnityInputDetectorTouch touch)
    {
        // Open cottoncandy link
        Application.OpenURL("market://details?id=com.example.cottoncandy");
        Debug.Log("cottoncandyOpen");
    }


    void Update()
    {
        trayTime += Time.deltaTime;

        // 백버튼 누르기

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    private void OnTouchExitButton()
    {
        admobRectBanner.gameObject.SetActive(true);
    }

    private void OnTouchStartButton(UnityInputDetectorTouch touch)
    {
        // Either open promotion view swallows the tap.
        if (OnProssPromoList) return; // do nohting
        if (OnProssPromo) return;
        // The character choice is stored in a static field before the scene changes.
        JuingongBurugi.CharacterToLoad = Character.JUDY;

        StartCoroutine(SwitchSceneDelayed());
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.Start, 1, 1);
    }

    public void FadeToBlack()
    {
        FadingJojulja.FadeToBlack();
    }

    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }


    /// <summary>
    /// The fade renderer is set back to white after 0.5 s. The promotion panel then appears 0.8 s
    /// later, about 1.3 s after start.
    /// </summary>
    IEnumerator SwitchDelayedClear()
    {
        FadingJojulja.FadeToClearFromWhite();
        audiosource.Play();
        yield return new WaitForSeconds(0.5f);
        FadingJojulja.GetComponent<SpriteRenderer>().color = Color.white;
        StartCoroutine(OnPromoDelayed());
        yield return null;
    }

    public void LoadNewScene()
    {

        // Loads the scene named DaeGi by name, so that scene must be in the build's scene list.
        Application.LoadLevel("DaeGi");
    }

    /// <summary>
    /// Waits the full length of the introPlay clip, then 0.5 s of fade to white, before loading.
    /// The final fade call runs right after the load request.
    /// </summary>
    IEnumerator SwitchSceneDelayed()
	{
        Animation anim = playButton.GetComponent<Animation>();
        anim.Play("introPlay");

        yield return new WaitForSeconds(anim.GetClip("introPlay").length);
        FadeToWhite();
		yield return new WaitForSeconds (0.5f);
        LoadNewScene();
		FadingJojulja.FadeToClearFromWhite();
	}

    IEnumerator OnPromoDelayed()
    {
        yield return new WaitForSeconds(0.8f);
        crossPromotion.gameObject.SetActive(true);
    }

}
