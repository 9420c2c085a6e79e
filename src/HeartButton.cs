/*
 * Heart counter button. Start places it on a plane 0.3 units in front of the GUI camera, under the
 * screen point at 88% width and full height, keeping its own Y. On Start and on each enable, the
 * count is read from LocalDataController two frame ends after the button animation begins. Each
 * frame, the sprite and text alpha ease toward 1 or 0 according to isTrayOn, which ChangeButton
 * toggles.
 */
using UnityEngine;
using System.Collections;

public class HeartButton : Singleton<HeartButton>
{
	public TextMesh tm;
	private float tgScale;
	public Transform sprite;
	public Animation anim;
	public ParticleSystem rewardParticle;
	private bool isTrayOn = true;

	public void Start()
	{
		UpdateText();

		Vector2 p = new Vector2(Screen.width-Screen.width * 0.12f, Screen.height);
		Vector3 dir = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 cam_p = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane( dir, cam_p + dir * 0.3f );
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(p);
		float distance;
		plane.Raycast( ray, out distance);
		transform.position = new Vector3(ray.GetPoint (distance).x, transform.position.y, ray.GetPoint (distance).z);
	}

	public void OnEnable()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		StartCoroutine(UpdateTextCo());
	}

	public void Update()
	{
		// Lerp with deltaTime × 10 closes about a sixth of the remaining gap per frame at 60 fps.
		tgScale = Mathf.Lerp(tgScale, !isTrayOn ? 0 : 1, Time.deltaTime * 10);
		sprite.GetComponent<SpriteRenderer>().color = new Color(1,1,1,tgScale);
		tm.color = new Color(tm.color.r,tm.color.g,tm.color.b,tgScale);
	}

	public void ChangeButton()
	{
		
		if(isTrayOn)
		{
			buttonOff();
		}
		else
		{
			buttonOn();
		}
	}

	public void buttonOn ()
	{
		isTrayOn = true;
	}
	
	public void buttonOff ()
	{
		isTrayOn = false;
	}

	public void SetTextMesh (int a)
	{
		tm.text = a + "";
	}

	IEnumerator UpdateTextCo()
	{
		anim.Play("hearyButton");
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		int num = LocalDataController.Instance.GetHeartNum();
		SetTextMesh(num);
		yield return null;
	}
}
