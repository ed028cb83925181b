#if !UNITY_5_3_OR_NEWER || EVENT_SYSTEM
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;

#endif


namespace LandeLor.ReactiveUI
{
	[Serializable]
	public class EventGameObjectPair
	{
	    public int key;
	    public EmptyEvent value;
	}
}
