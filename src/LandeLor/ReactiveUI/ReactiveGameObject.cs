/*
 * Publishes a GameObject into a context ReactiveProperty: obj when assigned, otherwise this
 * component's own object. The value is written on Init and again on each re-enable.
 */
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    public class ReactiveGameObject : ReactiveGUIElement
    {
        public GameObject obj;
        public string go;

        private ReactiveProperty<GameObject> goProperty;


        protected override void Init()
        {
            if (VarIsValid(go))
            {
                goProperty = GetContextProperty(go) as ReactiveProperty<GameObject>;
                UpdateData();
            }
        }


        private void OnEnable()
        {
            if (goProperty != null)
            {
                UpdateData();
            }
        }

        private void OnDisable()
        {
        }


        protected override void UpdateData()
        {
            // Here the base hook runs before the new value is written, not after.
            base.UpdateData();
            goProperty.Value = obj != null ? obj : gameObject;
        }
    }
}
