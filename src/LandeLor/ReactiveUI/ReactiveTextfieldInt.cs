/*
 * Writes a bound int property into the attached legacy UI Text in its ToString form, so 7 shows as
 * "7", on every value the property publishes.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Text))]
	public class ReactiveTextfieldInt : ReactiveGUIElement
	{
		public string intValue;
		ReactiveProperty<int> intValueProperty;

		private Text textComponent;

		protected override void Init()
		{
			if(VarIsValid(intValue)){
				// Fetched only together with the binding, since in this class UpdateData is
				// reached only through it.
				textComponent = GetComponent<Text>();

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
