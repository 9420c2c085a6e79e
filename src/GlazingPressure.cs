// Marks the glazing tool's press (GlazingController.glPressure).
using UnityEngine;

public class GlazingPressure : MonoBehaviour
{
}
