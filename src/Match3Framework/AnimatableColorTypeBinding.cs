/*
 * Maps colour types to animator controllers and applies the matching one to an element's Animator,
 * or shows a fallback sprite on its SpriteRenderer.
 */
namespace Match3Framework
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/AnimatableColorTypeBinding")]
    public class AnimatableColorTypeBinding : ScriptableObject
    {
        [SerializeField]
        private ColorControllerPair[] pairs;
        public Sprite defaultSprite;
        private Dictionary<ColorType, RuntimeAnimatorController> animationControllerDictionary;

        /// <summary>
        /// Builds the lookup when the asset loads. The lookup stays null if pairs is null, and a
        /// repeated colour type makes Dictionary.Add throw.
        /// </summary>
        private void OnEnable()
        {
            if (this.pairs != null)
            {
                this.animationControllerDictionary = new Dictionary<ColorType, RuntimeAnimatorController>();
                for (int i = 0; i < this.pairs.Length; i++)
                {
                    this.animationControllerDictionary.Add(this.pairs[i].colorType, this.pairs[i].animationController);
                }
            }
        }

        public void Setup(Animator animator, SpriteRenderer spriteRenderer, ColorType color)
        {
            if (this.animationControllerDictionary.ContainsKey(color))
            {
                animator.enabled = true;
                animator.runtimeAnimatorController = this.animationControllerDictionary[color];
                // Rebind resets the animator for the new controller, and Update with this frame's
                // delta applies its first pose at once.
                if (animator.isInitialized)
                {
                    animator.Rebind();
                    animator.Update(Time.deltaTime);
                }
            }
            else
            {
                // Colours without a controller get defaultSprite, with the animator switched off.
                animator.enabled = false;
                spriteRenderer.sprite = this.defaultSprite;
            }
        }
    }
}
