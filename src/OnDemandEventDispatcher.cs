/*
 * Lets inspector-wired callers raise named EventManager events with zero, one or two arguments, or
 * raise a GameEvent asset.
 */
using UnityEngine;
using LandeLor;

public class OnDemandEventDispatcher : MonoBehaviour
{
    public void DispatchEvent(string name)
    {
        // A null or empty name is ignored instead of dispatched.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        EventManager.TriggerEvent(name);
    }

    public void DispatchEventVar1(string name, object arg1)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        EventManager.TriggerEvent(name, arg1);
    }

    public void DispatchEventVar2(string name, object arg1, object arg2)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        EventManager.TriggerEvent(name, arg1, arg2);
    }

	public void RaiseGameEvent(GameEvent gameEvent)
	{
		gameEvent.Raise();
	}
}
