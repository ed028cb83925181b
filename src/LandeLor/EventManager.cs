/*
 * Routes named events through UnityEvents grouped by arity: listeners that take zero to four
 * object arguments are kept in separate storages, so the same name can exist once per arity
 * without clashing. The static StartListening, StopListening and TriggerEvent overloads all go
 * through the lazily created Instance, whose Init builds the static lookup tables that Add, Remove
 * and Trigger depend on. Each storage keeps scene events and global events apart. When the
 * "OnMainSceneUnload" event is triggered, listeners on every scene event are dropped while global
 * ones stay. Triggering a name that has no event for that arity does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LandeLor;
using UnityEngine.Events;

namespace LandeLor {
/// <summary>
/// These concrete serializable subclasses give each arity of object arguments its own non-generic
/// type, which serves as the storage key for that arity.
/// </summary>
[System.Serializable]
public class UnityEventObject : UnityEvent<object> {}

[System.Serializable]
public class UnityEventObjectObject : UnityEvent<object, object> {}

[System.Serializable]
public class UnityEventObjectObjectObject : UnityEvent<object, object, object> {}

[System.Serializable]
public class UnityEventObjectObjectObjectObject : UnityEvent<object, object, object, object> {}

public class EventManager : ScriptableObject {

	static Dictionary<System.Type, EventStorageBase> dicts;
	/// <summary>
	/// Maps each listener delegate type to its event type, so Add and Remove can pick the storage
	/// from T.
	/// </summary>
	static Dictionary<System.Type, System.Type> types;
	/// <summary>
	/// Maps an argument count to the same storage objects that dicts holds, so Trigger picks its
	/// storage by list.Length; counts from zero to four are covered.
	/// </summary>
	static Dictionary<int, EventStorageBase> args;

	static EventManager _instance; 

	public static EventManager Instance {
		get {
			if (!_instance) {
				_instance = Resources.FindObjectsOfTypeAll<EventManager>().FirstOrDefault();
				if (!_instance) {
					_instance = ScriptableObject.CreateInstance<EventManager>();
				}
				_instance.name = "EventManager";
				DontDestroyOnLoad(_instance);
				// _instance is set before Init runs, so the StartListening calls inside Init get
				// this object back from Instance instead of starting another initialization. A
				// destroyed instance fails the truthiness check and is replaced, which rebuilds
				// the static tables.
				_instance.Init();
			}
			return _instance;
		}
	}
	
	void Init() {
		
		Debug.Log(this + " Init()");

		dicts = new Dictionary<System.Type, EventStorageBase>();
		dicts.Add(typeof(UnityEvent), new EventStorage<UnityEvent>());
		dicts.Add(typeof(UnityEventObject), new EventStorage<UnityEventObject>());
		dicts.Add(typeof(UnityEventObjectObject), new EventStorage<UnityEventObjectObject>());
		dicts.Add(typeof(UnityEventObjectObjectObject), new EventStorage<UnityEventObjectObjectObject>());
		dicts.Add(typeof(UnityEventObjectObjectObjectObject), new EventStorage<UnityEventObjectObjectObjectObject>());

		types = new Dictionary<System.Type, System.Type>();
		types.Add(typeof(UnityAction), typeof(UnityEvent));
		types.Add(typeof(UnityAction<object>), typeof(UnityEventObject));
		types.Add(typeof(UnityAction<object, object>), typeof(UnityEventObjectObject));
		types.Add(typeof(UnityAction<object, object, object>), typeof(UnityEventObjectObjectObject));
		types.Add(typeof(UnityAction<object, object, object, object>), typeof(UnityEventObjectObjectObjectObject));

		args = new Dictionary<int, EventStorageBase>();
		args.Add(0, dicts[typeof(UnityEvent)]);
		args.Add(1, dicts[typeof(UnityEventObject)]);
		args.Add(2, dicts[typeof(UnityEventObjectObject)]);
		args.Add(3, dicts[typeof(UnityEventObjectObjectObject)]);
		args.Add(4, dicts[typeof(UnityEventObjectObjectObjectObject)]);

		// These are registered as global so that RemoveSceneEvents, which the unload handler runs,
		// leaves them in place.
		StartListening("OnMainSceneLoad", OnMainSceneLoad, EventType.GlobalEvent);
		StartListening("OnMainSceneUnload", OnMainSceneUnload, EventType.GlobalEvent);
		
	}

	void OnMainSceneLoad() { }

	/// <summary>
	/// Clears the listeners of scene events in each arity's storage; the event entries stay, so
	/// later StartListening calls reuse them.
	/// </summary>
	void OnMainSceneUnload() {
		foreach (KeyValuePair<Type, EventStorageBase> pair in dicts) {
			pair.Value.RemoveSceneEvents();
		}
	}

	/// <summary>
	/// Creates the named event with the given EventType only when neither the scene map nor the
	/// global map has it. Otherwise the listener joins the existing event, so a name first made
	/// global stays global. The typeof checks then cast the event and the listener to the matching
	/// arity.
	/// </summary>
	void Add<T>(string eventName, T listener, EventType type) {
		
		UnityEventBase thisEvent = null;
		var key = types[typeof(T)];
		
		if (!dicts[key].Get(eventName, out thisEvent)) { dicts[key].Add(eventName, out thisEvent, type); }

		if (typeof(T) == typeof(UnityAction)) { (thisEvent as UnityEvent).AddListener(listener as UnityAction); }
		if (typeof(T) == typeof(UnityAction<object>)) { (thisEvent as UnityEventObject).AddListener(listener as UnityAction<object>); }
		if (typeof(T) == typeof(UnityAction<object, object>)) { (thisEvent as UnityEventObjectObject).AddListener(listener as UnityAction<object, object>); }
		if (typeof(T) == typeof(UnityAction<object, object, object>)) { (thisEvent as UnityEventObjectObjectObject).AddListener(listener as UnityAction<object, object, object>); }
		if (typeof(T) == typeof(UnityAction<object, object, object, object>)) { (thisEvent as UnityEventObjectObjectObjectObject).AddListener(listener as UnityAction<object, object, object, object>); }
	}

	/// <summary>
	/// An unknown name is ignored; the scene map is searched before the global one.
	/// </summary>
	void Remove<T>(string eventName, T listener) {
		
		UnityEventBase thisEvent = null;
		
		if(dicts[types[typeof(T)]].Get(eventName, out thisEvent)) { 
			
			if (typeof(T) == typeof(UnityAction)) { (thisEvent as UnityEvent).RemoveListener(listener as UnityAction); }
			if (typeof(T) == typeof(UnityAction<object>)) { (thisEvent as UnityEventObject).RemoveListener(listener as UnityAction<object>); }
			if (typeof(T) == typeof(UnityAction<object, object>)) { (thisEvent as UnityEventObjectObject).RemoveListener(listener as UnityAction<object, object>); }
			if (typeof(T) == typeof(UnityAction<object, object, object>)) { (thisEvent as UnityEventObjectObjectObject).RemoveListener(listener as UnityAction<object, object, object>); }
			if (typeof(T) == typeof(UnityAction<object, object, object, object>)) { (thisEvent as UnityEventObjectObjectObjectObject).RemoveListener(listener as UnityAction<object, object, object, object>); }
		}
	}
	/// <summary>
	/// Only the storage that matches the argument count is searched: TriggerEvent(name, a, b) calls
	/// the two-argument listeners of name and none of the listeners registered under that name with
	/// another arity.
	/// </summary>
	void Trigger(string eventName, params System.Object[] list) {
		
		UnityEventBase thisEvent = null;

		if (args[list.Length].Get(eventName, out thisEvent)) {

			if(list.Length == 0) { (thisEvent as UnityEvent).Invoke(); }
			if(list.Length == 1) { (thisEvent as UnityEventObject).Invoke(list[0]); }
			if(list.Length == 2) { (thisEvent as UnityEventObjectObject).Invoke(list[0], list[1]); }
			if(list.Length == 3) { (thisEvent as UnityEventObjectObjectObject).Invoke(list[0], list[1], list[2]); }
			if(list.Length == 4) { (thisEvent as UnityEventObjectObjectObjectObject).Invoke(list[0], list[1], list[2], list[3]); }

        }
	}

	/// <summary>
	/// With bSingleSubscription the delegate is removed first, so repeated calls keep a single
	/// registration. Listeners default to scene events and are cleared when "OnMainSceneUnload" is
	/// triggered.
	/// </summary>
	public static void StartListening(string eventName, UnityAction listener, EventType type = EventType.SceneEvent, bool bSingleSubscription = false) {
		if (bSingleSubscription) { Instance.Remove<UnityAction>(eventName, listener); }
		Instance.Add<UnityAction>(eventName, listener, type);
	}

	public static void StopListening(string eventName, UnityAction listener) {
		Instance.Remove(eventName, listener);
	}

	public static void TriggerEvent(string eventName) {
		Instance.Trigger(eventName);
	}

	/// <summary>
	/// These typed overloads have no single-subscription option; each call adds the delegate again.
	/// </summary>
	public static void StartListening(string eventName, UnityAction<object> listener, EventType type = EventType.SceneEvent) {
		Instance.Add<UnityAction<object>>(eventName, listener, type);
	}

	public static void StopListening(string eventName, UnityAction<object> listener) {
		Instance.Remove(eventName, listener);
	}

	public static void TriggerEvent(string eventName, object arg1) {
		Instance.Trigger(eventName, arg1);
	}

	public static void StartListening(string eventName, UnityAction<object, object> listener, EventType type = EventType.SceneEvent) {
		Instance.Add<UnityAction<object, object>>(eventName, listener, type);
	}

	public static void StopListening(string eventName, UnityAction<object, object> listener) {
		Instance.Remove(eventName, listener);
	}

	public static void TriggerEvent(string eventName, object arg1, object arg2) {
		Instance.Trigger(eventName, arg1, arg2);
	}

	public static void StartListening(string eventName, UnityAction<object, object, object> listener, EventType type = EventType.SceneEvent) {
		Instance.Add<UnityAction<object, object, object>>(eventName, listener, type);
	}

	public static void StopListening(string eventName, UnityAction<object, object, object> listener) {
		Instance.Remove(eventName, listener);
	}

	public static void TriggerEvent(string eventName, object arg1, object arg2, object arg3) {
		Instance.Trigger(eventName, arg1, arg2, arg3);
	}

	public static void StartListening(string eventName, UnityAction<object, object, object, object> listener, EventType type = EventType.SceneEvent) {
		Instance.Add<UnityAction<object, object, object, object>>(eventName, listener, type);
	}

	public static void StopListening(string eventName, UnityAction<object, object, object, object> listener) {
		Instance.Remove(eventName, listener);
	}

	public static void TriggerEvent(string eventName, object arg1, object arg2, object arg3, object arg4) {
		Instance.Trigger(eventName, arg1, arg2, arg3, arg4);
	}
}

public abstract class EventStorageBase {
	public abstract bool Get(string Key, out UnityEventBase value);
	public abstract void Add(string key, out UnityEventBase value, EventType type);
	public abstract void RemoveSceneEvents();
}

public partial class EventStorage<T> : EventStorageBase where T : UnityEventBase, new() {

	/// <summary>
	/// Holds one name-to-event map for SceneEvent and one for GlobalEvent; these are the only kinds
	/// Get searches.
	/// </summary>
	private Dictionary<EventType, Dictionary<string,T>> dicts;

	private Dictionary<string,T> scene;
	private Dictionary<string,T> global;

	public EventStorage() {
		dicts = new Dictionary<EventType, Dictionary<string, T>>();
		dicts.Add(EventType.SceneEvent, new Dictionary<string, T>());
		dicts.Add(EventType.GlobalEvent, new Dictionary<string, T>());
	}

	/// <summary>
	/// Returns the scene event when a name exists in both maps, and returns false with value null
	/// when the name is in neither.
	/// </summary>
	public override bool Get(string key, out UnityEventBase value) {

		T thisEvent;
		dicts[EventType.SceneEvent].TryGetValue(key, out thisEvent);
		if (thisEvent == null) { dicts[EventType.GlobalEvent].TryGetValue(key, out thisEvent); }

		value = thisEvent != null ? thisEvent : null;
		return value == null ? false : true;
	}

	public override void RemoveSceneEvents() {
		foreach (KeyValuePair<string, T> pair in dicts[EventType.SceneEvent]) { pair.Value.RemoveAllListeners(); }
	}
}
}
