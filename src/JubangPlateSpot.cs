using UnityEngine;
using System.Collections.Generic;

// A spot on a kitchen plate holding plate foods and liquids.
public class JubangPlateSpot : MonoBehaviour
{
	public List<JubangPlateFood> JpFoods = new List<JubangPlateFood>();
	public List<JubangLiquidFood> JpLiquidFoods = new List<JubangLiquidFood>();
}
