/*
 * Slides a set of upper joints into place whenever the object is enabled, and can copy colour and
 * textures from lqdInst onto its own material. OnEnable plays a sound and calls DoStartAnim, which
 * resets the first joint and starts StartAnimationCo to move every joint along startCv over 1.5
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BbangTul : MonoBehaviour
{
    public List<GameObject> upperJoints;
    public AnimationCurve startCv;
    public AnimationCurve bakingCv;
    bool isAnimationRunning;
    public LiquidFoodInstance lqdInst;
    public Tul tul;
    public float initUpperJointsY;
    // Use this for initialization
    void Start()
    {
        // Keeps the first joint's starting local x. OnEnable runs before Start on first
        // activation, so the first reset uses the serialized value.
        initUpperJointsY = upperJoints[0].transform.localPosition.x;
        tul = transform.parent.GetComponent<Tul>();
    }
    public void OnEnable()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<PicaSoriJungsim>.Instance.fallMixtureTulDown, 0.6f, -1);

        DoStartAnim();
    }
    public void DoStartAnim()
    {
        isAnimationRunning = false;
        upperJoints[0].transform.localPosition = new Vector3(initUpperJointsY, upperJoints[0].transform.localPosition.y, upperJoints[0].transform.localPosition.z);


        StartCoroutine(StartAnimationCo(1.5f));
    }

    public void CopyMat()
    {
        var mat = transform.GetComponentInChildren<Renderer>().material;

        mat.SetColor("_Color", lqdInst.GetColor());
        mat.SetTexture("_AddTex", lqdInst.frontMaterial.GetTexture("_AddTex"));
        mat.SetTexture("_AddTex2", lqdInst.frontMaterial.GetTexture("_AddTex2"));
        mat.SetTexture("_AddTex3", lqdInst.frontMaterial.GetTexture("_AddTex3"));
    }
    IEnumerator StartAnimationCo(float time)
    {
        if (!isAnimationRunning)
        {
            isAnimationRunning = true;
            float i = 0;
            // i climbs from 0 to 1 over time seconds. With 1.5, rate is about 0.667, so at 60 fps
            // the loop runs roughly 90 frames.
            float rate = (1.0f / time);

            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;

                for (int j = 0; j < upperJoints.Count; j++)
                {
                    // Only local x changes, and it is scaled down hard: a curve value of 1 gives x
                    // = -0.001.
                    Vector3 temp = new Vector3(startCv.Evaluate(i) * -.001f, upperJoints[j].transform.localPosition.y, upperJoints[j].transform.localPosition.z);
                    upperJoints[j].transform.localPosition = temp;
                }
                yield return 0;
            }
            isAnimationRunning = false;

        }
        yield return new WaitForSeconds(0.2f);


        yield return 0;
    }
}
