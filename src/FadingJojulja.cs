/*
 * Fades the materials of a set of renderers between colors with coroutines and raises an event
 * when each fade finishes. Awake caches each FadeTransforms renderer's material and can start
 * everything fully black, or white if StartBlack is off and StartWhite is on.
 */
using System.Collections;
using UnityEngine;

public class FadingJojulja : MonoBehaviour
{
	public delegate void FadeQuadDelegate();

	public Transform[] FadeTransforms;

	private Material[] fadeMaterials;

	public float LerpTime;

	private Color black;

	private Color clearBlack;

	public bool StartBlack;

	private Color clearWhite;

	public bool StartWhite;

	public bool fadeing;

	public event FadeQuadDelegate FadedToBlack;

	public event FadeQuadDelegate FadedToClear;

	public event FadeQuadDelegate FadedToWhite;

	private void Awake()
	{
		fadeMaterials = new Material[FadeTransforms.Length];
		for (int i = 0; i < FadeTransforms.Length; i++)
		{
			Transform fadeTransform = FadeTransforms[i];
			fadeMaterials[i] = new Material(fadeTransform.GetComponent<Renderer>().material.shader);
			fadeMaterials[i] = fadeTransform.GetComponent<Renderer>().material;
		}
		clearBlack = Color.black;
		clearBlack.a = 0f;
		clearWhite = Color.white;
		clearWhite.a = 0f;
		black = Color.black;
		if (StartBlack)
		{
			SetColor(black);
		}
		else if (StartWhite)
		{
			SetColor(Color.white);
		}
	}

	private void Start()
	{
	}

	private void SetColor(Color color)
	{
		foreach (Material material in fadeMaterials)
		{
			material.color = color;
		}
	}

	public void FadeToBlack()
	{
		StartCoroutine(FadeRoutine(clearBlack, black, this.FadedToBlack));
	}

	public void FadeToClear()
	{
		// Always starts from opaque black, whatever the current color is.
		StartCoroutine(FadeRoutine(black, clearBlack, this.FadedToClear));
	}

	public void FadeToClearFromWhite()
	{
		// Finishing raises FadedToClear, the same event as a fade from black.
		StartCoroutine(FadeRoutine(Color.white, clearWhite, this.FadedToClear));
	}

	public void FadeToWhite()
	{
		StartCoroutine(FadeRoutine(clearWhite, Color.white, this.FadedToWhite));
	}

	/// <summary>
	/// Progress rises by deltaTime/LerpTime each frame. Example: LerpTime 0.5 at 60 fps ends after
	/// about 30 frames, and Color.Lerp clamps the final overshoot. Overlapping fades each write
	/// every material, and fadeing is false once any of them ends.
	/// </summary>
	private IEnumerator FadeRoutine(Color startColor, Color endColor, FadeQuadDelegate endDelegate)
	{
		float currentLerpValue = 0f;
		while (currentLerpValue < 1f)
		{
			fadeing = true;
			currentLerpValue += 1f / LerpTime * Time.deltaTime;
			for (int i = 0; i < fadeMaterials.Length; i++)
			{
				Material fadeMaterial = fadeMaterials[i];
				fadeMaterial.color = Color.Lerp(startColor, endColor, currentLerpValue);
			}
			yield return null;
		}
		fadeing = false;
		if (endDelegate != null)
		{
			endDelegate();
		}
	}
}
