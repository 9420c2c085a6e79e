using UnityEngine;
using System.Collections.Generic;

// Tool tray button: the plates chosen for the next tool, cleared when a tool loads.
public class TrayToolButton : Singleton<TrayToolButton>
{
	public List<GameObject> jplate = new List<GameObject>();
}
