/*
 * Tracks how many elements spawned with a given prefab's name until a target count is reached,
 * counting down spawns before adding that prefab to the spawn list. The countdown starts at the
 * first delay and restarts at the regular delay after each matching spawn.
 */
using UnityEngine;
using LandeLor;
using Match3Framework;

namespace VM_LevelTargetSpace
{
    public class SpecialState
    {
        GameObject prefab;
        public ElementType elementType;
        int currentAmount, targetAmount;
        int delay, curDelay;

        public SpecialState(GameObject prefab, ElementType elementType, int currentAmount, int targetAmount, int firstDelay, int delay)
        {
            this.prefab = prefab;
            this.elementType = elementType;
            this.currentAmount = currentAmount;
            this.targetAmount = targetAmount;
            this.delay = delay;
            curDelay = firstDelay;
        }

        public void OnElementSpawned(GameObject go)
        {
            if (currentAmount < targetAmount)
            {
                if (curDelay > 0)
                {
                    --curDelay;
                    // Fires once per countdown: with firstDelay 3, the third spawn adds the
                    // prefab.
                    if (curDelay <= 0)
                    {
                        Config.Instance.match3Data.AddToSpawnElements(prefab);
                    }
                }

                if (go.name == prefab.name)
                {
                    ++currentAmount;
                    curDelay = delay;
                }
            }
        }
    }
}
