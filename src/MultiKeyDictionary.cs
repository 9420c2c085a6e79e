/*
 * Maps a pair of keys to a value through a dictionary of inner dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> {

	new public Dictionary<T2,T3> this[T1 key]
	{
		get
		{
			// Reading a missing first key creates and stores an empty inner dictionary, so this
			// lookup never throws but does add entries.
			if (!base.ContainsKey(key))
			{
				base.Add(key, new Dictionary<T2, T3>());
			}
			Dictionary<T2, T3> value;
			base.TryGetValue(key, out value);
			return value;
		}
	}

	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2,T3> value;
		base.TryGetValue (key1, out value);
		if (value == null)
		{
			return false;
		}
		return value.ContainsKey(key2);
	}
}
