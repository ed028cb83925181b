using Match3Framework.Core;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    /// <summary>
    /// A bonus element's effect: when the element runs out of health its activation starts through
    /// ActivatableSystem.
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
        }
    }
}
