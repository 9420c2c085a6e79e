/*
 * Places a coin pocket display near the top of the screen and shows the stored heart count. Each
 * enable plays the open clip and then refreshes the text. UpdateText plays a clip and waits two
 * end-of-frame yields plus the clip length before reading the heart count. The number therefore
 * changes after the animation, not when the call is made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinPocketButton : Singleton<CoinPocketButton>
{
    public TextMesh tm;
    private float tgScale;
    public Transform sprite;
    public Animation anim;
    public Animation coinAnim;
    private bool isTrayOn = true;

    public void Start()
    {
        UpdateText();


        Vector2 ScreenPos;
        // Below an aspect of 1.5 the point sits at 65% of the width (x = 650 on a 1000 px screen);
        // otherwise it sits at 74%.
        if (Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
        {
            float ratio = 0.35f;
            ScreenPos = new Vector2(Screen.width - (Screen.width * ratio), Screen.height);
        }
        else
        {
            float ratio = 0.26f;
            ScreenPos = new Vector2(Screen.width - (Screen.width * ratio), Screen.height);
        }

        // 위치
        Vector3 cameraForward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 cameraPos = Singleton<GUICamera>.Instance.getCam().transform.position;
        // The screen point is cast onto a plane 0.3 in front of the GUI camera. Only the hit's x
        // and z are used, and the current y is kept.
        Plane screenPlane = new Plane(cameraForward, cameraPos + cameraForward * 0.3f);

        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(ScreenPos);
        float dist;
        screenPlane.Raycast(ray, out dist);

        this.transform.position = new Vector3(ray.GetPoint(dist).x, this.transform.position.y, ray.GetPoint(dist).z);
    }

    public void OnEnable()
    {
        StartCoroutine(OnEnableCo());
    }

    public void UpdateText()
    {
        StartCoroutine(UpdateTextCo());
    }

    public void Update()
    {
    }

    /// <summary>
    /// Toggles isTrayOn; buttonOn and buttonOff only set that flag.
    /// </summary>
    public void ChangeButton()
    {
        if (isTrayOn)
        {
            buttonOff();
        }
        else
        {
            buttonOn();
        }
    }

    public void buttonOn()
    {
        isTrayOn = true;
    }

    public void buttonOff()
    {
        isTrayOn = false;
    }

    public void SetTextMesh(int a)
    {
        tm.text = a.ToString();
    }

    IEnumerator OnEnableCo()
    {
        anim.Play("coinPocketOpen_v01");
        yield return new WaitForSeconds(anim.GetClip("coinPocketOpen_v01").length);
        UpdateText();
    }

    IEnumerator UpdateTextCo()
    {
        coinAnim.Play("updateCoinPocket_v01");

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(coinAnim.GetClip("updateCoinPocket_v01").length);

        int numHeart = LocalDataController.Instance.GetHeartNum();
        SetTextMesh(numHeart);
        yield return null;
    }



}
