/*
 * Wraps the object's Animation component so its main clip and idle clip can be cross-faded with a
 * 0.12 s blend and the main clip's length can be queried.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class JubangGiguAni : MonoBehaviour
{
    public AnimationClip giguAni;
    public AnimationClip giguAniIdle;
    [HideInInspector]
    public Animation ani;

    void AddClip(AnimationClip clip)
    {
        if(clip == null)
        {
            return;
        }
        ani.AddClip(clip, clip.name);
    }

    void Start()
    {
        ani = this.GetComponent<Animation>();

        // Start registers only giguAni; giguAniIdle is played by name, so it must already be
        // present on the Animation component.
        if (giguAni != null)
        {
            AddClip(giguAni);
        }
    }
    public void PlayAnimation()
    {
        if (giguAni != null)
        {
            // PlayNow starts the cross-fade immediately instead of waiting for the current clip.
            ani.CrossFadeQueued(giguAni.name, 0.12f, QueueMode.PlayNow);
        }
    }

    public void StopAnimation()
    {
        ani.Stop(giguAni.name);
    }

    public void PlayIdleAnimation()
    {
        if (giguAniIdle != null)
        {
            ani.CrossFadeQueued(giguAniIdle.name, 0.12f, QueueMode.PlayNow);
        }
    }

    public float GetAniLen()
    {
        if (giguAni == null)
        {
            // Returns 0 when no main clip is assigned.
            return 0f;
        }
        return giguAni.length;
    }
}
