/*
 * Shows the open file's pages as a scrolling list of thumbnail items. OnEnter caches the UI parts
 * and hides a template item, subscribes to FileManager events and snapshot requests, then clones
 * one PageViewItem per page. OnExit removes those same subscriptions. On each scroll, only items
 * inside the visible window are told to load textures. Snapshot requests are passed on only for
 * pages that are visible or already have a texture. Picking an item highlights it and switches the
 * file's current page. Back and Return close the view; Play closes it and starts playback from the
 * start page.
 */
using PriviZo.DataProvider.BaseData;
using GalroRo;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgfilepageview.ab", Single = false)]
    class DlgFilePageView : DlgBase, IReturn
    {
        private Text _txtTitle;
        private ScrollRect _scrollRect;
        private GameObject _itemPrefab;
        /// <summary>
        /// The template's preferred height plus the layout spacing gives the height of one row.
        /// RefreshItemsVisible uses it to turn a scroll offset into item indices, which assumes
        /// every row is the same height.
        /// </summary>
        private float _itemHeight;
        private VerticalLayoutGroup _vertLayoutGroup;

        /// <summary>
        /// Kept in page order: after SetData, the item at position i shows page i.
        /// </summary>
        List<PageViewItem> _items = new List<PageViewItem>();
        //当前选中的页面索引
        private int _selectPageIndex = 0;

        protected override void OnEnter()
        {
            base.OnEnter();
            var trs = this.transform;

            _txtTitle = trs.Find("TopPanel/TitleText").GetComponent<Text>();

            var backBtn = trs.Find("TopPanel/BackBtn").GetComponent<Button>();
            backBtn.onClick.AddListener(OnBack);
            var playBtn = trs.Find("TopPanel/PlayBtn").GetComponent<Button>();
            playBtn.onClick.AddListener(OnPlay);
            _scrollRect = trs.Find("Scroll View").GetComponent<ScrollRect>();
            _scrollRect.onValueChanged.AddListener(OnScrollUpdate);

            _vertLayoutGroup = _scrollRect.content.GetComponent<VerticalLayoutGroup>();
            // The template lives inside the content. Deactivating it stops the VerticalLayoutGroup
            // from laying it out, so the content height counts only the real rows.
            _itemPrefab = trs.Find("Scroll View/Viewport/Content/Item").gameObject;
            _itemHeight = _itemPrefab.GetComponent<LayoutElement>().preferredHeight;
            _itemPrefab.SetActive(false);

            // Each subscription here has a matching unsubscribe in OnExit; keep the two lists in
            // step.
            FileManager.Instance.OnPageAdded += OnPageAdded;
            FileManager.Instance.OnFileOpenCompeleted += OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompeleted;

            SnapshotHelper.SnapshotPageRequest += OnSnapshotPageRequest;
            //初始化选中的页面索引
            if (FileManager.Instance.CurrentFile != null)
            {
                // This is read before ShowPanel so the first highlight matches the file's current
                // page.
                _selectPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
            }

            ShowPanel();

            RegisterReturn();
        }

        protected override void OnExit()
        {
            base.OnExit();

            SnapshotHelper.SnapshotPageRequest -= OnSnapshotPageRequest;

            FileManager.Instance.OnPageAdded -= OnPageAdded;
            FileManager.Instance.OnFileOpenCompeleted -= OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompeleted;

            AssetUnloadHelper.UnloadUnusedAssets();

            UnregisterReturn();
        }

        private void ShowPanel()
        {
            this.RefreshTitle();
            if (FileManager.Instance.CurrentFile != null)
            {
                //初始化实例化出来的Item
                var pageCount = FileManager.Instance.CurrentFile.PageCount;
                for (int i = 0; i < pageCount; i++)
                {
                    var item = Instantiate(_itemPrefab);
                    // The clone is activated before AddComponent. That makes PageViewItem.Awake
                    // run at once and cache its children, which SetData needs on the next lines.
                    item.SetActive(true);
                    item.transform.SetParent(_scrollRect.content,false);
                    var pageViewItem = item.AddComponent<PageViewItem>();
                    pageViewItem.onClick.AddListener(OnSwitchPage);
                    pageViewItem.SetData(i, pageCount);
                    pageViewItem.Hightlight(_selectPageIndex);
                    this._items.Add(pageViewItem);

                    // A snapshot is requested for every page; OnSnapshotPageRequest then drops
                    // requests for pages that are off screen and have no texture yet.
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.GetPage(i));
                }
                RefreshItemsVisible();
            }
        }

        public void RefreshTitle()
        {
            //更新标题
            if (FileManager.Instance.CurrentFile != null)
            {
                this._txtTitle.text = FileManager.Instance.CurrentFile.FileName;
            }
        }

        private void OnBack()
        {
            CloseSelf();
        }

        private void OnPlay()
        {
            // Without an open file there is nothing to play, so the view stays open and only an
            // error is logged.
            if (FileManager.Instance.CurrentFile == null)
            {
                LogHelper.Log("Can't enter play state, becasue not find file.", LogHelper.LogType.Error);
                return;
            }
            CloseSelf();
            //使页面进入播放状态，默认从起始页播放
            PlaySwitch.Instance.PlayFromStartPage();
        }

        private void OnSwitchPage(int pageIndex)
        {
            // Clicking the page that is already selected does nothing, so the file is not switched
            // again.
            if (this._selectPageIndex != pageIndex)
            {
                this._selectPageIndex = pageIndex;
                this._items.ForEach(x => x.Hightlight(pageIndex));
                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, pageIndex);
            }
        }

        /// <summary>
        /// Any DlgMain is told first so it can drop this view from its container stack, then the
        /// view itself is closed.
        /// </summary>
        private void CloseSelf()
        {
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain!=null) dlgMain.RemoveDlgFromMainContainer(this);
            UIManager.Instance.Close(this);
        }

        //滑动列表刷新
        private void OnScrollUpdate(Vector2 position)
        {
            RefreshItemsVisible();
        }

        private void RefreshItemsVisible()
        {
            if (FileManager.Instance.CurrentFile == null)
            {
                return;
            }
            var viewportHeight = this._scrollRect.viewport.rect.height;
            var contentHeight = this._scrollRect.content.rect.height;
            var hideHeight = contentHeight - viewportHeight;
            // Converts the scroll position into a pixel offset from the top. For example, with a
            // viewport of 800, content of 2000 and a normalized position of 0.5, the hidden height
            // is 1200, so the top is 600 and the bottom is 1400. When the content is shorter than
            // the viewport the factor is 0, so the top is 0.
            var visiableTop = (1f - this._scrollRect.verticalNormalizedPosition) * (contentHeight < viewportHeight ? 0 : hideHeight);
            var visiableBottom = visiableTop + viewportHeight;

            //当前可见第一页和最后一页的索引
            int topItemIndex = Mathf.FloorToInt((visiableTop) / (_itemHeight + this._vertLayoutGroup.spacing));
            int bottomItemIndex = Mathf.FloorToInt((visiableBottom) / (_itemHeight + this._vertLayoutGroup.spacing));

            // Clamps both indices to 0..PageCount-1. With zero pages the upper clamp is skipped,
            // but then there are no items to update anyway.
            if (topItemIndex < 0)
            {
                topItemIndex = 0;
            }
            else if (topItemIndex >= FileManager.Instance.CurrentFile.PageCount && FileManager.Instance.CurrentFile.PageCount > 0)
            {
                topItemIndex = FileManager.Instance.CurrentFile.PageCount - 1;
            }
            
            if (bottomItemIndex < 0)
            {
                bottomItemIndex = 0;
            }
            else if (bottomItemIndex >= FileManager.Instance.CurrentFile.PageCount && FileManager.Instance.CurrentFile.PageCount > 0)
            {
                bottomItemIndex = FileManager.Instance.CurrentFile.PageCount - 1;
            }

            // The range is inclusive at both ends. OnVisible ignores calls that repeat the item's
            // current state.
            _items.ForEach(x => x.OnVisible(x.Index >= topItemIndex && x.Index <= bottomItemIndex));
        }

        private void OnSnapshotPageRequest(object sender, SnapshotPageRequestEventArgs e)
        {
            // A snapshot goes ahead only if the page's item is visible or the page already has a
            // stored texture. Otherwise the request is dropped.
            if (e.Page != null && e.Page.Root != null)
            {
                bool isShow = false;
                var pageIndex = FileManager.Instance.CurrentFile.GetPageIndex(e.Page);
                for (int i = 0; i < this._items.Count; i++)
                {
                    if (pageIndex == this._items[i].Index)
                    {
                        if (this._items[i].IsVisible)
                        {
                            isShow = true;
                        }
                        break;
                    }
                }
                if (!isShow)
                {
                    isShow = PageTextureManager.Instance.GetPageTexture(e.Page) != null;
                }

                if (isShow)
                {
                    // An immediate request uses SnapshotPageImmediately. Otherwise a DelayTime
                    // above 0 takes the delayed path, and 0 or less takes the normal path.
                    if (!e.IsImmediately)
                    {
                        if (e.DelayTime > 0)
                        {
                            SnapshotHandler.SnapshotPageDelay(e.Page, e.DelayTime);
                        }
                        else
                        {
                            SnapshotHandler.SnapshotPage(e.Page);
                        }
                    }
                    else
                    {
                        SnapshotHandler.SnapshotPageImmediately(e.Page);
                    }
                }

            }
        }

        private void OnPageAdded(object sender, PageAddEventArgs e)
        {
            try
            {
                if (FileManager.Instance.CurrentFile != null && e.File == FileManager.Instance.CurrentFile)
                {
                    // New items are appended at the end. Then every item is renumbered 0..n-1 with
                    // the new page count, so all "i/n" labels and highlights update even when
                    // pages are inserted in the middle.
                    if (e.Pages != null)
                    {
                        //添加页面
                        for (int i = 0; i < e.Pages.Count; i++)
                        {
                            var item = Instantiate(_itemPrefab);
                            item.SetActive(true);
                            item.transform.SetParent(_scrollRect.content, false);
                            var pageViewItem = item.AddComponent<PageViewItem>();
                            pageViewItem.onClick.AddListener(OnSwitchPage);
                            this._items.Add(pageViewItem);
                        }
                        for (int i = 0; i < this._items.Count; i++)
                        {
                            this._items[i].SetData(i, e.File.PageCount);
                            this._items[i].Hightlight(this._selectPageIndex);
                        }
                        RefreshItemsVisible();
                    }
                }
            }catch(System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            this.RefreshTitle();
        }

        private void OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            //清除当前列表
            this._items.ForEach(x =>
            {
                Destroy(x.gameObject);
            });
            this._items.Clear();
            AssetUnloadHelper.UnloadUnusedAssets();
        }

        public void RegisterReturn()
        {
            // While registered, the return action calls OnReturn, which acts like the Back button.
            ResponseReturn.Register(this);
        }

        public void UnregisterReturn()
        {
            ResponseReturn.Unregister(this);
        }

        public void OnReturn()
        {
            OnBack();
        }
    }
}
