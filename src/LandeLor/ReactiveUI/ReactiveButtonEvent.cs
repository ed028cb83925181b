/*
 * Binds a Button to a context: a click invokes a ButtonEvent read by name with the clicked button
 * as argument, and a bool ReactiveProperty, optionally inverted, sets interactable. The public
 * button field allows binding another Button; left empty, the component's own Button is used.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(Button))]
    public class ReactiveButtonEvent : ReactiveGUIElement
    {
        public Button button;
        public bool bInverseValidation;
        public string bValidationVar;
        public string onClick;

        private Button _button;
        private ButtonEvent buttonEvent;
        private ReactiveProperty<bool> bValidationVarProperty;


        protected override void Init()
        {
            // The button is resolved here, so a change to the public field takes effect only when
            // Init runs again after a context change.
            _button = button != null ? button : GetComponent<Button>();

            if (VarIsValid(onClick))
            {
                buttonEvent = GetContextProperty(onClick) as ButtonEvent;

                AddToDisposables(_button.OnClickAsObservable().Subscribe(x =>
                {
                    buttonEvent.Invoke(_button);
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
                // Cleared so a context without this binding leaves interactable unchanged.
                bValidationVarProperty = null;
            }
        }


        protected override void UpdateData()
        {
            if (_button != null && bValidationVarProperty != null)
            {
                _button.interactable = bInverseValidation ? !bValidationVarProperty.Value : bValidationVarProperty.Value;
            }

            base.UpdateData();
        }
    }
}
