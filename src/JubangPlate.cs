/*
 * Each Add path first builds a tray item through the inherited AddTray helpers, then gets rid of
 * the source. That source is a dragged food, a cup's water, a liquid game object or bare liquid
 * data. The Detach overrides only drop the item from this plate's lists.
 */
using UnityEngine;
using System.Collections.Generic;

// A plate on the side tray: takes table food and liquids onto itself.
public class JubangPlate : SunbanJijum
{
	/// <summary>
	/// The lists are created in Awake, so adds and detaches work as soon as the plate exists.
	/// </summary>
	void Awake()
	{
		TrayFoods = new List<SunbanEumsik>();
		TrayLiquidFoods = new List<TrayLiquidFood>();
	}

	internal override void DetachFood(SunbanEumsik food)
	{
		TrayFoods.Remove(food);
	}

	internal override void DetachLiquid(TrayLiquidFood liquid)
	{
		TrayLiquidFoods.Remove(liquid);
	}

	public override SunbanEumsik AddFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false)
	{
		// AddTrayFood is evaluated as an argument, so the tray food is copied from fgo before
		// TakeFood destroys it.
		return TakeFood(fgo, AddTrayFood(fgo, extraRotation, extraPosition));
	}

	public override SunbanEumsik AddChocolateFood(EumsikMulchae fgo, float extraRotation = 0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false, int chocolateIdx = 0, int chocolateFCount = 0)
	{
		return TakeFood(fgo, AddTrayFood(fgo, extraRotation, extraPosition, chocolateIdx, chocolateFCount));
	}

	SunbanEumsik TakeFood(EumsikMulchae fgo, SunbanEumsik tf)
	{
		// The instance is cleared and unlinked from its game object before that object is
		// destroyed, so nothing still points to the dead object.
		Singleton<EumsikJojulja>.Instance.ClearFoodInstance(fgo.Instance);
		fgo.Instance.Object = null;
		Destroy(fgo.gameObject);
		return tf;
	}

	public override SunbanEumsik AddTulFood()
	{
		return AddTrayTulFood(transform);
	}

	public override TrayLiquidFood AddLiquidFood(Color color, CupWater cw, float extraRotation = 0)
	{
		TrayLiquidFood liquid = AddTrayLiquid(color, extraRotation);
		Singleton<EumsikJojulja>.Instance.DestroyLiquidObject(cw);
		return liquid;
	}

	/// <summary>
	/// These overloads differ only in disposal: the CupWater object, the liquid's game object, or
	/// the instance data alone.
	/// </summary>
	public override TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst, LiquidFoodGameObject lFgo, float extraRotation = 0)
	{
		TrayLiquidFood liquid = AddTrayLiquid(lqdFinst, extraRotation);
		Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(lFgo);
		return liquid;
	}

	public override TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst, float extraRotation = 0)
	{
		TrayLiquidFood liquid = AddTrayLiquid(lqdFinst, extraRotation);
		Singleton<EumsikJojulja>.Instance.ClearLiquidInstance(lqdFinst);
		return liquid;
	}
}
