/*
 * Asks Unity for 60 frames per second when woken.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 60;
    }
}
