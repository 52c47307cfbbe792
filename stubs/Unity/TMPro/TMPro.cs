// Stand-in for TextMesh Pro: text components and the input field. A change of an active text is
// printed as "text PATH: VALUE".
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        public virtual string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                m_Text = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                    Engine.Out("text " + PlayerHost.PathOf(gameObject) + ": " + value?.Replace("\n", "\\n"));
            }
        }
        public float fontSize { get; set; } = 36f;
        /// <summary>
        /// Empty here: no mesh is rebuilt, unlike TextMesh Pro, which regenerates the text geometry
        /// at once.
        /// </summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, Password }
        public enum InputType { Standard, Password }
        public enum LineType { SingleLine }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] internal string m_Text = "";
        [SerializeField] internal int m_CharacterLimit;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public int caretPosition { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool richText { get; set; } = true;

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = value;
                if (value > 0 && m_Text.Length > value) text = m_Text.Substring(0, value);
            }
        }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string value) => SetText(value, false);

        void SetText(string value, bool notify)
        {
            value ??= "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (notify) onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Only selects the field here; TextMesh Pro also starts editing, with a caret.
        /// </summary>
        public void ActivateInputField() { Select(); }
        public void ForceLabelUpdate() { }
    }
}
