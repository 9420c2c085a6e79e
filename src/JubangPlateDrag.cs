using UnityEngine;

// A kitchen plate or cup that liquids sit in; an animation scales it in while isAnimIng.
public class JubangPlateDrag : MonoBehaviour
{
	public bool isCup;
	public bool isAnimIng;
	public float attachScale = 0.1f;
}
