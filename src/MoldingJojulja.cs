// The molding tool: the main mould slides in under the batter jug when the bottom tray closes and back when it opens;
// jsg counts the moulds the lever has poured.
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
	}

	public void SetMainTulDefault()
	{
		targetPos = defaultPos;
	}
}
