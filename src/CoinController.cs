/*
 * Drives a coin that drops, pops up when tapped and is collected for a heart. Start registers
 * OnTouch under TouchWoosun.TOOL, and a press whose ray hits the coin collider runs UpCoin at
 * once. FallCoin acts only while isFalling is set; RemoveCoin or InitCoin set it again, so after
 * each fall one of them must run before the coin can fall again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinController : MonoBehaviour
{
    private Animation anim;
    private MTouch touch;
    private Collider col;
    public ParticleSystem upPtc;
    public ParticleSystem bombPtc;
    private bool isFalling = true;

    public void Start()
    {
        col = GetComponent<Collider>();
        anim = GetComponent<Animation>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
    }

    private void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            // The touch is cleared right after UpCoin, so every new press on the collider triggers
            // it again.
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter, false);
            if (touch != null)
            {
                UpCoin();
                touch = null;
            }
        }
    }

    private bool ButtonTouchFilter(MTouch filterTouch)
    {
        RaycastHit hit;
        return col.Raycast(filterTouch.ToRay(), out hit, 1000f);
    }   
    public void FallCoin()
    {
        if(isFalling)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.fallCoin, 3f, -1f);
            anim.Play("coinDown_v01");
            isFalling = false;
        }
    }

    public void UpCoin()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.getCoin, 0.7f, -1f);
        upPtc.Play();
        anim.Play("coinUp_v01");
    }

    public void RemoveCoin()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.removeCoin, 1f, -1f);
        // Adds one to the stored heart count, then refreshes both the heart and the coin pocket
        // displays.
        LocalDataController.Instance.SetHeartNum(LocalDataController.Instance.GetHeartNum() + 1);
        Singleton<GuiJojulja>.Instance.heartButton.GetComponent<HeartButton>().UpdateText();
        Singleton<GuiJojulja>.Instance.coinPocketButton.GetComponent<CoinPocketButton>().UpdateText();
        bombPtc.Emit(100);
        upPtc.Stop();
        isFalling = true;
        anim.Play("coinIdle_v01");
    }

    public void InitCoin()
    {
        anim.Play("coinIdle_v01");
        isFalling = true;
    }
}
