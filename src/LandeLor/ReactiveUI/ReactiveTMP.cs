/*
 * Shows a bound string property in the attached TextMeshProUGUI, replacing the text with each
 * value the property publishes.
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
	public class ReactiveTMP : ReactiveGUIElement
	{
		public string stringValue;
		ReactiveProperty<string> stringValueProperty;

		private TextMeshProUGUI textComponent;

		protected override void Init()
		{
			if(VarIsValid(stringValue)){
				// The text component is only looked up when a property name is set, and UpdateData
				// relies on both it and the property.
				textComponent = GetComponent<TextMeshProUGUI>();
				
				stringValueProperty = GetContextProperty(stringValue) as ReactiveProperty<string>;

				AddToDisposables(stringValueProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		protected override void UpdateData()
		{
			textComponent.text = stringValueProperty.Value;

			base.UpdateData();
		}
	}
}
