/*
 * Queues Activatable components and, once per LateUpdate, starts the activation process of each
 * queued component. The static Instance is set in Init and cleared in Clear.
 */
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Components;

namespace Match3Framework.Systems
{
    public class ActivatableSystem : System<Activatable>
    {
        public static ActivatableSystem Instance { get; private set; }

        public override void Init(M3Field field)
        {
            base.Init(field);

            Instance = this;
        }

        public override void Clear()
        {
            base.Clear();
            
            Instance = null;
        }

        public void LateUpdate()
        {
            if (activeComponents.Count > 0)
            {
                // RemoveAll with an always-true predicate starts every queued component's process
                // and empties the queue in the same pass.
                activeComponents.RemoveAll(component =>
                {
                    component.activation.GetProcess(component).Start();
                    return true;
                });
            }
        }
    }
}
