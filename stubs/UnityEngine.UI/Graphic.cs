// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): the serialized state the game sets and reads; no drawing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>
        /// With no material set, this returns null; Unity's Graphic returns its default material
        /// instead.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }
}
