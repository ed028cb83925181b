/*
 * Asset bundling the animation clips an element uses for its default, appearance, activation,
 * out-of-health and idle states. It also holds the default-state sprite and the element's colour
 * group.
 */
namespace Match3Framework
{
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/AnimatableData")]
    public class AnimatableData : ScriptableObject
    {
        public AnimatableDataColorGroup colorGroup;
        [Space(10f)]
        public AnimationClipSimple defaultState;
        public Sprite defaultStateSprite;
        public AnimationClipSimple onAppearance;
        public AnimationClipSimple onActivation;
        public AnimationClipSimple onOutOfHealth;
        public AnimationClipSimple[] onIdle;
    }
}
