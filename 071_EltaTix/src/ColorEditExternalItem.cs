/*
 * Drives one button in a colour-editing list. SetData takes a ColorItemResources and fills the
 * label, icon, arrow and button state from it. The pointer and click handlers then report the
 * item's transform and that same resource through three UnityEvents. SetData must run before any
 * pointer event, because the handlers read _res. Hover events fire only when the resource is
 * interactable.
 */
using MultiLanguage;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using SylaTec;

namespace EltaTix
{
    public class ColorEditExternalItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        //提示文字
        private Text _txtTip;
        //图片显示
        private Image _icon;
        private Transform _expandTipTran;
        private Button _btn;
        private ColorItemResources _res;
        public class MouseEvent : UnityEvent<Transform, ColorItemResources> { }
        public class MouseEnterEvent : UnityEvent<Transform, ColorItemResources, Vector2> { }

        private MouseEnterEvent _onMouseEnter = new MouseEnterEvent();
        private MouseEvent _onMouseExit = new MouseEvent();
        private MouseEvent _onMouseClick = new MouseEvent();

        public MouseEnterEvent onMouseEnter { get { return _onMouseEnter; } set { _onMouseEnter = value; } }
        public MouseEvent onMouseExit { get { return _onMouseExit; } set { _onMouseExit = value; } }
        public MouseEvent onMouseClick { get { return _onMouseClick; } set { _onMouseClick = value; } }

        /// <summary>
        /// The children are looked up by name, and the Button must sit on this same object;
        /// OnBtnMouseClick is wired once here.
        /// </summary>
        private void Awake()
        {
            _txtTip = transform.FindDeepChildComponent<Text>("Text");
            _icon = transform.FindDeepChildComponent<Image>("Icon");
            _expandTipTran = transform.Find("arrow");

            _btn = GetComponent<Button>();
            _btn.onClick.AddListener(OnBtnMouseClick);
        }    

        public void SetData(ColorItemResources res)
        {
            _res = res;
            string text = string.Empty;
            // The localised string for MultiLanguageKey is preferred, and a missing or empty
            // translation falls back to the resource's raw content text.
            if (MultiLanguageManager.Instance.TryGetStringByID(res.MultiLanguageKey, out text) && !string.IsNullOrEmpty(text))
            {
                _txtTip.text = text;
            }
            else
            {
                _txtTip.text = res.content;
            }
            _expandTipTran.gameObject.SetActive(res.haveExtendPanel);
            if (res.interactable)
            {
                _btn.interactable = true;
                _icon.sprite = res.normalIcon;
            }
            else
            {
                _btn.interactable = false;
                _icon.sprite = res.disableIcon;
            }
            // An optional MultiSelectBehaviour is asked to refresh, so its selection visuals are
            // recomputed after the interactable flag and sprite change.
            MultiSelectBehaviour multiSelect = GetComponent<MultiSelectBehaviour>();
            if (multiSelect != null)
            {
                multiSelect.RefreshSelectionState();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            //鼠标进入时如果为非禁用状态则显示，禁用状态下不显示任何tip提示...
            if (_res.interactable)
            {
                // The screen point passed to listeners is corner 2 of GetWorldCorners. Unity
                // orders the corners bottom-left, top-left, top-right, bottom-right, so this is
                // the item's top-right corner projected through the UI camera.
                Vector3[] worldCorners = new Vector3[4];
                (this.transform as RectTransform).GetWorldCorners(worldCorners);
                var screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, worldCorners[2]);
                onMouseEnter.Invoke(this.transform, _res, screenPoint);
            }

        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_res.interactable)
            {
                onMouseExit.Invoke(this.transform, _res);
            }
        }

        private void OnBtnMouseClick()
        {
            onMouseClick.Invoke(this.transform, _res);
        }
    }
}
