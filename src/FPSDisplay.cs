/*
 * Draws a smoothed frame time and frame rate in the screen's top-left corner. Update keeps a
 * running average of the frame time and OnGUI turns that average into a label each GUI pass.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{


    float deltaTime = 0.0f;

    void Update()
    {
        // Exponential moving average with weight 0.1: from 0.020 s, a 0.030 s frame gives 0.020 +
        // 0.1 × 0.010 = 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();
 
        // Label band and font are both 5% of screen height in integer pixels, so a 1080-pixel-high
        // screen gives 54.
        Rect rect = new Rect(0, 0, w, h * 5 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 5 / 100;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
