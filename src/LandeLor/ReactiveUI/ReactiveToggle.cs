/*
 * Connects the attached Toggle to context data. When a callback or bool property is named, the
 * toggle starts from the property's value. Each later change writes back to the property, calls
 * the callback with the toggle's name and new state, then refreshes. A separate bool property,
 * optionally inverted, decides whether the toggle is interactable.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Toggle))]
	public class ReactiveToggle : ReactiveGUIElement
	{
		public bool bInverseValidation;
		public string bValidationVar;
		public string onValueChanged;
		public string bToggleVar;

		Toggle toggle;
		System.Action<string,bool> action;
		ReactiveProperty<bool> bToggleVarProperty;
		ReactiveProperty<bool> bValidationVarProperty;

		protected override void Init()
		{
			toggle = GetComponent<Toggle>();

			if(VarIsValid(onValueChanged) || VarIsValid(bToggleVar)){
				action = GetContextProperty(onValueChanged) as System.Action<string,bool>;
				
				bToggleVarProperty = GetContextProperty(bToggleVar) as ReactiveProperty<bool>;

				if(bToggleVarProperty != null){
					// Set before subscribing so the property's value is the starting state; later
					// property changes aren't copied back onto isOn.
					toggle.isOn = bToggleVarProperty.Value;
				}

				AddToDisposables(toggle.OnValueChangedAsObservable().Subscribe(x=>{
					if(bToggleVarProperty != null){
						bToggleVarProperty.Value = x;
					}
					if(action != null){
						action(toggle.name,x);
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
				// Example: bInverseValidation true with the property false makes the toggle
				// interactable.
				toggle.interactable = bInverseValidation ? !bValidationVarProperty.Value : bValidationVarProperty.Value;
			}
			
			base.UpdateData();
		}
	}
}
