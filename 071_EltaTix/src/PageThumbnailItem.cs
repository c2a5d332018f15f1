/*
 * Shows one page of the current file as a selectable thumbnail. SetData binds the item to a
 * zero-based page index and labels it one-based. When the page's IsShow is false it shows a
 * hidden-page icon and mask, and it asks SnapshotHelper for an immediate snapshot; SetThumb lets
 * other code put a texture into the image. Selecting the toggle raises onCheckToggle with this
 * item and closes the page animation play dialog. When the current page animation becomes null,
 * the toggle is re-synced to the file's current page index without raising that event.
 */
using PriviZo.PPTPage;
using GalroRo;
using SylaTec;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix {
    internal class PageThumbnailItem : MonoBehaviour {
        public class ToggleCheckEvent : UnityEvent<PageThumbnailItem> { }

        private Transform _iconFrame = null;
        private RawImage _imgThumb = null;
        private Text _txtIndex = null;

        private Toggle _toggle;
        /// <summary>
        /// -1 means not bound. SetData compares against this value so it can skip rebinding the
        /// same index.
        /// </summary>
        private int _itemIndex = -1;

        private GameObject _hideIcon;
        private GameObject _pageMask;
        public int Index { get { return _itemIndex; } }

        private ToggleCheckEvent _onCheckToggle = new ToggleCheckEvent();

        public ToggleCheckEvent onCheckToggle {
            get {
                return _onCheckToggle;
            }
            set {
                _onCheckToggle = value;
            }
        }

        /// <summary>
        /// The prefab must contain these child paths. A missing Thumb, IndexBg/Index,
        /// IndexBg/HideImg or pageMask child makes the chained call throw. A missing Icon or Toggle
        /// is tolerated by the null-conditional uses later on.
        /// </summary>
        private void Awake() {
            _iconFrame = transform.Find("Icon");
            _imgThumb = transform.Find("Thumb").GetComponent<RawImage>();
            _txtIndex = transform.Find("IndexBg/Index").GetComponent<Text>();
            _hideIcon = transform.Find("IndexBg/HideImg").gameObject;
            _pageMask = transform.Find("pageMask").gameObject;
            _toggle = GetComponentInChildren<Toggle>();
            _toggle?.onValueChanged.AddListener(OnToggleValueChange);
        }

        private void OnEnable() {
            // Subscribed in OnEnable and removed in OnDisable, so a re-enabled item still hears
            // animation changes.
            PageAnimationManager.Instance.OnCurrentPageAnimationChanged += Instance_OnCurrentPageAnimationChanged;
        }

        /// <summary>
        /// Resetting the index to -1 matters for re-use. Without it, re-enabling the item and
        /// calling SetData with the same index would hit the early return and leave the cleared
        /// texture empty.
        /// </summary>
        private void OnDisable() {
            _imgThumb.texture = null;
            _itemIndex = -1;

            PageAnimationManager.Instance.OnCurrentPageAnimationChanged -= Instance_OnCurrentPageAnimationChanged;
        }

        /// <summary>
        /// 设置渲染数据
        /// </summary>
        /// <param name="index"></param>
        public void SetData(int index) {
            // A repeated call with the same index returns here, so the label, hidden state and
            // snapshot are not redone.
            if (_itemIndex == index)
                return;

            _itemIndex = index;

            // The label is one-based, so index 0 shows "1".
            _txtIndex.text = (index + 1).ToString();

            RefreshHidePageState(index);

            RefreshThumb();
        }

        /// <summary>
        /// 刷新缩略图隐藏页面状态
        /// </summary>
        /// <param name="index"></param>
        private void RefreshHidePageState(int index) {
            // Both visuals receive !IsShow, so they are active exactly when the page is hidden. If
            // the page is null, they keep their previous state.
            var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, index);
            if (page != null) {
                SetHidePageIcon(!page.IsShow);
                SetHidePageMask(!page.IsShow);
            }
        }

        /// <summary>
        /// 设置隐藏图标 
        /// </summary>
        /// <param name="isShow"></param>
        private void SetHidePageIcon(bool isShow) {
            if (_hideIcon != null) {
                _hideIcon.SetActive(isShow);
            }

        }
        /// <summary>
        /// 设置隐藏光圈
        /// </summary>
        /// <param name="isShow"></param>
        private void SetHidePageMask(bool isShow) {
            if (_pageMask != null) {
                _pageMask.SetActive(isShow);
            }
        }

        /// <summary>
        /// 刷新缩略图, 采用立即截图的方式
        /// </summary>
        private void RefreshThumb() {
            PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _itemIndex);
            if(page != null)
                SnapshotHelper.SnapshotPageImmediately(page);
        }

        /// <summary>
        /// 设置缩略图
        /// </summary>
        /// <param name="texture"></param>
        public void SetThumb(Texture texture) {
            _imgThumb.texture = texture;
        }

        /// <summary>
        /// 选中
        /// </summary>
        /// <param name="isOn"></param>
        public void Toggle(bool isOn) {
            // A Toggle raises onValueChanged only when isOn actually changes. This call therefore
            // reaches OnToggleValueChange and, for true, onCheckToggle.
            _toggle.isOn = isOn;
        }

        /// <summary>
        /// 选中状态切换
        /// </summary>
        /// <param name="value"></param>
        private void OnToggleValueChange(bool value) {
            // The icon frame is hidden while the item is selected and shown while it is not.
            _iconFrame?.gameObject.SetActive(!value);
            if (value) {
                onCheckToggle?.Invoke(this);
                //入场动画关闭
                UIManager.Instance.Close<DlgPageAniPlay>();
            }
        }

        private void Instance_OnCurrentPageAnimationChanged(object sender, EventArgs e) {
            if (PageAnimationManager.Instance.CurrentPageAnimation == null) {
                // The listener is removed around the assignment so that syncing selection with
                // CurrentPageIndex neither raises onCheckToggle nor closes the dialog. As a
                // result, _iconFrame is not updated on this path.
                _toggle?.onValueChanged.RemoveListener(OnToggleValueChange);
                _toggle.isOn = FileManager.Instance.CurrentFile.CurrentPageIndex == _itemIndex;
                _toggle?.onValueChanged.AddListener(OnToggleValueChange);
            }
        }

    }
}
