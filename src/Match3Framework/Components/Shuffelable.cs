using Match3Framework.Core;
using UnityEngine;

namespace Match3Framework.Components
{
    public class Shuffelable : ElementComponent<IElement>
    {
        protected override void Awake()
        {
            base.Awake();

            // Marks the element shuffelable; Element.Awake resets the flag, so it has to run first.
            pElement.IsShuffelable = true;
        }
    }
}
