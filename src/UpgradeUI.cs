/*
 * Rotates backImg slowly about its local z axis, adding 3 degrees per second to stackVal while
 * keeping the x and y angles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeUI : MonoBehaviour
{
    public GameObject backImg;
    public SpriteRenderer grade;
    public Sprite spriteA;
    public Sprite spriteB;
    public Sprite spriteC;
    public Sprite spriteD;
    float stackVal;

    void Update()
    {
        // After 30 seconds stackVal is 90, which is a quarter turn.
        stackVal += Time.deltaTime * 3.0f;

        backImg.transform.localRotation = Quaternion.Euler(backImg.transform.localRotation.eulerAngles.x, backImg.transform.localRotation.eulerAngles.y, stackVal);
    }

    public IEnumerator upgradeEffectOnCo()
    {

        yield return null;
    }
}
