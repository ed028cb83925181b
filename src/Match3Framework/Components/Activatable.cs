using Match3Framework.Core;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework.Components
{
    /// <summary>
    /// A bonus element's effect: when the element runs out of health its activation starts through
    /// ActivatableSystem, and its object hears OnActivation (Animatable plays the activation clip).
    /// </summary>
    public class Activatable : ElementComponent<IElement>
    {
        public Activation activation;

        void OnDisable()
        {
            if (ActivatableSystem.Instance != null)
            {
                ActivatableSystem.Instance.UnregisterActiveComponent(this);
            }
        }

        public void OnOutOfHealthListener()
        {
            ActivatableSystem.Instance.RegisterActiveComponent(this);
            SendMessage("OnActivation", SendMessageOptions.DontRequireReceiver);
        }
    }
}
