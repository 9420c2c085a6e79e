/*
 * Start places the button at the top left (12% width, full height) on a plane 0.3 units before the
 * GUI camera, keeping its Y, and registers for GUI touches and the Android back event. A press
 * over its collider, or a back press, runs OnRelease. That runs only while the object is active
 * and JuingongViewJojulja exists: it saves the last time, plays the tool back sound and starts
 * ClickBtn. ClickBtn plays the press animation, moves to Doip when in Sikdang, hides the Sikdang
 * buttons and returns to idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomeButton : MonoBehaviour 
{
	public delegate void BackButtonHandler();
	public event BackButton.BackButtonHandler OnToolLoaded;
	protected MTouch touch;
	private Renderer sprite;
	private bool isVisible = false;
	private Animation animation;
	private Collider col;
	private GiguJojulja curTool = null;

	private bool isInJubang;
	public Animation anim;
	float moveY = 0.2f;
	
	public void Start()
	{
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		// The collider and animation are looked up on this object or its children.
		col = GetComponentInChildren<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		Singleton<PicaJojulja>.Instance.OnAndroidBackPressed += OnRelease;

		Vector2 p = new Vector2(Screen.width * 0.12f, Screen.height);
		Vector3 dir = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 cam_p = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane( dir, cam_p + dir * 0.3f );
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(p);
		float distance;
		plane.Raycast( ray, out distance);
		transform.position = new Vector3(ray.GetPoint (distance).x, transform.position.y, ray.GetPoint (distance).z);
	}
	
	void OnDestroy()
	{
		// Both singletons are null-checked before unsubscribing because either may already be gone
		// during teardown.
		if( Singleton<PicaJojulja>.Instance != null )
		{
			Singleton<PicaJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
		}
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
	public void OnTouch(List<MTouch> touches)
	{
		
		if( touch == null)
		{
			// press 된 touch 가 있는가
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if( touch != null )
			{
				// The click fires on press, not release, and the touch is cleared in the same
				// call.
				if( TouchFilter(touch) ) 
				{
					OnRelease();
				}
				touch = null;
			}
		}
	}

	public void OnRelease()
	{
		// The back event still reaches this handler while the object is inactive, so this guard
		// keeps a hidden button from acting.
		if (!gameObject.activeSelf)
			return;
		
		if( Singleton<JuingongViewJojulja>.Instance != null)
		{
			StartCoroutine(ClickBtn());
			Singleton<DataJaryo>.Instance.SaveLastTime();
			Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.ToolBackButton, 1f, -1);
		}
	}

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}

	IEnumerator ClickBtn ()
	{
		
		anim.Play("buttonAnimNormal");
		// Waiting the full clip length lets the press animation finish before the scene change.
		yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			Singleton<PicaJojulja>.Instance.MoveToDoip ();
		}
		// Runs in every scene, unlike MoveToDoip above.
		Singleton<GuiJojulja>.Instance.HideSikdangBtn();
		anim.Play("buttonAnimIdle");
		yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);
		yield return null;
		
	}
	
}
