// Added to each chocolate piece poured into the melting pot: after a short wait the piece shrinks away as it melts,
// then leaves the table.
using UnityEngine;

public class MeltingEumsik : MonoBehaviour
{
	public float meltDelay = 1f;
	public float meltDuration = 3f;

	private EumsikMulchae fgo;
	private float t;

	void Start()
	{
		fgo = GetComponent<EumsikMulchae>();
	}

	void Update()
	{
		t += Time.deltaTime;
		float melt = Mathf.Clamp01((t - meltDelay) / meltDuration);
		fgo.customRenderScale = 1f - melt;
		if (melt < 1f)
			return;
		enabled = false;
		Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(fgo);
	}
}
