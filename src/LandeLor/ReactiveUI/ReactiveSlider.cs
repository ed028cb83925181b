/*
 * Two-way binding between the attached Slider and a float property in the 0..1 normalized range:
 * property changes move the slider, and slider moves write back to the property.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Slider))]
	public class ReactiveSlider : ReactiveGUIElement
	{
		public string normalizedValue;
		ReactiveProperty<float> normalizedValueProperty;
		Slider slider;

		protected override void Init()
		{
			if(VarIsValid(normalizedValue)){
				normalizedValueProperty = GetContextProperty(normalizedValue) as ReactiveProperty<float>;

				slider = GetComponent<Slider>();

				// Subscribed before the slider stream, so any value the property publishes on
				// subscription reaches the slider before the slider's own value is observed.
				AddToDisposables(normalizedValueProperty.Subscribe(x=>{
					UpdateData();
				}));

				AddToDisposables(slider.OnValueChangedAsObservable().Subscribe(x=>{
					normalizedValueProperty.Value = slider.normalizedValue;
				}));
			}
		}

		protected override void UpdateData()
		{
			slider.normalizedValue = normalizedValueProperty.Value;
			
			base.UpdateData();
		}
	}
}
