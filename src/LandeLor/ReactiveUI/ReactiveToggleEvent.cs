/*
 * Forwards the attached Toggle's value changes to a ToggleEvent looked up in the context, passing
 * the Toggle itself. A bool property, optionally inverted, controls interactable.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Toggle))]
	public class ReactiveToggleEvent : ReactiveGUIElement
	{
		public bool bInverseValidation;
		public string bValidationVar;
		public string onValueChanged;

		Toggle toggle;
		ReactiveProperty<bool> bValidationVarProperty;
		ToggleEvent toggleEvent;

		protected override void Init()
		{
			toggle = GetComponent<Toggle>();

			if(VarIsValid(onValueChanged)){
				toggleEvent = GetContextProperty(onValueChanged) as ToggleEvent;

				AddToDisposables(toggle.OnValueChangedAsObservable().Subscribe(x=>{
					// The lookup yields null when the context value isn't a ToggleEvent; the event
					// is then skipped, but the refresh still runs.
					if(toggleEvent != null){
						toggleEvent.Invoke(toggle);
					}
					UpdateData();
				}));
			}

			if(VarIsValid(bValidationVar)){
				bValidationVarProperty = GetContextProperty(bValidationVar) as ReactiveProperty<bool>;
				
				AddToDisposables(bValidationVarProperty.Subscribe(x=>{
					UpdateData();
				}));
			}else{
				// Cleared so that UpdateData skips the interactable update when no validation
				// property is named.
				bValidationVarProperty = null;
			}
		}

		protected override void UpdateData()
		{
			if(toggle != null && bValidationVarProperty != null){
				toggle.interactable = bInverseValidation ? !bValidationVarProperty.Value : bValidationVarProperty.Value;
			}
			
			base.UpdateData();
		}
	}
}
