// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, Slider, InputField, Dropdown): values and change events as in Unity; no drawing or navigation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        // The host calls this for a click; like Unity, only a left click on an active, enabled, interactable button counts.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only the button's own interactable flag is checked here, while Unity's
            // IsInteractable also turns a click away when a parent CanvasGroup is not
            // interactable.
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !interactable)
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        // The host calls this for a click; like Unity, a left click on an active, enabled, interactable toggle flips it.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, a parent CanvasGroup is not consulted, and there is no ToggleGroup,
            // so a click can always switch the toggle off.
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !interactable)
            {
                return;
            }
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();


        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

        public float value
        {
            get { return m_WholeNumbers ? MathF.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get { return m_MinValue == m_MaxValue ? 0f : (value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

        // Clamps into [minValue, maxValue], rounds for whole numbers, and fires onValueChanged only on a change.
        private void Set(float input)
        {
            float newValue = input < m_MinValue ? m_MinValue : (input > m_MaxValue ? m_MaxValue : input);
            if (m_WholeNumbers)
            {
                newValue = MathF.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                string input = value ?? string.Empty;
                if (m_ContentType == ContentType.IntegerNumber)
                {
                    // Like Unity's integer validation: digits anywhere, a minus sign only first.
                    string kept = string.Empty;
                    foreach (char ch in input)
                    {
                        if ((ch >= '0' && ch <= '9') || (ch == '-' && kept.Length == 0))
                        {
                            kept += ch;
                        }
                    }
                    input = kept;
                }
                m_Text = input;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } }

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        // Writes the selected option's text into the caption, if there is one.
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                string caption = m_Options.Count > 0 ? m_Options[Math.Clamp(m_Value, 0, m_Options.Count - 1)].text : null;
                m_CaptionText.text = caption ?? string.Empty;
            }
        }
    }
}
