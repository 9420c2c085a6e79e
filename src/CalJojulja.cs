/*
 * Slices food with a swipe. OnTouch claims the first unused pressed touch. Update records its
 * world point at depth 0.53 on press and on release, then calls OnTouchRelease. With more than
 * five table foods, the cut is refused and a limit particle plays. Otherwise a swipe longer than
 * 0.05 splits every food that the screen-space line hits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Glaz3;

public class CalJojulja : MonoBehaviour {

	public int MinParticlesOnSlice = 1;
	public int MaxParticlesOnSlice = 4;
	
	MTouch touch;
	
	public Transform SwishEffect;
	Vector3 lastTouchP;
	float lastCutTime;
	
	EumsikJojulja EumsikJojulja;
	bool validData;
	
	float timeAtTouch;
	
	bool foodSound = true;
	float swishPitchLerp = 1;
	
	bool playedFastCut;
	float lastFastCutTime;

	public Transform domaTransform;
	
	void Start () {
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
		
		this.EumsikJojulja = EumsikJojulja.Instance;

		// With an auto-import index set, spawns that tray food and, after the frame, moves every
		// table food to the spawn point.
		if (GiguLoader.Instance.autoFoodImport != -1) {
			SunbanJojulja.Instance.SpawnTrayFood(GiguLoader.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}
		
	}

	private Vector3 testP;

	void OnDestroy()
	{
	}

	public GameObject mySp;

	//TouchInputDelegate
	Vector3 firstTouch;
	Vector3 secondTouch;

	Vector3 firstScreenTouch;
	Vector3 secondScreenTouch;

	public ParticleSystem limitParticle;

	public void OnTouch (List<MTouch> touches) {
		// touch 초기화

		if (touch == null) {
			foreach (MTouch newTouch in touches) {
				if (newTouch.State == MTouchState.Press) {
						if (newTouch.Used)
							continue;
						
						touch = newTouch;
						break;
				}
			}
			
			// When no unused pressed touch is found, nothing is claimed this frame.
			if (touch == null) {
				return;
			} else {
				timeAtTouch = Time.time;
			}
			
			touch.Used = true;
			
			lastTouchP = Vector3.zero;
			
			validData = false;
			
		}
	}
	
	public void OnTouchRelease() {
		if(touch == null)
			return;

		if(touch.State != MTouchState.Release)
			return;

		// More than five foods on the table blocks any cut; the swipe points are cleared so the
		// next swipe starts fresh.
		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 5) {
			StartCoroutine(LimitFood());
			touch = null;
			firstTouch = Vector3.zero;
			secondTouch = Vector3.zero;
			return;
		}

		// Vector3.zero marks a point not yet recorded, so a cut needs both the press and release
		// points.
		if (secondTouch != Vector3.zero && firstTouch != Vector3.zero) {
			Vector3 cutVector = firstTouch-secondTouch;
			float dist = cutVector.magnitude;

			validData = firstTouch != secondTouch;
			if (validData && dist != 0) {
				if (dist > 0.05f)
				{
					// The ray runs from the release point toward the press point, and its
					// direction is normalized. So the end passed on lies one unit from the release
					// point, and the split midpoint lies half a unit from it.
					Ray cutRay = new Ray(secondTouch, cutVector);

					List<EumsikMulchae> hitFoods = EumsikJojulja.HitTestLine( 
						firstScreenTouch, secondScreenTouch);

					if (hitFoods == null)
						hitFoods = new List<EumsikMulchae>();

					foreach(EumsikMulchae fgo in hitFoods){
						SliceFoodGameObject(fgo, cutRay.origin, cutRay.origin + cutRay.direction);

						Singleton<ParticleHub>.Instance.FireEffect(ref Singleton<ParticleHub>.Instance.domaCutparticle, fgo.transform.position + new Vector3(0,0.01f,0), CalculateColor());
					}
				}
			} else {
				validData = firstTouch != secondTouch;
			}
		}

		touch = null;

		firstTouch = Vector3.zero;
		secondTouch = Vector3.zero;
	}
	
	
	Color CalculateColor() {
		// Adds up the liquid colors of every table food, starting from black; with no food the
		// result stays black.
		Color returnColor = Color.black;
		if(Singleton<EumsikJojulja>.Instance.tableFood.Count != 0){
			foreach(EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood){
				returnColor += food.GetLiquidColor();}
		}

		return returnColor;
	}
	
	void SliceFoodGameObject(EumsikMulchae fgo, Vector3 start, Vector3 end) {
		Vector3 intersectionPoint = (start + end)/2;

		EumsikGakChae food = fgo.Instance;

		EumsikJojulja.Split(food, start, intersectionPoint, end);
	}
	
	void Update() {
		if (touch == null) {
			return;
		}
		
		if (touch.State == MTouchState.Press) {
			firstTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);
			firstScreenTouch = (Vector3)touch.Position;
		}

		if (touch.State == MTouchState.Release) {
			secondTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);
			secondScreenTouch = (Vector3)touch.Position;
			OnTouchRelease();
			return; 
		}

		// During a hold, only a debug line from the press point to the finger is drawn.
		if (touch.State != MTouchState.Release && touch.State != MTouchState.Press && touch.State == MTouchState.Hold) {
			if (firstTouch == Vector3.zero)
				return;
			
			Vector3 currentTouchPoint = touch.ScreenPositionAtDepthOnCameraPlane(0.53f);
			Vector3 startTouch = firstTouch;

			Vector3 cutVector = currentTouchPoint-startTouch;

			Debug.DrawLine(startTouch, startTouch+cutVector);
		}
		
	}

	IEnumerator SpawnFoodCo(){
		yield return new WaitForEndOfFrame ();

		if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
			foreach (var item in Singleton<EumsikJojulja>.Instance.tableFood) {
				item.Object.drag.ReleaseTouch();
				// Each food is released to physics before it is moved to the spawn point.
				item.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
			}
		}
		
		yield return null;
	}

	IEnumerator LimitFood() {
		// Shows the limit particle for one second.
		limitParticle.Play();
		yield return new WaitForSeconds(1);
		limitParticle.Stop();
		yield return null;
	}
}
