using UnityEngine;

// Restaurant view: the restaurant liquid prefab and the plate holders in front of the character.
public class JuingongViewJojulja : Singleton<JuingongViewJojulja>
{
	public GameObject liquid;
	public Transform plateHolderA;
	public Transform plateHolderCenter;
}
