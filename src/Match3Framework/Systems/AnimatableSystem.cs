/*
 * Plays random idle animations: every few seconds it picks one registered Animatable at random and
 * calls its OnIdle. Init collects the Animatable objects already in the scene and arms the first
 * delay. Clear drops the static Instance.
 */
using Match3Framework.Components;
using Match3Framework.Core;
using Match3Framework.Processess;
using UnityEngine;

namespace Match3Framework.Systems
{
    public class AnimatableSystem : System<Animatable>
    {
        public static AnimatableSystem Instance { get; private set; }
        
        [MinMaxRange(0.5f, 10f)]
        public RangedFloat idleDelay;

        protected float timer;
        
        public override void Init(M3Field field)
        {
            base.Init(field);

            Instance = this;
            
            SetTimer();
            // FindObjectsOfType returns only active objects, so inactive ones are not picked up
            // here.
            activeComponents.AddRange(GameObject.FindObjectsOfType<Animatable>());
        }

        public override void Clear()
        {
            base.Clear();
            
            Instance = null;
        }
        
        public void Update()
        {
            timer -= Time.deltaTime;

            if (timer < 0)
            {
                // The timer is re-armed even when nothing is registered. A destroyed component
                // compares equal to null in Unity and is skipped for this round.
                if (activeComponents.Count > 0)
                {
                    Animatable component = activeComponents[UnityEngine.Random.Range(0, activeComponents.Count)];

                    if (component != null)
                    {
                        component.OnIdle();
                    }
                }
                SetTimer();
            }
        }

        private void SetTimer()
        {
            // With idleDelay set to 2 to 5, the next idle call comes 2 to 5 seconds later.
            timer = UnityEngine.Random.Range(idleDelay.minValue, idleDelay.maxValue);
        }

        public override void RegisterActiveComponent(Animatable component)
        {
            base.RegisterActiveComponent(component);
            
            IsBusy = false;
        }
    }
}
