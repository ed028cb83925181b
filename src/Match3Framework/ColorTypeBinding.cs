/*
 * Asset holding an editable list of colour-to-sprite pairs, alongside two private lookup fields
 * keyed by colour type.
 */
namespace Match3Framework
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Match3Framework/Data/ColorTypeBinding")]
    public class ColorTypeBinding : ScriptableObject
    {
        public ColorSpritePair[] pairs;
        private Dictionary<ColorType, Sprite> spriteDictionary;
        private Dictionary<ColorType, RuntimeAnimatorController> animationControllerDictionary;
    }
}
