/*
 * Drives a resource-browser dialog that lists downloadable 3D model resources by category tag,
 * page and search keyword, and lets the user preview, download or insert them. OnEnter binds the
 * prefab's controls and builds the search and page widgets. A caller then runs Init, which logs in
 * if needed and loads the level-1 tags into a toggle list. Selecting a tag, a sub-tag from the
 * hover menu, a page or a search all lead to RequestData, whose reply rebuilds one card per
 * resource and stores each card in a dictionary by identifier. Progress, status and import events
 * from shared managers are matched against that dictionary to update each card's mask and button
 * text.
 */
using System;
using System.Collections.Generic;
using Autofac;
using LitJson;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using EltaTix;
using EltaTix.ImportItem;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Model;
using PriviZo.Network.ContentManager;
using PriviZo.Statistic;
using PriviZo.UIFitter;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// The view is loaded from this bundle and prefab, and every TransformBind path below is
    /// resolved inside that prefab.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ShowMore.prefab")]
    public class ShowMoreView:DlgModelBase
    {
        /// <summary>
        /// These fields are filled by UiBind.AutoSetField in OnEnter, so none of them can be used
        /// before that call.
        /// </summary>
        [TransformBind("ShowMore")]
        private RectTransform _showTransformRect; //窗口矩形框 动画用
        [TransformBind("ShowMore/TitlePanel/BtnClose")]
        private Button _closeBtn;
        [TransformBind("ShowMore/Content/TagPanel/SplitLine")]
        private Image _spliteLine;
        [TransformBind("ShowMore/Content/RightPanel/Top/InsertBtn")]
        private Button _insert3DLocalBtn;
        /// <summary>
        /// Parent of the generated tag toggles. Its ToggleGroup keeps only one of them on, and
        /// SelectedTag scans its children by name.
        /// </summary>
        [TransformBind("ShowMore/Content/TagPanel/Scroll View/Viewport/Content")]
        private RectTransform _tagParentTr;
        /// <summary>
        /// Its screen position is the reference point for the pointer-height check that decides
        /// whether the sub-tag menu opens.
        /// </summary>
        [TransformBind("ShowMore/Content/TagPanel/Scroll View")]
        private RectTransform _tagPanelTr;
        [TransformBind("ShowMore/Content/RightPanel/Top/SearchPanel")]
        private RectTransform _searchTr;
        /// <summary>
        /// Children here are the resource cards, and ClearAll destroys them all before each
        /// request.
        /// </summary>
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/Scroll View/Viewport/Content")]
        private RectTransform _dataTr; //数据panel 显示的panel
        [TransformBind("ShowMore/Content/RightPanel/Bottom/PagePanel")]
        private RectTransform _pageTr;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/Loading")]
        private RectTransform _loadingIcon;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/EmptyIcon")]
        private RectTransform _emptyIcon;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/NetPanel")]
        private RectTransform _NetPanel; //网断开panel
        [TransformBind("ShowMore/Content/RightPanel/DataPanel")]
        private RectTransform _dataPanel;
        [TransformBind("ShowMore")]
        private RectTransform _windowTr;
        [TransformBind("ShowMore/Content")]
        private Transform _contentPanel;
    
        [TransformBind("ShowMore/TitlePanel/Title")]
        private Text _titlePanelText;
        [TransformBind("ShowMore/Content/TagPanel/Top/Name")]
        private Text _topName;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/NetPanel/LinkText")]
        private Text _refreshText;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/NetPanel/Text")]
        private Text _netErrotText;
        [TransformBind("ShowMore/Content/RightPanel/Top/InsertBtn/Text")]
        private Text _localText;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/EmptyIcon/Msg")]
        private Text _emptyText;
        /// <summary>
        /// One-based page index. It is sent with each request and compared against the reply's
        /// PageNumber so that stale replies are dropped.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Per-frame subscription that spins the loading icon. ShowLoading and HideLoading dispose
        /// it so that only one spin runs at a time.
        /// </summary>
        private IDisposable _rotateLoadingIconTask;
        private SearchWidget _searchWidget;
        private PageWidget _pageWidget;
        /// <summary>
        /// Cards on the current page, keyed by resource identifier. The map is rebuilt on each
        /// reply, so download and import events only reach resources that are on screen.
        /// </summary>
        private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
        /// <summary>
        /// Last level-1 tag chosen from the toggle list, set in OnTagSelectChanged.
        /// </summary>
        private ResourceTag _lv1Tag;
        /// <summary>
        /// Last sub-tag picked from the hover menu. It is passed back to the menu when the menu
        /// reopens, and reset to null when a level-1 tag is selected.
        /// </summary>
        private ResourceTag _lv2Tag;
        /// <summary>
        /// This is whichever tag was last queried, level 1 or level 2. RequestData does nothing
        /// while it is null, so no page, search or retry request runs before it is set.
        /// </summary>
        private ResourceTag _currentTag;
        /// <summary>
        /// Search keyword sent with every request. OnSearch sets it, and OnClearSearchResult
        /// empties it without issuing a new request.
        /// </summary>
        private string _keyword;
        /// <summary>
        /// Level-1 tags from the last SetData call, read by ResetTagSelected and SelectedTag.
        /// </summary>
        private List<ResourceTag> _data;

        /// <summary>
        /// Raised from Insert3DLocalResources after the import model has been made visible.
        /// </summary>
        public event UnityAction OnImportModelResourcesEvent;

        private GameObject _threedSubMenu;
        /// <summary>
        /// Pending one-second timer that closes the sub-tag menu. Entering the tag item or the menu
        /// disposes it, which keeps the menu open.
        /// </summary>
        private IDisposable _hideSubMenu;
        /// <summary>
        /// Identifier of the resource last inserted or last reported by a download status change.
        /// OnModelEventImport uses it to find the card an import result belongs to.
        /// </summary>
        private string _identifier;
        /// <summary>
        /// Set by OnItemPreView, and cleared in OnEnter and at the start of OnItemInsert.
        /// </summary>
        private bool _playModelPreview = false; //是否模型预览状态了  预览状态不能执行following函数 OnItemProgrssChanged and statusChanged
        /// <summary>
        /// Total page count taken from the last non-empty reply.
        /// </summary>
        private int _modelResourceTotal = 0;
        /// <summary>
        /// True once a non-empty tag list has arrived. OnHrefClick reads it to choose between
        /// reloading the tags and re-requesting the page.
        /// </summary>
        private bool _modelNetError = false;
        /// <summary>
        /// True from the moment a sub-tag is picked until the reply to its request. It lets
        /// OnTagSelectChanged ignore the parent toggle that SelectedTag switches on.
        /// </summary>
        private bool _childMenuRequest = false;
        /// <summary>
        /// Link text in the network-error panel; clicking it runs OnHrefClick.
        /// </summary>
        private LinkImageText _linkImageText;

        /// <summary>
        /// Groups the window's fitters. It is registered with UIFitterGroupManager in OnEnter and
        /// removed in OnExit.
        /// </summary>
        private UIFitterGroup _fitterGroup;
        /// <summary>
        /// Builds the dialog on each entry: binds fields, adds layout fitters and the bounce
        /// animation, resets state, creates the search and page widgets, and subscribes to the
        /// shared download and import managers. It loads no data, so Init must be called afterwards
        /// to fetch the tags.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            // Must run first, because every TransformBind field used below is null until this call
            // assigns it.
            UiBind.AutoSetField(this, transform);
            _windowTr.AddComponent<UIMiddleCenterAdapter>();
            _fitterGroup = _windowTr.AddComponent<UIFitterGroup>();
            // Vertical fitter for the content area at layer 1, order 1. It is registered with the
            // group so the content resizes with the window.
            var fv = _contentPanel.AddComponent<UIVerticalFitter>();
            fv.Layer = 1;
            fv.Order = 1;
            _fitterGroup.AddVerticalFitter(fv);

            if (_showTransformRect != null)
            {
                // FormBounce and CanvasGroup are added as a pair, and only when neither is
                // present, so re-entering does not stack duplicates.
                if (_showTransformRect.GetComponent<FormBounce>() == null
                    && _showTransformRect.GetComponent<CanvasGroup>() == null)
                {
                    _showTransformRect.gameObject.AddComponent<FormBounce>();
                    _showTransformRect.gameObject.AddComponent<CanvasGroup>();
                }
            }

            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }

            // Resets state left over from a previous opening of the same view.
            _playModelPreview = false;
            _modelResourceTotal = 0;
            _modelNetError = false;
            _currentTag = null;
            _childMenuRequest = false;
            _closeBtn.onClick.AddListener(OnClose);

            // The search widget is built from its own prefab and parented without keeping its
            // world position, so it takes the search slot's layout.
            var promptPrefab = RCUtil.LoadAsset<GameObject>("SearchWidget.prefab");
            var promptParent = GameObject.Instantiate<GameObject>(promptPrefab);
            _searchWidget = promptParent.AddComponent<SearchWidget>();
            _searchWidget.transform.SetParent(_searchTr, false);
            _searchWidget.onSearch = OnSearch;
            _searchWidget.onClear = OnClearSearchResult;
            _searchWidget.ShowIcon(false);
            _searchWidget.SetSearchSource(SearchWidget.SearchSource.NDR_THREEMODEL);

            // Horizontal fitter on the data panel. Its OnFitted callback recomputes the grid
            // column count whenever the width changes.
            var hFitter = _dataPanel.AddComponent<UIHorizontalFitter>();
            hFitter.Layer = 1;
            hFitter.Order = 1;
            hFitter.OnFitted += OnWindowSizeChangedEvent;
            _fitterGroup.AddHorizontalFitter(hFitter);

            var pagePrefab = RCUtil.LoadAsset<GameObject>("PageWidget.prefab");
            var pageParent = GameObject.Instantiate<GameObject>(pagePrefab);
            _pageWidget = pageParent.AddComponent<PageWidget>();
            _pageWidget.transform.SetParent(_pageTr, false);
            _pageWidget.GetComponent<RectTransform>().anchoredPosition = Vector2.one;
            // Every page change goes through here, whichever button caused it, and requests that
            // page for the current tag and keyword.
            _pageWidget.onPageChanged = i =>
            {
                _currentPage = i;
                RequestData();
            };

            // These four handlers only record statistics; onPageChanged makes the request itself.
            _pageWidget.OnPagePreChanged += OnPagePreClick;
            _pageWidget.OnPageNextChanged += OnPageNextClick;
            _pageWidget.OnPageFirstChanged += OnPageFirstClick;
            _pageWidget.OnPageEndChanged += OnPageEndClick;

            if (_insert3DLocalBtn)
            {
                _insert3DLocalBtn.onClick.AddListener(Insert3DLocalResources);
            }

            if (_refreshText)
            {
                _linkImageText = _refreshText.gameObject.GetComponent<LinkImageText>();

                if (_linkImageText)
                {
                    _linkImageText.onHrefClick.AddListener(OnHrefClick);
                }
            }

            // The managers are shared singletons, so these subscriptions are undone in OnExit.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);
            ModelEventManager.Instance.OnModelEventImport += OnModelEventImport;

            // The split line and the local-insert button start hidden; Init shows the button once
            // loading begins.
            if (_spliteLine && _insert3DLocalBtn)
            {
                _spliteLine.gameObject.SetActive(false);
                _insert3DLocalBtn.gameObject.SetActive(false);
            }

            SetLanguage();
            UIFitterGroupManager.Instance.AddGroup(_fitterGroup);

        }

        /// <summary>
        /// Recomputes how many cards fit per row, capped at four. Example: a panel width of 700,
        /// right padding 10, cell 200 and spacing 20 give space 680 and count 680/220 = 3.09, which
        /// becomes 3 columns. A width of 1000 gives 980/220 = 4.45, which is capped to 4.
        /// </summary>
        private void OnWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Horizontal)
            {
                // Every GridLayoutGroup under the card container gets the same column count.
                var grids = _dataTr?.GetComponentsInChildren<GridLayoutGroup>();

                var cellwidth = 0f;
                var cellspace = 0f;
                var itemwidth = 0f;
                var totalwidth = _dataPanel.rect.width;
                foreach (var vARIABLE in grids)
                {
                    cellwidth = vARIABLE.cellSize.x;
                    cellspace = vARIABLE.spacing.x;
                    itemwidth = (cellwidth + cellspace) * 4;
                    var space = totalwidth - vARIABLE.padding.right * 2;
                    var count = space / (cellwidth + cellspace);
                    if (count >= 4)
                    {
                        count = 4;
                    }

                    // The float count is truncated toward zero, so a column that only partly fits
                    // is dropped.
                    vARIABLE.constraintCount = (int) count;
                }
            }
        }

        /// <summary>
        /// Records statistics only; the page change itself arrives separately through
        /// onPageChanged.
        /// </summary>
        private void OnPageEndClick(int obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance
                                                                      .statisticData[
                                                                          StatisticEventType
                                                                              .ShowMoreViewFunction_Last_Page]);
        }

        private void OnPageFirstClick(int obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance
                                                                      .statisticData[
                                                                          StatisticEventType
                                                                              .ShowMoreViewFunction_First_Page]);
        }

        private void OnPageNextClick(int obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance
                                                                      .statisticData[
                                                                          StatisticEventType
                                                                              .ShowMoreViewFunction_Next_Page]);
        }

        private void OnPagePreClick(int obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance
                                                                      .statisticData[
                                                                          StatisticEventType
                                                                              .ShowMoreViewFunction_Previous_Page]);
        }

        private void OnClose()
        {
            UIManager.Instance.Close(this);
            StatisticManager.Instance.StatisticEvent(
                                                 StatisticEventImpl.Instance.statisticData[
                                                     StatisticEventType.ShowMoreViewFunction_Close]);
        }

        /// <summary>
        /// Fills every localized label. Each label is optional, so a text missing from the prefab
        /// is skipped.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();

            if (_titlePanelText)
            {
                _titlePanelText.text = MultiLanguageDef.Ndr_3DTitle;
            }

            if (_refreshText)
            {
                _refreshText.text = MultiLanguageDef.Ndr_NetErrorLinkText;
            }

            if (_netErrotText)
            {
                _netErrotText.text = MultiLanguageDef.Ndr_NetErrorText;
            }

            if (_topName)
            {
                _topName.text = MultiLanguageDef.Ndr_ResourceType;
            }

            if (_localText)
            {
                _localText.text = MultiLanguageDef.Ndr_InsertLocalResource;
            }

            if (_emptyText)
            {
                _emptyText.text = MultiLanguageDef.Ndr_SearchEmpty;
            }
        }

        /// <summary>
        /// Retry link in the network-error panel. While no tag list has loaded, _modelNetError is
        /// false and the whole Init runs again. Once tags exist, only the current page request is
        /// repeated.
        /// </summary>
        private void OnHrefClick(string arg0)
        {
            if (!_modelNetError)
            {
                Init();
            }
            else
            {
                RequestData();
            }

            if (_linkImageText)
            {
                _linkImageText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the local import model, records the statistic and then notifies listeners.
        /// </summary>
        private void Insert3DLocalResources()
        {
            var container = Autofac.DependencyInjection.Container;
            container.Resolve<ImportItemModel>().SetModelVisable(true);
            StatisticManager.Instance
                            .StatisticEvent(StatisticEventImpl.Instance.statisticData[
                                                StatisticEventType.ShowMoreViewFunction_3DLocalInsert]);
            OnImportModelResourcesEvent?.Invoke();
        }

        /// <summary>
        /// Undoes OnEnter. It stops the loading spin, detaches from the shared managers so they
        /// stop calling this view, restores the import model's visibility and unregisters the
        /// fitter group.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            HideLoading();
            ModelEventManager.Instance.OnModelEventImport -= OnModelEventImport;
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
            // Restores the import model that OnItemInsert and OnItemPreView hide.
            Autofac.DependencyInjection.Container.Resolve<ImportItemModel>().SetModelVisable(true);

            if (_pageWidget != null)
            {
                _pageWidget.OnPagePreChanged -= OnPagePreClick;
                _pageWidget.OnPageNextChanged -= OnPageNextClick;
                _pageWidget.OnPageFirstChanged -= OnPageFirstClick;
                _pageWidget.OnPageEndChanged -= OnPageEndClick;
            }
            
            UIFitterGroupManager.Instance.RemoveGroup(_fitterGroup);
        }

        /// <summary>
        /// Entry point for loading. It shows the local-insert button, then fetches the ThreeModel
        /// categories, performing the silent login first if it has not yet succeeded. Results
        /// arrive in OnTagResult, and a failed login shows the network-error panel instead.
        /// </summary>
        public void Init()
        {
            if (_spliteLine && _insert3DLocalBtn)
            {
                _spliteLine.gameObject.SetActive(false);
                _insert3DLocalBtn.gameObject.SetActive(true);
            }

            // The static flag is shared by every instance, so a later opening skips the login.
            if (ResourcesCenterDataMgr.silnetLoginInit) //已经初始化过了, 直接刷新数据showmore
            {
                ResourcesCenterDataMgr.Instance.RefreshThreeModeCategories("ThreeModel", "", OnTagResult);
            }
            else
            {
                HideNetError();
                ContentManager.Instance.SilnetLogin(() =>
                {
                    // Set only on success, so a failed login is tried again on the next Init.
                    ResourcesCenterDataMgr.silnetLoginInit = true;
                    ResourcesCenterDataMgr.Instance.RefreshThreeModeCategories("ThreeModel", "", OnTagResult);
                }, () =>
                {
                    ShowNetError();
                    _modelNetError = false;
                });
            }
        }

        /// <summary>
        /// A null or empty tag list is treated like a network failure; only a non-empty list builds
        /// the tag column.
        /// </summary>
        private void OnTagResult(List<ResourceTag> tags)
        {
            HideNetError();
            if (tags != null && tags.Count > 0)
            {
                SetData(tags);
                _modelNetError = true;
            }
            else
            {
                ShowNetError();
                _modelNetError = false;
            }
        }

        /// <summary>
        /// Creates one toggle per level-1 tag with its title, hover tip, count, icon and hover
        /// handlers, and attaches the sub-tag menu to tags that have children. The first tag is
        /// switched on, which triggers the first data request through its listener.
        /// </summary>
        public void SetData(List<ResourceTag> tags)
        {
            _data = tags;
            var first = true;
            var tempAltas = RCUtil.LoadAsset<GameObject>("ResourceTagItem2.prefab");
            var toggleGroup = _tagParentTr.GetComponent<ToggleGroup>();
            foreach (var tag in tags)
            {
                var itemGo = GameObject.Instantiate<GameObject>(tempAltas);
                itemGo.name = tag.Identifier;
                itemGo.transform.SetParent(_tagParentTr, false);
                var titleText = itemGo.transform.Find("Title").GetComponent<Text>();
                titleText.text = tag.Title;
                // The title is cut to fit 76 units with an ellipsis, and the full title stays
                // available through the hover tip.
                titleText.SetTextWithEllipsis(76);
                var itemTg = itemGo.GetComponent<Toggle>();
                itemTg.group = toggleGroup;
                // Added before isOn is set below, so switching on the first tag already runs
                // OnTagSelectChanged.
                itemTg.onValueChanged.AddListener(x =>
                {
                    if (_searchWidget)
                    {
                        // Clears the search field before the tag change is handled.
                        _searchWidget.OnClearBtnClick();
                    }

                    OnTagSelectChanged(x, tag, itemGo);
                });
                MouseHoverTip.AddMouseHoverTip(itemGo.gameObject,
                                               tag.Title,
                                               TextAnchor.MiddleLeft);

                UIEventListen.Get(itemGo.gameObject).onEnter +=
                    (_) => { OnTagSelectEnter(tag, itemGo); };
                UIEventListen.Get(itemGo.gameObject).onExit +=
                    (_) => { OnTagSelectExit(tag, itemGo); };
                var countText = itemGo.transform.Find("Count").GetComponent<Text>();
                // The count is fetched for each tag asynchronously and written as (n) when it
                // arrives.
                ResourcesCenterDataMgr.Instance.LoadThreeDTagTotal(tag.Identifier, x =>
                {
                    countText.text = $"({x})";
                });

                var icon = itemGo.transform.Find("Icon").GetComponent<Image>();
                // Looks for a tag-specific icon with the resolution suffix and falls back to the
                // generic normal icon.
                var sp = RCUtil.LoadAsset<Sprite>($"icon-{tag.Identifier}{ScreenResolutionHelper.AddDirExtension}.png");
                if (sp == null)
                {
                    sp = RCUtil.LoadAsset<Sprite>($"icon-tag-normal.png");
                }

                icon.sprite = sp;
                // Only the first tag is switched on; the ToggleGroup keeps the rest off.
                if (first)
                {
                    first = false;
                    itemTg.isOn = true;
                }

                if (tag.SubTag != null && tag.SubTag.Count > 0)
                {
                    //拥有子菜单
                    SetupSubMenu(itemGo, tag);
                }

            }
        }

        /// <summary>
        /// Clears the Selected flag on every level-1 tag except the one passed in.
        /// </summary>
        private void ResetTagSelected(ResourceTag selectTag)
        {
            foreach (var tag in _data)
            {
                if (selectTag != tag)
                {
                    tag.Selected = false;
                }
            }
        }

        /// <summary>
        /// Wires hover behaviour for a tag with children. Entering opens the ThreeDTags menu beside
        /// the item. Leaving either the item or the menu starts a one-second timer that closes it,
        /// and entering the menu or an item cancels that timer.
        /// </summary>
        private void SetupSubMenu(GameObject itemGo, ResourceTag tag)
        {
            var menuParent = _windowTr;
            UIEventListen.Get(itemGo).onEnter += (data) =>
            {
                tag.Selected = true;
                ResetTagSelected(tag);
                // Compares pointer and tag-panel heights in screen space. When the pointer is less
                // than 6 units above the panel's reference point, the menu is not opened.
                var position1 = Input.mousePosition;
                var position2 =
                    RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera,
                                                            _tagPanelTr.position);
                if ((position1.y - position2.y - 6f) < 0)
                {
                    return;
                }

                // Cancels any pending close so that moving between items does not shut the menu
                // just opened.
                if (_hideSubMenu != null)
                {
                    _hideSubMenu.Dispose();
                    _hideSubMenu = null;
                }

                var subView = UIManager.Instance.Open<ThreeDTags>();
                subView.SetParentTag(tag);
                // _lv2Tag hands the previously chosen sub-tag to the menu.
                subView.SetData(tag.SubTag, _lv2Tag);

                // Picking the sub-tag already shown does nothing. Otherwise the menu closes and
                // page 1 of the sub-tag is requested. _childMenuRequest is raised before
                // SelectedTag so that the parent toggle it switches on does not start its own
                // request.
                subView.onTagSelected = (subTag) =>
                {
                    if (subTag == _currentTag)
                    {
                        return;
                    }

                    UIManager.Instance.Close<ThreeDTags>();
                    _currentPage = 1;
                    _currentTag = subTag;
                    _lv2Tag = subTag;
                    _childMenuRequest = true;
                    SelectedTag(subTag);
                    RequestData();
                };

                subView.transform.SetParent(menuParent, false);

                // Uses the canvas camera when the menu sits under a canvas, and the main camera
                // otherwise, for the screen-to-local conversion.
                var canvas = subView.GetComponentInParent<Canvas>();
                var uiCam = CameraManager.MainCamera;
                if (canvas != null)
                {
                    uiCam = canvas.worldCamera;
                }

                // Converts the item's world position to a point local to the window, then offsets
                // the menu to the right by 100 units scaled by the screen ratio.
                var screenPoint = RectTransformUtility.WorldToScreenPoint(uiCam, itemGo.transform.position);
                RectTransformUtility
                    .ScreenPointToLocalPointInRectangle(menuParent, screenPoint, uiCam, out var localPoint);
                subView.transform.localPosition =
                    (Vector3) (localPoint +
                               new Vector2(100 * ScreenResolutionHelper.ScaleRatio,
                                           0));
                //监听子菜单事件
                UIEventListen.Get(subView.gameObject).onEnter = eventData =>
                {
                    if (_hideSubMenu != null)
                    {
                        _hideSubMenu.Dispose();
                        _hideSubMenu = null;
                    }
                };

                UIEventListen.Get(subView.gameObject).onExit = data1 =>
                {
                    // Leaving the menu schedules its close after one second unless the pointer
                    // comes back in.
                    _hideSubMenu = Observable.Timer(TimeSpan.FromSeconds(1))
                                             .Subscribe(_ =>
                                             {
                                                 UIManager.Instance.Close<ThreeDTags>();
                                             });
                };
            };

            // Leaving the tag item also starts the one-second close, so the pointer has that long
            // to reach the menu.
            UIEventListen.Get(itemGo).onExit += (data) =>
            {
                _hideSubMenu = Observable.Timer(TimeSpan.FromSeconds(1))
                                         .Subscribe(_ => { UIManager.Instance.Close<ThreeDTags>(); });
            };
        }

        /// <summary>
        /// Finds, by reference, the level-1 tag whose SubTag list holds the given sub-tag. It then
        /// switches on the toggle named with that tag's identifier so the parent is highlighted;
        /// toggle objects are named after tag identifiers in SetData.
        /// </summary>
        private void SelectedTag(ResourceTag subTag)
        {
            ResourceTag pTag = null;
            foreach (var resourceTag in _data)
            {
                if (resourceTag.SubTag != null)
                {
                    foreach (var sub in resourceTag.SubTag)
                    {
                        if (sub == subTag)
                        {
                            pTag = resourceTag;
                            break;
                        }
                    }

                    if (pTag != null)
                    {
                        break;
                    }
                }
            }

            foreach (Transform item in _tagParentTr)
            {
                if (item.gameObject.name == pTag.Identifier)
                {
                    item.GetComponent<Toggle>().isOn = true;
                }
            }
        }

        /// <summary>
        /// Forwards download progress to the matching card on this page, creating its mask handler
        /// on first use. It is ignored while a preview is open and for resources not on the page.
        /// </summary>
        protected void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            if (_playModelPreview)
            {
                return;
            }

            Node node;
            if (_nodes.TryGetValue(identifier, out node))
            {
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                node.loadHandler.UpdateProgress(item.totalProgress);
            }
        }

        /// <summary>
        /// Works like SetInsertText, but looks the card up by identifier and makes sure it has a
        /// load handler first.
        /// </summary>
        private void SetNodeInsertText(string identifier, DownloadStatus downloadStatus)
        {
            if (_nodes.TryGetValue(identifier, out var node))
            {
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                SetInsertText(node, downloadStatus);
            }
        }

        /// <summary>
        /// Sets the preview label, and sets the insert label from the download state. Complete
        /// shows Insert, Downloading shows the downloading label, and any other state shows the
        /// download prompt. Either label may be absent and is then left alone.
        /// </summary>
        private void SetInsertText(Node node, DownloadStatus downloadStatus)
        {
            var scale = ScreenResolutionHelper.ScaleRatio;
            if (node.previewText)
            {
                node.previewText.text = MultiLanguageDef.Ndr_Preview;
                node.previewText.SetTextWithEllipsis(76 * scale);
            }

            var insertText = MultiLanguageDef.Ndr_Insert;
            if (node.insertText)
            {
                if (downloadStatus == DownloadStatus.Complete)
                {
                    insertText = MultiLanguageDef.Ndr_Insert;
                }
                else if (downloadStatus == DownloadStatus.Downloading)
                {
                    insertText = MultiLanguageDef.Ndr_Downloading;
                }
                else
                {
                    insertText = MultiLanguageDef.Ndr_DownloadResource;
                }

                node.insertText.text = insertText;
                node.insertText.SetTextWithEllipsis(76 * scale);
            }
        }

        /// <summary>
        /// _identifier is taken before the preview check, so an import result that arrives later
        /// can still find this resource.
        /// </summary>
        protected void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            _identifier = newItem.identifier;

            if (_playModelPreview)
            {
                return;
            }

            Node node;
            if (_nodes.TryGetValue(newItem.identifier, out node))
            {
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                // Complete shows the success mark and the finished icon, and Error shows the
                // failure mark. Other states change only the button text below.
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    node.loadHandler.ShowMarkSuccResult(node.fullMask);
                    node.downloadFinishIcon.gameObject.SetActive(true);
                }
                else if (newItem.downloadStatus == DownloadStatus.Error)
                {
                    node.loadHandler.ShowMarkFialedResult(node.fullMask);
                }

                SetNodeInsertText(newItem.identifier, newItem.downloadStatus);
            }
        }

        /// <summary>
        /// Toggle listener for level-1 tags. Switching on highlights the item and requests page 1
        /// of the tag, unless the tag is already current or is the parent of a sub-tag just picked
        /// from the menu. Switching off restores the normal look.
        /// </summary>
        private void OnTagSelectChanged(bool selected, ResourceTag tag, GameObject node)
        {
            var icon = node.transform.Find("Icon").GetComponent<Image>();

            var titleText = node.transform.Find("Title").GetComponent<Text>();
            var countText = node.transform.Find("Count").GetComponent<Text>();
            if (selected)
            {
                // Re-selecting the current tag leaves everything unchanged, including its
                // highlight.
                if (tag == _currentTag)
                {
                    return;
                }

                Statistic3DType(tag.Title);

                // Tag-specific selected icon, with the generic selected icon as fallback.
                var sp1 = RCUtil.LoadAsset<Sprite>(
                    $"icon-{tag.Identifier}-选中{ScreenResolutionHelper.AddDirExtension}.png");
                if (sp1 == null)
                {
                    sp1 = RCUtil.LoadAsset<Sprite>($"icon-tag-selected.png");
                }

                icon.sprite = sp1;
                titleText.color = new Color32(225, 175, 43, 255);
                countText.color = new Color32(225, 175, 43, 255);
                titleText.transform.localScale = Vector3.one;

                // Example: picking a sub-tag sets _currentTag to it and _childMenuRequest to true,
                // then SelectedTag switches on its parent. The parent arrives here with an
                // identifier equal to the sub-tag's ParentId, so it is highlighted but no second
                // request replaces the sub-tag's.
                if (_currentTag != null && _currentTag.ParentId == tag.Identifier && _childMenuRequest)
                {
                    return;
                }

                // A plain level-1 choice forgets any earlier sub-tag and starts at page 1.
                _lv1Tag = tag;
                _lv2Tag = null;
                _currentTag = tag;
                _currentPage = 1;
                RequestData();
            }
            else
            {
                var sp = RCUtil.LoadAsset<Sprite>($"icon-{tag.Identifier}{ScreenResolutionHelper.AddDirExtension}.png");
                if (sp == null)
                {
                    sp = RCUtil.LoadAsset<Sprite>($"icon-tag-normal.png");
                }

                icon.sprite = sp;
                titleText.color = Color.white;
                titleText.transform.localScale = Vector3.one;
                countText.color = new Color32(140, 140, 140, 255);
            }
        }

        /// <summary>
        /// Sends the 3D type statistic with the chosen tag title as its value.
        /// </summary>
        private void Statistic3DType(string value)
        {
            var track = new Dictionary<string, string>();
            track.Add("ShowMore3dType", value);
            StatisticManager.Instance
                            .StatisticEventMap(StatisticEventImpl.Instance.statisticData[
                                                   StatisticEventType.ShowMoreViewFunction_3D_Type], track);
        }

        /// <summary>
        /// The hover highlight uses the same colour and icon as the selected state.
        /// </summary>
        private void OnTagSelectEnter(ResourceTag tag, GameObject node)
        {
            var icon = node.transform.Find("Icon").GetComponent<Image>();
            var titleText = node.transform.Find("Title").GetComponent<Text>();
            var countText = node.transform.Find("Count").GetComponent<Text>();
            titleText.color = new Color32(225, 175, 43, 255);
            countText.color = new Color32(225, 175, 43, 255);
            titleText.transform.localScale = Vector3.one;
            var sp1 = RCUtil.LoadAsset<Sprite>(
                $"icon-{tag.Identifier}-选中{ScreenResolutionHelper.AddDirExtension}.png");
            if (sp1 == null)
            {
                sp1 = RCUtil.LoadAsset<Sprite>($"icon-tag-selected.png");
            }

            icon.sprite = sp1;
        }

        private void OnTagSelectExit(ResourceTag tag, GameObject node)
        {
            // A switched-on toggle keeps its selected look when the pointer leaves.
            var toggle = node.GetComponent<Toggle>();
            if (toggle != null && toggle.isOn)
            {
                return;
            }

            var icon = node.transform.Find("Icon").GetComponent<Image>();
            var titleText = node.transform.Find("Title").GetComponent<Text>();
            var countText = node.transform.Find("Count").GetComponent<Text>();
            var sp = RCUtil.LoadAsset<Sprite>($"icon-{tag.Identifier}{ScreenResolutionHelper.AddDirExtension}.png");
            if (sp == null)
            {
                sp = RCUtil.LoadAsset<Sprite>($"icon-tag-normal.png");
            }

            icon.sprite = sp;
            titleText.color = Color.white;
            titleText.transform.localScale = Vector3.one;
            countText.color = new Color32(140, 140, 140, 255);
        }

        /// <summary>
        /// Stores the keyword and requests the current page for the current tag; the page number is
        /// not reset here.
        /// </summary>
        private void OnSearch(string keyword, bool isBtnClick = false)
        {
            _keyword = keyword;
            RequestData();
            StatisticManager.Instance
                            .StatisticEvent(StatisticEventImpl.Instance.statisticData[
                                                StatisticEventType.ShowMoreViewFunction_Search]);
        }

        /// <summary>
        /// Only empties the stored keyword; the list on screen stays until the next request.
        /// </summary>
        private void OnClearSearchResult()
        {
            _keyword = string.Empty;
        }

        /// <summary>
        /// Inserts a resource. Formats the data manager reports as unsupported get an alert and
        /// stop there. Otherwise the import model is hidden and the identifier remembered. A
        /// locally available file is inserted right away, while a missing file goes through
        /// InsertPlaceholder.FakeInsert and is counted as a download.
        /// </summary>
        private void OnItemInsert(Node node, ResourceEntity entity)
        {
            Debug.LogFormat("OnInsert:{0},", entity.Title);
            _playModelPreview = false;
            if (ResourcesCenterDataMgr.Instance.NonsupportThreeDResources(entity.FormatType))
            {
                DlgSimpleAlert.Open(MultiLanguageDef.Ndr_NotSupportFileInsert);
                return;
            }

            var container = Autofac.DependencyInjection.Container;
            container.Resolve<ImportItemModel>().SetModelVisable(false);

            _identifier = entity.Identifier;
            var file = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", entity.Identifier);
            if (!string.IsNullOrEmpty(file))
            {
                var inserter = new InsertItemModel();
                inserter.Insert(file);
                node.downloadFinishIcon.gameObject.SetActive(true);

                StatisticManager.Instance
                                .StatisticEvent(StatisticEventImpl.Instance.statisticData[
                                                    StatisticEventType.ShowMoreViewFunction_Insert]);
            }
            else
            {
                new InsertPlaceholder().FakeInsert("ThreeModel", entity, -1);
                StatisticManager.Instance
                                .StatisticEvent(StatisticEventImpl.Instance.statisticData[
                                                    StatisticEventType.ShowMoreViewFunction_DownloadResource]);
            }
        }

        /// <summary>
        /// Marks the card of the last remembered resource with the import outcome. Fail and
        /// Abnormal both show the failure mark, and other import types do nothing.
        /// </summary>
        private void OnModelEventImport(object sender, ModelEventArgs e)
        {
            if (string.IsNullOrEmpty(_identifier))
            {
                return;
            }
            if (_nodes.TryGetValue(_identifier, out var node))
            {
                if (node.loadHandler == null)
                {
                    // Here the handler comes from RCUtil.AttchLoadHandler rather than this class's
                    // own method.
                    node.loadHandler = RCUtil.AttchLoadHandler(node.root);
                }

                if (e.ImportType == ImportTypeEnum.Success)
                {
                    node.loadHandler?.ShowMarkSuccResult(node.fullMask);
                }
                else if (e.ImportType == ImportTypeEnum.Fail
                         || e.ImportType == ImportTypeEnum.Abnormal)
                {
                    node.loadHandler?.ShowMarkFialedResult(node.fullMask);
                }
            }
        }

        /// <summary>
        /// Hides this dialog and the import model, then opens ThreeDPreview with the entity and the
        /// items of the current result. On close, the current page is requested again, which
        /// rebuilds the cards, and the dialog reappears. _playModelPreview stays set until OnEnter
        /// or OnItemInsert clears it.
        /// </summary>
        private void OnItemPreView(Node node, ResourceEntity entity)
        {
            _playModelPreview = true;
            gameObject.SetActive(false);
            var container = Autofac.DependencyInjection.Container;
            container.Resolve<ImportItemModel>().SetModelVisable(false);
            var preview = UIManager.Instance.Open<ThreeDPreview>();
            preview.SetData(entity, ResourcesCenterDataMgr.Instance.CurrentResourceResultEntity.Items);
            preview.CloseCallback = () =>
            {
                RequestData();
                StatisticManager.Instance
                                .StatisticEvent(
                                    StatisticEventImpl.Instance.statisticData[
                                        StatisticEventType.ThreeDPreviewFunction_Close]);
                gameObject.SetActive(true);
            };

            StatisticManager.Instance
                            .StatisticEvent(StatisticEventImpl.Instance.statisticData[
                                                StatisticEventType.ShowMoreViewFunction_Preview]);
        }

        /// <summary>
        /// Marks a card on this page as downloaded: the finished icon is shown, the mask hidden and
        /// the button text set to Insert.
        /// </summary>
        private void OnDownloadViewEvent(string identifier)
        {
            //当前页中
            if (_nodes.TryGetValue(identifier, out var node))
            {
                if (node.loadHandler == null)
                {
                    node.loadHandler = AttchLoadHandler(node.root);
                }

                node.downloadFinishIcon.gameObject.SetActive(true);
                node.loadHandler.HideMark();
                SetInsertText(node, DownloadStatus.Complete);
            }
        }

        /// <summary>
        /// The single path for loading a page. It clears the cards, hides the empty icon, starts
        /// the spinner, and asks for up to 20 ThreeModel items for the current tag, page and
        /// keyword. Nothing happens before a tag has been chosen.
        /// </summary>
        private void RequestData()
        {
            if (_currentTag == null)
            {
                return;
            }

            ClearAll();
            HideEmpty();
            ShowLoading();
            ResourcesCenterDataMgr.Instance.LoadThreeModes("ThreeModel", _currentTag.Identifier, ResponseData,
                                                           _currentPage, _keyword, 20);
        }

        /// <summary>
        /// Handles a page reply. A reply for a page other than _currentPage is dropped, leaving the
        /// spinner running for the awaited reply; for example, clicking page 2 and then page 3
        /// quickly discards the page 2 reply. StatusCode -1 shows the network-error panel and a
        /// null or empty result shows the empty icon; both hide the page widget.
        /// </summary>
        private void ResponseData(ResourceResultEntity entity)
        {
            // Cleared before the stale check, so even a dropped reply ends the sub-tag guard.
            _childMenuRequest = false;
            if (entity != null && entity.PageNumber != _currentPage)
            {
                LogHelper.Log("Response entity is wrong", LogHelper.LogType.Error);
                return;
            }

            HideLoading();
            HideNetError();
            if (entity != null && entity.StatusCode == -1)
            {
                ShowNetError();
                _pageWidget.gameObject.SetActive(false);
            }
            else if (entity == null || entity.Count == 0)
            {
                ShowEmpty();
                _pageWidget.gameObject.SetActive(false);
            }
            else
            {
                HideEmpty();
                SetupItems(entity.Items);
                _pageWidget.gameObject.SetActive(true);
                // TotalPage is read from the entity and passed to the page widget together with
                // the current page.
                _modelResourceTotal = entity.TotalPage();
                _pageWidget.SetPageData(entity.TotalPage(), _currentPage);
            }
        }

        /// <summary>
        /// Destroys children from last to first so indices stay valid; Unity defers the actual
        /// destruction to the end of the frame. The node map is cleared along with them.
        /// </summary>
        private void ClearAll()
        {
            for (var i = _dataTr.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(_dataTr.GetChild(i).gameObject);
            }

            _nodes.Clear();
        }

        /// <summary>
        /// Builds one card per entity, skipping entities whose TotalSourceSize is 0, so a page may
        /// show fewer cards than were returned. Each card gets its title, size, thumbnail, labels,
        /// hover details, button text and click handlers, and is entered in _nodes.
        /// </summary>
        private void SetupItems(List<ResourceEntity> entitas)
        {
            var itemPrefab = RCUtil.LoadAsset<GameObject>("CommonListItem.prefab");
            foreach (var entity in entitas)
            {
                if (entity.TotalSourceSize == 0)
                {
                    continue;
                }

                var itemGo = GameObject.Instantiate<GameObject>(itemPrefab);
                itemGo.transform.SetParent(_dataTr, false);
                var node = new Node(itemGo.transform);
                node.nameText.text = entity.Title;
                var scale = ScreenResolutionHelper.ScaleRatio;
                node.nameText.SetTextWithEllipsis(122*scale);
                node.sizeText.text = StrHelper.GenSizeStr(entity.TotalSourceSize);

                // The thumbnail loads asynchronously, and the null check covers a card whose image
                // has been destroyed by the time it arrives.
                ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, t2d =>
                {
                    if (node.thumImg != null)
                    {
                        var contentSize = node.thumImg.rectTransform.sizeDelta;
                        node.thumImg.rectTransform.sizeDelta =
                            RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height),
                                                    contentSize); //这么做是为了cover横纵双方的方法
                        node.thumImg.texture = t2d;
                    }
                });
                node.newIcon.gameObject.SetActive(entity.IsNewTag);
                node.hotIcon.gameObject.SetActive(entity.IsHotTag);
                node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
                node.SetupHoverEvent(entity);
                node.root.Find("Selected").gameObject.SetActive(false);
                //设置初始化文本样式
                SetInsertText(node, DownloadStatus.Wait);
                // LoadFile runs on a worker through Observable.Start, and the result returns to
                // the main thread before any UI is touched. A non-empty path means the file is
                // already local, so the card shows as downloaded.
                Observable.Start(() =>
                                  {
                                      var file = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel",
                                          entity.Identifier);
                                      return file;
                                  }).ObserveOnMainThread() //返回主线程操作
                          .Subscribe(filePath =>
                          {
                              if (!string.IsNullOrEmpty(filePath))
                              {
                                  Debug.LogFormat("##############{0}", filePath);
                                  node.downloadFinishIcon.gameObject.SetActive(true);
                                  SetInsertText(node, DownloadStatus.Complete);
                              }
                          });
                node.insertBtn.onClick.AddListener(() =>
                {
                    OnItemInsert(node, entity);
                });
                node.previewBtn.onClick.AddListener(() =>
                {
                    OnItemPreView(node, entity);
                });

                // A duplicate identifier on the same page replaces the earlier card in the map, so
                // events reach only the last one.
                if (_nodes.TryGetValue(entity.Identifier, out var n))
                {
                    _nodes[entity.Identifier] = node;
                }
                else
                {
                    _nodes.Add(entity.Identifier, node);
                }
            }
        }

        /// <summary>
        /// Instantiates the insert mask prefab under the card and adds the handler that shows
        /// progress and result marks.
        /// </summary>
        protected ResourceLoadHandler AttchLoadHandler(Transform parent)
        {
            var maskPrefab = RCUtil.LoadAsset<GameObject>("InsertMask.prefab");
            var maskParent = GameObject.Instantiate<GameObject>(maskPrefab);
            maskParent.transform.SetParent(parent, false);
            var loadHandler = maskParent.AddComponent<ResourceLoadHandler>();
            return loadHandler;
        }

        /// <summary>
        /// Disposes any earlier spin before subscribing, so repeated calls never stack rotations.
        /// The icon turns 10 degrees clockwise each frame.
        /// </summary>
        private void ShowLoading()
        {
            _loadingIcon.gameObject.SetActive(true);
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }

            _rotateLoadingIconTask = Observable.EveryUpdate().Subscribe(_ =>
            {
                _loadingIcon.transform.Rotate(Vector3.forward, -10);
            });
        }

        private void HideLoading()
        {
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }

            _loadingIcon.gameObject.SetActive(false);
        }

        private void ShowEmpty()
        {
            _emptyIcon.gameObject.SetActive(true);
        }

        private void HideEmpty()
        {
            _emptyIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// The panel is optional, so both helpers check it first.
        /// </summary>
        private void ShowNetError()
        {
            if (_NetPanel)
                _NetPanel.gameObject.SetActive(true);
        }

        private void HideNetError()
        {
            if (_NetPanel)
                _NetPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Caches the controls of one resource card, found by fixed paths under the CommonListItem
        /// prefab. The prefab must contain every path used in the constructor. The event handlers
        /// create loadHandler lazily.
        /// </summary>
        private class Node
        {
            public Transform root;
            public Text nameText;
            public Text sizeText;
            public Button insertBtn;
            public Button previewBtn;
            public RectTransform mask;
            public RectTransform fullMask;
            public RawImage thumImg;
            public Image newIcon;
            public Image hotIcon;
            public Image essenceIcon;
            public Image praiseImage;
            public Image downloadFinishIcon;
            public RectTransform nameBg;
            public RectTransform detailInfo;
            public Text nameText2;
            public Text fromText;
            public Text authorText;
            public Text downloadText;
            public Text praiseText;
            public Text insertText;
            public Text previewText;
            public ResourceLoadHandler loadHandler;

            public Node(Transform root)
            {
                this.root = root;
                nameText = root.Find("Mask/NameBg/Name").GetComponent<Text>();
                sizeText = root.Find("Mask/Size/Text").GetComponent<Text>();
                insertBtn = root.Find("Bottom/Menu/InsertBtn").GetComponent<Button>();
                // The Text is looked up on the button object itself. When none is there the field
                // is null, and SetInsertText skips it.
                insertText = root.Find("Bottom/Menu/InsertBtn").GetComponent<Text>();
                previewBtn = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>();
                previewText = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Text>();
                mask = root.Find("Mask").GetComponent<RectTransform>();
                fullMask = root.Find("FullMask").GetComponent<RectTransform>();
                thumImg = root.Find("Mask/Thumbnail").GetComponent<RawImage>();
                newIcon = root.Find("Mask/Labels/New").GetComponent<Image>();
                hotIcon = root.Find("Mask/Labels/Hot").GetComponent<Image>();
                essenceIcon = root.Find("Mask/Labels/Essence").GetComponent<Image>();
                downloadFinishIcon = root.Find("DownloadFinish").GetComponent<Image>();
                nameBg = root.Find("Mask/NameBg").GetComponent<RectTransform>();
                detailInfo = root.Find("Mask/DetailInfo").GetComponent<RectTransform>();
                nameText2 = this.root.Find("Mask/DetailInfo/Title").GetComponent<Text>();
                fromText = root.Find("Mask/DetailInfo/From/Text").GetComponent<Text>();
                authorText = root.Find("Mask/DetailInfo/Author/Text").GetComponent<Text>();
                downloadText = root.Find("Mask/DetailInfo/Bottom/Download/Text").GetComponent<Text>();
                praiseText = root.Find("Mask/DetailInfo/Bottom/Praise/Text").GetComponent<Text>();
                praiseImage = root.Find("Mask/DetailInfo/Bottom/Praise").GetComponent<Image>();

                root.Find("Mask/Size").gameObject.SetActive(true);
            }

            /// <summary>
            /// Hovering the name strip fades it out and shows the detail block; leaving restores
            /// alpha 0.8 and hides the block. Both handlers are assigned with =, replacing earlier
            /// ones.
            /// </summary>
            public void SetupHoverEvent(ResourceEntity entity)
            {
                UIEventListen.Get(nameBg.gameObject).onEnter = data =>
                {
                    nameBg.GetComponent<CanvasGroup>().alpha = 0f;
                    detailInfo.gameObject.SetActive(true);
                    // Shortens the title one character at a time, starting from 30, until its
                    // preferred height is at most 37. Example: a title too tall at 30 and 29
                    // characters but fitting at 28 is set three times.
                    var len = 30;
                    var exceed = false;
                    do
                    {
                        var cutStr = StrHelper.CutString(entity.Title, len);
                        nameText2.text = cutStr;
                        exceed = nameText2.preferredHeight > 37f;
                        len--;
                    } while (exceed);

                    // Sponsor and author rows are shown only when non-empty.
                    if (!string.IsNullOrEmpty(entity.Sponsor))
                    {
                        fromText.transform.parent.gameObject.SetActive(true);
                        fromText.text = entity.Sponsor;
                    }
                    else
                    {
                        fromText.transform.parent.gameObject.SetActive(false);
                    }

                    if (!string.IsNullOrEmpty(entity.Author))
                    {
                        authorText.transform.parent.gameObject.SetActive(true);
                        authorText.text = entity.Author;
                    }
                    else
                    {
                        authorText.transform.parent.gameObject.SetActive(false);
                    }

                    // The praise row is hidden. Download and like counts are requested fresh on
                    // each hover and written when they arrive.
                    praiseImage?.gameObject.SetActive(false);
                    ResourcesCenterDataMgr.Instance.UpdateDownloadsAndLikes(entity.Identifier,
                        info =>
                        {
                            downloadText.text = info.DownloadCount.ToString();
                            praiseText.text = info.Likes.ToString();

                        });
                };

                UIEventListen.Get(nameBg.gameObject).onExit = data =>
                {
                    nameBg.GetComponent<CanvasGroup>().alpha = 0.8f;
                    detailInfo.gameObject.SetActive(false);
                };
            }
        }
    }
}
