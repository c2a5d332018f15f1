// Stands in for Unity's UnityEngine.UI.InputField: an editable text box; a click focuses it (from the next frame), typed characters (Input.inputString) edit it at the caret, Enter or leaving it ends the edit and Escape cancels it.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType
        {
            Standard = 0,
            DecimalNumber = 3
        }

        public enum LineType
        {
            SingleLine = 0,
            MultiLineNewline = 2
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;

        [System.NonSerialized]
        private string m_OriginalText = string.Empty;

        [System.NonSerialized]
        private bool m_AllowInput;

        [System.NonSerialized]
        private bool m_ShouldActivateNextUpdate;

        [System.NonSerialized]
        private bool m_WasCanceled;

        [System.NonSerialized]
        private int m_CaretPosition;

        [System.NonSerialized]
        private int m_CaretSelectPosition;

        public Text textComponent { get; set; }

        public Graphic placeholder { get; set; }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Raised with the text when Enter ends a one-line edit (before onEndEdit).</summary>
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }

        public int characterLimit { get; set; }

        /// <summary>
        /// Choosing DecimalNumber here changes only what Validate accepts. Unity's contentType
        /// setter also forces a single line and sets the character validation and keyboard type.
        /// </summary>
        public ContentType contentType { get; set; }

        public LineType lineType { get; set; }

        public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);

        public bool customCaretColor { get; set; }

        public Color selectionColor { get; set; } = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);

        /// <summary>True while the field takes typing.</summary>
        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public int caretPosition
        {
            get { return m_CaretSelectPosition; }
            set
            {
                selectionAnchorPosition = value;
                selectionFocusPosition = value;
            }
        }

        public int selectionAnchorPosition
        {
            get { return m_CaretPosition; }
            set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        public int selectionFocusPosition
        {
            get { return m_CaretSelectPosition; }
            set { m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        }

        /// <summary>Sets the text as typing would leave it: one line without newlines or tabs, each character validated, cut at the limit.</summary>
        private void SetText(string value, bool sendCallback)
        {
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (lineType == LineType.SingleLine)
            {
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            }
            if (onValidateInput != null || contentType != ContentType.Standard)
            {
                OnValidateInput validate = onValidateInput ?? Validate;
                string validated = string.Empty;
                int count = characterLimit > 0 ? Mathf.Min(characterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    char c = validate(validated, validated.Length, value[i]);
                    if (c != 0)
                    {
                        validated += c;
                    }
                }
                value = validated;
            }
            else if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            m_CaretPosition = Mathf.Min(m_CaretPosition, m_Text.Length);
            m_CaretSelectPosition = Mathf.Min(m_CaretSelectPosition, m_Text.Length);
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Text);
            }
            UpdateLabel();
        }

        /// <summary>A decimal number takes digits, a leading minus and one decimal point.</summary>
        private char Validate(string text, int pos, char ch)
        {
            if (contentType != ContentType.DecimalNumber)
            {
                return ch;
            }
            if (ch >= '0' && ch <= '9')
            {
                return ch;
            }
            if (ch == '-' && pos == 0 && !text.Contains("-"))
            {
                return ch;
            }
            if ((ch == '.' || ch == ',') && text.IndexOfAny(new[] { '.', ',' }) == -1)
            {
                return ch;
            }
            return (char)0;
        }

        private void UpdateLabel()
        {
            if (textComponent != null)
            {
                textComponent.text = m_Text;
            }
            if (placeholder != null)
            {
                placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        public void MoveTextEnd(bool shift)
        {
            m_CaretSelectPosition = m_Text.Length;
            if (!shift)
            {
                m_CaretPosition = m_CaretSelectPosition;
            }
        }

        public void MoveTextStart(bool shift)
        {
            m_CaretSelectPosition = 0;
            if (!shift)
            {
                m_CaretPosition = m_CaretSelectPosition;
            }
        }

        /// <summary>Asks for focus; the field takes it on its next update.</summary>
        public void ActivateInputField()
        {
            // A missing textComponent does not stop activation here, unlike Unity, which returns
            // early when there is no text component with a font.
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_ShouldActivateNextUpdate = true;
        }

        private void ActivateInputFieldInternal()
        {
            if (EventSystem.current == null)
            {
                return;
            }
            if (EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            m_CaretPosition = 0;
            m_CaretSelectPosition = m_Text.Length;
            UpdateLabel();
        }

        /// <summary>Ends the edit: a cancelled edit gets its text back; onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            if (IsInteractable())
            {
                if (m_WasCanceled)
                {
                    text = m_OriginalText;
                }
                m_CaretPosition = m_CaretSelectPosition = 0;
            }
            onEndEdit.Invoke(m_Text);
            UpdateLabel();
        }

        protected virtual void LateUpdate()
        {
            if (m_ShouldActivateNextUpdate)
            {
                if (!isFocused)
                {
                    ActivateInputFieldInternal();
                }
                m_ShouldActivateNextUpdate = false;
            }
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        /// <summary>While focused, takes this frame's typed characters: backspace deletes, Enter ends a one-line edit, Escape cancels.</summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused)
            {
                return;
            }
            bool finish = false;
            // Only the frame's typed characters from Input.inputString are read. Caret keys,
            // Delete, select-all and clipboard shortcuts do nothing here, unlike Unity, which
            // handles them from the keyboard events it pops.
            foreach (char c in Input.inputString ?? string.Empty)
            {
                if (c == '\b')
                {
                    Backspace();
                }
                else if ((c == '\n' || c == '\r') && lineType != LineType.MultiLineNewline)
                {
                    finish = true;
                    break;
                }
                else
                {
                    Append(c == '\r' ? '\n' : c);
                }
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                m_WasCanceled = true;
                finish = true;
            }
            if (finish)
            {
                if (!m_WasCanceled)
                {
                    onSubmit.Invoke(m_Text);
                }
                DeactivateInputField();
            }
            eventData.used = true;
        }

        private void DeleteSelection()
        {
            int start = Mathf.Min(m_CaretPosition, m_CaretSelectPosition);
            int length = Mathf.Abs(m_CaretPosition - m_CaretSelectPosition);
            m_Text = m_Text.Remove(start, length);
            m_CaretPosition = m_CaretSelectPosition = start;
        }

        private void Backspace()
        {
            if (m_CaretPosition != m_CaretSelectPosition)
            {
                DeleteSelection();
            }
            else if (m_CaretPosition > 0)
            {
                m_Text = m_Text.Remove(m_CaretPosition - 1, 1);
                m_CaretPosition = m_CaretSelectPosition = m_CaretPosition - 1;
            }
            else
            {
                return;
            }
            onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>Replaces the selection with the validated character, within the limit.</summary>
        private void Append(char input)
        {
            int pos = Mathf.Min(m_CaretPosition, m_CaretSelectPosition);
            char c = onValidateInput != null ? onValidateInput(m_Text, pos, input) : Validate(m_Text, pos, input);
            if (c == 0)
            {
                return;
            }
            if (m_CaretPosition != m_CaretSelectPosition)
            {
                DeleteSelection();
            }
            if (characterLimit > 0 && m_Text.Length >= characterLimit)
            {
                return;
            }
            m_Text = m_Text.Insert(m_CaretPosition, c.ToString());
            m_CaretPosition = m_CaretSelectPosition = m_CaretPosition + 1;
            onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            if (!isFocused)
            {
                m_ShouldActivateNextUpdate = true;
            }
        }
    }
}
