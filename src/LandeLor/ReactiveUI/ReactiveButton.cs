/*
 * Wires a Button to a context: a click calls an Action member read by name, and a bool
 * ReactiveProperty, optionally inverted, drives the button's interactable state. Each link is set
 * up only when its name is valid.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(Button))]
    public class ReactiveButton : ReactiveGUIElement
    {
        public bool bInverseValidation;
        public string bValidationVar;
        public string onClick;

        private Button button;
        private Action action;
        private ReactiveProperty<bool> bValidationVarProperty;


        protected override void Init()
        {
            button = GetComponent<Button>();

            if (VarIsValid(onClick))
            {
                action = GetContextProperty(onClick) as Action;

                AddToDisposables(button.OnClickAsObservable().Subscribe(x =>
                {
                    // After the action runs, UpdateData reapplies interactable and may fire the
                    // context's updateData hook.
                    action();
                    UpdateData();
                }));
            }

            if (VarIsValid(bValidationVar))
            {
                bValidationVarProperty = GetContextProperty(bValidationVar) as ReactiveProperty<bool>;

                AddToDisposables(bValidationVarProperty.Subscribe(x => UpdateData()));
            }
            else
            {
                // Cleared so that after a context change with no validation name, UpdateData
                // leaves interactable alone instead of reading the old context's property.
                bValidationVarProperty = null;
            }
        }


        protected override void UpdateData()
        {
            if (button != null && bValidationVarProperty != null)
            {
                button.interactable = bInverseValidation ? !bValidationVarProperty.Value : bValidationVarProperty.Value;
            }

            base.UpdateData();
        }
    }
}
