/*
 * Init links a piece to its instance and spot. Each LateUpdate then draws the instance at this
 * transform and advances EumsikJojulja's shared TopRenderQueue.
 */
using UnityEngine;

// A food piece lying on a kitchen plate spot, drawn through its instance.
public class JubangPlateFood : MonoBehaviour
{
	[HideInInspector] public EumsikGakChae Instance;
	[HideInInspector] public JubangPlateSpot Spot;
	float scale = 1f;
	bool isJubangFood;

	public void Init(EumsikGakChae instance, JubangPlateSpot spot, float fgoScale = 1f, bool isJubangTableFood = false)
	{
		Instance = instance;
		Spot = spot;
		scale = fgoScale;
		isJubangFood = isJubangTableFood;
	}

	void LateUpdate()
	{
		if (Instance == null)
			return;
		EumsikJojulja ej = Singleton<EumsikJojulja>.Instance;
		// Kitchen-table food also takes JubangTableFoodScale: fgoScale 2 with a table scale of 0.5
		// draws at 1.
		Matrix4x4 matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one * scale * (isJubangFood ? ej.JubangTableFoodScale : 1f));
		Instance.RootRender(ref matrix, gameObject.layer, ref ej.TopRenderQueue, true);
	}
}
