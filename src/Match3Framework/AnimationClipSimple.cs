using UnityEngine;

namespace Match3Framework
{
    /// <summary>
    /// A sprite sequence played by AnimationSimple at frameRate frames a second.
    /// </summary>
    [CreateAssetMenu(menuName = "Match3Framework/Data/AnimationClipSimple")]
    public class AnimationClipSimple : ScriptableObject
    {
        public Sprite[] sprites;
        public float frameRate = 12f;
        public bool bLoop;
    }
}
