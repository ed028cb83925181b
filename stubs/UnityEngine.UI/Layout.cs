// Stand-in for UnityEngine.UI ScrollRect, GridLayoutGroup and GraphicRaycaster: the values the game sets; no layout, scrolling or raycasting.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private float m_HorizontalNormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
