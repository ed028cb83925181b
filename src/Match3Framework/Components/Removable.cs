/*
 * Runs the timed removal of an element. OnOutOfHealthListener starts it: it spawns an optional
 * effect, registers with RemovableSystem, takes one busy count on the cell unless the element is
 * Background, and loads two countdowns. Each UpdateMethod call advances both countdowns by
 * Time.deltaTime. When the removal countdown expires, the busy count is released and the element
 * is removed from its cell as destroyed. On success, onRemoval is raised and an optional
 * replacement is inserted, and the cell's new top element is told it is exposed. When the
 * destruction countdown expires, the element is killed and UpdateMethod returns true.
 */
using LandeLor;
using UnityEngine;
using Match3Framework.Core;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    public class Removable : ElementComponent<IElement>
    {
        /// <summary>
        /// Raised only inside the removal callback, after the cell reports that the removal
        /// succeeded.
        /// </summary>
        public EmptyEvent onRemoval;

        public EmptyEvent onReplacement;

        /// <summary>
        /// Seconds from activation until the element is taken out of its cell; a negative value
        /// skips that step, since the countdown only runs while its timer is not negative.
        /// </summary>
        public float onRemovalDelay;

        private float onRemovalTimer;

        /// <summary>
        /// Seconds from activation until Kill; this countdown runs independently of the removal
        /// countdown and ticks in the same call.
        /// </summary>
        public float onDestructionDelay;

        private float onDestructionTimer;

        /// <summary>
        /// Prefab placed in the same cell after a successful removal; it takes over the removed
        /// element's color and local rotation.
        /// </summary>
        [Space(10)]
        public GameObject replaceWith;

        /// <summary>
        /// Prefab spawned at activation under the field's parent transform, at the element's local
        /// position.
        /// </summary>
        public GameObject removalEffect;

        // -------------------------------------------------
        // INTERNAL
        // -------------------------------------------------
        private bool bActivated;

        /// <summary>
        /// True while this component holds one busy count on the cell, so OnDisable can give it
        /// back if the object is disabled before the removal countdown releases it.
        /// </summary>
        private bool bLock;

        private AnimationSimple animationSimple;

        /// <summary>
        /// Set just before Kill so that OnDisable, which the kill can trigger, skips unregistering.
        /// </summary>
        private bool bPreUnregister;

        protected override void Awake()
        {
            base.Awake();
          
            bActivated = false;
            bLock = false;

            animationSimple = GetComponent<AnimationSimple>();
        }

        void OnEnable()
        {
            // Resetting here lets a re-enabled instance be activated again by the next
            // out-of-health signal.
            bActivated = false;
            bLock = false;
            bPreUnregister = false;
        }

        void OnDisable()
        {
            // Setting IsBusy to false only decrements the cell's counter, so this gives back
            // exactly the one count taken at activation.
            if (bLock)
            {
                pElement.pCell.IsBusy = false;
            }

            // No unregister when the destruction path already ran or when no RemovableSystem
            // instance exists.
            if(!bPreUnregister && RemovableSystem.Instance != null)
            {
                RemovableSystem.Instance.UnregisterActiveComponent(this);
            }
        }

        private void OnDestroy()
        {
        }

        public override bool UpdateMethod()
        {
            if (bActivated)
            {
                if (onRemovalTimer >= 0f)
                {
                    // With a delay of 0.5 and a frame time of 0.2, the timer goes 0.3, 0.1, then
                    // -0.1, so the removal runs on the third call; a delay of 0 runs it on the
                    // first call.
                    onRemovalTimer -= Time.deltaTime;
                    if (onRemovalTimer <= 0f)
                    {
                        // -------------------------------------------------
                        // FREE LOCK
                        // -------------------------------------------------
                        pElement.pCell.IsBusy = false;
                        // Cleared together with the busy count so that OnDisable does not release
                        // it a second time.
                        bLock = false;



                        // -------------------------------------------------
                        // REMOVE FROM CELL AND DESTROY
                        // -------------------------------------------------
                        pElement.pCell.RemoveElement(pElement, true, successful =>
                        {
                            // False when the cell rejects the removal, for example a Default
                            // element that is not the cell's current token.
                            if (successful)
                            {
                                onRemoval.Invoke();

                                if (replaceWith != null)
                                {
                                    GameObject replacement = GameObjectFactory.Instantiate(replaceWith);
                                    // ActiveCell and BorderCell removal leave the element's pCell
                                    // unchanged, so this still inserts into the cell just vacated.
                                    pElement.pCell.InsertElementFromGameObject(replacement);

                                    // Set after insertion; assigning ColorType raises the
                                    // replacement's OnColorType.
                                    replacement.GetComponent<Element>().ColorType = pElement.ColorType;
                                    replacement.transform.localRotation = pElement.Transform.localRotation;
                                }
                            }
                        });

                        // signal neibouring element about destruction
                        if (pElement.pCell.pTopElement != null)
                        {
                            // After the removal, pTopElement is whatever now tops the cell, or a
                            // replacement inserted in the callback, and that element gets the
                            // exposure signal.
                            pElement.pCell.pTopElement.OnExposure.Invoke();
                        }
                    }
                }
                // Checked on every activated call, including the call where the removal fired, so
                // a destruction delay shorter than the removal delay kills the element before it
                // leaves its cell.
                if(onDestructionTimer >= 0f)
                {
                    onDestructionTimer -= Time.deltaTime;
                    if(onDestructionTimer <= 0f)
                    {
                        bActivated = false;
                        // Tells OnDisable that unregistering is already handled.
                        bPreUnregister = true;

                        pElement.Kill();

                        // True only on the call that kills the element; every other call returns
                        // false.
                        return true;
                    }
                }
            }
            return false;
        }

        public void OnOutOfHealthListener()
        {
            // Signals that reach a disabled component are logged and ignored.
            if(!enabled)
            {
                Debug.Log(this + " disabled, but OnOutOfHealthListener");
                return;
            }

            // Further out-of-health signals during the countdown are ignored, so effects,
            // registration and busy counts happen once per activation.
            if (bActivated)
            {
                return;
            }

            if (removalEffect != null)
            {
                GameObject removalEffectInstance = GameObjectFactory.Instantiate(removalEffect);
                removalEffectInstance.transform.SetParent(pElement.pCell.pField.ParentTransform, false);
                removalEffectInstance.transform.localPosition = pElement.Transform.localPosition;
            }

            RemovableSystem.Instance.RegisterActiveComponent(this);
            
            // -------------------------------------------------
            // LOCK CELL
            // -------------------------------------------------
            if (pElement.InsertionType != CellInsertion.Background)
            {
                // Background elements do not lock the cell; every other insertion type adds one
                // busy count.
                pElement.pCell.IsBusy = true;
                bLock = true;
            }

            onRemovalTimer = onRemovalDelay;
            onDestructionTimer = onDestructionDelay;
            // Set last, after both timers are loaded, so UpdateMethod never sees stale timers
            // while active.
            bActivated = true;
        }

        void OnAnimationCompleteListener()
        {
            // The listener removes itself, and a zero timer makes the next activated UpdateMethod
            // call reach Kill.
            animationSimple.onComplete.RemoveListener(OnAnimationCompleteListener);
            onDestructionTimer = 0f;
        }
    }
}
