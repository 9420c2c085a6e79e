/*
 * A food item on a fridge shelf. Init creates its food instance from an EumsikBoksa and sizes the
 * BoxCollider to the food's root bounds. Render draws it each call through RootRender, using
 * topQueue instead of queue while NangjangDragable reports a full drag. SpawnFood turns it into
 * table food, selects that food and tells the character about it.
 */
using UnityEngine;

public class NangjangEumsik : MonoBehaviour
{
	public NangjangEumsikSpawner spawner;

	private bool started;

	private Transform trans;

	private NangjangDragable drag;

	private BoxCollider boxCol;

	private EumsikGakChae EumsikGakChae;

	private Vector3 lastP;

	private Vector3 lastVel;

	private Vector3 squishyDir;

	private float squishyStr;

	private Vector3 squishyScale;

	private void Start()
	{
		// Init calls Start directly so the cached components exist before Unity runs Start. The
		// flag makes the later call do nothing.
		if (this.started)
		{
			return;
		}
		this.started = true;
		this.boxCol = base.GetComponent<BoxCollider>();
		this.drag = base.GetComponent<NangjangDragable>();
		this.trans = base.transform;
	}

	internal void Init(EumsikBoksa blueprint, NangjangEumsikSpawner spawner)
	{
		this.Start();
		this.EumsikGakChae = EumsikJojulja.Instance.CreateFoodInstance(blueprint);
		this.spawner = spawner;
		// The collider is sized to the food's root bounding box, which is what NangjangDragable
		// raycasts against.
		this.boxCol.center = this.EumsikGakChae.rootAABBCenter;
		this.boxCol.size = this.EumsikGakChae.rootAABBSize;
	}

	public void Render(ref int queue, ref int topQueue)
	{
		// The uniform scale is FridgeFoodScale times the parent's x scale. It is applied after
		// this object's own transform.
		Vector3 s = Vector3.one * EumsikJojulja.Instance.FridgeFoodScale * this.trans.parent.localScale.x;
		Matrix4x4 matrix = this.trans.localToWorldMatrix * Matrix4x4.TRS(Vector3.zero, Quaternion.identity, s);
		// The chosen counter is passed by reference into RootRender, so the dragged item draws
		// from the top counter.
		if (!this.drag.IsDraging())
		{
			this.EumsikGakChae.RootRender(ref matrix, base.gameObject.layer, ref queue, true);
		}
		else
		{
			this.EumsikGakChae.RootRender(ref matrix, base.gameObject.layer, ref topQueue, true);
		}
	}

	public void SpawnFood(MTouch touch, Vector3 initialVel)
	{
		// The new table food starts at this item's position and rotation. The literal 11 is passed
		// through as given.
		EumsikMulchae fgo = EumsikJojulja.Instance.CreateTableFood(this.EumsikGakChae, touch, this.trans.position, this.trans.rotation, 11);
		fgo.IgnoreAttaching();
		EumsikJojulja.Instance.SelectFood(fgo.Instance);
		this.spawner.DeleteCurrentFoodd();
		// When no JuingongJojulja exists, the food is spawned and selected but the character does
		// not react.
		if (JuingongJojulja.Instance == null)
		{
			return;
		}
		JuingongJojulja.Instance.ReactToSpawnFood(fgo);
	}

	public EumsikGakChae GetFoodInstance()
	{
		return this.EumsikGakChae;
	}
}
