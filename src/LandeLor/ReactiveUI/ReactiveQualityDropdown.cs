/*
 * Lists Unity's quality levels in the attached Dropdown, preselects the current level, and on each
 * later selection sets that level with expensive changes applied and raises QualityChange.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(Dropdown))]
	public class ReactiveQualityDropdown : ReactiveGUIElement
	{
		Dropdown dropdown;

		protected override void Init()
		{
			dropdown = GetComponent<Dropdown>();

			dropdown.options.Clear();
			for (int i = 0; i < QualitySettings.names.Length; i++) {
				dropdown.options.Add(new Dropdown.OptionData(QualitySettings.names[i]));

				dropdown.value = QualitySettings.GetQualityLevel();
			}

			dropdown.RefreshShownValue();

			// Subscribed only after the options and the current level are set, so those
			// assignments don't re-apply the level or raise the event.
			AddToDisposables(dropdown.onValueChanged.AsObservable().Subscribe(x=>{
				UpdateData();
			}));
		}

		protected override void UpdateData()
		{
			QualitySettings.SetQualityLevel(dropdown.value, true);
			EventManager.TriggerEvent("QualityChange");
			
			base.UpdateData();
		}
	}
}
