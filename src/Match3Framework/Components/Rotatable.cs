/*
 * Marks its element as rotatable by setting IsRotatable during Awake.
 */
using UnityEngine;
using Match3Framework.Core;

namespace Match3Framework.Components
{
    public class Rotatable : ElementComponent<IElement>
    {
        protected override void Awake()
        {
            base.Awake();

            pElement.IsRotatable = true;
        }
    }
}
