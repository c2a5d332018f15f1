/*
 * Forwards pointer enter, exit and click on a UI element, plus presses routed through
 * OnButtonClick, to optional callbacks set by the owner. It also ties an attached control panel to
 * this component's lifetime: disabling the item hides the panel and destroying the item destroys
 * it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
    public class UIAudioItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        private GameObject _controlPanel;

        public UnityAction onPointerExit;
        public UnityAction onPointEnter;
        public UnityAction onPointClick;

        public GameObject ControlPanel
        {
            get { return _controlPanel; }
            set { _controlPanel = value; }
        }

        private void OnEnable()
        {
            if (_controlPanel)
            {
            }
        }

        private void OnDisable()
        {
            if (_controlPanel)
            {
                // Hides the panel whenever the item is disabled, so it never stays visible for an
                // item that is gone.
                _controlPanel.SetActive(false);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointEnter != null) onPointEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null) onPointerExit();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointClick != null) onPointClick();
        }

        /// <summary>
        /// Lets a Button's onClick reuse the click callback, so a button press and a raw pointer
        /// click reach the same handler.
        /// </summary>
        public void OnButtonClick()
        {
            if (onPointClick != null) onPointClick();
        }

        private void OnDestroy()
        {
            // The panel is destroyed along with this item, so a panel object should belong to one
            // item only.
            if (_controlPanel != null)
                Destroy(_controlPanel);
        }
    }
}
