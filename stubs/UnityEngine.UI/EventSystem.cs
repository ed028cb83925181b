// Stand-in for UnityEngine.EventSystems.EventSystem: the UI raycast that finds the graphics under a
// screen point (screen-space canvases: a canvas without a camera maps world to screen one to one).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public int sortingLayer;
        public int sortingOrder;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in FindObjectsOfType<Graphic>())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.GetComponentsInParent<CanvasGroup>().Any(c => !c.blocksRaycasts)) continue;
                var canvas = g.GetComponentInParent<Canvas>();
                if (canvas == null || !Contains(g.rectTransform, canvas, eventData.position)) continue;
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, sortingLayer = canvas.sortingLayerID, sortingOrder = canvas.sortingOrder });
            }
            // Only the canvas sortingOrder is compared here, highest first, while Unity also
            // orders by sorting layer and by each graphic's depth; List.Sort is not stable, so
            // graphics on the same canvas come back in no set order.
            raycastResults.Sort((a, b) => b.sortingOrder.CompareTo(a.sortingOrder));
        }

        static bool Contains(RectTransform rt, Canvas canvas, Vector2 screen)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector2 min = corners[0], max = corners[2];
            if (canvas.worldCamera != null) { min = canvas.worldCamera.WorldToScreenPoint(corners[0]); max = canvas.worldCamera.WorldToScreenPoint(corners[2]); }
            return screen.x >= min.x && screen.x <= max.x && screen.y >= min.y && screen.y <= max.y;
        }
    }
}
