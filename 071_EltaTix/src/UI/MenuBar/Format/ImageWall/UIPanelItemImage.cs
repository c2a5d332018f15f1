/*
 * Hosts the image wall item row and its add button. It fixes its own size, keeps the add button
 * after the items, hides it once the manager holds 20 images, and forwards add clicks to a
 * listener. While the linked UIDivItemImage is open, a left, right or middle mouse press outside
 * this panel closes its zone. Init registers those three listeners and OnDestroy removes the same
 * three.
 */
using _3DPPT_IMAGE;
using PriviZo.InputEvent;
using EltaTix.CursorSystem;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    /// <summary>
    /// 图片墙图片显示区
    /// </summary>
    class UIPanelItemImage : MonoBehaviour
    {
        /// <summary>
        /// 每个图片item宽度 80
        /// </summary>
        const float WIDTH_ITEM_IMAGE = 80;

        /// <summary>
        /// 添加按钮宽度 80
        /// </summary>
        const float WIDTH_BTN_ADD = 80;

        /// <summary>
        /// 所占高度
        /// </summary>
        const float HEIGHT_SELF = 50;
        [HideInInspector]
        public Button _btnAddImage;
        [HideInInspector]
        public Text _btnAddText;
        public UnityAction onBtnAddImageClickEvent = null;
        public UnityAction onRefreshEvent = null;
        [HideInInspector]
        public UIDivItemImage uIDivItemImage = null;
        [HideInInspector]
        public PhotoWallBar _photoWallBar;
        public float width = 0f;

        public static UIPanelItemImage AddComponentIn(Transform target, PhotoWallBar photoWallBar)
        {
            UIPanelItemImage uIPanelItemImage = ExtensionMethod.AddComponent<UIPanelItemImage>(target);
            uIPanelItemImage._photoWallBar = photoWallBar;
            uIPanelItemImage.Init();
            return uIPanelItemImage;
        }

        public void Init()
        {
            _btnAddImage = transform.Find("GroupItemImage/BtnAddImage").GetComponent<Button>();
            _btnAddText = transform.Find("GroupItemImage/BtnAddImage/Text")
                .GetComponent<Text>();
            _btnAddImage.onClick.AddListener(OnBtnAddImageClick);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, OnMouseEvent);
            RefreshSelf();
        }
        private void OnDestroy()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, OnMouseEvent);
        }

        /// <summary>
        /// 刷新自身
        /// </summary>
        public void RefreshSelf()
        {
            // The width is fixed at 406 whatever the item count, and onRefreshEvent fires only
            // after the new size is applied, so listeners read it.
            width = 406;
            RectTransform rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(width, HEIGHT_SELF);
            // Moving the button to the last sibling keeps it after every item in layout order, and
            // it is hidden only when the count is exactly 20.
            _btnAddImage.transform.SetAsLastSibling();
            _btnAddImage.gameObject.SetActive(UIItemImageManager.Instance.count != 20);
            if (onRefreshEvent != null)
            {
                onRefreshEvent();
            }
        }
        void OnBtnAddImageClick()
        {
            if (onBtnAddImageClickEvent != null)
            {
                onBtnAddImageClickEvent();
                // The button is sent to the end again after the listener runs, because items the
                // listener adds would otherwise be placed after it. Without a listener the click
                // does nothing.
                _btnAddImage.transform.SetAsLastSibling();
            }
        }

        void OnMouseEvent(MouseManager.ResonseInfo temp)
        {
            // Ignored until uIDivItemImage is assigned and open. A press on no object, or on one
            // outside this transform's hierarchy, closes the zone, while presses on this panel or
            // its descendants keep it open.
            if (uIDivItemImage == null || !uIDivItemImage.isopen)
                return;
            bool flag = false;
            if (temp.objTarget == null)
            {
                flag = true;
            }
            else
            {
                flag = !temp.objTarget.transform.IsChildOf(transform);
            }
            if (flag)
            {
                uIDivItemImage.ShowPanelZone(false);
            }
        }
    }
}
