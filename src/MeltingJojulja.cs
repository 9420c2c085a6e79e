// The chocolate-melting tool: poured chocolate pieces are gathered under spawnHolder.
using UnityEngine;

public class MeltingJojulja : Singleton<MeltingJojulja>
{
	public Transform spawnHolder;
}
