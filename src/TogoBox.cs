using UnityEngine;

// Take-out box put over a decorated chocolate on the tray.
public class TogoBox : MonoBehaviour
{
	public Transform lid;

	public void SetOpen()
	{
		lid.localRotation = Quaternion.Euler(-110f, 0f, 0f);
	}
}
