/*
 * Base for shape list items. It stores its data, adds a hover tooltip, turns pointer hover into
 * preview and cancel-preview callbacks, and turns button clicks into an OnClick UnityEvent
 * carrying the data. _isPreview links these so that each hover preview is cancelled at most once,
 * whether the pointer leaves or the item is clicked. Selection shows the button image in its
 * pressed look, and subclasses may override both marking methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NSVGImporter.Data;


namespace EltaTix
{
    class UIShapeItemBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public ShapeItemDataBase itemData;

        public ClickItemEvent OnClick
        {
            get
            {
                return _onClick;
            }
            set
            {
                _onClick = value;
            }
        }

        private ClickItemEvent _onClick = new ClickItemEvent();


        /// <summary>
        /// onPreview and onCancelPreview hold plain delegates, so assigning through the property
        /// replaces the previous handler, unlike OnClick, which can hold several listeners.
        /// </summary>
        private UnityEngine.Events.UnityAction<ShapeItemDataBase> _onPreview;
        public UnityEngine.Events.UnityAction<ShapeItemDataBase> onPreview
        {
            get { return _onPreview; }
            set { _onPreview = value; }
        }

        private UnityEngine.Events.UnityAction<ShapeItemDataBase> _onCancelPreview;
        public UnityEngine.Events.UnityAction<ShapeItemDataBase> onCancelPreview
        {
            get { return _onCancelPreview; }
            set { _onCancelPreview = value; }
        }

        public Button _btn;
        //选项图片
        public Image ShapeImage;

        protected bool _isPreview = false;

        protected bool _isMarked = false;

        private RectTransform _curRectTrans;

        #region Init
        public virtual void Init(ShapeItemDataBase data)
        {
            itemData = data;
            // GetComponentInChildren also searches this object itself, so the button may sit on
            // the item or below it.
            _btn = GetComponentInChildren<Button>();
            if (_btn != null)
            {
                _btn.onClick.AddListener(OnClickItem);
            }

            transform.localScale = Vector3.one;

            _curRectTrans = GetComponent<RectTransform>();

            _isPreview = false;

            // The tooltip uses languagekey when it is set, otherwise the plain description.
            MouseHoverTip.AddMouseHoverTip(gameObject, string.IsNullOrEmpty(itemData.languagekey) ? itemData.description : itemData.languagekey, TextAnchor.MiddleLeft, true);
        }
        #endregion
        #region Pointer
        /// <summary>
        /// Callback invoked when the pointer stops hovering over the Selectable.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Cancels only while a preview is active, so leaving the item after a click, which
            // already cancelled the preview, does not cancel it twice.
            if (_isPreview && _onCancelPreview != null)
            {
                _onCancelPreview(itemData);
            }
            _isPreview = false;
        }

        /// <summary>
        /// Callback invoked when the pointer starts hovering over the Selectable.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _isPreview = true;
            if (_onPreview != null)
            {
                _onPreview(itemData);
            }
        }

        private void OnClickItem()
        {
            if (itemData != null)
            {
                // The preview is cancelled before OnClick is raised, so click listeners run with
                // no preview pending.
                if (_isPreview)
                {
                    if (_onCancelPreview != null)
                    {
                        _onCancelPreview(itemData);
                    }
                    _isPreview = false;
                }
                OnClick.Invoke(itemData);
            }
        }

        public virtual void MarkItemSelected()
        {
            _isMarked = true;

            //变色问题 严重
            if (_btn.transition == Selectable.Transition.SpriteSwap)
            {
                _btn.image.overrideSprite = _btn.spriteState.pressedSprite;
            }
            else
            {
                _btn.image.color = _btn.colors.pressedColor;
            }

        }

        public virtual void SetItemNormal()
        {
            // Reverts only if the item was marked. _isMarked stays true here, so a later call
            // reverts again.
            if (_isMarked)
            {
                if (_btn.transition == Selectable.Transition.SpriteSwap)
                {
                    _btn.image.overrideSprite = null;
                }
                else
                {
                    _btn.image.color = _btn.colors.normalColor;
                }
            }

        }
        #endregion

        public class ClickItemEvent : UnityEngine.Events.UnityEvent<ShapeItemDataBase> { }
    }
}
