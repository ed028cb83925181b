/*
 * Copies a bound string property into the attached legacy UI Text on every value it publishes;
 * nothing is bound when the name is invalid.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Text))]
	public class ReactiveText : ReactiveGUIElement
	{
		public string text;		
		ReactiveProperty<string> textProperty;

		private Text textComponent;

		protected override void Init()
		{
			if(VarIsValid(text)){
				textComponent = GetComponent<Text>();

				textProperty = GetContextProperty(text) as ReactiveProperty<string>;

				AddToDisposables(textProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		protected override void UpdateData()
		{
			// A null string is passed on to the Text unchanged.
			textComponent.text = textProperty.Value;

			base.UpdateData();
		}
	}
}
