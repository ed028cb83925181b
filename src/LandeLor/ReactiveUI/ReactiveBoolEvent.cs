/*
 * Forwards a bool ReactiveProperty from the context to two UnityEvents, one getting the value and
 * one its negation, with bInverse swapping them. It fires on every property change and again
 * whenever the component is re-enabled.
 */
using UniRx;

namespace LandeLor.ReactiveUI
{
    public class ReactiveBoolEvent : ReactiveGUIElement
    {
        public bool bInverse;
        public string booleanValue;
        public BoolEvent boolEvent;
        public BoolEvent inversedBoolEvent;

        private ReactiveProperty<bool> booleanValueProperty;


        protected override void Init()
        {
            if (VarIsValid(booleanValue))
            {
                booleanValueProperty = GetContextProperty(booleanValue) as ReactiveProperty<bool>;

                AddToDisposables(booleanValueProperty.Subscribe(x => { UpdateData(); }));
            }
        }


        private void OnEnable()
        {
            // The null check skips enables that happen before Init has bound the property.
            if (booleanValueProperty != null)
            {
                UpdateData();
            }
        }


        protected override void UpdateData()
        {
            ExecuteEvent(booleanValueProperty.Value);
            base.UpdateData();
        }


        public void ExecuteEvent(bool boolean)
        {
            boolEvent.Invoke(bInverse ? !boolean : boolean);
            inversedBoolEvent.Invoke(bInverse ? boolean : !boolean);
        }
    }
}
