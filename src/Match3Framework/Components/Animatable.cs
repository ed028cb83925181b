/*
 * Animates an element in response to its colour changes and to the handlers OnIdle, OnAppearance,
 * OnActivation and OnOutOfHealthListener. Each handler plays the matching clip of currentData.
 * Awake caches the sibling AnimationSimple, Animator and SpriteRenderer and subscribes to the
 * element's OnColorType event. Each colour change recomputes currentData, and every handler reads
 * it. Registration with AnimatableSystem follows the component's enabled state.
 */
using UnityEngine;
using Match3Framework.Core;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    /// <summary>
    /// Plays the element's clips through AnimationSimple: the animation data is picked per colour
    /// from the colour group of animatableData, and the animator is set up per colour by
    /// colorTypeBinding.
    /// </summary>
    public class Animatable : ElementComponent<IElement>
    {
        public AnimatableData animatableData;
        public AnimatableColorTypeBinding colorTypeBinding;

        private AnimatableData currentData;
        private AnimationSimple animationSimple;
        private Animator animator;
        private SpriteRenderer spriteRenderer;

        protected override void Awake()
        {
            // Must run first: it fills pElement, and the subscription below dereferences pElement.
            base.Awake();

            animationSimple = GetComponent<AnimationSimple>();
            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Starting from animatableData lets the handlers play clips even before any colour has
            // been set.
            currentData = animatableData;

            pElement.OnColorType.AddListener(OnColorTypeListener);
        }

        void OnEnable()
        {
            if (AnimatableSystem.Instance != null)
                AnimatableSystem.Instance.RegisterActiveComponent(this);
        }

        void OnDisable()
        {
            if (AnimatableSystem.Instance != null)
                AnimatableSystem.Instance.UnregisterActiveComponent(this);
        }

        public void OnColorTypeListener(ColorType color)
        {
            if (colorTypeBinding != null)
            {
                // This runs before the null-data return, so the animator is configured for the
                // colour even when animatableData is unset.
                colorTypeBinding.Setup(animator, spriteRenderer, color);
            }

            if (animatableData == null)
            {
                return;
            }

            // Colours without their own data use animatableData itself.
            currentData = animatableData.colorGroup != null ? animatableData.colorGroup.GetData(color) : null;
            if (currentData == null)
            {
                currentData = animatableData;
            }

            // Shows the default sprite at once. This covers a defaultState clip that is null or
            // has no frames, where Play would leave the old sprite.
            if (spriteRenderer != null && currentData.defaultStateSprite != null)
            {
                spriteRenderer.sprite = currentData.defaultStateSprite;
            }
            Play(currentData.defaultState);
        }

        public void OnIdle()
        {
            if (currentData != null && currentData.onIdle.Length > 0)
            {
                // Random.Range with int arguments excludes its maximum. With three idle clips,
                // indices 0, 1 and 2 are equally likely.
                Play(currentData.onIdle[Random.Range(0, currentData.onIdle.Length)]);
            }
        }

        public void OnAppearance()
        {
            // The appearance effect plays even when currentData is null. Only the clip depends on
            // the data.
            if (pElement.ElementType != null && pElement.ElementType.OnAppearance != null)
            {
                pElement.ElementType.OnAppearance.PlayAt(pElement.Transform.position);
            }
            if (currentData != null)
            {
                Play(currentData.onAppearance);
            }
        }

        public void OnActivation()
        {
            if (currentData != null)
            {
                Play(currentData.onActivation);
            }
        }

        public void OnOutOfHealthListener()
        {
            if (currentData != null)
            {
                Play(currentData.onOutOfHealth);
            }
        }

        /// <summary>
        /// A null clip or a missing AnimationSimple is skipped silently, so any handler may pass an
        /// unassigned clip field.
        /// </summary>
        private void Play(AnimationClipSimple clip)
        {
            if (clip != null && animationSimple != null)
            {
                animationSimple.Play(clip);
            }
        }
    }
}
