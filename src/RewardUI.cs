/*
 * Drives a reward button. When shown, it plays an intro animation, then an idle loop while a gauge
 * bar shrinks and flashes over eight seconds, after which the button resets. A tap on its collider
 * stops all sound effects, asks the ads manager to show a rewarded ad and resets the button at
 * once.
 */
using UnityEngine;
using System.Collections;

public class RewardUI : MonoBehaviour
{
    protected MTouch touch;

    public delegate void BackButtonHandler();
    public event BackButton.BackButtonHandler OnToolLoaded;

    public Vector3 originPos;
 
    private Animation animation;
    private Collider col;

    public Animation anim;

    public GameObject curObj;
    public GameObject gaugeBar;
    private bool isAnimationRunning = false;
    private float gaugeOriginScale;
    private Color originColor;

    public void Start()
    {
        originPos = this.transform.position;
        animation = this.GetComponent<Animation>();
        col = GetComponent<Collider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
        gaugeOriginScale = gaugeBar.transform.localScale.x;
        originColor = gaugeBar.transform.GetChild(0).GetComponent<SpriteRenderer>().material.color;
    }


    /// <summary>
    /// Takes one GUI-priority press that passes TouchFilter and acts on the press itself, then
    /// clears touch. The field therefore never holds a touch between calls.
    /// </summary>
    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.StopAllEffects();

                if (TouchFilter(touch) == true)
                {
                    OnRelease();
                }
                touch = null;
            }


        }
    }

    public void OnRelease()
    {
        StartCoroutine(ClickBtn());
    }

    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit rch;
        return col.Raycast(touch.ToRay(), out rch, 1000);
    }

    /// <summary>
    /// Stops the animation and puts the button back at the position saved in Start, with the gauge
    /// at full width. It also runs when the gauge empties.
    /// </summary>
    public void InitRewardBtn()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.RewardUIOff, 1, -1);
        anim.Stop();
        this.transform.position = originPos;
        gaugeBar.transform.localScale = new Vector3(gaugeOriginScale, gaugeBar.transform.localScale.y, gaugeBar.transform.localScale.z);
    }

    public void ShowRewardBtn()
    {
        StartCoroutine(ShowRewardBtnCo());
    }

    IEnumerator ShowRewardBtnCo()
    {
        Debug.Log("showReward!");
        anim.Play("rewardVid");
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.RewardUIOn, 1, -1);
        yield return new WaitForSeconds(anim.GetClip("rewardVid").length);
        anim.Play("rewardVidIdle");
        StartCoroutine(MoveAnimationCo(8));
        yield return null;
    }

    IEnumerator ClickBtn()
    {
        Singleton<UnityAdsJojulja>.Instance.ShowRewardAd();
        InitRewardBtn();
        yield return null;
    }

    /// <summary>
    /// With time 8, i grows by deltaTime/8, so the gauge width falls linearly from full to zero
    /// over eight seconds. Sin(i × 60) swings the colour weight quickly, and negative values clamp
    /// to the original colour.
    /// </summary>
    IEnumerator MoveAnimationCo(float time)
    {
        if (isAnimationRunning == false)
        {
            isAnimationRunning = true;
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;
                gaugeBar.transform.localScale = new Vector3(gaugeOriginScale * (1 - i), gaugeBar.transform.localScale.y, gaugeBar.transform.localScale.z);
                gaugeBar.transform.GetChild(0).GetComponent<SpriteRenderer>().material.color = Color.Lerp(originColor, Color.blue, Mathf.Sin(i * 60f));
                yield return 0;
            }
            isAnimationRunning = false;
        }
        InitRewardBtn();
        yield return 0;
    }

}
