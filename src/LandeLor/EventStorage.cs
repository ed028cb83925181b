using UnityEngine.Events;

namespace LandeLor {
public partial class EventStorage<T> {

	/// <summary>
	/// Creates the event under the given type; Get finds it there from then on.
	/// </summary>
	public override void Add(string key, out UnityEventBase value, EventType type) {
		T thisEvent = new T();
		dicts[type].Add(key, thisEvent);
		value = thisEvent;
	}
}
}
