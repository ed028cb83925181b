/*
 * Asset whose identity stands for one colour; dictionaries in these files key on it.
 */
namespace Match3Framework
{
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/ColorType")]
    public class ColorType : ScriptableObject
    {
        public Color color;
    }
}
