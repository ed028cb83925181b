/*
 * Two-way binding between a Dropdown and a ScriptableObject selection in the context. Init fills
 * the options from an array read by name. Each option is labelled from the string field named by
 * optionNameVariable, or from the asset name when the item has no such field. Selection changes
 * move the dropdown index, and picking an option writes the matching array item back.
 */
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(Dropdown))]
    public class ReactiveDropdown : ReactiveGUIElement
    {
        public string selectionVariable;
        public string dataArray;
        public string optionNameVariable = "name";

        private Dropdown dropdown;
        private ReactiveProperty<ScriptableObject> selectionRef;
        private ScriptableObject[] arrayRef;


        protected override void Init()
        {
            if (VarIsValid(dataArray) && VarIsValid(selectionVariable))
            {
                selectionRef = GetContextProperty(selectionVariable) as ReactiveProperty<ScriptableObject>;
                // Options are built once here and rebuilt only when Init runs again after a
                // context change.
                arrayRef = GetContextProperty(dataArray) as ScriptableObject[];
                dropdown = GetComponent<Dropdown>();

                dropdown.options.Clear();
                for (int i = 0; i < arrayRef.Length; i++)
                {
                    FieldInfo fieldInfo = arrayRef[i].GetType().GetField(optionNameVariable);
                    dropdown.options.Add(new Dropdown.OptionData(fieldInfo != null ? fieldInfo.GetValue(arrayRef[i]) as string : arrayRef[i].name));
                }

                dropdown.RefreshShownValue();
                UpdateSelection();

                AddToDisposables(selectionRef.Subscribe(x =>
                {
                    UpdateData();
                }));

                AddToDisposables(dropdown.onValueChanged.AsObservable().Subscribe(x =>
                {
                    // The index maps straight into arrayRef because the options were added in
                    // array order.
                    selectionRef.Value = arrayRef[x];
                }));
            }
        }


        protected override void UpdateData()
        {
            UpdateSelection();
            base.UpdateData();
        }


        private void UpdateSelection()
        {
            if (selectionRef != null)
            {
                for (int i = 0; i < arrayRef.Length; i++)
                {
                    if (selectionRef.Value == arrayRef[i])
                    {
                        dropdown.value = i;
                        return;
                    }
                }

                // A selection matching no item, null included, falls back to the first item; the
                // resulting notification runs UpdateSelection again, which then finds index 0.
                selectionRef.Value = arrayRef[0];
            }
        }
    }
}
