// Marks the glazing tool's glaze and press liquids (GlazingController.glLiquid, prLiquid).
using UnityEngine;

public class GlazingLiquid : MonoBehaviour
{
}
