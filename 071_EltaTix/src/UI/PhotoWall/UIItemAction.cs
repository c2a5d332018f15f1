/*
 * Drives one dropdown setting row of the photo wall panel, where the button opens a UIPanelDown.
 * Choosing an entry stores its index, reports the row's UIItemActionType and that index to
 * onPointerClickEvent, then updates the label. RefreshPanel and ReshTog let the owner set the
 * label and the checked entry from outside without raising the event.
 */
using EltaTix.UI.MenuBar.Format.ImageWall;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.UI.PhotoWall
{
    class UIItemAction : MonoBehaviour
    {
        /// <summary>
        /// 当前行为类型
        /// </summary>
        private UIItemActionType _uIItemActionType;
        /// <summary>
        /// 现在被选择的ToggleId
        /// </summary>
        private int _idToggleSelected;
        /// <summary>
        /// 文本当前行为
        /// </summary>
        private Text _textCurrentAction;
        /// <summary>
        /// 本项按钮
        /// </summary>
        private Button _button;
        /// <summary>
        /// 下拉面板
        /// </summary>
        private UIPanelDown _panelDown;
        /// <summary>
        /// 指针点击事件
        /// </summary>
        public UnityAction<UIItemActionType, int> onPointerClickEvent = null;
        MultiSelectBehaviour[] _multiSelectBehaviours = null;
        public static UIItemAction AddComponentIn(Transform target, UIItemActionType uIItemActionType)
        {
            UIItemAction uIItemAction = ExtensionMethod.AddComponent<UIItemAction>(target);
            uIItemAction.Init(uIItemActionType);
            return uIItemAction;
        }

        void Init(UIItemActionType uIItemActionType)
        {
            this._uIItemActionType = uIItemActionType;
            this._idToggleSelected = 0;
            _textCurrentAction = transform.FindDeepChildComponent<Text>("TextCurrentAction");
            _button = GetComponent<Button>();
            // The down panel is created with index 0 as its initial selection, matching
            // _idToggleSelected.
            _panelDown = UIPanelDown.AddComponentIn(transform.FindDeepChild("PanelDown"), _idToggleSelected);
            _multiSelectBehaviours = GetComponents<MultiSelectBehaviour>();
            _panelDown.onPointerClickEvent += OnDownPanelPointerClick;
            _button.onClick.AddListener(OnBtnClick);
        }
        void OnBtnClick()
        {
            _panelDown.gameObject.SetActive(true);
        }
        void OnDownPanelPointerClick(int idToggleSelected)
        {
            this._idToggleSelected = idToggleSelected;

            // The listener is notified before the label changes.
            if (onPointerClickEvent != null)
            {
                onPointerClickEvent(_uIItemActionType, idToggleSelected);
            }
            RefreshPanel(idToggleSelected);

        }
        public void RefreshPanel(int _id)
        {
            // Maps the row type and index to a label. For ItemImageShowType, 0 means
            // original-image display and 1 adaptive display; for PhotoWallPlayMode, 0 means manual
            // and 1 automatic play. Any other index or type leaves the text unchanged.
            switch (_uIItemActionType)
            {
                case UIItemActionType.ItemImageShowType:
                    switch (_id)
                    {
                        case 0:
                            _textCurrentAction.text = "原图显示";
                            break;
                        case 1:
                            _textCurrentAction.text = "自适应显示";
                            break;
                    }
                    break;
                case UIItemActionType.PhotoWallPlayMode:
                    switch (_id)
                    {
                        case 0:
                            _textCurrentAction.text = "手动播放";
                            break;
                        case 1:
                            _textCurrentAction.text = "自动播放";
                            break;
                    }
                    break;
            }
        }
        public void ReshTog(int _id)
        {
            // Turns on only the toggle at _id and turns off all others, so an index outside the
            // list turns every toggle off. The label is untouched; RefreshPanel has to be called
            // separately for that.
            for (int i = 0; i < _panelDown._uiItemToggles.Count; i++)
            {
                if (i == _id)
                {
                    _panelDown._uiItemToggles[i].Turn(true);
                }
                else
                {
                    _panelDown._uiItemToggles[i].Turn(false);
                }
            }
        }
    }
}
