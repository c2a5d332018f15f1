/*
 * One swatch in a color list. Clicking its Button raises onClick with the swatch color, hovering
 * raises onPreview, and leaving raises onCancelPreview unless the item was clicked after the
 * pointer entered. HighLightItem shows selectMask when a given color matches this swatch in red,
 * green and blue, with alpha ignored.
 */
using DlgColorEdit = EltaTix.DlgColorEdit;

namespace EltaTix
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UIListColorItem : MonoBehaviour
    {
        private DlgColorEdit.ClickAction m_onClick = new DlgColorEdit.ClickAction();
        private DlgColorEdit.ClickAction _onPreview = new DlgColorEdit.ClickAction();
        private DlgColorEdit.ClickAction _onCancelPreview = new DlgColorEdit.ClickAction();
        public DlgColorEdit.ClickAction onClick
        {
            set { this.m_onClick = value; }
            get { return this.m_onClick; }
        }

        public DlgColorEdit.ClickAction onPreview
        {
            set { this._onPreview = value; }
            get { return this._onPreview; }
        }

        public DlgColorEdit.ClickAction onCancelPreview
        {
            set { this._onCancelPreview = value; }
            get { return this._onCancelPreview; }
        }

        public Color color;

        public Image selectMask;
        /// <summary>
        /// Set on click and cleared on enter, so a hover that ends in a click keeps the clicked
        /// color instead of cancelling its preview.
        /// </summary>
        private bool _isClick = true;

        void Start()
        {
            // Needs a Button on the same object; the listeners are added once, in Start.
            Button button = this.GetComponent<Button>();
            button.onClick.AddListener(OnItemClick);
            PointerEnterEventListener.Get(gameObject).AddListener(OnEnterItem);
            PointerExitEventListener.Get(gameObject).AddListener(OnExitItem);
        }

        private void OnItemClick()
        {
            if (this.m_onClick != null)
            {
                _isClick = true;
                onClick.Invoke(color);
            }
        }

        private void OnEnterItem(PointerEventData data)
        {
            // Entering again after a click resets the flag, so leaving without clicking cancels
            // the preview again.
            _isClick = false;
            if (this._onPreview != null)
            {
                this._onPreview.Invoke(color);
            }
        }

        private void OnExitItem(PointerEventData data)
        {
            if (_isClick == false && this._onCancelPreview != null)
            {
                this._onCancelPreview.Invoke(color);
            }
        }

        public void HighLightItem(Color color)
        {
            if (selectMask != null)
            {
                // Mathf.Approximately allows for float rounding, so a color that went through
                // editing still matches; alpha is not compared.
                selectMask.gameObject.SetActive(
                    Mathf.Approximately(color.r, this.color.r) &&
                    Mathf.Approximately(color.g, this.color.g) &&
                    Mathf.Approximately(color.b, this.color.b));
            }
        }

        public void HideHigheLight()
        {
            if (selectMask != null)
            {
                selectMask.gameObject.SetActive(false);
            }
        }
    }
}
