/*
 * Adapts a serialized list of TweenTransforms to AbstractTweenerConteiner. Show calls Begin and
 * Hide calls Completed. The show and hide indexes are fixed at zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class TransformsTweenerConteiner : AbstractTweenerConteiner
    {
        [System.Serializable]
        public class TransformsTweenElement : AbstractTweenerElement
        {
            public TweenTransforms element;

            public override void Hide()
            {
                // Hide maps to Completed, not to a reverse run of the tween.
                element.Completed();
            }

            public override void Show()
            {
                element.Begin();
            }
        }

        public List<TransformsTweenElement> transformsTweenElements = new List<TransformsTweenElement>();

        protected override List<AbstractTweenerElement> GetElements()
        {
            List<AbstractTweenerElement> elements = new List<AbstractTweenerElement>();
            // The copy is needed because List of the derived element type is not a List of the
            // base type.
            for (int i = 0; i < transformsTweenElements.Count; i++)
            {
                elements.Add(transformsTweenElements[i]);
            }

            return elements;
        }

        /// <summary>
        /// Both index overrides return 0 whatever the element count.
        /// </summary>
        protected override int GetHideIndex()
        {
            return 0;
        }

        protected override int GetShowIndex()
        {
            return 0;
        }
    }
}
