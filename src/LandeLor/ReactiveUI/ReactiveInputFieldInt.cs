/*
 * Two-way binding between an InputField and an int ReactiveProperty in the context. Init forces
 * integer content, property changes rewrite the text, and typed text is parsed back into the
 * property.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(InputField))]
    public class ReactiveInputFieldInt : ReactiveGUIElement
    {
        public string intValue;

        private ReactiveProperty<int> intValueProperty;
        private InputField inputFieldComponent;


        protected override void Awake()
        {
            base.Awake();
        }


        protected override void Init()
        {
            if (VarIsValid(intValue))
            {
                inputFieldComponent = GetComponent<InputField>();
                // Set in code, so whatever content type the inspector holds is replaced whenever
                // Init runs.
                inputFieldComponent.contentType = InputField.ContentType.IntegerNumber;
                intValueProperty = GetContextProperty(intValue) as ReactiveProperty<int>;

                AddToDisposables(intValueProperty.Subscribe(x =>
                {
                    UpdateData();
                }));

                AddToDisposables(inputFieldComponent.OnValueChangedAsObservable().Subscribe(x =>
                {
                    int parsed;
                    // An emptied field stores 0; text that does not parse, such as a lone minus
                    // sign while typing, leaves the value unchanged.
                    if (x == string.Empty)
                    {
                        intValueProperty.Value = 0;
                    }
                    else if (int.TryParse(x, out parsed))
                    {
                        intValueProperty.Value = parsed;
                    }
                }));
            }
        }


        protected override void UpdateData()
        {
            // Example: clearing a field that held 5 stores 0, and the change notification writes
            // "0" back into the text.
            inputFieldComponent.text = intValueProperty.Value.ToString();
            base.UpdateData();
        }
    }
}
