// Stand-in for TextMesh Pro (TMPro): the UI text component's text and outline colour; no text rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected Color m_outlineColor = Color.black;

        public virtual string text { get { return m_text; } set { m_text = value; } }

        public Color outlineColor { get { return m_outlineColor; } set { m_outlineColor = value; } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
