/*
 * Provides the base dialog for resource previews. OnEnter binds the TransformBind fields from the
 * prefab, loads the thumbnail prefab, wires the close, page and scroll buttons and subscribes to
 * the big-file download manager; OnExit removes the download and scroll listeners. SetItemEntities
 * or SetNewItemEntities build a strip of toggle thumbnails when ShowPageSelector was set true
 * beforehand. A toggle turning on leads to OnSelectItem, which updates the prev/next buttons and
 * scrolls the strip so the item is visible. The insertState property drives an overlay showing
 * progress, success or failure, and hides the last two after one second.
 */
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using SylaTec;
using PriviZo.Network.ContentManager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace EltaTix
{
    public class PreviewBase : DlgModelBase
    {
        /// <summary>
        /// Describes one previewable resource; identifier keys the thumbnail lookup, and category
        /// with identifier is passed to LoadFile to look for a local copy.
        /// </summary>
        public class ItemEntity
        {
            public DownloadStatus status = DownloadStatus.Wait;
            public string title;
            public string category;
            public string identifier;
            public string thumImgUrl;
            public string previewImgUrl;
            public Transform trRef;
        }

        /// <summary>
        /// Invoked after the close button has closed the dialog.
        /// </summary>
        public Action CloseCallback;

        [TransformBind("ResourcePreview")]
        protected RectTransform _previewRect;
        [TransformBind("ResourcePreview/Content")]
        protected Transform _contentPanel;
        [TransformBind("ResourcePreview/TitlePanel/BtnClose")]
        protected Button _closeBtn;
        [TransformBind("ResourcePreview/Content/PreviewPanel/ViewContent")]
        protected RawImage _viewContent;
        [TransformBind("ResourcePreview/ThumListPanel")]
        protected Transform _thumListPanel;
        [TransformBind("ResourcePreview/ThumListPanel/Scroll View")]
        protected ScrollRect _scrollRect;
        [TransformBind("ResourcePreview/ThumListPanel/Scroll View/Viewport/Content")]
        protected RectTransform _thumListTr;
        /// <summary>
        /// Same object as _thumListTr: the strip content carries both the layout and the toggle
        /// group that keeps at most one thumbnail on.
        /// </summary>
        [TransformBind("ResourcePreview/ThumListPanel/Scroll View/Viewport/Content")]
        protected ToggleGroup _toggleGroup;
        [TransformBind("ResourcePreview/Content/PreviewPanel/PrevBtn")]
        protected Button _prevBtn;
        [TransformBind("ResourcePreview/Content/PreviewPanel/PlayBtn")]
        protected Button _PlayBtn;
        [TransformBind("ResourcePreview/Content/PreviewPanel/NextBtn")]
        protected Button _nextBtn;
        [TransformBind("ResourcePreview/ThumListPanel/MoveLeftBtn")]
        protected Button _moveLeftBtn;
        [TransformBind("ResourcePreview/ThumListPanel/MoveRightBtn")]
        protected Button _moveRightBtn;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/Model")]
        protected RectTransform _modelTr;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/Progress")]
        protected Image _progressIcon;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/ProgressTips")]
        protected Text _progressTips;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/Success")]
        protected Image _succIcon;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/SuccessTxt")]
        protected Text _succTxt;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/Fialed")]
        protected Image _fialedIcon;
        [TransformBind("ResourcePreview/Content/PreviewPanel/InsertMask/FialedTxt")]
        protected Text _fialedTxt;
        [TransformBind("ResourcePreview/Content/PreviewPanel/Loading")]
        protected Transform _loading;
        [TransformBind("ResourcePreview/Content/PreviewPanel/Loading/Icon")]
        protected Image _loadingIcon;
        [TransformBind("ResourcePreview/Content/PreviewPanel/Loading/Text")]
        protected Text _loadingText;

        /// <summary>
        /// The same 804 by 438 size that AnimationPreview passes when opening its player.
        /// </summary>
        protected Vector2 viewContentRect = new Vector2(804, 438);

        public enum PreviewInsertState
        {
            Hide,
            DownLoad,
            InsertFalse,
            InsertComplet,
            DownLoaded,
        }

        /// <summary>
        /// Update reads this field directly; writing through insertState keeps the overlay in step
        /// with it.
        /// </summary>
        private PreviewInsertState _insertState = PreviewInsertState.Hide;

        protected PreviewInsertState insertState
        {
            get {  return _insertState; }
            // Each assignment first cancels a pending auto-hide and hides every overlay element,
            // then shows only the set for the new value, so Hide and DownLoaded leave all of it
            // hidden. Assigning the same success or failure value again restarts the one-second
            // timer.
            set {
                _insertState = value;
                if (hideInsertCoroutine != null)
                {
                    StopCoroutine(hideInsertCoroutine);
                    hideInsertCoroutine = null;
                }
                _modelTr?.gameObject.SetActive(false);
                _succIcon?.gameObject.SetActive(false);
                _succTxt?.gameObject.SetActive(false);
                _fialedIcon?.gameObject.SetActive(false);
                _fialedTxt?.gameObject.SetActive(false);
                _progressIcon?.gameObject.SetActive(false);
                _progressTips?.gameObject.SetActive(false);
                switch (_insertState)
                {
                    case PreviewInsertState.DownLoad:
                        _modelTr?.gameObject.SetActive(true);
                        _progressIcon?.gameObject.SetActive(true);
                        _progressTips?.gameObject.SetActive(true);
                        break;
                    case PreviewInsertState.DownLoaded:
                        _modelTr?.gameObject.SetActive(false);
                        _progressIcon?.gameObject.SetActive(false);
                        _progressTips?.gameObject.SetActive(false);
                        break;
                    case PreviewInsertState.InsertComplet:
                        _modelTr?.gameObject.SetActive(true);
                        _succIcon?.gameObject.SetActive(true);
                        _succTxt?.gameObject.SetActive(true);
                        // After one second WaitForHideInsert hides the overlay but leaves
                        // _insertState as InsertComplet.
                        hideInsertCoroutine = StartCoroutine(WaitForHideInsert());
                        break;
                    case PreviewInsertState.InsertFalse:
                        _modelTr?.gameObject.SetActive(true);
                        _fialedIcon?.gameObject.SetActive(true);
                        _fialedTxt?.gameObject.SetActive(true);
                        hideInsertCoroutine = StartCoroutine(WaitForHideInsert());
                        break;
                }
            }
        }
        /// <summary>
        /// Held so that a new state can stop a pending hide before that hide clears the new
        /// overlay.
        /// </summary>
        private Coroutine hideInsertCoroutine = null;

        private GameObject _thumImgAsset;
        protected List<ItemEntity> _items;
        protected int _selectedIndex;
        /// <summary>
        /// Filled only by SetNewItemEntities and keyed by item identifier, so SetDownloadFinishIcon
        /// finds nothing for thumbnails built by SetItemEntities.
        /// </summary>
        private Dictionary<string, PreviewThumItem> _thumItems = new Dictionary<string, PreviewThumItem>();

        /// <summary>
        /// Checked when thumbnails are built, so it has to be set before SetItemEntities or
        /// SetNewItemEntities.
        /// </summary>
        private bool showPageSelector = false;
        protected override void OnEnter()
        {
            base.OnEnter();
            // Binds every TransformBind field from the dialog's own hierarchy; the listener wiring
            // below and SetLanguage depend on it.
            this.AutoSetField(transform);
            // Cached here for the item setters to instantiate, so those setters need OnEnter to
            // have run.
            _thumImgAsset = RCUtil.LoadAsset<GameObject>("PreviewThumItem.prefab");
            _closeBtn?.onClick.AddListener(() =>
            {
                UIManager.Instance.Close(this);
                CloseCallback?.Invoke();
            });
            _prevBtn.onClick.AddListener(OnPrevBtnClick);
            _nextBtn.onClick.AddListener(OnNextBtnClick);
            _moveLeftBtn.onClick.AddListener(OnLeftScrollBtnClick);
            _moveRightBtn.onClick.AddListener(OnRightScrollBtnClick);
            // Removed again in OnExit; subclasses receive these events through the virtual
            // handlers below.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);
            _scrollRect?.onValueChanged.AddListener(OnScrollValueChanged);
            SetLanguage();
        }

        /// <summary>
        /// Write-only; besides storing the flag, it immediately hides or shows the strip and page
        /// buttons.
        /// </summary>
        public bool ShowPageSelector
        {
            set
            {
                showPageSelector = value;
                _thumListPanel?.gameObject.SetActive(value);
                _prevBtn?.gameObject.SetActive(value);
                _nextBtn?.gameObject.SetActive(value);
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
            // Uses the Unity object truth test, so a destroyed or unbound scroll rect is skipped.
            if (_scrollRect)
            {
                _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            }
        }

        protected override void SetLanguage()
        {
            if (_fialedTxt)
            {
                _fialedTxt.text = MultiLanguageDef.Ndr_InsertFail;
            }
            if (_succTxt)
            {
                _succTxt.text = MultiLanguageDef.Ndr_InsertSuccess;
            }
        }

        protected override void Start()
        {
            base.Start();
            AdaptScreenCenter();
        }

        private void OnRectTransformDimensionsChange()
        {
            AdaptScreenCenter();
        }

        /// <summary>
        /// Puts the panel's anchored position at the screen midpoint, with y negated to move
        /// downward. Integer division truncates, so a 1921 by 1081 screen gives (960, -540). Runs
        /// at Start and whenever this RectTransform changes size.
        /// </summary>
        private void AdaptScreenCenter()
        {
            if (_previewRect)
            {
                var halfW = Screen.width / 2;
                var halfH = Screen.height / 2;
                _previewRect.anchoredPosition = new Vector2(halfW, -halfH);
            }
        }

        /// <summary>
        /// Adds thumbnails without removing earlier ones or filling the identifier lookup;
        /// SetNewItemEntities is the variant that replaces them.
        /// </summary>
        public void SetItemEntities(List<ItemEntity> items, int selectedIndex = 0)
        {
            _items = items;
            _selectedIndex = selectedIndex;

            if (showPageSelector)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    var obj = Instantiate(_thumImgAsset);
                    obj.transform.SetParent(_thumListTr, false);
                    var thumItem = obj.AddComponent<PreviewThumItem>();
                    // Labels are 1-based while indexes stay 0-based.
                    thumItem.indexText.text = (i + 1).ToString();

                    var item = _items[i];
                    ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, (t2d) =>
                    {
                        thumItem.SetTexture(t2d);
                    });
                    thumItem.toggle.group = _toggleGroup;
                    thumItem.toggle.onValueChanged.AddListener(x =>
                    {
                        if (x)
                        {
                            // The index is looked up at click time rather than captured, so it
                            // follows the current _items list; a repeated entry resolves to its
                            // first position.
                            var index = _items.IndexOf(item);
                            OnSelectItem(index);
                        }
                    });
                    // If this turns the toggle on, the listener just added fires and runs
                    // OnSelectItem for the initial selection.
                    thumItem.toggle.isOn = (i == selectedIndex);
                }
                // Button states are refreshed a frame later, after the layout has sized the new
                // content.
                StartCoroutine(WaitForRefreshBtn());
            }
        }

        protected Dictionary<string, bool> _thumFinishDl = new Dictionary<string, bool>();

        /// <summary>
        /// Replaces the strip. Old thumbnails are removed, and each new one is registered by
        /// identifier, gets hover handling and a name click that selects it after 0.3 seconds, and
        /// shows a finish icon when a local file already exists.
        /// </summary>
        public void SetNewItemEntities(List<ItemEntity> items, int selectedIndex = 0)
        {
            _items = items;
            _selectedIndex = selectedIndex;
            // Earlier thumbnail objects are detached and destroyed before the lookup is cleared.
            foreach (var oldThum in _thumItems.Values)
            {
                // Detaching first takes the item out of the layout at once, since Destroy only
                // takes effect at the end of the frame.
                oldThum.transform.SetParent(null, false);
                Destroy(oldThum.gameObject);
            }
            _thumItems.Clear();

            if (showPageSelector)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    var obj = Instantiate(_thumImgAsset);
                    obj.transform.SetParent(_thumListTr, false);
                    var thumItem = obj.AddComponent<PreviewThumItem>();
                    thumItem.indexText.text = (i + 1).ToString();

                    var item = _items[i];
                    // Dictionary.Add throws on a repeated key, so identifiers must be unique
                    // within the list.
                    _thumItems.Add(item.identifier, thumItem);
                    thumItem.SetupHoverEvent(item);
                    ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, (t2d) =>
                    {
                        thumItem.SetTexture(t2d);
                    });
                    thumItem.toggle.group = _toggleGroup;
                    thumItem.toggle.onValueChanged.AddListener(x =>
                    {
                        if (x)
                        {
                            var index = _items.IndexOf(item);
                            OnSelectItem(index);
                        }
                    });
                    thumItem.toggle.isOn = (i == selectedIndex);

                    // A name click waits 0.3 seconds, then selects the item and turns its toggle
                    // on, which also fires the toggle's own listener.
                    UIEventListen.Get(thumItem.nameBg?.gameObject).onClick =
                              (p) =>
                              {
                                  Observable.Timer(TimeSpan.FromSeconds(0.3)).Subscribe(_ =>
                                  {
                                      var index = _items.IndexOf(item);
                                      OnSelectItem(index);
                                      thumItem.toggle.group = _toggleGroup;
                                      thumItem.toggle.isOn = true;
                                  });
                              };
                    // LoadFile is called inside Observable.Start, and ObserveOnMainThread delivers
                    // the path back before the icon is changed; an empty or null path leaves the
                    // icon hidden.
                    Observable.Start(() =>
                    {
                        var file = ResourcesCenterDataMgr.Instance.LoadFile(item.category, item.identifier, "");
                        return file;
                    }).ObserveOnMainThread().Subscribe(filePath =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            thumItem.downloadFinishIcon.gameObject.SetActive(true);
                        }
                    });
                }
                StartCoroutine(WaitForRefreshBtn());
            }
        }

        /// <summary>
        /// Only finds thumbnails registered by SetNewItemEntities; unknown identifiers are ignored.
        /// </summary>
        public void SetDownloadFinishIcon(string identifier)
        {
            PreviewThumItem item;
            if (_thumItems.TryGetValue(identifier, out item))
            {
                item.downloadFinishIcon?.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Moves the strip by step and clamps x between 0 (the left end) and 766 plus right padding
        /// minus the content width. Example: width 1500 and padding 10 give a floor of -724, so x
        /// -200 with step -700 stops at -724.
        /// </summary>
        private void ScrollWith(float step)
        {
            var lg = _thumListTr?.GetComponent<HorizontalLayoutGroup>();
            var xPos = Mathf.Clamp(_thumListTr.anchoredPosition.x + step, 766 + lg.padding.right - _thumListTr.sizeDelta.x, 0);
            _thumListTr.anchoredPosition = new Vector2(xPos, _thumListTr.anchoredPosition.y);
        }

        /// <summary>
        /// A negative step shifts the content left to reveal items further right.
        /// </summary>
        protected virtual void OnRightScrollBtnClick()
        {
            ScrollWith(-700);
        }

        protected virtual void OnLeftScrollBtnClick()
        {
            ScrollWith(700);
        }

        /// <summary>
        /// Relies on child order matching _items; turning the toggle on runs OnSelectItem through
        /// its listener.
        /// </summary>
        protected virtual void OnPrevBtnClick()
        {
            if (_selectedIndex > 0)
            {
                _thumListTr.GetChild(--_selectedIndex).GetComponent<Toggle>().isOn = true;
            }
        }

        protected virtual void OnNextBtnClick()
        {
            if (_selectedIndex < _items.Count - 1)
            {
                _thumListTr.GetChild(++_selectedIndex).GetComponent<Toggle>().isOn = true;
            }
        }

        /// <summary>
        /// Both buttons start disabled and are enabled per bound. With 5 items, index 0 enables
        /// only next, index 4 enables only prev, and an empty list leaves both off.
        /// </summary>
        protected virtual void OnSelectItem(int index)
        {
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

        /// <summary>
        /// Keeps the 112-wide item inside the 766-wide visible window and moves the strip only as
        /// far as needed. Example: spacing 10, left padding 10 and index 3 give itemX 432, a lower
        /// bound of -366 that puts the item at the left edge, and an upper bound of 278 capped to
        /// 0, so any x from -366 to 0 is kept.
        /// </summary>
        private void ScrollToItem(int index)
        {
            var lg = _thumListTr.GetComponent<HorizontalLayoutGroup>();
            var itemX = (112 + lg.spacing) * index + lg.padding.left + 112 * 0.5f;
            var max = -itemX + 56 + lg.spacing;
            var min = -itemX - 56 - lg.spacing + 766 + 10;
            // Capping at 0 stops early items from pulling the strip to the right of its start.
            min = Math.Min(min, 0);
            _thumListTr.anchoredPosition = new Vector2(Mathf.Clamp(_thumListTr.anchoredPosition.x, max, min), _thumListTr.anchoredPosition.y);
        }

        /// <summary>
        /// Enables the scroll buttons by position. Content no wider than the viewport disables
        /// both; within 0.001 of the left end only right works, and within 0.001 of the right end
        /// only left works.
        /// </summary>
        public void OnScrollValueChanged()
        {
            if (_scrollRect.content.sizeDelta.x <= _scrollRect.viewport.rect.size.x)
            {
                _moveRightBtn.interactable = _moveLeftBtn.interactable = false;
            }
            else if (_scrollRect.horizontalNormalizedPosition <= 0.001)
            {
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
        /// Overload matching the Vector2 signature that onValueChanged needs.
        /// </summary>
        public void OnScrollValueChanged(Vector2 vector)
        {
            OnScrollValueChanged();
        }

        /// <summary>
        /// Divides by 1024 per unit with integer truncation and stops at the first unit below 1024.
        /// Example: 500 gives 500B, 1536 gives 1KB, and 5,000,000 gives 4882KB and then 4MB.
        /// Anything from 1024 GB up is reported in TB.
        /// </summary>
        protected string FileSizeToString(long length)
        {
            Int64 temp = length / 1024;
            if (temp < 1)
            {
                return length + "B";
            }
            length = temp;
            temp = length / 1024;
            if (temp < 1)
            {
                return length + "KB";
            }
            length = temp;
            temp = length / 1024;
            if (temp < 1)
            {
                return length + "MB";
            }
            length = temp;
            temp = length / 1024;
            if (temp < 1)
            {
                return length + "GB";
            }
            return temp + "TB";
        }

        /// <summary>
        /// Hides the overlay elements after one second without changing _insertState, then clears
        /// the handle so the setter does not stop a finished coroutine.
        /// </summary>
        private IEnumerator WaitForHideInsert()
        {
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

        /// <summary>
        /// Spins the progress icon 10 degrees clockwise each frame while a download is pending, so
        /// the speed follows the frame rate.
        /// </summary>
        private void Update()
        {
            if (_insertState == PreviewInsertState.DownLoad)
            {
                _progressIcon.transform.Rotate(Vector3.forward, -10.0f);
            }
        }

        private IEnumerator WaitForRefreshBtn()
        {
            // Yielding 0 waits one frame.
            yield return 0;
            OnScrollValueChanged();
        }
    }
}
