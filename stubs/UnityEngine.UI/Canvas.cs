// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup (UI module): the settings the game reads and writes; no drawing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }

        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
