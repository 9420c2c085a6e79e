// The fridge's ingredient area.
using UnityEngine;

public class IngreController : Singleton<IngreController>
{
	public Collider IngreArea;
}
