/*
 * Shows a modal preview panel for foreground decorations. It pages the decorations four at a time
 * into reusable slots and lets the user apply the previewed one to the current page or to every
 * page of the open file. OnEnter resolves the preview manager and foreground control from the
 * container, wires the buttons, builds the four slots and subscribes to download-completion and
 * keyboard events; OnExit undoes those subscriptions and clears the preview. Callers position the
 * list with SetItem, which picks the page holding a decoration and marks its slot through SetItems
 * and SetSelectedItem. Turning a slot's toggle on updates _currForeground, which later page
 * refreshes use to keep that decoration highlighted.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using DG.Tweening;
using PriviZo;
using PriviZo.InputEvent;
using PriviZo.Statistic;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgforegroundpreview.ab")]
    public class DlgForegroundPreview : DlgFocusable, IModal
    {

        /// <summary>
        /// Fixed pool of _itemCount slot views, filled once by CreateItems and reused for every
        /// page.
        /// </summary>
        private List<UIForegroundPreviewItem> _items = new List<UIForegroundPreviewItem>();
        private GameObject _itemPfb;
        private Transform _itemsPanel;
        /// <summary>
        /// Slots per page; all page math divides list indexes by this, so index 9 lands on page 2.
        /// </summary>
        private const int _itemCount = 4;
        private ScrollRect _scrollrect;
        /// <summary>
        /// Zero-based page of the foreground list currently shown in the slots.
        /// </summary>
        private int _currPageNum = 0;
        private UIForegroundPreviewItem _currItem;
        private ForegroundPreviewManager _foregroundPreviewManager;
        private ForegroundControl _foregroundControl;
        /// <summary>
        /// Decoration last toggled on or passed to SetItem; page refreshes re-select the slot
        /// holding it.
        /// </summary>
        private ForegroundComponent.ForegroundDecoration _currForeground;
        private Button _btnApplyCurrForeground;
        private Button _btnApplyAllForeground;
        private Button _btnPrevPage;
        private Button _btnNextPage;

        protected override void OnEnter()
        {

            _foregroundPreviewManager = DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
            _foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
            // The left and right container buttons move between pages of the open document, not
            // pages of the foreground list.
            var leftBtnPrev = transform.Find("LeftBtnContainer/LeftPrevPageBtn").GetComponent<Button>();
            leftBtnPrev.onClick.AddListener(PrevPage);
            var leftBtnNext = transform.Find("LeftBtnContainer/LeftNextPageBtn").GetComponent<Button>();
            leftBtnNext.onClick.AddListener(NextPage);
            var rightBtnPrev = transform.Find("RightBtnContainer/RightPrevPageBtn").GetComponent<Button>();
            rightBtnPrev.onClick.AddListener(PrevPage);
            var rightBtnNext = transform.Find("RightBtnContainer/RightNextPageBtn").GetComponent<Button>();
            rightBtnNext.onClick.AddListener(NextPage);

            // The bottom prev/next buttons page through the foreground list instead; SetItems
            // turns their interactable state on and off.
            _btnPrevPage = transform.Find("Bottom/BtnPrevPage").GetComponent<Button>();
            _btnPrevPage.onClick.AddListener(PrevFgPage);

            _btnNextPage = transform.Find("Bottom/BtnNextPage").GetComponent<Button>();
            _btnNextPage.onClick.AddListener(NextFgPage);

            _btnApplyCurrForeground = transform.Find("Bottom/BtnApplyCurr").GetComponent<Button>();
            _btnApplyCurrForeground.onClick.AddListener(ApplyCurrForeground);

            _btnApplyAllForeground = transform.Find("Bottom/BtnApplyAll").GetComponent<Button>();
            _btnApplyAllForeground.onClick.AddListener(ApplyAllForeground);
            var btnExitPreview = transform.Find("Bottom/BtnExitPreview").GetComponent<Button>();
            btnExitPreview.onClick.AddListener(ExitPreview);

            var btnClose = transform.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(ExitPreview);
            

            _itemsPanel = transform.Find("Bottom/Content");
            // The prefab is a child already inside the content panel, so CreateItems uses it
            // directly as the first slot.
            _itemPfb = _itemsPanel?.Find("ForegroundPreviewItem").gameObject;

            CreateItems();
            RegisterModal();

            // Removing before adding keeps a single subscription if OnEnter runs more than once.
            _foregroundControl.onDownloadCompleted -= OnDownloadCompleted;
            _foregroundControl.onDownloadCompleted += OnDownloadCompleted;

            PriviZo.InputEvent.KeyboardManager.Instance.AddKeyboardEventListener(KeyboardEventListener);
        }

        /// <summary>
        /// Acts only on the key-up of exactly one key, so key combinations are ignored. Up and left
        /// page back through the foregrounds; down and right page forward.
        /// </summary>
        void KeyboardEventListener(PriviZo.InputEvent.KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo.isKeyUp)
            {
                List<KeyCode> keyList = eventinfo.keys;
                if (keyList.Count == 1)
                {
                    switch (keyList[0])
                    {
                        //方向上键
                        case KeyCode.UpArrow:
                        //方向左键
                        case KeyCode.LeftArrow:
                            {
                                PrevFgPage();
                                break;
                            }
                        //方向下键
                        case KeyCode.DownArrow:
                        //方向右键
                        case KeyCode.RightArrow:
                            {
                                NextFgPage();
                                break;
                            }
                       
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the OnEnter subscriptions and drops the preview foreground before the base exit
        /// runs.
        /// </summary>
        protected override void OnExit()
        {
            _foregroundControl.onDownloadCompleted -= OnDownloadCompleted;

            PriviZo.InputEvent.KeyboardManager.Instance.RemoveKeyboardEventListener(KeyboardEventListener);

            _foregroundPreviewManager.ClearPreviewForeground();
            UnregisterModal();
            base.OnExit();
        }

        /// <summary>
        /// After a failed download, the previewed decoration is cleared and both apply buttons are
        /// disabled; a successful download re-enables them.
        /// </summary>
        private void OnDownloadCompleted(bool success, ForegroundComponent.ForegroundDecoration foregroundDecoration)
        {
            if (!success)
            {
                DlgToast.ShowToast(MultiLanguageDef.Foreground_No_Network);
                ForegroundPreviewManager foregroundPreviewManager = DependencyInjection.Container.Resolve<ForegroundPreviewManager>();
                foregroundPreviewManager.SetCurrPreviewForeground(null);
                _btnApplyAllForeground.interactable = false;
                _btnApplyCurrForeground.interactable = false;
            }
            else
            {
                _btnApplyAllForeground.interactable = true;
                _btnApplyCurrForeground.interactable = true;
            }
        }

        /// <summary>
        /// Stops at page 0; otherwise it redraws the previous page and keeps the current decoration
        /// selected if it appears there.
        /// </summary>
        private void PrevFgPage()
        {
            if (_currPageNum > 0)
            {
                _currPageNum--;
                SetItems(_currPageNum, _currForeground);
            }
        }

        private void NextFgPage()
        {
            List<ForegroundComponent.ForegroundDecoration> foregrounds = GetForegrounds();
            // Ceiling division: 10 items give 9/4+1 = 3 pages. For an empty list, -1/4 truncates
            // to 0, so pageCount is 1 and paging forward is blocked.
            int pageCount = (foregrounds.Count - 1) / _itemCount + 1;
            if (_currPageNum < pageCount - 1)
            {
                _currPageNum++;
                SetItems(_currPageNum, _currForeground);
            }
        }

        /// <summary>
        /// Builds the slots only once. Slot 0 is the prefab itself and slots 1 to 3 are clones
        /// under the same panel. Each toggle listener captures its own slot component, so the
        /// handler knows which slot changed.
        /// </summary>
        private void CreateItems()
        {
            if (_items != null && _items.Count == 0)
            {
                for (int i = 0; i < _itemCount; i++)
                {
                    GameObject item;
                    if (i == 0)
                    {
                        item = _itemPfb;
                    }
                    else
                    {
                        item = Instantiate(_itemPfb, _itemsPanel);
                    }

                    var cmp = item.GetOrAddComponent<UIForegroundPreviewItem>();
                    cmp.TglApplyPreview.onValueChanged.AddListener((b) =>
                    {
                        OnItemTglValueChanged(cmp, b);
                    });
                    _items.Add(cmp);
                }
            }
        }

        /// <summary>
        /// Only a toggle turning on changes the selection. Turning off, including the reset in
        /// SetItems, leaves _currForeground as it was.
        /// </summary>
        private void OnItemTglValueChanged(UIForegroundPreviewItem item, bool arg0)
        {
            if (arg0)
            {
                _currForeground = item.GetData();
            }
        }

        /// <summary>
        /// The control's decorations; falls back to every decoration known to the data manager
        /// when the control has no list yet.
        /// </summary>
        private List<ForegroundComponent.ForegroundDecoration> GetForegrounds()
        {
            List<ForegroundComponent.ForegroundDecoration> foregrounds = _foregroundControl.DataList;
            if (foregrounds == null || foregrounds.Count == 0)
            {
                foregrounds = DependencyInjection.Container.Resolve<ForegroundDataManager>().ForegroundDictionary.Values.ToList();
            }
            return foregrounds;
        }

        /// <summary>
        /// Entry point for showing a given decoration. It becomes current even when it is absent
        /// from the list, but the page only moves and redraws when the decoration is found. For
        /// example, index 9 gives page 9/4 = 2.
        /// </summary>
        internal void SetItem(ForegroundComponent.ForegroundDecoration foreground)
        {
            List<ForegroundComponent.ForegroundDecoration> foregrounds = GetForegrounds();
            _currForeground = foreground;
            if (foregrounds.Contains(foreground))
            {
                var index = foregrounds.IndexOf(foreground);
                _currPageNum = index / _itemCount;
                SetItems(_currPageNum, foreground);
            }
        }

        /// <summary>
        /// Hides every slot, then fills slots from pageIndex*4 onward while the indexes stay within
        /// the list. With 10 decorations, page 2 covers indexes 8 to 11, so only slots 0 and 1
        /// show. The next button is off because (10-1)/4 = 2 is the last page.
        /// </summary>
        private void SetItems(int pageIndex, ForegroundComponent.ForegroundDecoration foreground = null)
        {
            ClearItems();

            List<ForegroundComponent.ForegroundDecoration> foregrounds = GetForegrounds();

            _btnPrevPage.interactable = pageIndex != 0;
            _btnNextPage.interactable = !(pageIndex == (foregrounds.Count - 1) / _itemCount);
            
            int startIndex = pageIndex * _itemCount;
            int endIndex = startIndex + _itemCount - 1;
            _currItem = null;
            for (int i = startIndex; i <= endIndex; i++)
            {
                int itemIndex = i - startIndex;
                if (i < foregrounds.Count)
                {
                    var item = _items[itemIndex];
                    // The toggle is reset before the data changes so a slot never keeps the
                    // previous page's checked state; SetSelectedItem may turn it back on.
                    item.TglApplyPreview.isOn = false;
                    item.SetData(foregrounds[i], i);
                    item.SetItemActive(true);
                    SetSelectedItem(item, foreground);
                }
            }
        }

        /// <summary>
        /// Matches by Data.id, not by reference. Turning the toggle on fires OnItemTglValueChanged,
        /// so _currForeground follows the matched slot.
        /// </summary>
        private void SetSelectedItem(UIForegroundPreviewItem item, ForegroundComponent.ForegroundDecoration foreground = null)
        {
            if (foreground != null && item?.Foreground?.Data.id == foreground.Data.id)
            {
                item.TglApplyPreview.isOn = true;
                _currItem = item;
            }
        }

        private void ClearItems()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].SetItemActive(false);
            }
        }

        /// <summary>
        /// Needs an open file with a current page. It applies the manager's CurrPreviewForeground,
        /// not _currForeground, so the manager must already hold a preview. Originals are reset
        /// before the apply and then recorded for that one page, and the resource id is sent with
        /// the statistics event.
        /// </summary>
        private void ApplyCurrForeground()
        {
            var currFile = FileManager.Instance.CurrentFile;
            if (currFile != null && currFile.CurrentPage != null)
            {
                List<PriviZo.PPTPage.PageInstance> selectPage = new List<PriviZo.PPTPage.PageInstance>();
                selectPage.Add(FileManager.Instance.CurrentFile.CurrentPage);
                _foregroundPreviewManager.ResetOriForegrounds();
                DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
                _foregroundControl.ApplyCurrentPage(_foregroundPreviewManager.CurrPreviewForeground);
                _foregroundPreviewManager.SetApplyOriForegrounds(_foregroundPreviewManager.CurrPreviewForeground.Data, selectPage);
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_Preview_ApplyForegoundToCurrentPage), new Dictionary<string, string>() { { "BackId", _foregroundPreviewManager.CurrPreviewForeground.Data.resourceId } });
            }
        }

        /// <summary>
        /// Same sequence as ApplyCurrForeground but over pages 0 to PageCount-1 of the open file;
        /// it needs only the file, not a current page.
        /// </summary>
        private void ApplyAllForeground()
        {
            var currFile = FileManager.Instance.CurrentFile;
            if (currFile != null)
            {
                List<PriviZo.PPTPage.PageInstance> selectPage = new List<PriviZo.PPTPage.PageInstance>();
                for (int i = 0; i < currFile.PageCount; i++)
                {
                    selectPage.Add(currFile.GetPage(i));
                }

                _foregroundPreviewManager.ResetOriForegrounds();
                DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
                _foregroundControl.ApplyAllPage(_foregroundPreviewManager.CurrPreviewForeground);
                _foregroundPreviewManager.SetApplyOriForegrounds(_foregroundPreviewManager.CurrPreviewForeground.Data, selectPage);
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_Preview_ApplyForegoundToAllPage), new Dictionary<string, string>() { { "BackId", _foregroundPreviewManager.CurrPreviewForeground.Data.resourceId } });
            }
        }

        /// <summary>
        /// Clears the previewed decoration and tells the manager to leave the preview state, then
        /// records the exit event.
        /// </summary>
        private void ExitPreview()
        {
            _foregroundPreviewManager.ClearPreviewForeground();
            _foregroundPreviewManager.OnExitPreviewState();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_Preview_ExitPreview));
        }

        /// <summary>
        /// Clamped to the last document page: with 5 pages and the current index at 4, the target
        /// stays 4.
        /// </summary>
        private void NextPage()
        {
            int count = FileManager.Instance.CurrentFile.PageCount;
            int current = FileManager.Instance.CurrentFile.CurrentPageIndex;
            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, Mathf.Min(count - 1, current + 1));
        }

        /// <summary>
        /// Clamped at the first page, so index 0 stays 0.
        /// </summary>
        private void PrevPage()
        {
            int current = FileManager.Instance.CurrentFile.CurrentPageIndex;
            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, Mathf.Max(0, current - 1));
        }

        /// <summary>
        /// Called from OnEnter and paired with UnregisterModal in OnExit.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
