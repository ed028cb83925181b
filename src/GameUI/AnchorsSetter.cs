/*
 * Context-menu action that turns a RectTransform's current rectangle into anchors relative to its
 * parent and zeroes its offsets, so the element keeps its place but scales with the parent.
 */
using UnityEngine;

namespace GameUI {
    public class AnchorsSetter : MonoBehaviour {

        [ContextMenu ("SetAnchorsFromPosition")]
        void SetAnchorsFromPosition () {
            var t = transform as RectTransform;
            var rect = GetPosition ( t );
            var parentRect = GetPosition ( t.parent as RectTransform );

            // Example: a 100-wide child at x 50 in a 400-wide parent gets anchor x values from
            // 0.125 to 0.375.
            t.anchorMin = new Vector2 ( ( rect.x - parentRect.x ) / parentRect.size.x, ( rect.y - parentRect.y ) / parentRect.size.y );
            t.anchorMax = new Vector2 ( ( rect.x - parentRect.x + rect.size.x ) / parentRect.size.x, ( rect.y - parentRect.y + rect.size.y ) / parentRect.size.y );

            t.offsetMin = Vector2.zero;
            t.offsetMax = Vector2.zero;

        }

        /// <summary>
        /// Resolves a rectangle in root space recursively. The root sits at the origin with its
        /// sizeDelta as size, and each child places its anchor-scaled corners plus offsets inside
        /// its parent's rectangle.
        /// </summary>
        Rect GetPosition ( RectTransform rt ) {
            if ( rt.parent == null ) return new Rect ( 0, 0, rt.sizeDelta.x, rt.sizeDelta.y );

            var parentRect = GetPosition ( rt.parent as RectTransform );

            return new Rect ( parentRect.width * rt.anchorMin.x + rt.offsetMin.x + parentRect.x,
                parentRect.height * rt.anchorMin.y + rt.offsetMin.y + parentRect.y,
                parentRect.width * rt.anchorMax.x + rt.offsetMax.x - ( parentRect.width * rt.anchorMin.x + rt.offsetMin.x ),
                parentRect.height * rt.anchorMax.y + rt.offsetMax.y - ( parentRect.height * rt.anchorMin.y + rt.offsetMin.y )
                );
        }

    }
}
