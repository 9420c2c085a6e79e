using System;
using UnityEngine;

// A liquid carried into the restaurant: grows in, rests at its holder and is drawn through its instance.
public class LiquidFoodGameObjectSikdang : MonoBehaviour
{
	[HideInInspector] public LiquidFoodInstance Instance;
	[HideInInspector] public Transform holder;

	Vector3 scale = Vector3.one;
	float attachScale = 1f;

	internal void Init(Color color, LiquidFoodInstance instance, Vector3 scale, bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
	{
		Instance = instance;
		this.scale = Maegae3.UnitaryMul(transform.localScale, scale);
		attachScale = quickInit ? 1f : 0.2f;
		gameObject.layer = layer;
	}

	void LateUpdate()
	{
		attachScale = Mathf.Lerp(attachScale, 1f, Time.deltaTime * 10f);
		transform.localScale = scale * attachScale;
		Matrix4x4 m = transform.localToWorldMatrix;
		Instance.RootRender(ref m, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue);
	}
}
