// A mould cavity on the molding tool, a child of TulController.TulItemHolder; its child 0 is the batter (BbangTul).
using UnityEngine;

public class Tul : MonoBehaviour
{
}
