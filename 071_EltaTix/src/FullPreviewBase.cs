/*
 * Base dialog for full-size previews of a list of items, with a scrollable strip of numbered
 * thumbnails below. OnEnter wires buttons and download-manager events, and OnExit unhooks them; a
 * caller then sets ShowPageSelector and passes items to SetItemEntities. Selection flows through
 * thumbnail toggles: prev/next buttons and clicks turn a toggle on, and its listener calls
 * OnSelectItem, which updates the arrow states and scrolls the strip. Subclasses override
 * OnSelectItem and the download hooks, and set insertState to show a progress, success or failure
 * overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class FullPreviewBase : DlgModelBase
    {
        /// <summary>
        /// One preview entry; a thumbnail toggle finds its index by looking this object up by
        /// reference in the item list.
        /// </summary>
        public class ItemEntity
        {
            public string identifier;
            public string thumImgUrl;
            public string previewImgUrl;
            public Transform trRef;
        }

        public enum PreviewInsertState
        {
            Hide,
            DownLoad,
            InsertFalse,
            InsertComplet,
        }

        /// <summary>
        /// Invoked after the close button has asked UIManager to close this dialog.
        /// </summary>
        public Action CloseCallback;

        [TransformBind("TitlePanel/BtnClose")]
        protected Button _closeBtn;
        [TransformBind("Content/PreviewPanel/ViewContent")]
        protected Image _viewContent;
        [TransformBind("ThumListPanel")]
        protected Transform _thumListPanel;
        [TransformBind("ThumListPanel/Scroll View")]
        protected ScrollRect _scrollRect;
        [TransformBind("ThumListPanel/Scroll View/Viewport/Content")]
        protected RectTransform _thumListTr;
        [TransformBind("ThumListPanel/Scroll View/Viewport/Content")]
        protected ToggleGroup _toggleGroup;
        [TransformBind("Content/PreviewPanel/PrevBtn")]
        protected Button _prevBtn;
        [TransformBind("Content/PreviewPanel/NextBtn")]
        protected Button _nextBtn;
        [TransformBind("ThumListPanel/MoveLeftBtn")]
        protected Button _moveLeftBtn;
        [TransformBind("ThumListPanel/MoveRightBtn")]
        protected Button _moveRightBtn;
        [TransformBind("Content/PreviewPanel/InsertMask/Model")]
        protected RectTransform _modelTr;
        [TransformBind("Content/PreviewPanel/InsertMask/Progress")]
        protected Image _progressIcon;
        [TransformBind("Content/PreviewPanel/InsertMask/ProgressTips")]
        protected Text _progressTips;
        [TransformBind("Content/PreviewPanel/InsertMask/Success")]
        protected Image _succIcon;
        [TransformBind("Content/PreviewPanel/InsertMask/SuccessTxt")]
        protected Text _succTxt;
        [TransformBind("Content/PreviewPanel/InsertMask/Fialed")]
        protected Image _fialedIcon;
        [TransformBind("Content/PreviewPanel/InsertMask/FialedTxt")]
        protected Text _fialedTxt;

        private GameObject _thumImgAsset;

        protected List<ItemEntity> _items;
        protected int _selectedIndex;

        /// <summary>
        /// Backing state for the insert overlay; Update reads it to spin the progress icon.
        /// </summary>
        private PreviewInsertState _insertState = PreviewInsertState.Hide;

        protected PreviewInsertState insertState
        {
            get { return _insertState; }
            // Each assignment cancels a pending auto-hide, hides every overlay element, and then
            // shows only those belonging to the new state; Hide leaves everything hidden.
            set
            {
                _insertState = value;
                if (hideInsertCoroutine != null)
                {
                    StopCoroutine(hideInsertCoroutine);
                    hideInsertCoroutine = null;
                }

                _modelTr.gameObject.SetActive(false);
                _succIcon.gameObject.SetActive(false);
                _succTxt.gameObject.SetActive(false);
                _fialedIcon.gameObject.SetActive(false);
                _fialedTxt.gameObject.SetActive(false);
                _progressIcon.gameObject.SetActive(false);
                _progressTips.gameObject.SetActive(false);

                switch (_insertState)
                {
                    case PreviewInsertState.DownLoad:
                    {
                        _modelTr.gameObject.SetActive(true);
                        _progressIcon.gameObject.SetActive(true);
                        _progressTips.gameObject.SetActive(true);
                    }
                        break;
                    case PreviewInsertState.InsertComplet:
                    {
                        _modelTr.gameObject.SetActive(true);
                        _succIcon.gameObject.SetActive(true);
                        _succTxt.gameObject.SetActive(true);
                        // Success and failure overlays hide themselves after one second unless
                        // another state is assigned first.
                        hideInsertCoroutine = StartCoroutine(WaitForHideInsert());
                    }
                        break;

                    case PreviewInsertState.InsertFalse:
                    {
                        _modelTr.gameObject.SetActive(true);
                        _fialedIcon.gameObject.SetActive(true);
                        _fialedTxt.gameObject.SetActive(true);
                        hideInsertCoroutine = StartCoroutine(WaitForHideInsert());
                    }
                        break;
                }
            }
        }

        private Coroutine hideInsertCoroutine = null;
        /// <summary>
        /// Must be true before SetItemEntities runs, otherwise no thumbnails are built.
        /// </summary>
        private bool showPageSelector = false;

        protected Vector2 viewContentRect = new Vector2(804, 438);


        protected override void OnEnter()
        {
            base.OnEnter();

            // The TransformBind fields are used from here on, so this call has to come before any
            // of them.
            this.AutoSetField(transform);

            _thumImgAsset = RCUtil.LoadAsset<GameObject>("PreviewThumItem.prefab");

            _closeBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.Close(this);
                CloseCallback?.Invoke();
            });

            _prevBtn.onClick.AddListener(OnPrevBtnClick);
            _nextBtn.onClick.AddListener(OnNextBtnClick);

            // Positive steps move the content right to reveal earlier thumbnails, so the left
            // button adds 700.
            _moveLeftBtn.onClick.AddListener(() => { ScrollWith(700); });

            _moveRightBtn.onClick.AddListener(() => { ScrollWith(-700); });

            // Subscribed here and removed in OnExit; the handlers are virtual and empty so that
            // subclasses can fill them.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);

            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }

        public bool ShowPageSelector
        {
            set
            {
                showPageSelector = value;
                _thumListPanel.gameObject.SetActive(value);
                _prevBtn.gameObject.SetActive(value);
                _nextBtn.gameObject.SetActive(value);
            }
        }

        public void SetContentBgColor(Color value)
        {
            _viewContent.color = value;
        }

        protected override void OnExit()
        {
            base.OnExit();

            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);

            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
        }

        /// <summary>
        /// Thumbnails are built, one per item, only when the page selector is shown; otherwise the
        /// items and index are just stored.
        /// </summary>
        public void SetItemEntities(List<ItemEntity> items, int selectedIndex = 0)
        {
            _items = items;
            _selectedIndex = selectedIndex;
            if (showPageSelector)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    GameObject obj = Instantiate(_thumImgAsset);
                    obj.transform.SetParent(_thumListTr, false);
                    var thumItem = obj.AddComponent<PreviewThumItem>();
                    thumItem.indexText.text = (i + 1).ToString();
                    var itemEntity = _items[i];

                    // Textures arrive through a callback, so a thumbnail can appear blank until
                    // its image has loaded.
                    ResourcesCenterDataMgr.Instance.LoadThumbnail(itemEntity.thumImgUrl, t2d => { thumItem.SetTexture(t2d); });
                    thumItem.toggle.group = _toggleGroup;
                    thumItem.toggle.onValueChanged.AddListener(x =>
                    {
                        if (x)
                        {
                            // Looks the index up at click time instead of capturing i; if the same
                            // entity is listed twice, IndexOf returns its first position.
                            int index = _items.IndexOf(itemEntity);
                            OnSelectItem(index);
                        }
                    });
                    // Set after the listener is attached, so the initially selected thumbnail
                    // fires it and runs OnSelectItem; an out-of-range selectedIndex selects
                    // nothing.
                    thumItem.toggle.isOn = (i == selectedIndex);
                }

                // Waits a frame so the layout has sized the content before the arrow states are
                // computed.
                StartCoroutine(WaitForRefreshBtn());
            }
        }

        private void ScrollWith(float step)
        {
            var padding = _thumListTr.GetComponent<HorizontalLayoutGroup>();
            var anchor = _thumListTr.anchoredPosition;

            // Keeps the strip between its right end and 0. Example: content 1500 wide with right
            // padding 10 gives a minimum of 766 + 10 - 1500 = -724, so a step of -700 from -500
            // stops at -724.
            float newPosx = Mathf.Clamp(anchor.x + step, 766f + padding.padding.right - _thumListTr.sizeDelta.x, 0f);
            _thumListTr.anchoredPosition = new Vector2(newPosx, anchor.y);
        }

        private void OnPrevBtnClick()
        {
            if (_selectedIndex > 0)
            {
                // The index changes first, then the child toggle at that position turns on and its
                // listener calls OnSelectItem, so children must be in the same order as _items.
                _thumListTr.GetChild(--_selectedIndex).GetComponent<Toggle>().isOn = true;
            }
        }

        private void OnNextBtnClick()
        {
            if (_selectedIndex < _items.Count - 1)
            {
                _thumListTr.GetChild(++_selectedIndex).GetComponent<Toggle>().isOn = true;
            }
        }

        protected virtual void OnSelectItem(int index)
        {
            // Both arrows start disabled and are enabled by position: with 5 items, index 0
            // enables only Next and index 4 only Prev. An empty list leaves both off.
            _prevBtn.interactable = false;
            _nextBtn.interactable = false;
            if (_items.Count > 0)
            {
                if (index > 0)
                {
                    _prevBtn.interactable = true;
                }

                if (index < _items.Count - 1)
                {
                    _nextBtn.interactable = true;
                }
            }

            _selectedIndex = index;
            ScrollToItem(index);
        }

        protected virtual void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
        }

        protected virtual void OnItemStatusChanged(DownloadObjectItem newItem)
        {
        }

        private void ScrollToItem(int index)
        {
            var padding = _thumListTr.GetComponent<HorizontalLayoutGroup>();
            var anchor = _thumListTr.anchoredPosition;

            // Thumbnails are treated as 112 wide, so targetPts is the item's centre. Example: left
            // padding 10, spacing 8 and index 3 give 10 + 120 * 3 + 56 = 426.
            var targetPts = padding.padding.left + (112 + padding.spacing) * index + 56;
            var posX1 = -targetPts + 56 + padding.spacing;
            var posX2 = Math.Min(-targetPts - 56 - padding.spacing + 776, 0);
            // The current offset is kept if the item is already in view, otherwise it is clamped
            // just enough to reveal it. Continuing the example, the range is [-362, 0], so an
            // offset of -500 becomes -362.
            _thumListTr.anchoredPosition = new Vector2(Mathf.Clamp(anchor.x, posX1, posX2), anchor.y);
        }

        public void OnScrollValueChanged()
        {
            // Content no wider than the viewport cannot scroll, so both arrows go off; the 0.001
            // and 0.999 tolerances treat positions close to either end as that end.
            if (_scrollRect.content.sizeDelta.x <= _scrollRect.viewport.rect.size.x)
            {
                _moveRightBtn.interactable = false;
                _moveLeftBtn.interactable = false;
            }
            else if (_scrollRect.horizontalNormalizedPosition <= 0.001)
            {
                // At the left end, only the right arrow, which scrolls toward later thumbnails,
                // stays usable.
                _moveRightBtn.interactable = true;
                _moveLeftBtn.interactable = false;
            }
            else if (_scrollRect.horizontalNormalizedPosition >= 0.999)
            {
                _moveRightBtn.interactable = false;
                _moveLeftBtn.interactable = true;
            }
            else
            {
                _moveRightBtn.interactable = true;
                _moveLeftBtn.interactable = true;
            }
        }

        /// <summary>
        /// Adapter matching the ScrollRect.onValueChanged signature; the normalized position it
        /// passes is ignored.
        /// </summary>
        public void OnScrollValueChanged(Vector2 vector)
        {
            OnScrollValueChanged();
        }

        /// <summary>
        /// Divides by 1024 with integer division at each unit, so results are truncated: 500 gives
        /// 500B, 1536 gives 1KB and 5,000,000 gives 4MB.
        /// </summary>
        protected string FileSizeToString(long length)
        {
            long size = length / 1024;
            if (size < 1)
            {
                return length + "B";
            }

            length = size;
            size = (length) / 1024;
            if (size < 1)
            {
                return length + "KB";
            }

            length = size;
            size = (length) / 1024;
            if (size < 1)
            {
                return length + "MB";
            }

            length = size;
            size = (length) / 1024;
            if (size < 1)
            {
                return length + "GB";
            }

            // Anything of 1024 GB or more is reported in whole TB.
            return size + "TB";
        }

        private IEnumerator WaitForHideInsert()
        {
            // Hides the overlay but leaves _insertState unchanged, so Update keeps reading the old
            // state.
            yield return new WaitForSeconds(1f);
            _fialedIcon.gameObject.SetActive(false);
            _progressIcon.gameObject.SetActive(false);
            _progressTips.gameObject.SetActive(false);
            _succIcon.gameObject.SetActive(false);
            _succTxt.gameObject.SetActive(false);
            _fialedTxt.gameObject.SetActive(false);
            _modelTr.gameObject.SetActive(false);
            hideInsertCoroutine = null;
        }

        void Update()
        {
            if (_insertState == PreviewInsertState.DownLoad)
            {
                // Turns the icon 10 degrees every frame while downloading, so its speed follows
                // the frame rate.
                _progressIcon.transform.Rotate(Vector3.forward, -10);
            }
        }

        private IEnumerator WaitForRefreshBtn()
        {
            // Yielding 0 resumes on the next frame.
            yield return 0;
            OnScrollValueChanged();
        }
    }
}
