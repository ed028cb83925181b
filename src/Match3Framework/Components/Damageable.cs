using UnityEngine;
using Match3Framework.Core;

namespace Match3Framework.Components
{
    /// <summary>
    /// Health of an element. It takes the direct hits, and where set the hits of matches next to
    /// it and of tokens destroyed in its cell; at zero health the element's components get
    /// OnOutOfHealthListener (removal, activation, animation).
    /// </summary>
    public class Damageable : ElementComponent<IElement>
    {
        public int health = 1;

        public bool bNeighbourDamage;

        public bool bTokenDestroyedDamage;

        private int currentHealth;

        protected override void Awake()
        {
            base.Awake();

            pElement.IsDamageable = true;
            pElement.OnDamage.AddListener(OnDamageListener);

            if (bNeighbourDamage)
            {
                pElement.OnNeighbourDamage.AddListener(OnDamageListener);
            }

            if (bTokenDestroyedDamage)
            {
                pElement.OnTokenDestroyed.AddListener(OnDamageListener);
            }
        }

        void OnEnable()
        {
            currentHealth = health;
        }

        private void OnDamageListener(int damage)
        {
            // Hits after the last one are ignored, so the element goes only once.
            if (currentHealth <= 0)
            {
                return;
            }

            currentHealth -= damage;
            if (currentHealth <= 0)
            {
                if (pElement.ElementType != null && pElement.ElementType.OnOutOfHealth != null)
                {
                    pElement.ElementType.OnOutOfHealth.PlayAt(pElement.Transform.position);
                }

                pElement.Transform.BroadcastMessage("OnOutOfHealthListener", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
