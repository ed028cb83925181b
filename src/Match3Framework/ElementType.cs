/*
 * Asset describing a kind of board element. It holds flags for counting and tracking, a GUI sprite
 * chosen by colour, and the sounds played when a token lands, runs out of health or appears.
 */
namespace Match3Framework
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/ElementType")]
    public class ElementType : ScriptableObject
    {
        public bool bCountAsToken;
        public bool bTweenToGUI;
        public bool bTrackFieldAmountOnly;
        public bool bInverseTracking;
        [SerializeField]
        private Sprite defaultGUISprite;
        [SerializeField]
        private ColorSpritePair[] colorSpriteGUIPairs;
        private Dictionary<ColorType, Sprite> dict;
        [SerializeField]
        private SoundType onTokenLanded;
        [SerializeField]
        private SoundType onOutOfHealth;
        [SerializeField]
        private SoundType onAppearance;

        /// <summary>
        /// Falls back to defaultGUISprite for any colour that is not listed.
        /// </summary>
        public Sprite GetGUISprite(ColorType color)
        {
            if (this.dict.ContainsKey(color))
            {
                return this.dict[color];
            }
            return this.defaultGUISprite;
        }

        /// <summary>
        /// The lookup is only built when colorSpriteGUIPairs is set; a colour listed twice makes
        /// Dictionary.Add throw.
        /// </summary>
        private void OnEnable()
        {
            if (this.colorSpriteGUIPairs != null)
            {
                this.dict = new Dictionary<ColorType, Sprite>();
                for (int i = 0; i < this.colorSpriteGUIPairs.Length; i++)
                {
                    this.dict.Add(this.colorSpriteGUIPairs[i].color, this.colorSpriteGUIPairs[i].sprite);
                }
            }
        }

        public SoundType OnTokenLanded =>
            this.onTokenLanded;

        public SoundType OnOutOfHealth =>
            this.onOutOfHealth;

        public SoundType OnAppearance =>
            this.onAppearance;
    }
}
