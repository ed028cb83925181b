using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionsCachePool {

	/// <summary>
	/// Static, yet created again by every constructor call. Invoke and Clear throw until one
	/// instance has been constructed.
	/// </summary>
	static Dictionary<UnityEngine.Object, ActionsCache> pool;
	
	public ActionsCachePool() {
		pool = new Dictionary<UnityEngine.Object, ActionsCache>();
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
