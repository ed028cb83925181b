/*
 * Renames this GameObject after a string ReactiveProperty in the context, on subscribe and on
 * every later change.
 */
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    public class ReactiveObjectName : ReactiveGUIElement
    {
        public string objectName;

        private ReactiveProperty<string> objectNameProperty;


        protected override void Init()
        {
            if (VarIsValid(objectName))
            {
                objectNameProperty = GetContextProperty(objectName) as ReactiveProperty<string>;

                AddToDisposables(objectNameProperty.Subscribe(x =>
                {
                    UpdateData();
                }));
            }
        }


        protected override void UpdateData()
        {
            // The rename happens before base.UpdateData, so the context hook sees the new name.
            gameObject.name = objectNameProperty.Value;
            base.UpdateData();
        }
    }
}
