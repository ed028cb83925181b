/*
 * Runs an Inspector-configured event chosen by a bound int: each time the value changes, the first
 * pair whose key equals it is invoked.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace LandeLor.ReactiveUI
{
	public class ReactiveSelector : ReactiveGUIElement
	{
		public string intValue;
		ReactiveProperty<int> intValueProperty;

		public EventGameObjectPair[] pairs;

		protected override void Init()
		{
			if(VarIsValid(intValue)){			
				intValueProperty = GetContextProperty(intValue) as ReactiveProperty<int>;

				AddToDisposables(intValueProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		protected override void UpdateData()
		{
			Select(intValueProperty.Value);
			base.UpdateData();
		}

		void Select(int key)
		{
			// When no key matches, nothing is invoked; with duplicate keys only the earliest pair
			// runs.
			for (int i = 0; i < pairs.Length; i++) {
				if(pairs[i].key == key){
					pairs[i].value.Invoke();
					break;
				}
			}
		}
	}
}
