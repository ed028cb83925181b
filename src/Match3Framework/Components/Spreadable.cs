/*
 * Registers the component with SpreadableSystem when enabled; when disabled, it first reports the
 * component as destroyed and then unregisters it. Both steps are skipped when no SpreadableSystem
 * instance exists.
 */
using UnityEngine;
using Match3Framework.Systems;
using Match3Framework.Core;

namespace Match3Framework.Components
{
    public class Spreadable : ElementComponent<IElement>
    {
        protected override void Awake()
        {
            base.Awake();

        }

        private void OnEnable()
        {
            if(SpreadableSystem.Instance != null)
                SpreadableSystem.Instance.RegisterActiveComponent(this);
        }

        private void OnDestroy()
        {
        }

        private void OnDisable()
        {
            if (SpreadableSystem.Instance != null)
            {
                // The destruction notice comes before unregistering, while the system still holds
                // the component.
                SpreadableSystem.Instance.OnSpreadableDestroyed(this);
                SpreadableSystem.Instance.UnregisterActiveComponent(this);
            }
        }
    }
}
