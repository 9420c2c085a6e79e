/*
 * Collects the frame's touches from its MTouchProxy (SubmitTouch) and hands the list to the
 * registered delegates in TouchWoosun order, only in frames that have touches. A press already
 * marked Used is not offered again by FilterTouch; held touches are offered whether Used or not,
 * since holders (the tray, the mouth, a plate) look for touches that a food drag owns. FilterTouch
 * without a state offers Used touches only when includeUsed is true, so a tray's scroll leaves an
 * item's drag alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchSystem : Singleton<TouchSystem>
{
	public delegate void OnTouchDelegate(List<MTouch> touches);

	public delegate bool TouchCondition(MTouch touch);

	public interface TouchProxy
	{
		bool Update();

		void ReleaseAllTouches();
	}

	private struct Entry
	{
		public OnTouchDelegate Handler;
		public TouchWoosun Priority;
	}

	public Camera MainCamera;

	private TouchProxy proxy;

	private List<MTouch> touches = new List<MTouch>();

	private List<Entry> delegates = new List<Entry>();

	void Start()
	{
		proxy = new MTouchProxy();
	}

	void Update()
	{
		touches.Clear();
		if (!proxy.Update())
			return;
		foreach (Entry entry in delegates.ToArray())
			entry.Handler(touches);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused && proxy != null)
			proxy.ReleaseAllTouches();
	}

	public void SubmitTouch(MTouch touch)
	{
		touches.Add(touch);
	}

	public void AddTouchDelegate(OnTouchDelegate handler, TouchWoosun priority)
	{
		int i = 0;
		while (i < delegates.Count && delegates[i].Priority <= priority)
			i++;
		delegates.Insert(i, new Entry { Handler = handler, Priority = priority });
	}

	public void RemoveTouchDelegate(OnTouchDelegate handler)
	{
		delegates.RemoveAll(e => e.Handler.Equals(handler));
	}

	public static MTouch FilterTouch(MTouchState state, TouchCondition condition, bool markUsed = false)
	{
		return FilterTouch(Instance.touches, state, condition, markUsed);
	}

	public static MTouch FilterTouch(TouchCondition condition, bool includeUsed = true)
	{
		return FilterTouch(Instance.touches, condition, includeUsed);
	}

	public static MTouch FilterTouch(List<MTouch> touches, MTouchState state, TouchCondition condition, bool markUsed = false)
	{
		foreach (MTouch touch in touches)
		{
			if (touch.State != state || (touch.Used && state == MTouchState.Press) || !condition(touch))
				continue;
			if (markUsed)
				touch.Used = true;
			return touch;
		}
		return null;
	}

	public static MTouch FilterTouch(List<MTouch> touches, TouchCondition condition, bool includeUsed = true)
	{
		foreach (MTouch touch in touches)
		{
			if ((includeUsed || !touch.Used) && condition(touch))
				return touch;
		}
		return null;
	}
}
