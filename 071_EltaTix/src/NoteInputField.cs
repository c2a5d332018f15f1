using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// The speaker notes' multi-line input field: its text scrolls in the area of ScrollRectTransform, with a
    /// vertical scrollbar whose size is the shown part of the text and whose value is 1 at the top and 0 at
    /// the bottom; the wheel scrolls it by lines.
    /// </summary>
    public class NoteInputField : InputField, IScrollHandler
    {
        public Scrollbar verticalScrollbar;

        /// <summary>
        /// The area the text shows in: the text's parent.
        /// </summary>
        public RectTransform ScrollRectTransform
        {
            get
            {
                if (textComponent != null && textComponent.transform.parent is RectTransform)
                {
                    return (RectTransform)textComponent.transform.parent;
                }
                return transform as RectTransform;
            }
        }

        /// <summary>
        /// The height the whole text needs.
        /// </summary>
        public float preferredHeight
        {
            get { return textComponent != null ? textComponent.preferredHeight : 0f; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (verticalScrollbar == null)
            {
                verticalScrollbar = GetComponentInChildren<Scrollbar>(true);
            }
            onValueChanged.AddListener(_ => UpdateScrollbar());
        }

        /// <summary>
        /// The wheel (or the arrows' step): one line up for a positive delta, one line down for a negative one.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (verticalScrollbar == null)
            {
                return;
            }
            UpdateScrollbar();
            float overflow = preferredHeight - ScrollRectTransform.rect.height;
            if (overflow <= 0f)
            {
                verticalScrollbar.value = 1f;
                return;
            }
            float line = textComponent != null ? textComponent.fontSize : 14f;
            verticalScrollbar.value = Mathf.Clamp01(verticalScrollbar.value + eventData.scrollDelta.y * line / overflow);
        }

        private void UpdateScrollbar()
        {
            if (verticalScrollbar == null)
            {
                return;
            }
            float height = preferredHeight;
            verticalScrollbar.size = height > 0f ? Mathf.Clamp01(ScrollRectTransform.rect.height / height) : 1f;
        }
    }
}
