/*
 * Holds one slice result: the root foods, the old and new pieces and the local slice plane.
 * CutCount counts how many of the two pieces are non-null.
 */
using UnityEngine;

public class EumsikSsulgiOut
{
	public EumsikGakChae rootFoodA;

	public EumsikGakChae rootFoodB;

	public EumsikGakChae oldFoodInstance;

	public EumsikGakChae newFoodInstance;

	public Plane localSlicePlane;

	public bool Detach;

	public int CutCount
	{
		get
		{
			return ((oldFoodInstance != null) ? 1 : 0) + ((newFoodInstance != null) ? 1 : 0);
		}
		private set
		{
		}
	}

	public EumsikSsulgiOut(EumsikGakChae oldFood)
	{
		CutCount = 1;
		oldFoodInstance = oldFood;
	}
}
