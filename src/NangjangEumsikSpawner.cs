/*
 * Keeps one fridge food object under this shelf slot and respawns it after the fridge closes if
 * the previous food was cleared. For extra food that `LocalDataController` does not yet allow, a
 * play-ads button is also placed beside the slot unless the unlock item value is 1. The spawner
 * subscribes to the fridge events and forwards render queue counters to its food's `Render`.
 */
using UnityEngine;

public class NangjangEumsikSpawner : MonoBehaviour
{
	public EumsikBoksa EumsikBoksa;
	GameObject activeFood;
	Transform trans;
	NangjangEumsik ff;
	public bool isExFood;
	public int ExFoodNum;
	public GameObject playBtn;

	void Start()
	{
		trans = transform;
		if (isExFood && ExFoodNum != 0)
		{
			if (LocalDataController.Instance.ExFoodPossible(ExFoodNum) == true)
			{
				SpawnFood();
			}
			else
			{
				// The food spawns whether or not the play button is added.
				if (LocalDataController.Instance.GetUnlockItem() != 1)
				{
					SpawnPlayBtn();
				}
				SpawnFood();
			}
		}
		else
		{
			SpawnFood();
		}

		// Subscribed after the first spawn. `OnDestroy` unsubscribes only while the fridge
		// singleton still exists.
		Singleton<NangJangJojulja>.Instance.OnFrigdeClosed += OnFrigdeClosed;
		Singleton<NangJangJojulja>.Instance.OnFrigdeOpen += OnFridgeOpen;
	}

	/// <summary>
	/// Removes the play button after a purchase and clears the reference, so later checks see no
	/// button.
	/// </summary>
	void OnItemPurchased()
	{
		if (isExFood && ExFoodNum != 0)
		{
			if (playBtn != null)
			{
				Destroy(playBtn);
				playBtn = null;
			}
		}
	}

	void OnDestroy()
	{
		if (Singleton<NangJangJojulja>.Instance == null)
			return;

		Singleton<NangJangJojulja>.Instance.OnFrigdeClosed -= OnFrigdeClosed;
		Singleton<NangJangJojulja>.Instance.OnFrigdeOpen -= OnFridgeOpen;
	}

	public void OnFridgeOpen()
	{

	}

	public void OnFrigdeClosed()
	{
		// A new food spawns only after `DeleteCurrentFoodd` has cleared `activeFood`, so each slot
		// holds at most one spawned food at a time.
		if (activeFood != null)
			return;

		if (isExFood && ExFoodNum != 0)
		{
			if (playBtn != null)
			{
				Destroy(playBtn);
			}
			if (LocalDataController.Instance.ExFoodPossible(ExFoodNum) == true)
			{
				SpawnFood();
			}
			else
			{
				if (LocalDataController.Instance.GetUnlockItem() != 1)
				{
					SpawnPlayBtn();
				}
				SpawnFood();
			}
		}
		else
		{
			SpawnFood();
		}
	}

	public void SpawnPlayBtn()
	{
		if (LocalDataController.Instance.GetUnlockItem() == 1)
		{
			return;
		}

		// The button is parented to this slot's parent and placed at world X -0.92, slightly above
		// the slot, with a fixed scale and rotation.
		playBtn = (GameObject)Instantiate(Singleton<NangJangJojulja>.Instance.PlayAdsButton, trans.parent);
		Vector3 v3_pos = trans.position;


		v3_pos.x = -0.92f;
		v3_pos.y = v3_pos.y + 0.03f;
		playBtn.transform.position = v3_pos;
		playBtn.transform.localScale = new Vector3(0.0145f, 0.0145f, 0.0145f);
		playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
		// Points the button back to this slot's game object.
		playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
	}

	public void UnlockItem()
	{
		LocalDataController.Instance.SetExFood(ExFoodNum);
	}

	/// <summary>
	/// Does nothing until a food has been spawned.
	/// </summary>
	public void Render(ref int queue, ref int topQueue)
	{
		if (ff == null)
			return;

		ff.Render(ref queue, ref topQueue);
	}

	public void SpawnFood()
	{
		// The food copies this slot's position and rotation before being parented to it, and then
		// receives the copy data and this spawner through `Init`.
		activeFood = Instantiate(Singleton<NangJangJojulja>.Instance.FridgeFoodPrefab) as GameObject;


		activeFood.transform.position = trans.position;
		activeFood.transform.rotation = trans.rotation;
		activeFood.transform.parent = trans;
		ff = activeFood.GetComponent<NangjangEumsik>();

		ff.Init(this.EumsikBoksa, this);
	}

	/// <summary>
	/// Only forgets the reference. The next fridge close then spawns a replacement.
	/// </summary>
	internal void DeleteCurrentFoodd()
	{
		activeFood = null;
	}

	internal void ReleaseTouch()
	{
		if (activeFood == null)
			return;
	}
}
