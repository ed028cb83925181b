/*
 * Shows one panel out of a set by index. Whenever the bound int property changes, the object whose
 * array index equals the value gets the bEnable state and every other object gets the opposite.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace LandeLor.ReactiveUI
{
	public class ReactivePanelToggler : ReactiveGUIElement
	{
		public string panelIndexIntValue;
		public bool bEnable = false;
		public GameObject[] objects;
		
		private ReactiveProperty<int> panelIndexIntValueProperty;
		

		protected override void Init()
		{
			if(VarIsValid(panelIndexIntValue)){
				panelIndexIntValueProperty = GetContextProperty(panelIndexIntValue) as ReactiveProperty<int>;

				AddToDisposables(panelIndexIntValueProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		void OnEnable()
		{
			if (panelIndexIntValueProperty != null)
			{
				UpdateData();
			}
		}

		protected override void UpdateData()
		{
			for (int i = 0; i < objects.Length; i++) {
				// Example: value 2, bEnable true and four objects leaves only objects[2] active; a
				// value outside 0..3 leaves all four inactive.
				objects[i].SetActive(panelIndexIntValueProperty.Value == i ? bEnable : !bEnable);
			}
			base.UpdateData();
		}
	}
}
