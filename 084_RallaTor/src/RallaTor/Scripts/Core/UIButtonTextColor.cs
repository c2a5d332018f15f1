/*
 * Tints a Text label to follow the pointer over a Button: highlighted on enter, pressed on down,
 * and normal on up and exit. When the Button is not interactable, every pointer event shows
 * DisabledColor instead. With no label assigned, all handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace RallaTor.Scripts.Core
{
    public class UIButtonTextColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Cached in Awake. The pointer handlers read its interactable flag, so a Button must be on
        /// the same GameObject.
        /// </summary>
        private Button button;

        [SerializeField] public Text text = null;

        public Color NormalColor = Color.white;
        public Color HighlightedColor = new Color(245f / 255, 245f / 255, 245f / 255, 1f);
        public Color PressedColor = new Color(200f / 255, 200f / 255, 200f / 255, 1f);
        /// <summary>
        /// Alpha 128/255 is about 0.5, so disabled text is half transparent.
        /// </summary>
        public Color DisabledColor = new Color(200f / 255, 200f / 255, 200f / 255, 128f / 255);

        public void Awake()
        {
            button = gameObject.GetComponent<Button>();
        }

        /// <summary>
        /// Resets the colour on every enable without checking interactable, so a label left pressed
        /// or highlighted when it was hidden starts plain.
        /// </summary>
        void OnEnable()
        {
            if (text == null) return;
            text.color = NormalColor;
        }

        void Start()
        {
            if (text == null) return;
            text.color = NormalColor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
           
            if (text == null)  return;
            text.color = button.interactable ? PressedColor : DisabledColor;
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (text == null) return;
            text.color = button.interactable ? NormalColor : DisabledColor;
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (text == null) return;
            text.color = button.interactable ? HighlightedColor : DisabledColor;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (text == null) return;
            text.color = button.interactable ? NormalColor : DisabledColor;
        }

    }
}
