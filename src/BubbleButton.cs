/*
 * GUI button whose sprites fade with isTrayOn. A press that hits its collider, or an Android back
 * press, runs OnRelease. OnRelease plays the button animation and then loads JuBang, but only when
 * GiguJojulja allows going back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Glaz3;

public class BubbleButton : MonoBehaviour{

	public delegate void BackButtonHandler();

	public event BackButton.BackButtonHandler OnToolLoaded;



	protected MTouch touch;
	Renderer sprite;
	bool isVisible;
	float moveY = 0.2f;
	Animation animation;
	Collider col;

	GiguJojulja curTool;

	bool isInJubang;

	public Animation anim;
	public List<Sprite> bubbleSpriteList;

	float tgScale = 0;
	public Transform spriteImg;
	public bool isTrayOn = false;

	public void Start(){
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		col = GetComponentInChildren<Collider>();

		tgScale = 0;
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		PicaJojulja.Instance.OnAndroidBackPressed += OnRelease;
	}

	void OnDestroy () {
		if (PicaJojulja.Instance != null){
			PicaJojulja.Instance.OnAndroidBackPressed -= OnRelease;
		}
	}

	//TouchInputDelegate
	public void OnTouch (List<MTouch> touches) {
		if (touch == null) {
			// The touch is stopped, checked and cleared within one call, so the button never keeps
			// a touch across frames.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				if (TouchFilter(touch))
					OnRelease();
				touch = null;
			}               
		}
	}


	public void SetSprite(int next){
		// An index past the end wraps to 0; with 3 sprites, next 5 shows sprite 0.
		if (bubbleSpriteList.Count - 1 < next) {
			next = 0;
		}
		transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bubbleSpriteList[next];
	}

	public void OnRelease() {
		if (GiguJojulja.Instance != null && GiguJojulja.Instance.isBackAllowed)
			StartCoroutine(ClickBtn());
	}

	protected bool TouchFilter (MTouch touch) {
		RaycastHit hit;
		
		return col.Raycast(touch.ToRay(GUICamera.Instance.getCam()), out hit, 1000.0f);
	}

	public void Update() {
		// tgScale eases toward 1 or 0 and is used as the alpha of both child sprites.
		tgScale = Mathf.Lerp(tgScale, isTrayOn?1:0, Time.deltaTime*10);

		transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1,1,1,tgScale);
		transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1,1,1,tgScale);
	}

	public void buttonOn(){
		isTrayOn = true;
		Debug.Log(isTrayOn);
	}

	public void buttonOff(){
		isTrayOn = false;
	}

	IEnumerator ClickBtn() {
		anim.Play("buttonAnimNormal");

		// Waits for the full press clip before loading the scene, then plays the idle clip.
		yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);

		Singleton<GiguLoader>.Instance.Load("JuBang", -1);

		anim.Play("buttonAnimIdle");

		yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);

		yield return null;
	}
}
