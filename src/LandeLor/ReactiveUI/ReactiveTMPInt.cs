/*
 * Shows a bound int property in the attached TextMeshProUGUI as its decimal string, so 42 becomes
 * "42", updated with each value the property publishes.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


using TMPro;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class ReactiveTMPInt : ReactiveGUIElement
	{
		public string intValue;
		ReactiveProperty<int> intValueProperty;

		private TextMeshProUGUI textComponent;

		protected override void Init()
		{
			if(VarIsValid(intValue)){
				// Looked up only when a property name is set; UpdateData needs it.
				textComponent = GetComponent<TextMeshProUGUI>();
				
				intValueProperty = GetContextProperty(intValue) as ReactiveProperty<int>;

				AddToDisposables(intValueProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		protected override void UpdateData()
		{
			textComponent.text = intValueProperty.Value.ToString();

			base.UpdateData();
		}
	}
}
