// Marks a chocolate piece poured from a can into the melting pot (CanFoodGameObject adds it).
using UnityEngine;

public class MeltingEumsik : MonoBehaviour
{
}
