/*
 * A Toggle that widens itself to fit its label and recolors the child named Label on pointer
 * click, enter and exit. Each handler calls the base Toggle handler first, so isOn already
 * reflects any change a click made. Only moving the pointer away while the toggle is off sets the
 * lighter 221 gray; every other case sets the darker 74, 90, 106 color.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace EltaTix
{
    class HyperlinkToggleItem : Toggle
    {
        protected override void Start()
        {
            base.Start();

            //调整Toggle的宽度
            var text = transform.GetComponentInChildren<Text>();
            if (text != null)
            {
                // The width is the label's preferred width plus 8 units scaled by ScaleRatio,
                // bumped to an even number. For example, a preferred width of 75 at ratio 1 gives
                // 83, then 84. The height is kept from the current rect.
                float width = text.preferredWidth + 8 * ScreenResolutionHelper.ScaleRatio;
                if (width % 2 != 0)
                    width += 1;
                var rect = transform as RectTransform;
                rect.sizeDelta = new Vector2(width, rect.rect.height);
            }
        }
 
        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // isOn here is the state after the base click handler ran.
            if (isOn)
            {
                OnPointerClickToggleIsOn();
            }
            else
            {
                OnPointerClickToggleIsntOn();
            }

        }
        public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            if (isOn)
            {
                OnPointerEnterToggleIsOn();
            }
            else
            {
                OnPointerEnterToggleIsntOn();
            }
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (isOn)
            {
                OnPointerExitWhenToggleIsOn();
            }
            else
            {
                OnPointerExitWhenToggleIsntOn();
            }
        }

        /// <summary>
        /// The Label child is looked up on every event rather than cached; if the Label or its Text
        /// is missing, the event is skipped.
        /// </summary>
        void OnPointerClickToggleIsOn()
        {
            Text text = transform?.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(74, 90, 106, 255);
            }
        }
        void OnPointerClickToggleIsntOn()
        {
            Text text = transform.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(74, 90, 106, 255);
            }
        }
        void OnPointerExitWhenToggleIsOn()
        {
            Text text = transform.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(74, 90, 106, 255);
            }
        }
        /// <summary>
        /// Sets the lighter color for an unselected toggle at rest; the enter handlers set the
        /// darker color back.
        /// </summary>
        void OnPointerExitWhenToggleIsntOn()
        {
            Text text = transform.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(221, 221, 221, 255);
            }
        }
        void OnPointerEnterToggleIsOn()
        {
            Text text = transform.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(74, 90, 106, 255);
            }
        }
        void OnPointerEnterToggleIsntOn()
        {
            Text text = transform.Find("Label")?.GetComponent<Text>();
            if (text != null)
            {
                text.color = new Color32(74, 90, 106, 255);
            }
        }
    }
}
