using UnityEngine;

// The character's eyes and head: the eyes follow the player unless a reaction animation needs them.
public class JuingongNoonJojulja : Singleton<JuingongNoonJojulja>
{
	public Transform HeadBone;
	public Transform Mouth;
	public Transform[] Eyes;

	bool tracking = true;

	public Vector3 MouthCenter
	{
		get { return Mouth.position; }
	}

	public void Enable()
	{
		tracking = true;
	}

	public void Disable()
	{
		tracking = false;
	}

	void LateUpdate()
	{
		if (!tracking || Singleton<GameCamera>.Instance == null)
			return;
		Vector3 target = Singleton<GameCamera>.Instance.transform.position;
		foreach (Transform eye in Eyes)
			eye.rotation = Quaternion.LookRotation(target - eye.position, HeadBone.up);
	}
}
