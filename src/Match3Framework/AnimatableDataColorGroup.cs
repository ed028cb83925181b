/*
 * Looks up an AnimatableData asset by colour type, using serialized entries that are turned into a
 * dictionary when the asset loads.
 */
namespace Match3Framework
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/AnimatableDataColorGroup")]
    public class AnimatableDataColorGroup : ScriptableObject
    {
        [SerializeField]
        private AnimatableDataColorGroupEntry[] datas;
        private Dictionary<ColorType, AnimatableData> dict;

        /// <summary>
        /// Skipped if datas is null; a colour type listed twice makes Dictionary.Add throw.
        /// </summary>
        private void OnEnable()
        {
            if (this.datas != null)
            {
                this.dict = new Dictionary<ColorType, AnimatableData>();
                for (int i = 0; i < this.datas.Length; i++)
                {
                    this.dict.Add(this.datas[i].colorType, this.datas[i].animData);
                }
            }
        }

        /// <summary>
        /// Returns null for any colour with no entry.
        /// </summary>
        public AnimatableData GetData(ColorType color) =>
            (!this.dict.ContainsKey(color) ? null : this.dict[color]);
    }
}
