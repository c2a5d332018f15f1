/*
 * Drives a dialog that lists subject tools by tag. A column of tag toggles sits on the left, and
 * on the right a grid of list items is fetched from ResourcesCenterDataMgr 20 at a time, with a
 * search box and a pager. Selecting a tag resets the keyword and page, then requests that tag's
 * items. Each response stops the loading spinner and either shows the empty icon or builds one
 * Node per entity. A _state flag decides whether search and paging reload the tool grid in
 * subjectPanel1 or the word card grid in subjectPanel2, which is entered through the WordCard item
 * and left through the back button or a tag change. OnEnter must run before SetData, because
 * SetData's first toggle immediately starts a request that uses the bound fields and the pager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ND3DPPTCommon;
using UniRx;
using PriviZo.DataProvider.BaseData;
using ND3DPPTCommon.Extension;
using UnityEngine.EventSystems;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    /// <summary>
    /// 基础工具
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ShowMoreSubjectTool.prefab")]
    public class ShowMoreViewSubjectTool : DlgModelBase
    {
        /// <summary>
        /// Caches the child components of one CommonListItem instance so click and thumbnail
        /// callbacks can reach them. Every path looked up in the constructor must exist in the
        /// prefab, otherwise GetComponent is called on null and the constructor throws.
        /// </summary>
        private class Node
        {
            public Transform root;
            public Transform nameNode;
            public Text nameText;
            public Text sizeText;
            public Button insertBtn;
            public Button previewBtn;
            public RectTransform splitLine;
            public Button singleBtn;
            public RectTransform mask;
            public RectTransform fullMask;
            public RawImage thumImg;
            public Image newIcon;
            public Image hotIcon;
            public Image essenceIcon;
            public Image downloadFinishIcon;

            /// <summary>
            /// Created lazily by the first insert click through AttchLoadHandler and reused by
            /// later clicks on the same item, so repeated clicks add no further InsertMask
            /// children.
            /// </summary>
            public ResourceLoadHandler loadHandler;

            public Node(Transform root)
            {
                this.root = root;
                this.nameNode = root.Find("Mask/NameBg").GetComponent<Transform>();
                this.nameText = root.Find("Mask/NameBg/Name").GetComponent<Text>();
                this.sizeText = root.Find("Mask/Size/Text").GetComponent<Text>();
                this.insertBtn = root.Find("Bottom/Menu/InsertBtn").GetComponent<Button>();
                this.previewBtn = root.Find("Bottom/Menu/PreViewBtn").GetComponent<Button>();
                this.splitLine = root.Find("Bottom/Menu/Split").GetComponent<RectTransform>();
                this.singleBtn = root.Find("Bottom/Menu/SingleBtn").GetComponent<Button>();
                this.mask = root.Find("Mask").GetComponent<RectTransform>();
                this.fullMask = root.Find("FullMask").GetComponent<RectTransform>();
                this.thumImg = root.Find("Mask/Thumbnail").GetComponent<RawImage>();
                this.newIcon = root.Find("Mask/Labels/New").GetComponent<Image>();
                this.hotIcon = root.Find("Mask/Labels/Hot").GetComponent<Image>();
                this.essenceIcon = root.Find("Mask/Labels/Essence").GetComponent<Image>();
                this.downloadFinishIcon = root.Find("DownloadFinish").GetComponent<Image>();

                //大小暂时隐藏
                root.Find("Mask/Size").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// These paths are read only after OnEnter has called UiBind.AutoSetField with this
        /// transform, apart from the guarded check in AdaptScreenCenter.
        /// </summary>
        [TransformBind("ShowMore")] private RectTransform _showTransformRect;
        [TransformBind("ShowMore/TitlePanel/BtnClose")] private Button _closeBtn;
        [TransformBind("ShowMore/Content/TagPanel/Scroll View/Viewport/Content")] private RectTransform _tagParentTr;
        [TransformBind("ShowMore/Content/RightPanel/Top/SelectedTag/Text")] private Text _titleText;
        [TransformBind("ShowMore/Content/RightPanel/Top/SelectedTag/BackBtn")] private Button _wordcardBack;
        [TransformBind("ShowMore/Content/RightPanel/Top/SearchPanel")] private RectTransform _searchTr;
        /// <summary>
        /// subjectPanel1 holds the normal tool grid and subjectPanel2 the word card grid.
        /// ActiveWordCardPanel and HideWordCardPanel switch them against each other.
        /// </summary>
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/subjectPanel1")] private RectTransform _subjectPanel1;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/subjectPanel1/Viewport/Content")] private RectTransform _dataTr;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/subjectPanel2")] private RectTransform _subjectPanel2;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/subjectPanel2/Viewport/Content")] private RectTransform _dataTr2;
        [TransformBind("ShowMore/Content/RightPanel/Bottom/PagePanel")] private RectTransform _pageTr;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/loadingbg")] private RectTransform _loadingBg;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/loadingbg/Loading")] private RectTransform _loadingIcon;
        [TransformBind("ShowMore/Content/RightPanel/DataPanel/EmptyIcon")] private RectTransform _emptyIcon;

        /// <summary>
        /// Invoked by the close button and by nothing else, so with no handler set a click on close
        /// has no effect.
        /// </summary>
        public System.Action OnBack { get; set; }

        private SearchWidget _searchWidget;

        private PageWidget _pageWidget;

        /// <summary>
        /// Page number sent with each request, starting at 1. It goes back to 1 whenever the
        /// keyword, tag or mode changes, and the pager overwrites it.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Passed unchanged to both request kinds. Tag selection, mode switches and clearing set it
        /// to an empty string.
        /// </summary>
        private string _keyword;

        /// <summary>
        /// Items of the current normal page, keyed by entity Identifier. Dictionary.Add throws if
        /// one page holds two entities with the same identifier.
        /// </summary>
        private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
        /// <summary>
        /// Items of the current word card page. DownloadWordCardData and WordCardInsertCallBack
        /// look items up here, so a callback for an item that is no longer on the page finds
        /// nothing.
        /// </summary>
        private Dictionary<string, Node> _wordcardNodes = new Dictionary<string, Node>();

        /// <summary>
        /// Tag whose identifier RequestData sends. It is set only in OnTagSelectChanged, so
        /// RequestData depends on a tag having been selected first.
        /// </summary>
        private ResourcesCenterData.DataModel.ResourceTag _currentTag;
        /// <summary>
        /// Subscription that spins the loading icon every frame. It is kept so that a later
        /// ShowLoading or HideLoading can dispose it.
        /// </summary>
        private IDisposable _rotateLoadingIconTask;

        /// <summary>
        /// Chooses which request the pager and search box trigger: Normal reloads subject tools,
        /// WordCard reloads word cards.
        /// </summary>
        private LoadState _state;

        protected override void OnEnter()
        {
            base.OnEnter();

            // Binding comes first because every listener and widget setup below touches bound
            // fields.
            UiBind.AutoSetField(this, transform);

            _state = LoadState.Normal;

            _closeBtn.onClick.AddListener(() =>
            {
                OnBack?.Invoke();
            });
            // The back button only applies to word card mode, so it starts hidden.
            _wordcardBack.gameObject.SetActive(false);
            _wordcardBack.onClick.AddListener(() =>
            {
                HideWordCardPanel();
            });

            // The search and pager widgets come from prefabs and get their behaviour component
            // added at runtime. SetParent with false keeps their local layout rather than their
            // world position.
            var searchPrefab = RCUtil.LoadAsset<GameObject>("SearchWidget.prefab");
            var searchGo = Instantiate(searchPrefab);
            _searchWidget = searchGo.AddComponent<SearchWidget>();
            _searchWidget.transform.SetParent(_searchTr, false);
            _searchWidget.onSearch = OnSearch;
            _searchWidget.onClear = OnClearSearchResult;
            _searchWidget.ShowIcon(false);

            var pagePrefab = RCUtil.LoadAsset<GameObject>("PageWidget.prefab");
            var pageGo = Instantiate(pagePrefab);
            _pageWidget = pageGo.AddComponent<PageWidget>();
            _pageWidget.transform.SetParent(_pageTr, false);
            // Vector2.one places the pager one unit from its anchor on each axis.
            _pageWidget.GetComponent<RectTransform>().anchoredPosition = Vector2.one;
            // A page click keeps the current keyword and mode and only replaces the page number.
            _pageWidget.onPageChanged = i =>
            {
                _currentPage = i;
                if (_state == LoadState.Normal)
                {
                    RequestData();
                } else
                {
                    RequestWordcardData();
                }
            };
        }

        /// <summary>
        /// New search text always restarts at page 1 of whichever grid is showing.
        /// </summary>
        private void OnSearch(string keyword, bool isBtnClick = false)
        {
            _keyword = keyword;
            _currentPage = 1;
            if (_state == LoadState.Normal)
            {
                RequestData();
            } else
            {
                RequestWordcardData();
            }
        }

        /// <summary>
        /// Only forgets the keyword and reloads nothing. The grid keeps its filtered results until
        /// the next page change, search or tag change requests again without a keyword.
        /// </summary>
        private void OnClearSearchResult()
        {
            _keyword = string.Empty;
        }

        /// <summary>
        /// Removes the old items and the empty icon and starts the spinner before calling the
        /// manager, which answers in ResposeData. The call passes the "SubjectTool" string, the
        /// selected tag's identifier, the page, the keyword and a page size of 20.
        /// </summary>
        private void RequestData()
        {
            ClearAll();
            HideEmpty();
            ShowLoading();
            ResourcesCenterData.ResourcesCenterDataMgr.Instance.LoadSubjectToolsMore("SubjectTool", _currentTag.Identifier, ResposeData, _currentPage, _keyword, 20);
        }

        protected override void Start()
        {
            base.Start();
            //基础工具不支持滚动加载更多

            AdaptScreenCenter();
        }

        /// <summary>
        /// Unity calls this when the RectTransform's dimensions change, so the panel is re-centred
        /// after a resize.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            AdaptScreenCenter();
        }

        /// <summary>
        /// Sets the panel's anchored position to half the screen size with y negated, so 1920x1080
        /// gives (960, -540). Integer division drops the odd pixel, so a height of 1081 still gives
        /// -540. The if relies on Unity's bool conversion and skips an unbound or destroyed rect.
        /// </summary>
        private void AdaptScreenCenter()
        {
            if (_showTransformRect)
            {
                int screeWidth = Screen.width;
                int screenHeight = Screen.height;
                int screenCenterWidth = screeWidth / 2;
                int screenCenterHeight = screenHeight / 2;

                _showTransformRect.anchoredPosition = new Vector2(screenCenterWidth, -screenCenterHeight);
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, but the dictionary is emptied at once. New
        /// items with the same identifiers can therefore be added in the same frame.
        /// </summary>
        private void ClearAll()
        {
            foreach (var node in _nodes)
            {
                Destroy(node.Value.root.gameObject);
            }

            _nodes.Clear();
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
        /// Disposing any running subscription first keeps a single rotation going. Each frame turns
        /// the icon 10 degrees clockwise about z, about 600 degrees a second at 60 frames per
        /// second.
        /// </summary>
        private void ShowLoading()
        {
            _loadingBg.gameObject.SetActive(true);

            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
            }
            _rotateLoadingIconTask = ObservableExtensions.Subscribe(Observable.EveryUpdate(), _ =>
            {
                _loadingIcon.transform.Rotate(Vector3.forward, -10);
            });
        }

        /// <summary>
        /// Nulling the field after disposing lets the next ShowLoading see that no spinner is
        /// active.
        /// </summary>
        private void HideLoading()
        {
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }
            _loadingBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Callback of LoadSubjectToolsMore. A null result, a zero count or a status other than 200
        /// each show the empty icon and leave the pager as it was. Otherwise the items are built
        /// and the pager receives the total page count and the current page.
        /// </summary>
        private void ResposeData(ResourceResultEntity entity)
        {
            HideLoading();
            if (entity == null || entity.Count == 0 || entity.StatusCode != 200)
            {
                ShowEmpty();
            } else
            {
                HideEmpty();
                SetupItems(entity.Items);
                _pageWidget.SetPageData(entity.TotalPage(), _currentPage);
            }
        }

        /// <summary>
        /// Builds one list item per entity, in list order, under the normal grid.
        /// </summary>
        private void SetupItems(List<ResourceEntity> entitas)
        {

            var prefab = RCUtil.LoadAsset<GameObject>("CommonListItem.prefab");

            for (int i = 0; i < entitas.Count; i++)
            {
                var entity = entitas[i];
                var go = Instantiate(prefab);
                go.transform.SetParent(_dataTr, false);

                var node = new Node(go.transform);
                node.nameText.text = entity.Title;

                // The thumbnail arrives asynchronously. Unity's overloaded null check makes the
                // early return catch an item that ClearAll destroyed in the meantime.
                ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, t2d =>
                {
                    if (node.thumImg == null)
                    {
                        return;
                    }
                    //根据图片的宽高，来确定显示宽高
                    var originSize = node.thumImg.rectTransform.sizeDelta;
                    node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), originSize);

                    node.thumImg.texture = t2d;
                });

                node.newIcon.gameObject.SetActive(entity.IsNewTag);
                node.hotIcon.gameObject.SetActive(entity.IsHotTag);
                node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
                // The prefab's Selected child is hidden on every item.
                node.root.Find("Selected").gameObject.SetActive(false);

                //这里单独对词卡做了个处理
                if (entity.Identifier == "WordCard")
                {
                    //词卡只有一个按钮，需要调整按钮状态
                    node.insertBtn.gameObject.SetActive(false);
                    node.previewBtn.gameObject.SetActive(false);
                    node.splitLine.gameObject.SetActive(false);
                    node.singleBtn.gameObject.SetActive(true);
                    // Entering word card mode always starts at page 1 with no keyword, whatever
                    // the search box shows.
                    node.singleBtn.onClick.AddListener(() =>
                    {
                        ActiveWordCardPanel();
                        _currentPage = 1;
                        _keyword = string.Empty;
                        RequestWordcardData();
                    });
                } else
                {
                    // The handler is created on the first click and reused on later clicks of the
                    // same item.
                    node.insertBtn.onClick.AddListener(() =>
                    {
                        if (node.loadHandler == null)
                        {
                            node.loadHandler = AttchLoadHandler(node.root);
                        }

                        // GroupLiteracy items skip loading the tool file. The manager's data is
                        // refreshed, the word card resource path is inserted and the success mark
                        // is shown straight away.
                        if(entity.Identifier == "GroupLiteracy")
                        {
                            ResourcesCenterDataMgr.Instance.RefreshGroupLiteracyData(entity);
                            new InsertItemWordCard().
                                Insert(entity.WordcardResPath);
                            if(node.loadHandler != null)
                            {
                                node.loadHandler.ShowMarkSuccResult(node.fullMask);
                            }
                            return;
                        }

                        //加载工具文件，插入html
                        ResourcesCenterDataMgr.Instance.LoadSubjectToolPath(entity, (ResourceEntity resourceEntity) =>
                        {
                            // Runs once the tool file is available. It inserts the local path as
                            // an InsertItemCef item sized 700 by 500, then marks success on the
                            // full mask using the handler created before the load began.
                            var item = new InsertItemCef();
                            item.SetCefWidth(700);
                            item.SetCefHeight(500);
                            item.Insert(resourceEntity.SubjectToolLocalPath);

                            node.loadHandler.ShowMarkSuccResult(node.fullMask);
                        });


                    });

                    // GroupLiteracy previews take their own route, which refreshes the manager's
                    // data first.
                    node.previewBtn.onClick.AddListener(() =>
                    {
                        if(entity.Identifier == "GroupLiteracy")
                        {
                            GroupLiteracyPreview(node, entity);
                            return;
                        }

                        OnItemPreView(node, entity);
                    });
                }

                _nodes.Add(entity.Identifier, node);
            }
        }

        /// <summary>
        /// Adds an InsertMask instance as a child of the item and puts a ResourceLoadHandler on it.
        /// The insert paths then report their results through this handler.
        /// </summary>
        protected ResourceLoadHandler AttchLoadHandler(Transform parent)
        {
            var prefab = RCUtil.LoadAsset<GameObject>("InsertMask.prefab");

            var go = Instantiate(prefab);
            go.transform.SetParent(parent, false);
            var handler = go.AddComponent<ResourceLoadHandler>();

            return handler;
        }

        #region 词卡

        /// <summary>
        /// Only switches the mode and panels. The caller issues the word card request afterwards.
        /// </summary>
        private void ActiveWordCardPanel()
        {
            _state = LoadState.WordCard;
            _wordcardBack.gameObject.SetActive(true);
            _subjectPanel2.gameObject.SetActive(true);
            _subjectPanel1.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns to normal mode, resets page and keyword, and reloads the tool grid. Tag
        /// selection reuses this, so choosing a tag also leaves word card mode. Word card items are
        /// not destroyed here; they are hidden with their panel until the next word card request
        /// clears them.
        /// </summary>
        private void HideWordCardPanel()
        {
            _currentPage = 1;
            _keyword = string.Empty;
            _state = LoadState.Normal;
            _subjectPanel2.gameObject.SetActive(false);
            _subjectPanel1.gameObject.SetActive(true);
            _wordcardBack.gameObject.SetActive(false);
            RequestData();
        }

        enum LoadState
        {
            Normal,
            WordCard
        }

        #endregion

        /// <summary>
        /// Hides this dialog while SubjectToolPreview is open, and the preview's close callback
        /// shows it again.
        /// </summary>
        private void OnItemPreView(Node node, ResourceEntity entity)
        {
            gameObject.SetActive(false);
            var previewDialog = UIManager.Instance.Open<SubjectToolPreview>();
            previewDialog.SetData(entity, false);
            previewDialog.CloseCallback = () =>
            {
                gameObject.SetActive(true);
            };
        }

        /// <summary>
        /// Builds one toggle per tag, in list order, all in the content's ToggleGroup, with hover
        /// and selection styling. The count text shows the manager's total for the tag, so a total
        /// of 12 reads "(12)".
        /// </summary>
        public void SetData(List<ResourceTag> tags)
        {
            var resourceTagsPrefab = RCUtil.LoadAsset<GameObject>("ResourceTagItem2.prefab");

            var toggleGroup = _tagParentTr.GetComponent<ToggleGroup>();
            for(int i=0;i < tags.Count; i++)
            {
                var tag = tags[i];
                var itemGo = Instantiate(resourceTagsPrefab);
                itemGo.transform.SetParent(_tagParentTr, false);

                var title = itemGo.transform.Find("Title").GetComponent<Text>();
                title.text = tag.Title;
                var toggle = itemGo.GetComponent<Toggle>();
                toggle.group = toggleGroup;
                // tag and itemGo are declared inside the loop, so each lambda captures its own
                // item.
                toggle.onValueChanged.AddListener(isOn => OnTagSelectChanged(isOn, tag, itemGo));

                UIEventListen.Get(toggle.gameObject).onEnter += (data) =>
                {
                    OnTagSelectEnter(tag, itemGo);
                };
                UIEventListen.Get(toggle.gameObject).onExit += (data) =>
                {
                    OnTagSelectExit(tag, itemGo);
                };

                var countNode = itemGo.transform.Find("Count").GetComponent<Text>();
                var entityNum = ResourcesCenterData.ResourcesCenterDataMgr.Instance.GetCurrentSubjectToolTotal(tag.Identifier);
                countNode.text = string.Format("({0})", entityNum);

                var entityIcon = itemGo.transform.Find("Icon").GetComponent<Image>();
                // Icon sprites are found by tag title; the selected variant adds a suffix to the
                // same name.
                var iconSprite = RCUtil.LoadAsset<Sprite>(string.Format("icon-{0}.png", tag.Title));
                entityIcon.sprite = iconSprite;

                //默认选中第一个
                if (i == 0)
                {
                    // Setting isOn fires onValueChanged at once, so the first tag is selected and
                    // its data requested inside this loop. With an empty list nothing is selected
                    // and no request is made.
                    toggle.isOn = true;
                }
            }
        }

        /// <summary>
        /// Handles both directions. The ToggleGroup switches the old toggle off as the new one
        /// switches on, so the old item is restyled and the new one starts a fresh load.
        /// </summary>
        private void OnTagSelectChanged(bool selected, ResourcesCenterData.DataModel.ResourceTag tag, GameObject node)
        {
            var entityIcon = node.transform.Find("Icon").GetComponent<Image>();
            var title = node.transform.Find("Title").GetComponent<Text>();
            var countNode = node.transform.Find("Count").GetComponent<Text>();
            if (selected)
            {
                //词卡缓存清掉
                ResourcesCenterData.ResourcesCenterDataMgr.Instance.ClearWordcardCache();

                var iconSprite = RCUtil.LoadAsset<Sprite>(string.Format("icon-{0}-选中.png", tag.Title));
                entityIcon.sprite = iconSprite;
                title.color = new Color32(225, 175, 43, 255);
                title.transform.localScale = Vector3.one;
                countNode.color = new Color32(225, 175, 43, 255);

                // The tag must be recorded before HideWordCardPanel, because that method calls
                // RequestData, which reads _currentTag.
                _keyword = string.Empty;
                _currentPage = 1;
                _currentTag = tag;
                _titleText.text = string.Format("<color=#cccccc>当前所选的类型：</color><color=#70B7DAFF>{0}</color>", tag.Title);
                HideWordCardPanel();
            } else
            {
                var iconSprite = RCUtil.LoadAsset<Sprite>(string.Format("icon-{0}.png", tag.Title));
                entityIcon.sprite = iconSprite;
                title.color = Color.white;
                title.transform.localScale = Vector3.one;
                countNode.color = new Color32(140, 140, 140, 255);
            }
        }

        /// <summary>
        /// Hovering gives the same highlight as selection but changes neither the toggle nor the
        /// data.
        /// </summary>
        private void OnTagSelectEnter(ResourceTag tag, GameObject node)
        {
            var entityIcon = node.transform.Find("Icon").GetComponent<Image>();
            var title = node.transform.Find("Title").GetComponent<Text>();
            var countNode = node.transform.Find("Count").GetComponent<Text>();
            title.color = new Color32(225, 175, 43, 255);
            countNode.color = new Color32(225, 175, 43, 255);
            title.transform.localScale = Vector3.one;
            var iconSprite = RCUtil.LoadAsset<Sprite>(string.Format("icon-{0}-选中.png", tag.Title));
            entityIcon.sprite = iconSprite;
        }

        /// <summary>
        /// Leaving the selected tag keeps its highlight. Only unselected tags go back to the plain
        /// icon and colours.
        /// </summary>
        private void OnTagSelectExit(ResourceTag tag, GameObject node)
        {
            var toggle = node.GetComponent<Toggle>();
            if (toggle != null && toggle.isOn)
            {
                return;
            }
            var entityIcon = node.transform.Find("Icon").GetComponent<Image>();
            var title = node.transform.Find("Title").GetComponent<Text>();
            var countNode = node.transform.Find("Count").GetComponent<Text>();

            var iconSprite = RCUtil.LoadAsset<Sprite>(string.Format("icon-{0}.png", tag.Title));
            entityIcon.sprite = iconSprite;
            title.color = Color.white;
            title.transform.localScale = Vector3.one;
            countNode.color = new Color32(140, 140, 140, 255);
        }

        /// <summary>
        /// Word card counterpart of RequestData. The manager receives the page, the keyword, true
        /// and a page size of 20, and answers in ResponseWordcardData.
        /// </summary>
        private void RequestWordcardData()
        {
            ClearWordCardAll();
            HideEmpty();
            ShowLoading();
            ResourcesCenterData.ResourcesCenterDataMgr.Instance.LoadWordCardDatas(ResponseWordcardData, _currentPage, _keyword, true, 20);
        }

        private void ClearWordCardAll()
        {
            foreach (var node in _wordcardNodes)
            {
                Destroy(node.Value.root.gameObject);
            }

            _wordcardNodes.Clear();
        }

        /// <summary>
        /// Applies the same empty-result rules as ResposeData but builds items in the word card
        /// grid.
        /// </summary>
        private void ResponseWordcardData(ResourceResultEntity entity)
        {
            HideLoading();
            if (entity == null || entity.Count == 0 || entity.StatusCode != 200)
            {
                ShowEmpty();
            } else
            {
                HideEmpty();
                SetupWordCardItems(entity.Items);
                _pageWidget.SetPageData(entity.TotalPage(), _currentPage);
            }
        }

        /// <summary>
        /// Works like SetupItems, except that names are hidden, there are no WordCard or
        /// GroupLiteracy branches, and each item gets a downloaded marker.
        /// </summary>
        private void SetupWordCardItems(List<ResourceEntity> entitas)
        {
            var prefab = RCUtil.LoadAsset<GameObject>("CommonListItem.prefab");

            for (int i = 0; i < entitas.Count; i++)
            {
                var entity = entitas[i];
                var go = Instantiate(prefab);
                go.transform.SetParent(_dataTr2, false);

                var node = new Node(go.transform);
                node.nameNode.gameObject.SetActive(false);

                ResourcesCenterData.ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, t2d =>
                {
                    if (node.thumImg == null)
                    {
                        return;
                    }
                    // Unlike the normal grid, the cover size is computed against the item's Mask
                    // size rather than the thumbnail's own size.
                    node.thumImg.rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), node.mask.sizeDelta);
                    node.thumImg.texture = t2d;
                });

                node.newIcon.gameObject.SetActive(entity.IsNewTag);
                node.hotIcon.gameObject.SetActive(entity.IsHotTag);
                node.essenceIcon.gameObject.SetActive(entity.IsFineTag);

                // A non-empty path from LoadFile counts as the card already being on disk and
                // shows the finish icon.
                var filePath = ResourcesCenterDataMgr.Instance.LoadFile("WordCard", entity.Identifier, "", 0);
                node.downloadFinishIcon.gameObject.SetActive(!string.IsNullOrEmpty(filePath));

                // DownloadWordCardData is registered before WordcardProcess so the marker can
                // update. The spinner stays until the insert or preview callback hides it.
                node.insertBtn.onClick.AddListener(() =>
                {
                    ShowLoading();
                    if (node.loadHandler == null)
                    {
                        node.loadHandler = AttchLoadHandler(node.root);
                    }
                    ResourcesCenterDataMgr.Instance.AddDownloadFinishEventListener(DownloadWordCardData);
                    ResourcesCenterData.ResourcesCenterDataMgr.Instance.WordcardProcess(entity, WordCardInsertCallBack);
                });

                // Preview follows the same sequence as insert but ends in WordCardProcessCallBack.
                node.previewBtn.onClick.AddListener(() =>
                {
                    ShowLoading();
                    ResourcesCenterDataMgr.Instance.AddDownloadFinishEventListener(DownloadWordCardData);
                    ResourcesCenterData.ResourcesCenterDataMgr.Instance.WordcardProcess(entity, WordCardProcessCallBack);
                });

                _wordcardNodes.Add(entity.Identifier, node);
            }
        }

        /// <summary>
        /// Removes itself on the first event, so each button registers it again before every
        /// process call. The marker is updated only if the card is still on the current page.
        /// </summary>
        private void DownloadWordCardData(string identifier, List<string> fileSavePath)
        {
            ResourcesCenterDataMgr.Instance.RemoveDownloadFinishEventListener(DownloadWordCardData);
            var filePath = ResourcesCenterDataMgr.Instance.LoadFile("WordCard", identifier, "", 0);
            Node node = null;
            _wordcardNodes.TryGetValue(identifier, out node);
            if (node == null) return;
            node.downloadFinishIcon.gameObject.SetActive(!string.IsNullOrEmpty(filePath));
        }

        /// <summary>
        /// Hides the spinner and shows the success result if the item is still on the page and has
        /// a handler. The card's resource path is then inserted even if the item has been cleared.
        /// </summary>
        private void WordCardInsertCallBack(ResourceEntity entity)
        {
            HideLoading();
            Node node = null;
            _wordcardNodes.TryGetValue(entity.Identifier, out node);
            if (node != null && node.loadHandler != null)
            {
                node.loadHandler.ShowSuccResult();
            }
             
            //html方式插入
            new InsertItemWordCard().Insert(entity.WordcardResPath);
        }

        /// <summary>
        /// Stops the spinner and hides this dialog. The dialog reappears when the preview closes.
        /// </summary>
        private void WordCardProcessCallBack(ResourceEntity entity)
        {
            HideLoading();
            gameObject.SetActive(false);
            var previewDialog = UIManager.Instance.Open<SubjectToolPreview>();
            previewDialog.SetData(entity, true);
            previewDialog.CloseCallback = () =>
            {
                gameObject.SetActive(true);
            };
        }

        /// <summary>
        /// Refreshes the group literacy data before opening the preview with the same flag that
        /// word cards use.
        /// </summary>
        private void GroupLiteracyPreview(Node node, ResourceEntity entity)
        {
            gameObject.SetActive(false);
            ResourcesCenterDataMgr.Instance.RefreshGroupLiteracyData(entity);
            var previewDialog = UIManager.Instance.Open<SubjectToolPreview>();
            previewDialog.SetData(entity, true);
            previewDialog.CloseCallback = () =>
            {
                gameObject.SetActive(true);
            };
        }
    }
}
