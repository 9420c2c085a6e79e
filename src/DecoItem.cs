using UnityEngine;

// Marks a sticker placed on a food, so the tray keeps it as a sub-food.
public class DecoItem : MonoBehaviour
{
}
