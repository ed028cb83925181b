// Stand-in for UnityEngine.Transform and RectTransform: parent/child hierarchy and local/world space.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        /// <summary>
        /// This iterates over a copy of the child list, so children reparented during the loop are
        /// still visited. Unity's enumerator walks the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            var oldScene = gameObject.m_Scene;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else if (oldScene != null) oldScene.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                if (p.gameObject.m_Scene != oldScene) gameObject.MoveToScene(p.gameObject.m_Scene);
            }
            else if (oldScene != null) oldScene.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                // Scale is kept by dividing component by component, which ignores any rotation
                // between parent and child. Unity's result differs when the new parent is rotated
                // and non-uniformly scaled.
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive && gameObject.IsInScene && oldScene != null) PlayerLoop.ActivationChanged(gameObject, isActive);
            else if (oldScene == null && gameObject.IsInScene) PlayerLoop.Awaken(gameObject);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }
    }

    // Layout is reduced to what the code reads: a rect from the parent's rect, the anchors and sizeDelta.
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Keep(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Keep(() => m_AnchorMax = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Keep(() => m_SizeDelta = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { Keep(() => m_Pivot = value); } }

        // Changing anchors, size or pivot keeps anchoredPosition as Unity does.
        void Keep(System.Action change) { var a = anchoredPosition; change(); anchoredPosition = a; }

        Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
        Vector2 Size
        {
            get { var pr = ParentRect; return new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y)) + m_SizeDelta; }
        }
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                float ax = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), ay = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }
        public Rect rect { get { var s = Size; return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); } }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)m_LocalPosition - AnchorReference; }
            set { var r = AnchorReference; m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Mul(m_SizeDelta, m_Pivot); }
            set { var d = value - offsetMin; sizeDelta = m_SizeDelta - d; anchoredPosition += Mul(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot); }
            set { var d = value - offsetMax; sizeDelta = m_SizeDelta + d; anchoredPosition += Mul(d, m_Pivot); }
        }
        static Vector2 Mul(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.min.x, r.min.y));
            corners[1] = TransformPoint(new Vector3(r.min.x, r.max.y));
            corners[2] = TransformPoint(new Vector3(r.max.x, r.max.y));
            corners[3] = TransformPoint(new Vector3(r.max.x, r.min.y));
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform o) { m_AnchorMin = o.m_AnchorMin; m_AnchorMax = o.m_AnchorMax; m_SizeDelta = o.m_SizeDelta; m_Pivot = o.m_Pivot; }
        }
    }
}
