/*
 * Shows or hides a group of objects from a bound bool, optionally inverted, on every change of the
 * value and again whenever this component is enabled.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


namespace LandeLor.ReactiveUI
{
	public class ReactiveSetActive : ReactiveGUIElement
	{
		public bool bInverse;
		public string booleanValue;
		public GameObject[] objects;
		
		ReactiveProperty<bool> booleanValueProperty;
		

		protected override void Init()
		{
			if(VarIsValid(booleanValue)){			
				booleanValueProperty = GetContextProperty(booleanValue) as ReactiveProperty<bool>;

				AddToDisposables(booleanValueProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		void OnEnable()
		{
			if (booleanValueProperty != null)
			{
				UpdateData();
			}
		}

		protected override void UpdateData()
		{
			for (int i = 0; i < objects.Length; i++) {
				// Example: bInverse true with the value true deactivates every object.
				objects[i].SetActive(bInverse ? !booleanValueProperty.Value : booleanValueProperty.Value);
			}
			base.UpdateData();
		}
	}
}
