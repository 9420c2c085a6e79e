// The molding tool: when the bottom tray closes the main mould slides in under the batter jug and, while the jug
// holds batter, takes a quarter of it (jsg counts the moulds, at most four); when the tray opens it slides back.
using UnityEngine;

public class MoldingJojulja : Singleton<MoldingJojulja>
{
	public Transform mainTul;
	public Vector3 readyOffset;

	public MoldingJjikSeGi jsg = new MoldingJjikSeGi();

	private Vector3 defaultPos;
	private Vector3 targetPos;

	void Start()
	{
		defaultPos = targetPos = mainTul.localPosition;
	}

	void Update()
	{
		mainTul.localPosition = Vector3.Lerp(mainTul.localPosition, targetPos, Time.deltaTime * 5f);
	}

	public void SetMainTulReady()
	{
		targetPos = defaultPos + readyOffset;

		ZubGiMixture mixture = Singleton<ZubGiMixture>.Instance;
		if (mixture != null && mixture.IsFilled() && !mixture.IsFilling() && jsg.moldingCnt < 4)
		{
			jsg.moldingCnt++;
			mixture.StartEmptyFilling();
		}
	}

	public void SetMainTulDefault()
	{
		targetPos = defaultPos;
	}
}
