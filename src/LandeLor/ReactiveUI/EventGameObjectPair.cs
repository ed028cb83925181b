/*
 * Serializable pairing of an int key with an EmptyEvent, matched by ReactiveSelector.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace LandeLor.ReactiveUI
{
	[Serializable]
	public class EventGameObjectPair
	{
	    public int key;
	    public EmptyEvent value;
	}
}
