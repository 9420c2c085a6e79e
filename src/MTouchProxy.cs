/*
 * Turns Unity's Input.touches into pooled MTouch objects each frame and hands each one to
 * TouchSystem.SubmitTouch. A Began phase pops an object from a pool of 100. Moved and Stationary
 * phases find the same object by fingerId and mark it Hold. Ended and Canceled submit a final
 * Release and return the object to the pool after the loop. Update returns true when any touch was
 * submitted or moved, and ReleaseAllTouches drops every live touch back into the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MTouchProxy : MonoBehaviour , TouchSystem.TouchProxy
{
	private Stack<MTouch> touchPool;

	private List<MTouch> touchList;

	private Vector3 lastMousePosition = default(Vector3);

	private TouchSystem st;

	private bool mouseDown = false;

	private MTouch mouseTouch = null;

	public MTouchProxy()
	{
		this.st = TouchSystem.Instance;
		this.touchPool = new Stack<MTouch>();
		this.touchList = new List<MTouch>();
		// The pool is filled once, with 100 objects. When it is empty, new fingers get no MTouch
		// and their later phases are ignored.
		for (int i = 0; i < 100; i++)
		{
			this.touchPool.Push(new MTouch());
		}
		this.mouseTouch = null;
	}

	public bool Update()
	{
		bool result = false;
		List<MTouch> released = null;
		foreach (Touch touch in Input.touches)
		{
			MTouch mTouch = null;
			switch (touch.phase)
			{
			case TouchPhase.Began:
				if (this.touchPool.Count != 0)
				{
					mTouch = this.touchPool.Pop();
					if (mTouch != null)
					{
						this.touchList.Add(mTouch);
						// Index holds Unity's fingerId, which GetTouchById uses to match later
						// phases to this object.
						mTouch.Index = touch.fingerId;
						mTouch.State = MTouchState.Press;
						mTouch.UserData = null;
						mTouch.FramesDown = 0;
						mTouch.Used = false;
						// Every field a listener might read is reset here, because the object may
						// carry values from an earlier finger.
						mTouch.StartPosition = touch.position;
						this.st.SubmitTouch(mTouch);
						result = true;
					}
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				mTouch = this.GetTouchById(touch.fingerId);
				if (mTouch != null)
				{
					mTouch.State = MTouchState.Hold;
					mTouch.FramesDown++;
					this.st.SubmitTouch(mTouch);
					result = true;
				}
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				mTouch = this.GetTouchById(touch.fingerId);
				if (mTouch != null)
				{
					mTouch.State = MTouchState.Release;
					this.st.SubmitTouch(mTouch);
					this.touchList.Remove(mTouch);
					// Ended touches are pushed back into the pool only after the loop. This stops
					// a Began in the same frame from popping an object that listeners just
					// received as Release.
					if (released == null)
					{
						released = new List<MTouch>();
					}
					released.Add(mTouch);
					result = true;
				}
				break;
			}
			// Position is written after SubmitTouch, which only collects the touch: TouchSystem hands
			// the list to its listeners after this Update returns, so they see this frame's
			// position, on a Began too.
			if (mTouch != null)
			{
				if (mTouch.Position != touch.position)
				{
					result = true;
				}
				mTouch.Position = touch.position;
			}
		}
		if (released != null)
		{
			foreach (MTouch item in released)
			{
				this.touchPool.Push(item);
			}
		}
		return result;
	}

	private MTouch GetTouchById(int index)
	{
		// A linear scan of the live touches. Returns null for an unknown finger, which happens
		// when the pool was empty at Began.
		foreach (MTouch mTouch in this.touchList)
		{
			if (mTouch.Index == index)
			{
				return mTouch;
			}
		}
		return null;
	}

	public void ReleaseAllTouches()
	{
		// The touches are marked Release and pooled without going through TouchSystem.SubmitTouch.
		foreach (MTouch mTouch in this.touchList)
		{
			mTouch.State = MTouchState.Release;
			this.touchPool.Push(mTouch);
		}
		this.touchList.Clear();
	}
}
