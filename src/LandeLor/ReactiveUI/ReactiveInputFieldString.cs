/*
 * Two-way binding between an InputField's text and a string ReactiveProperty in the context: each
 * property change rewrites the text and each edit stores the new text.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(InputField))]
    public class ReactiveInputFieldString : ReactiveGUIElement
    {
        public string stringValue;

        private ReactiveProperty<string> stringValueProperty;
        private InputField inputFieldComponent;


        protected override void Awake()
        {
            base.Awake();
        }


        protected override void Init()
        {
            if (VarIsValid(stringValue))
            {
                inputFieldComponent = GetComponent<InputField>();
                stringValueProperty = GetContextProperty(stringValue) as ReactiveProperty<string>;

                AddToDisposables(stringValueProperty.Subscribe(x =>
                {
                    UpdateData();
                }));

                AddToDisposables(inputFieldComponent.OnValueChangedAsObservable().Subscribe(x =>
                {
                    stringValueProperty.Value = x;
                }));
            }
        }


        protected override void UpdateData()
        {
            // If setting the text raises OnValueChanged, it carries the same string, which
            // ReactiveProperty does not publish again, so the two handlers do not loop.
            inputFieldComponent.text = stringValueProperty.Value;
            base.UpdateData();
        }
    }
}
