using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionsCachePool {

	/// <summary>
	/// Static and created once, so Invoke and Clear work before any instance exists and a new
	/// instance keeps the caches.
	/// </summary>
	static readonly Dictionary<UnityEngine.Object, ActionsCache> pool = new Dictionary<UnityEngine.Object, ActionsCache>();
	
	public ActionsCachePool() {
	}
	
	public static void Invoke(UnityEngine.Object source, string actionName) {
		// One cache per source object, created on first use and kept until Clear.
		if (!pool.ContainsKey(source)) { pool.Add(source, new ActionsCache(source)); }
		pool[source].Invoke(actionName);
	}

	public static void Clear() {
		pool.Clear();
	}
}
