// Marks a mould's soft body; the fridge switches it off before carrying the mould away.
using UnityEngine;

public class FSBodyComponent : MonoBehaviour
{
}
