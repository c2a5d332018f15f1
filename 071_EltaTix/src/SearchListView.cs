/*
 * Runs a Unity panel that searches the resource center by keyword, either across all categories or
 * within one category picked from a row of toggles. Turning a toggle on calls FilterByCategory.
 * That method either searches at once or first loads a tag widget, whose selection runs
 * OnTagSelected, then SwitchListHandler, then OnSearch. OnSearch reuses a cached grid when it
 * still matches; otherwise it stores the keyword on ResourcesCenterDataMgr and goes through
 * OnSwithDataPage and OnSearnCommonFnc to one Search* request. Replies must pass checks on
 * _currentCategory, currentState, _subCategory and page before RefreshListView, ResponseOfAll or
 * ResponseExercisesData render them. ChangeState picks the visible status view.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using EltaTix.ResourcesCenterData.DataModel;
using DataModel = EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    /// <summary>
    /// The prefab named here is the panel's layout, and every TransformBind path below is relative
    /// to it. Those fields are only usable after AutoSetField runs in OnEnter.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "SearchList.prefab")]
    public class SearchListView : DlgModelBase
    {
        /// <summary>
        /// The current category; None stands for the all-categories entry. It is the key into the
        /// three per-category dictionaries, and response handlers compare against it to drop
        /// replies that arrive after the user has switched category.
        /// </summary>
        private DataModel.ResourceCategory _currentCategory = DataModel.ResourceCategory.None;

        /// <summary>
        /// Holds one tag widget per category. GetTagWidget creates each one lazily, and
        /// FilterByCategory hides the old one when the category changes.
        /// </summary>
        private Dictionary<DataModel.ResourceCategory, TagWidget> _tagWidgetDic = new Dictionary<DataModel.ResourceCategory, TagWidget>();
        /// <summary>
        /// Holds one result grid per category, created lazily by GetDataWidget. OnSearch reuses it
        /// when its handler data still matches the current subcategory, tag and keyword. None never
        /// gets an entry, because RefreshListView is only reached from the per-category responses.
        /// </summary>
        private Dictionary<DataModel.ResourceCategory, GridDataWidget> _gridDataWidgetDic = new Dictionary<DataModel.ResourceCategory, GridDataWidget>();
        /// <summary>
        /// Holds the page last requested for each category. The Search* methods and the response
        /// checks read it with the indexer, which throws KeyNotFoundException for a missing key, so
        /// OnSwithDataPage must store the page before any request is sent.
        /// </summary>
        private Dictionary<DataModel.ResourceCategory, int> _gridDataWidgePage = new Dictionary<DataModel.ResourceCategory, int>();

        /// <summary>
        /// Holds the category toggles without the all entry, so togs[i] belongs to
        /// ResourceListStyle.Styles[i]. SetSwithTog indexes into this list.
        /// </summary>
        private List<Toggle> togs = new List<Toggle>();

        /// <summary>
        /// 返回按钮
        /// </summary>
        [TransformBind("T1/BackBtn")]
        private Button _backBtn;

        /// <summary>
        /// 搜索区域
        /// </summary>
        [TransformBind("T1/SearchPanel")]
        private RectTransform _searchAreaTr;

        /// <summary>
        /// 分类区域
        /// </summary>
        [TransformBind("T2/CategoryPanel/Viewport/Content")]
        private RectTransform _categoryContainerTr;

        /// <summary>
        /// 标签区域
        /// </summary>
        [TransformBind("T2/TagPanel")]
        private RectTransform _tagTr;

        /// <summary>
        /// 数据列表
        /// </summary>
        [TransformBind("T4")]
        private RectTransform _dataTr;

        /// <summary>
        /// 搜索结果标题
        /// </summary>
        [TransformBind("T3/TipsText")]
        private Text _searchResultTipsText;

        /// <summary>
        /// 搜索默认状态
        /// </summary>
        [TransformBind("T4/DefaultIcon")]
        private Transform _defaultStatusIcon;

        /// <summary>
        /// 搜索空状态
        /// </summary>
        [TransformBind("T4/EmptyIcon")]
        private Transform _emptyIcon;

        /// <summary>
        /// Loading状态
        /// </summary>
        [TransformBind("T4/Loading")]
        private Transform _loadingTr;

        /// <summary>
        /// Error view, turned on only by ChangeState(State.Error) and turned off by every other
        /// state.
        /// </summary>
        [TransformBind("T4/Wiferror")]
        private Transform _wiferror;

        /// <summary>
        /// 加载取消按钮
        /// </summary>
        [TransformBind("T4/Loading/CancelBtn")]
        private Button _cancelLoadingBtn;

        /// <summary>
        /// 网格容器(一般情况用这个)
        /// </summary>
        [TransformBind("T4/Grid/GridDataGrid")]
        private Transform _gridDataGrid;

        /// <summary>
        /// 网格容器(全搜索才用这个)
        /// </summary>
        [TransformBind("T4/Grid")]
        private Transform _gridAllDataGrid;

        /// <summary>
        /// 分页
        /// </summary>
        [TransformBind("T4/Grid/PageWidget")]
        private Transform _pageWidgetTrans;

        /// <summary>
        /// Attached at runtime in OnEnter and hidden until a paged category shows results. Its
        /// onPageChanged is routed to OnSwithDataPage, so flipping a page reruns the search for the
        /// current category.
        /// </summary>
        private PageWidget _pageWidget;

        /// <summary>
        /// 入口样式
        /// </summary>
        private ResourceListStyle.Lv1Style _lv1Style;
        /// <summary>
        /// Read-only access to the handler that SwitchListHandler last created. It is null until a
        /// tag has been selected.
        /// </summary>
        public BaseListViewHandler listViewHandler
        {
            get
            {
                return _listViewHandler;
            }
        }
        /// <summary>
        /// 网页控件
        /// </summary>
        private WebWidget _webWidget;

        /// <summary>
        /// 列表控制器
        /// </summary>
        private BaseListViewHandler _listViewHandler;
        /// <summary>
        /// Lv2的样式
        /// </summary>
        private ResourceListStyle.Lv2Style lv2;

        /// <summary>
        /// 搜索控件
        /// </summary>
        private SearchWidget _searchWidget;

        /// <summary>
        /// 标签控件预制体
        /// </summary>
        private GameObject _tagWidgetPrefab;

        /// <summary>
        /// 当前的搜索状态
        /// </summary>
        private State currentState = State.Default;

        /// <summary>
        /// Sets up the panel: binds fields, builds the search widget, page widget and category
        /// toggles, and aligns the panel to the right edge of the DlgEduResList dialog. Its
        /// GetExistDlg result is used without a null check, so that dialog has to be open when the
        /// panel is entered.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // This must run first, because every bound field (_pageWidgetTrans, _searchAreaTr,
            // _categoryContainerTr and the rest) is used further down this method.
            this.AutoSetField(transform);
            // The page widget starts hidden. RefreshListView and the cached path in OnSearch turn
            // it on only for categories that page.
            _pageWidget = _pageWidgetTrans.gameObject.AddComponent<PageWidget>();
            _pageWidget.gameObject.SetActive(false);

            //返回按钮事件
            _backBtn.onClick.AddListener(() =>
            {
                // Destroys the panel's own GameObject, so the per-category widgets, cached grids
                // and stored pages go with it.
                Destroy(gameObject);
            });

            //搜索
            var asset = RCUtil.LoadAsset<GameObject>("SearchWidget.prefab");
            // The search widget is instantiated from its prefab and parented without keeping world
            // position, so it takes the layout of the search area.
            GameObject obj = Instantiate<GameObject>(asset);
            _searchWidget = obj.AddComponent<SearchWidget>();
            _searchWidget.transform.SetParent(_searchAreaTr, false);
            // Prefills the input with the keyword kept on the data manager, so a reopened panel
            // shows the last search text.
            _searchWidget._inputField.text = ResourcesCenterDataMgr.Instance._searchKeyword;
            // OnSearch becomes the widget's search callback. The widget's own code decides whether
            // isBtnClick is passed; when it is false, cached results may be shown instead of a new
            // request.
            _searchWidget.onSearch = OnSearch;

            //标签
            _tagWidgetPrefab = RCUtil.LoadAsset<GameObject>("ResourceTagWidget.prefab");

            //分类
            _tagWidgetDic.Clear();
            // Fills Lv1SubTogs and togs. OnEnable indexes into Lv1SubTogs, so this has to happen
            // before the panel is enabled.
            SetupCategory();

            // With no stored keyword the default icon is shown. With a keyword the state is left
            // alone, and the search starts when OnEnable turns a toggle on and FilterByCategory
            // runs.
            if (string.IsNullOrEmpty(ResourcesCenterDataMgr.Instance._searchKeyword))
            {
                ChangeState(State.Default);
            }

            // Cancelling goes through OnCancelLoadingBtn, which leaves State.Searching so that
            // late per-category replies fail their checks.
            _cancelLoadingBtn.onClick.AddListener(OnCancelLoadingBtn);

            _pageWidget.onPageChanged = OnSwithDataPage;

            // CalcCornerPos is added only if absent, so re-entering does not stack components. It
            // is then set to place the panel on the right of the DlgEduResList rect.
            if (!gameObject.GetComponent<CalcCornerPos>())
            {
                gameObject.AddComponent<CalcCornerPos>();
            }

            DlgEduResList dlglayout = UIManager.Instance.GetExistDlg<DlgEduResList>();
            CalcCornerPos posbk = gameObject.GetComponent<CalcCornerPos>();
            posbk.LeftRight = LeftRight.Right;
            posbk.Target = dlglayout.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Picks which category toggle to turn on each time the panel is enabled. On the first
        /// enable this is the all entry. If a ResourcesListView is open, its category wins, so the
        /// search follows the category the list is showing. Turning the toggle on runs its listener
        /// and so FilterByCategory. The resource list dialog's collapse is switched off while this
        /// panel is shown.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ResourcesCenterData.DataModel.ResourceCategory category = _currentCategory;
            // isStart is public and starts true. It is cleared here, so only the first enable
            // forces the all entry.
            if (isStart)
            {
                //首次加载界面，添加调整按钮点亮状态
                category = ResourcesCenterData.DataModel.ResourceCategory.None;
                isStart = false;
            }
            // GetExistDlg gives null when no ResourcesListView is open; in that case the category
            // chosen above is kept.
            ResourcesListView view = UIManager.Instance.GetExistDlg<ResourcesListView>();
            if (view != null)
            {
                //如果搜索的不是切换后的界面
                if (_currentCategory != view._resourceCategory)
                {
                    //那么搜索请求返回时不调整点亮状态
                    Lv1SubTogs[(int)_currentCategory + 1].isOn = false;
                }
                // The toggle index is the enum value plus one, because SetupCategory puts the all
                // entry at Lv1SubTogs[0] and Styles[i] at Lv1SubTogs[i + 1].
                category = view._resourceCategory;  
                //添加调整按钮状态，和 and 场景下_currentCategory == None类似
            }

            // Unity's Toggle raises onValueChanged only when the value actually changes. If this
            // toggle is already on, FilterByCategory does not run again and the current results
            // stay as they are.
            Lv1SubTogs[(int)category + 1].isOn = true;

            // Paired with OnDisable, which turns the collapse back on.
            DlgEduResList dlglayout = UIManager.Instance.GetExistDlg<DlgEduResList>();
            dlglayout.EnableEduResListCollapse(false);
        }
        /// <summary>
        /// Undoes OnEnable's side effects: it closes any open AudioPreview dialog and restores
        /// collapse on the DlgEduResList dialog.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            AudioPreview audiopreview = UIManager.Instance.GetExistDlg<AudioPreview>();
            if (audiopreview != null)
            {
                UIManager.Instance.Close(audiopreview);
            }

            DlgEduResList dlglayout = UIManager.Instance.GetExistDlg<DlgEduResList>();
            dlglayout.EnableEduResListCollapse(true);
        }
        /// <summary>
        /// 取消加载
        /// </summary>
        private void OnCancelLoadingBtn()
        {
            // The state is changed before anything else, because per-category replies check
            // currentState == Searching and are dropped once it is Default.
            currentState = State.Default;
            HideLoading();
            // A category with a grid just hides it. The all category never has a dictionary entry,
            // so it always reaches the else branch, which clears the manager's global search data
            // and hides the all-results grid.
            if (_gridDataWidgetDic.ContainsKey(_currentCategory))
            {
                _gridDataWidgetDic[_currentCategory].gameObject.SetActive(false);
            }
            else
            {
                if (_currentCategory == ResourceCategory.None)
                {
                    ResourcesCenterDataMgr.Instance.ClearForSearchAll();
                    if (_gridAllDataWidget != null)
                    {
                        _gridAllDataWidget.gameObject.SetActive(false);
                    }
                }
            }

            ChangeState(State.Default);
            _pageWidget.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the grid for a category, creating it on first use. A new grid is parented under
        /// _gridDataGrid with zeroed offsets so it fills its anchors, and it is stored so later
        /// calls reuse the same instance.
        /// </summary>
        private GridDataWidget GetDataWidget(DataModel.ResourceCategory resourceCategory)
        {
            GridDataWidget gridWidget = null;

            if (_gridDataWidgetDic.ContainsKey(resourceCategory))
            {
                gridWidget = _gridDataWidgetDic[resourceCategory];
            }
            else
            {
                var gridDataWidgetAsset = RCUtil.LoadAsset<GameObject>("GridDataWidget.prefab");
                var gridDataWidgetObj = GameObject.Instantiate<GameObject>(gridDataWidgetAsset);
                gridWidget = gridDataWidgetObj.AddComponent<GridDataWidget>();
                gridWidget.transform.SetParent(_gridDataGrid, false);
                gridWidget.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                gridWidget.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                _gridDataWidgetDic.Add(resourceCategory, gridWidget);
            }
            return gridWidget;
        }

        /// <summary>
        /// Returns the tag widget for a category, creating it on first use. It depends on
        /// _tagWidgetPrefab, which is loaded in OnEnter. A new widget sends tag choices to
        /// OnTagSelected and height changes to the tag area's layout.
        /// </summary>
        private TagWidget GetTagWidget(DataModel.ResourceCategory resourceCategory)
        {
            TagWidget tagWidget = null;

            if (_tagWidgetDic.ContainsKey(resourceCategory))
            {
                tagWidget = _tagWidgetDic[resourceCategory];
            }
            else
            {
                var tagWidgetObj = GameObject.Instantiate<GameObject>(_tagWidgetPrefab);
                tagWidget = tagWidgetObj.AddComponent<TagWidget>();
                tagWidget.transform.SetParent(_tagTr, false);
                tagWidget.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                tagWidget.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                _tagWidgetDic.Add(resourceCategory, tagWidget);
                tagWidget.onTagSelected = OnTagSelected;
                tagWidget.onHeightChanged = height =>
                {
                    // The tag area's LayoutElement follows the widget's reported height, so the
                    // area grows or shrinks as rows of tags appear. _tagTr must carry a
                    // LayoutElement.
                    _tagTr.GetComponent<LayoutElement>().preferredHeight = height;
                };
            }

            return tagWidget;
        }

        /// <summary>
        /// 创建分类
        /// </summary>
        private void SetupCategory()
        {
            // Builds one toggle per style plus a leading all toggle. The loop starts at -1 for
            // that extra entry. With six styles there are seven toggles: Lv1SubTogs[0] is all and
            // Lv1SubTogs[3] is Styles[2], while togs has six entries and togs[2] is also
            // Styles[2].
            var itemAsset = RCUtil.LoadAsset<GameObject>("SubCategoryItem.prefab");
            var group = _categoryContainerTr.GetComponent<ToggleGroup>();

            togs.Clear();
            for (int i = -1; i < ResourceListStyle.Styles.Count; ++i)
            {
                ResourceListStyle.Lv1Style lv1 = null;
                string name = string.Empty;

                if (i == -1)
                {
                    // The all entry has no style, so lv1 stays null and FilterByCategory later
                    // maps it to ResourceCategory.None.
                    name = "全部";
                }
                else
                {
                    lv1 = ResourceListStyle.Styles[i];
                    name = lv1.Name;
                }
                var newObj = GameObject.Instantiate<GameObject>(itemAsset);
                newObj.SetActive(true);
                newObj.transform.SetParent(_categoryContainerTr, false);
                newObj.GetComponent<Text>().text = name;

                var tog = newObj.GetComponent<Toggle>();
                // Lv1SubTogs gets every toggle, including all, which keeps the enum-plus-one
                // indexing in OnEnable aligned.
                Lv1SubTogs.Add(tog);

                // Only style toggles go into togs, so SetSwithTog's index starts at the first
                // style rather than at all.
                if (i >= 0)
                {
                    togs.Add(tog);
                }

                // All toggles share the container's ToggleGroup, so turning one on turns the
                // previously active one off and runs its false branch.
                tog.group = group;
                // lv1 and tog are declared inside the loop, so each lambda captures its own pair
                // rather than the last iteration's.
                tog.onValueChanged.AddListener((x) =>
                {
                    // Looks up a child named Underline under each toggle; the item prefab has to
                    // contain it.
                    tog.transform.Find("Underline").gameObject.SetActive(x);
                    if (x)
                    {
                        // The pressed color is copied into the normal and highlighted colors, so
                        // the active toggle keeps its pressed look. Selection then continues with
                        // FilterByCategory for this toggle's style.
                        var colors = tog.colors;
                        colors.highlightedColor = colors.pressedColor;
                        colors.normalColor = colors.pressedColor;
                        tog.colors = colors;
                        FilterByCategory(lv1);
                    }
                    else
                    {
                        // On deselect the normal color goes back to white and the highlight to a
                        // fixed RGBA value.
                        var colors = tog.colors;
                        colors.normalColor = Color.white;
                        colors.highlightedColor = new Color32(255, 220, 115, 255);
                        tog.colors = colors;
                    }
                });
            }
        }

        /// <summary>
        /// Turns on togs[id], where 0 is the first style and not the all entry. An id outside the
        /// list throws ArgumentOutOfRangeException. Switching the toggle on runs FilterByCategory
        /// through its listener, unless it was already on.
        /// </summary>
        public void SetSwithTog(int id)
        {
            //切换工具栏页签标签显示
            togs[id].isOn = true;
        }

        /// <summary>
        /// The subcategory sent with per-category requests. Responses whose SubCategory differs are
        /// dropped, and OnSearch compares it with cached grid data.
        /// </summary>
        string _subCategory;
        /// <summary>
        /// The last selected tag id. It goes to the Load* calls as the filter and is compared with
        /// cached grid data in OnSearch.
        /// </summary>
        string _tagId;
        /// <summary>
        /// Creates a new list handler and a new Lv2Style for a subcategory name. The handler is
        /// attached to a grid only later, in RefreshListView. Any AudioPreview is closed first, and
        /// the name is stored in _subCategory for the request and the reply checks.
        /// </summary>
        private void SwitchListHandler(string subCategory)
        {
            AudioPreview audiopreview = UIManager.Instance.GetExistDlg<AudioPreview>();
            if (audiopreview != null)
            {
                UIManager.Instance.Close(audiopreview);
            }
            _subCategory = subCategory;

            lv2 = new ResourceListStyle.Lv2Style();
            // Every layout gets 10 by 10 spacing; only the column count depends on the
            // subcategory.
            lv2.Spacing = new ResourceListStyle.SpacingEntry(10, 10);
          
            switch (_subCategory)
            {
                case "Image":
                    _listViewHandler = new ListViewImageHandler();
                    lv2.ColumnCount = 3;
                    break;
                case "Video":
                    _listViewHandler = new ListViewVideoHandler();
                    lv2.ColumnCount = 3;  
                    break;
                case "Audio":
                    _listViewHandler = new ListViewAudioHandler();
                    // Audio is the only kind laid out in a single column; every other case uses
                    // three.
                    lv2.ColumnCount = 1;
                    break;
                case "Animation":
                    _listViewHandler = new ListViewFlashHandler();
                    lv2.ColumnCount = 3;
                    break;
                case "SubjectTool":
                     _listViewHandler = new ListViewSubjectToolHandler();
                    lv2.ColumnCount = 3;
                    break;
                case "ThreeModel":
                    _listViewHandler = new ListViewThreeDHandler();
                    lv2.ColumnCount = 3;
                    break;
                // Any name not listed, such as a course tag identifier, gets the course handler,
                // which receives the name itself.
                default:
                    _listViewHandler = new ListViewCourseHandler(_subCategory);
                    lv2.ColumnCount = 3;
                    break;
            }

            // Marks the handler as living in the search list. It is set after the switch so that
            // every branch gets it.
            _listViewHandler.IsShowAtSearchList = true;

        }


        /// <summary>
        /// Called by the tag widget. It picks the subcategory and handler for the current category,
        /// then reruns the search with the input's current text. Course and MultiMedia use the tag
        /// id itself as subcategory. SubjectTool and ThreeD use a fixed name and keep the tag id
        /// only as the filter in _tagId. Other categories keep the existing handler.
        /// </summary>
        private void OnTagSelected(string tagId)
        {
            _tagId =  tagId;
            Debug.LogFormat("OnTagSelected:{0},_currentCategory:{1}", tagId, _currentCategory);
            if (_currentCategory == ResourceCategory.Course || _currentCategory == ResourceCategory.MultiMedia)
            {
                //切换　_listViewHandler
                SwitchListHandler(tagId);
            }
            else if (_currentCategory == ResourceCategory.SubjectTool) 
            {
                //学科工具传"subjectTool"                
                SwitchListHandler("SubjectTool");
            }
            else if (_currentCategory == ResourceCategory.ThreeD)
            {
                //三维模型传"ThreeModel"               
                SwitchListHandler("ThreeModel");
            }
            // isBtnClick stays false here, so if the grid already holds this subcategory, tag and
            // keyword, OnSearch shows it again without a new request.
            OnSearch(_searchWidget._inputField.text);
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="keyword">关键词</param>
        private void OnSearch(string keyword, bool isBtnClick = false)
        {
            //搜索不到时
            if (string.IsNullOrEmpty(keyword))
            {
                // An empty keyword is stored too, so later category switches in FilterByCategory
                // do not start a search. All result grids are hidden and the panel goes back to
                // the default view.
                ResourcesCenterDataMgr.Instance._searchKeyword = keyword;
                if (_gridDataWidgetDic.ContainsKey(_currentCategory))
                {
                    _gridDataWidgetDic[_currentCategory].gameObject.SetActive(false);
                }
                if (_gridAllDataWidget != null)
                {
                    _gridAllDataWidget.gameObject.SetActive(false);
                }
                
                ChangeState(State.Default);
                _pageWidget.gameObject.SetActive(false);
                
            }
            else
            {
                // Any open ResourcesSubListView is closed before new results are shown.
                ResourcesSubListView itemview = UIManager.Instance.GetExistDlg<ResourcesSubListView>();
                if (itemview != null)
                {
                    UIManager.Instance.Close(itemview);
                }
                // When isBtnClick is true the cache checks are skipped and a new request is always
                // sent.
                if (isBtnClick == false)
                {
                    if (_currentCategory == ResourceCategory.None)
                    {
                        if (_webWidget != null)
                        {
                            _webWidget.gameObject.SetActive(false);
                        }
                        if (_gridAllDataWidget != null)
                        {
                            // The all-results grid is reused only when its stored search equals
                            // the keyword and its TotalCall has reached 6. Otherwise the code
                            // falls through to a fresh global search.
                            if (_gridAllDataWidget.currentsearch == keyword && _gridAllDataWidget.TotalCall >= 6)
                            {

                                if (string.IsNullOrEmpty(string.Format(SEARCH_All_RESULT_TIPS, searningAllTotal, ResourcesCenterDataMgr.Instance._searchKeyword)))
                                {
                                    _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                                }
                                else
                                {
                                    _searchResultTipsText.transform.parent.gameObject.SetActive(true);
                                    _searchResultTipsText.text = string.Format(SEARCH_All_RESULT_TIPS, searningAllTotal, ResourcesCenterDataMgr.Instance._searchKeyword);
                                }
                                _gridAllDataWidget.gameObject.SetActive(true);
                                _pageWidget.gameObject.SetActive(false);
                                // With State.None no status view is shown, so the reused
                                // all-results grid stays visible; the method returns before any
                                // new request.
                                ChangeState(State.None);
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (_gridDataWidgetDic.ContainsKey(_currentCategory))
                        {
                            if (_webWidget != null)
                            {
                                _webWidget.gameObject.SetActive(false);
                            }
                            // A cached grid counts as current only if its handler data has the
                            // same SubCategory, TagId and keyword as the present selection. Any
                            // difference falls through to a new request on page 1.
                            GridDataWidget widget = _gridDataWidgetDic[_currentCategory];
                            if (widget._baseListViewHandler != null && widget._baseListViewHandler._data != null)
                            {
                                if (widget._baseListViewHandler._data.SubCategory == _subCategory
                                    && _tagId == widget._baseListViewHandler._data.TagId
                                    && widget._baseListViewHandler.searnkeyword == keyword)
                                {
                                    widget.gameObject.SetActive(true);

                                    if (string.IsNullOrEmpty(string.Format(SEARCH_RESULT_TIPS, GetShowName(), widget._baseListViewHandler._data.Items.Count, keyword)))
                                    {
                                        _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        _searchResultTipsText.transform.parent.gameObject.SetActive(true);
                                        _searchResultTipsText.text = string.Format(SEARCH_RESULT_TIPS, GetShowName(), widget._baseListViewHandler._data.Items.Count, keyword);
                                    }                                   
                                    ChangeState(State.None);
                                    if (_currentCategory == ResourceCategory.Course || _currentCategory == ResourceCategory.MultiMedia || _currentCategory == ResourceCategory.ThreeD || _currentCategory==ResourceCategory.SubjectTool)
                                    {
                                        //因为三维模型一页不能显示全，会有翻页需求
                                        _pageWidget.SetPageData(widget._baseListViewHandler._data.TotalPage(), _gridDataWidgePage[_currentCategory]);
                                        _pageWidget.gameObject.SetActive(true);
                                    }

                                    return;
                                }
                            }
                        }
                    }
                }
                // A new search always starts at page 1. The keyword is stored on the manager
                // first, because the Search* methods read it from there.
                _pageWidget.gameObject.SetActive(false);
                ResourcesCenterDataMgr.Instance._searchKeyword = keyword;
                OnSwithDataPage(1);
            }
        }

        /// <summary>
        /// 搜索结果描述
        /// </summary>
        private const string SEARCH_All_RESULT_TIPS = "共有<color=#64AFD5FF>{0}</color>个与“<color=#64AFD5FF>{1}</color>”相关的搜索结果";
        /// <summary>
        /// Placeholders: {0} is the tag path from GetShowName, {1} the result count and {2} the
        /// keyword. The all-categories text above takes the total as {0} and the keyword as {1}.
        /// Both use rich-text color tags.
        /// </summary>
        private const string SEARCH_RESULT_TIPS = "在<color=#64AFD5FF>{0}</color>分类下,共有<color=#64AFD5FF>{1}</color>个与“<color=#64AFD5FF>{2}</color>”相关的搜索结果";


        /// <summary>
        /// 搜索空状态
        /// </summary>
        private const string SEARCH_EMPTY_TIPS = "在YanYi中没有搜索到与“<color=#64AFD5FF>{0}</color>” \n相关的资源 \n您可以尝试：\n精简搜索关键词";

        /// <summary>
        /// Builds the tag path shown in the result text by joining the titles of the active tag
        /// layouts with "-". A layout without a selection contributes its first tag. Example: with
        /// three layouts, the first two active and the third inactive, a selected "X" and an
        /// unselected layout whose first tag is "Y" give "X-Y". _tagWidgetDic must hold the current
        /// category, or the lookup throws.
        /// </summary>
        public string GetShowName()
        {
            string show = string.Empty;
            var widget = _tagWidgetDic[_currentCategory];
            for (int i=0;i< widget._layouts.Count;i++)
            {
                var layout = widget._layouts[i];
                if (layout.gameObject.activeSelf)
                {
                    if (layout._selectedTag != null)
                    {
                        show += layout._selectedTag.Title;
                        
                    }
                    else
                    {
                        // An active layout with no selection must have at least one tag, or this
                        // index throws.
                        show += layout._tags[0].Title;
                    }
                    if (widget._layouts.Count >1)
                    {
                        if (i < widget._layouts.Count -1)
                        {
                            // A dash is added only when the next layout is active, so no dash is
                            // left at the end of the path.
                            if (widget._layouts[i + 1].gameObject.activeSelf == true)
                            {
                                show += "-";
                            }
                        }
                    }
                }
            }

            return show;
        }

        /// <summary>
        /// Records the requested page for the current category, adding the key on first use and
        /// overwriting it afterwards, then runs the search. The page widget's page changes and
        /// OnSearch's page-1 restarts both come through here.
        /// </summary>
        public void OnSwithDataPage(int pageid)
        {
            if(_gridDataWidgePage.ContainsKey(_currentCategory))
            {
                _gridDataWidgePage[_currentCategory] = pageid;
            }
            else
            {
                _gridDataWidgePage.Add(_currentCategory, pageid);
            }
            OnSearnCommonFnc();
        }

        /// <summary>
        /// Hides whatever results the current category shows and enters State.Searching, which
        /// shows the loading view. It then sends the request for the current category. No request
        /// is made if the stored keyword is empty.
        /// </summary>
        public void OnSearnCommonFnc()
        {
            if (_currentCategory == ResourceCategory.None)
            {
                if (_gridAllDataWidget != null)
                {
                    _gridAllDataWidget.gameObject.SetActive(false);
                }
            }
            else
            {
                if (_gridDataWidgetDic.ContainsKey(_currentCategory))
                {
                    GridDataWidget widget = _gridDataWidgetDic[_currentCategory];
                    widget.gameObject.SetActive(false);
                }
            }
            ChangeState(State.Searching);

            if (!string.IsNullOrEmpty(ResourcesCenterDataMgr.Instance._searchKeyword))
            {
                switch (_currentCategory)
                {
                    case DataModel.ResourceCategory.None:
                        GlobalSearch();
                        break;
                    case DataModel.ResourceCategory.Course:
                        //一级分类,课件-搜索
                        SearchFromCourse();
                        break;
                    case DataModel.ResourceCategory.MultiMedia:
                        //一级分类,多媒体-搜索
                        //大分类_subCategory作为索引，键对应取值以及类型
                        SearchFromMutilMedia();
                        break;
                    case DataModel.ResourceCategory.BaseExercises:
                        //一级分类,互动练习
                        SearchFromBaseExercises();
                        break;
                    case DataModel.ResourceCategory.ColorfulExercises:
                        //一级分类,配色练习
                        SearchFromColorfulExercises();
                        break;
                    case DataModel.ResourceCategory.ThreeD:
                        //一级分类,三维模型
                        SearchFromThreeD();
                        break;
                    case DataModel.ResourceCategory.SubjectTool:
                        //一级分类,学科工具
                        SearchFromSubjectTool();
                        break;
                    // Category values without a case send no request.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Grid for all-categories results. ResponseOfAll creates it on the first non-null reply,
        /// and GlobalSearch empties it at the start of every new global search.
        /// </summary>
        GridAllDataWidget _gridAllDataWidget;
        /// <summary>
        /// Running sum of the Total values from the current global search's replies.
        /// SearchAllResult adds to it by reference.
        /// </summary>
        private int searningAllTotal = 0;
        /// <summary>
        /// Counts replies for the current global search. Compared with 9 in ResponseOfAll to decide
        /// when an all-zero result is final.
        /// </summary>
        private int _searchAllReplyCount = 0;
        /// <summary>
        /// Empties and hides the previous all-results grid, then asks the manager to search every
        /// category. ResponseOfAll receives each category's reply separately.
        /// </summary>
        private void GlobalSearch()
        {
            if(_gridAllDataWidget!= null)
            {
                _gridAllDataWidget.ClearChild();
                _gridAllDataWidget.gameObject.SetActive(false);
            }
            // The total and reply count are reset before the new round of per-category replies starts adding to them.
            searningAllTotal = 0;
            _searchAllReplyCount = 0;
            //具体搜索结果显示:键代表搜索结果的资源分类，值表示数量
            ResourcesCenterDataMgr.Instance.SearchAllResources(ResourcesCenterDataMgr.Instance._searchKeyword, ResponseOfAll);
        }

        /// <summary>
        /// Handles one category's reply to a global search. Replies that arrive after the user has
        /// picked a specific category are ignored. Each accepted reply is counted and its total
        /// added. For example, replies of 0, then 12, give a total of 0 with loading still up, then
        /// 12 and State.None with the results shown.
        /// </summary>
        private void ResponseOfAll(ResourceCategory resourceCategory, SearchAllResult data)
        {
            if (_currentCategory != ResourceCategory.None)
                return;
            _searchAllReplyCount++;

            // SearchAllResult returns true only for a null reply. That case takes the else branch,
            // which clears the tips and shows the empty state.
            if (SearchAllResult(ref searningAllTotal, resourceCategory, data)==false)
            {
                if (_gridAllDataWidget == null)
                {
                    var gridAllDataWidgetAsset = RCUtil.LoadAsset<GameObject>("GridAllDataWidget.prefab");
                    var gridAllDataWidgetObj = GameObject.Instantiate<GameObject>(gridAllDataWidgetAsset);
                    _gridAllDataWidget = gridAllDataWidgetObj.AddComponent<GridAllDataWidget>();
                    _gridAllDataWidget.transform.SetParent(_gridAllDataGrid, false);
                    _gridAllDataWidget.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    _gridAllDataWidget.GetComponent<RectTransform>().offsetMax = Vector2.zero;

                }
                // currentsearch is recorded so OnSearch's cache check can later match this
                // keyword.
                _gridAllDataWidget.currentsearch = ResourcesCenterDataMgr.Instance._searchKeyword;                             
                _gridAllDataWidget.changeState(resourceCategory, ResourcesCenterDataMgr.Instance._searchKeyword, data);
             
                _gridAllDataWidget.gameObject.SetActive(true);
               
                // Loading stays visible until some reply brings a positive total. When all nine
                // replies (one a category, four for the media kinds) have zero results, the empty
                // state is shown.
                if (searningAllTotal > 0)
                {
                    ChangeState(State.None);
                }
                else if (_searchAllReplyCount >= 9)
                {
                    ChangeState(State.SearchEmpty);
                    return;
                }
                // The tips are written after ChangeState, because ChangeState always hides the
                // tips parent at its end.
                if (string.IsNullOrEmpty(string.Format(SEARCH_All_RESULT_TIPS, searningAllTotal, ResourcesCenterDataMgr.Instance._searchKeyword)))
                {
                    _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    _searchResultTipsText.transform.parent.gameObject.SetActive(true);
                    _searchResultTipsText.text = string.Format(SEARCH_All_RESULT_TIPS, searningAllTotal, ResourcesCenterDataMgr.Instance._searchKeyword);
                }
            }
            else
            {
                // The tips text is cleared and hidden before the empty state, so no stale count
                // remains.
                _searchResultTipsText.text = string.Empty;
                _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                ChangeState(State.SearchEmpty);
            }

        }
       
        /// <summary>
        /// Returns true only when data is null. Otherwise it adds the Total of the result block
        /// that matches the category to the ref total. This happens only if that block and its
        /// Datas are non-null and Total is positive. Example: a total of 5 plus a Course reply with
        /// Coursewares.Total 3 gives 8. A category without a case adds nothing but still returns
        /// false.
        /// </summary>
        public  bool SearchAllResult(ref int searningAllTotal,DataModel.ResourceCategory resourceCategory, SearchAllResult data)
        {
            bool isempty = true;
            if (data != null)
            {
                isempty = false;
                switch (resourceCategory)
                {
                    //课件
                    case ResourceCategory.Course:

                        if (data.Coursewares != null && data.Coursewares.Datas != null)
                        {

                            if (data.Coursewares.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.Coursewares.Total;
                            }
                        }
                        break;
                    //三维模型
                    case ResourceCategory.ThreeD:
                        if (data.ThreeModels != null && data.ThreeModels.Datas != null)
                        {
                            if (data.ThreeModels.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.ThreeModels.Total;
                            }
                        }
                        break;
                    //学科工具
                    case ResourceCategory.SubjectTool:
                        if (data.SubjectsTools != null && data.SubjectsTools.Datas != null)
                        {
                            if (data.SubjectsTools.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.SubjectsTools.Total;
                            }
                        }
                        break;
                    //多媒体
                    case ResourceCategory.MultiMedia:
                        if (data.Medias != null && data.Medias.Datas != null)
                        {
                            if (data.Medias.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.Medias.Total;
                            }
                        }

                        break;


                    //互动练习
                    case ResourceCategory.BaseExercises:
                        if (data.BaseExercises != null && data.BaseExercises.Datas != null)
                        {
                            if (data.BaseExercises.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.BaseExercises.Total;
                            }
                        }
                        break;

                    //配色练习
                    case ResourceCategory.ColorfulExercises:
                        if (data.ColorfulExercises != null && data.ColorfulExercises.Datas != null)
                        {
                            if (data.ColorfulExercises.Total > 0)
                            {
                                searningAllTotal = searningAllTotal + data.ColorfulExercises.Total;
                            }
                        }
                        break;
                }
            }

            return isempty;
        }
        /// <summary>
        /// 课件-搜索
        /// </summary>
        private void SearchFromCourse()
        {
            // Sends the subcategory, tag, callback, stored page and keyword. The page must already
            // have been stored by OnSwithDataPage, or the indexer throws.
            ResourcesCenterDataMgr.Instance.LoadCourses(_subCategory, _tagId, ResponseOfCourse, _gridDataWidgePage[_currentCategory], ResourcesCenterDataMgr.Instance._searchKeyword);
        }
        private void ResponseOfCourse(ResourceResultEntity data)
        {
            Debug.Log("ResponseOfCourse");
            //三级分类搜索中
            //点击后立刻进入搜索中状态，可以通过状态判断是否进入下一步
            if (_currentCategory != ResourceCategory.Course || currentState != State.Searching || _subCategory != data.SubCategory || _gridDataWidgePage[_currentCategory] != data.PageNumber)
                return;

            RefreshListView(data);
        }

        /// <summary>
        /// 三维模型
        /// </summary>
        private void SearchFromThreeD()
        {
            //_subCategory:课程或者软件名称
            ResourcesCenterDataMgr.Instance.LoadThreeModes(_subCategory, _tagId, ResponseOfThreeD, _gridDataWidgePage[_currentCategory], ResourcesCenterDataMgr.Instance._searchKeyword);
        }

        /// <summary>
        /// Same checks as ResponseOfCourse, but against ThreeD. The reply must still match the
        /// subcategory and the stored page, so a late answer cannot overwrite newer results.
        /// </summary>
        private void ResponseOfThreeD(ResourceResultEntity data)
        {
            Debug.Log("ResponseOfThreeD");
            //三级分类搜索中  
            //点击后立刻进入搜索中状态，可以通过状态判断是否进入下一步
            if (_currentCategory != ResourceCategory.ThreeD || currentState != State.Searching || _subCategory != data.SubCategory || _gridDataWidgePage[_currentCategory] != data.PageNumber)
                return;

            RefreshListView(data);
        }

        /// <summary>
        /// 多媒体列表-搜索
        /// </summary>
        private void SearchFromMutilMedia()
        {
            //多媒体每一个时数据列表
            //_subCategory一级标签，_tagId二级标签
            ResourcesCenterDataMgr.Instance.LoadMedias(_subCategory, _tagId, ResponseOfMutilMedia, _gridDataWidgePage[_currentCategory], ResourcesCenterDataMgr.Instance._searchKeyword);
        }
        /// <summary>
        /// Same checks as the other paged responses, applied to MultiMedia. _subCategory here is
        /// the media tag id chosen in OnTagSelected.
        /// </summary>
        private void ResponseOfMutilMedia(ResourceResultEntity data)
        {

            Debug.Log("ResponseOfMutilMedia");
            //三级分类搜索中  
            //点击后立刻进入搜索中状态，可以通过状态判断是否进入下一步
            if (_currentCategory != ResourceCategory.MultiMedia || currentState != State.Searching || _subCategory != data.SubCategory || _gridDataWidgePage[_currentCategory] != data.PageNumber)
                return;

            RefreshListView(data);
        }

        /// <summary>
        /// 学科工具
        /// </summary>
        private void SearchFromSubjectTool()
        {
            //title 设置为3级目录的keyword ，type 设置为1级目录的keyword
            ResourcesCenterDataMgr.Instance.LoadSubjectTools(_subCategory, _tagId, ResponseOfSubjectTool, true, _gridDataWidgePage[_currentCategory], ResourcesCenterDataMgr.Instance._searchKeyword);
        }
        /// <summary>
        /// Same checks as the other paged responses, for SubjectTool. _subCategory is always
        /// "SubjectTool" here, so the check mainly protects against category and page changes.
        /// </summary>
        private void ResponseOfSubjectTool(ResourceResultEntity data)
        {


            //三级分类搜索中
            //点击后立刻进入搜索中状态，可以通过状态判断是否进入下一步
            if (_currentCategory != ResourceCategory.SubjectTool || currentState != State.Searching || _subCategory != data.SubCategory || _gridDataWidgePage[_currentCategory] != data.PageNumber)
                return;

            RefreshListView(data);
        }
        /// <summary>
        /// 刷新七个分类种有数据的分类
        /// 列表重新布局
        /// </summary>
        /// <param name="data"></param>
        private void RefreshListView(ResourceResultEntity data)
        {
            // The exercise web page is parented to the same data area, so it is hidden before a
            // grid or status view is shown.
            if (_webWidget != null)
            {
                _webWidget.gameObject.SetActive(false);
            }
            // A null reply or any status other than HTTP 200 shows the error view and leaves the
            // current grid untouched.
            if (data == null || data.StatusCode != 200)
            {
                //搜索出错
                ChangeState(State.Error);
                return;
            }
            else if (data != null && data.Count > 0)
            {
                // The grid for the category is reused, emptied and bound to the current handler
                // and Lv2 style. The handler then receives the reply data.
                GridDataWidget widget = GetDataWidget(_currentCategory);
                widget.ClearAll();
                widget.gameObject.SetActive(true);
                widget.SetDataAdapter(_listViewHandler, lv2);
                _listViewHandler.SetData(data);

                // ChangeState comes before the tips, because it hides the tips parent at its end.
                ChangeState(State.None);
                if (string.IsNullOrEmpty(string.Format(SEARCH_RESULT_TIPS, GetShowName(), data.Total, ResourcesCenterDataMgr.Instance._searchKeyword)))
                {
                    _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    _searchResultTipsText.transform.parent.gameObject.SetActive(true);
                    _searchResultTipsText.text = string.Format(SEARCH_RESULT_TIPS, GetShowName(), data.Total, ResourcesCenterDataMgr.Instance._searchKeyword);
                }

                // The total pages come from the handler's data and the current page from
                // _gridDataWidgePage.
                _pageWidget.SetPageData(widget._baseListViewHandler._data.TotalPage(), _gridDataWidgePage[_currentCategory]);
                _pageWidget.gameObject.SetActive(true);
            }
            else
            {
                // A successful reply with no items hides the grid and shows the empty state.
                if (_gridDataWidgetDic.ContainsKey(_currentCategory))
                {
                    GridDataWidget widget = _gridDataWidgetDic[_currentCategory];
                    widget.gameObject.SetActive(false);
                }
                _searchResultTipsText.text = string.Empty;
                _searchResultTipsText.transform.parent.gameObject.SetActive(false);
                ChangeState(State.SearchEmpty);
            }
        }


        /// <summary>
        /// 互动练习--搜索
        /// </summary>
        private void SearchFromBaseExercises()
        {

            // Exercise searches send only a fixed type name, the callback and the keyword; there
            // is no tag, page or subcategory.
            ResourcesCenterDataMgr.Instance.LoadBaseExercises("BaseExercises", ResponseBaseExercises, ResourcesCenterDataMgr.Instance._searchKeyword);
        }


        /// <summary>
        /// 配色习题--搜索
        /// </summary>
        private void SearchFromColorfulExercises()
        {

            ResourcesCenterDataMgr.Instance.LoadColorfulExercises("ColorfulExercises", ResponseColorfulExercises, ResourcesCenterDataMgr.Instance._searchKeyword);
        }



        /// <summary>
        /// 互动练习--搜索返回
        /// </summary>
        /// <param name="data"></param>
        private void ResponseBaseExercises(ResourceResultEntity data)
        {
            // Only the category and state are checked, because exercise requests have no page or
            // subcategory to compare.
            if (_currentCategory != ResourceCategory.BaseExercises || currentState != State.Searching)
                return;
            ResponseExercisesData(data);

        }

        private void ResponseColorfulExercises(ResourceResultEntity data)
        {
            // Same check as ResponseBaseExercises, for ColorfulExercises.
            if (_currentCategory != ResourceCategory.ColorfulExercises || currentState != State.Searching)
                return;
            ResponseExercisesData(data);
        }

        /// <summary>
        /// Shows exercise results as a web page instead of a grid. A null reply shows the error
        /// view. Otherwise the page is opened from the reply's offline path at the data area's
        /// current size, and it appears once the delayed timer below confirms that the user has not
        /// moved on.
        /// </summary>
        private void ResponseExercisesData(ResourceResultEntity data)
        {
            if (currentState == State.None)
            {
                //当只有互动练习和搜索结果为空两种状态时
                return;
            }
            if (data == null)
            {
                ChangeState(State.Error);
                return;
            }


            //动态创建一个 web widget
            if (_webWidget == null)
            {
                // The web widget is created only once, through UIManager, and kept for later
                // searches. Its question-insert callback goes to OnExerciseInsert.
                _webWidget = UIManager.Instance.Open<WebWidget>();
                _webWidget.transform.SetParent(_dataTr, false);
                _webWidget.OnQuestionInsert = OnExerciseInsert;
            }
            _webWidget.gameObject.SetActive(false);
            // The width and height are read from _dataTr at call time, so the page matches the
            // area's current layout.
            _webWidget.OpenUrl(data.OfflinePath, _dataTr.rect.width, _dataTr.rect.height);

            // The page is kept hidden for 1.5 s after OpenUrl, and the loading view stays up in
            // the meantime. The timer is not kept or cancelled: if the user switches category
            // or closes the panel within 1.5 s, it does nothing.
            var category = _currentCategory;
            Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
            {
                // this == null uses Unity's overloaded equality, which is true once the component
                // has been destroyed. Callbacks after the panel is gone therefore return early.
                if (this == null || _webWidget == null || _currentCategory != category || currentState != State.Searching)
                    return;
                ChangeState(State.None);
                _webWidget.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// 互动练习插入习题回调
        /// </summary>
        /// <param name="guid">当前习题</param>
        private void OnExerciseInsert(string guid)
        {
            //返回习题的 json数据
            switch (_currentCategory)
            {
                // A chosen base exercise is loaded by guid and processed, then inserted from its
                // local path through a 560 by 400 InsertItemCef. Any other current category takes
                // no action.
                case ResourceCategory.BaseExercises:
                    //互动练习 -- 返回 IWWord插入json
                    ResourcesCenterDataMgr.Instance.LoadBaseExercisesInfo(guid, (ResourceEntity entity) =>
                    {
                        ResourcesCenterDataMgr.Instance.BaseExercisesProcess(entity, (ResourceEntity resourceEntity) =>
                        {
                            //从网页获取习题json
                            InsertItemCef insertCef = new InsertItemCef();
                            insertCef.SetCefWidth(560);
                            insertCef.SetCefHeight(400);
                            insertCef.InsertQuestion(resourceEntity.ResourceLocalPath);
                        });

                    });

                    break;
                // Colorful exercises follow the same load, process and insert steps with the same
                // 560 by 400 size, using the colorful-exercise calls on the manager.
                case ResourceCategory.ColorfulExercises:
                    //配色习题 -- 返回 pptist插入json
                    ResourcesCenterDataMgr.Instance.LoadColorfulExercisesInfo(guid, (ResourceEntity entity) =>
                    {
                        ResourcesCenterDataMgr.Instance.ColorfulExercisesProcess(entity, (ResourceEntity resourceEntity) =>
                        {
                            InsertItemCef insertCef = new InsertItemCef();
                            insertCef.SetCefWidth(560);
                            insertCef.SetCefHeight(400);
                            insertCef.InsertQuestion(resourceEntity.ResourceLocalPath);
                        });
                    });
                    break;
            }

        }
        /// <summary>
        /// Switches to the category of a toggle, with null meaning all. The old category's tag and
        /// grid widgets are hidden, the new category is stored, and then either tags are requested
        /// or a search runs at once. Course, ThreeD, SubjectTool and MultiMedia wait for a tag
        /// selection. BaseExercises, ColorfulExercises and all search straight away with the stored
        /// keyword.
        /// </summary>
        private void FilterByCategory(ResourceListStyle.Lv1Style lv1)
        {
            DataModel.ResourceCategory category = DataModel.ResourceCategory.None;
            if (lv1 == null)
            {
                category = DataModel.ResourceCategory.None;
                if (_webWidget != null)
                {
                    _webWidget.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.LogFormat("lv1:{0},{1}", lv1.Name, lv1.Category);

                string lastTitle = string.Empty;

                // Each category is tied to a fixed Styles index from 0 to 5. A category value
                // without a case leaves category as None and _lv1Style unchanged.
                switch (lv1.Category)
                {
                    case DataModel.ResourceCategory.Course:
                        _lv1Style = ResourceListStyle.Styles[0];
                        category = DataModel.ResourceCategory.Course;
                        break;
                    case DataModel.ResourceCategory.ThreeD:
                        _lv1Style = ResourceListStyle.Styles[1];
                        category = DataModel.ResourceCategory.ThreeD;
                        break;
                    case DataModel.ResourceCategory.SubjectTool:
                        _lv1Style = ResourceListStyle.Styles[2];
                        category = DataModel.ResourceCategory.SubjectTool;
                        break;
                    case DataModel.ResourceCategory.MultiMedia:
                        _lv1Style = ResourceListStyle.Styles[3];
                        category = DataModel.ResourceCategory.MultiMedia;
                        break;
                    case DataModel.ResourceCategory.BaseExercises:
                        _lv1Style = ResourceListStyle.Styles[4];
                        category = DataModel.ResourceCategory.BaseExercises;
                        break;
                    case DataModel.ResourceCategory.ColorfulExercises:
                        _lv1Style = ResourceListStyle.Styles[5];
                        category = DataModel.ResourceCategory.ColorfulExercises;
                        break;
                }
            }

            // The old category's widgets are hidden before _currentCategory is overwritten,
            // because afterwards they could no longer be found by key.
            if (category != _currentCategory)
            {
                if (_tagWidgetDic.ContainsKey(_currentCategory))
                {
                    _tagWidgetDic[_currentCategory].gameObject.SetActive(false);
                }
                if (_gridDataWidgetDic.ContainsKey(_currentCategory))
                {
                    _gridDataWidgetDic[_currentCategory].gameObject.SetActive(false);
                }
            }

            _currentCategory = category;

            // Any specific category hides the all-results grid. Returning to all leaves it, so
            // OnSearch can reuse it.
            if (_currentCategory != DataModel.ResourceCategory.None)
            {
                //当是“全部”的情况下，大分类不为空
                //搜索“课件”、“三维模型”、“学科工具”、“多媒体”的情况下，大分类不为空
                if (_gridAllDataWidget != null)
                {
                    _gridAllDataWidget.gameObject.SetActive(false);
                }
            }
            if (_currentCategory == DataModel.ResourceCategory.Course 
                || _currentCategory == DataModel.ResourceCategory.MultiMedia 
                || _currentCategory == DataModel.ResourceCategory.ThreeD
                || _currentCategory == DataModel.ResourceCategory.SubjectTool)
            {
                //请求树标签
                _tagTr.gameObject.SetActive(true);
                // Tagged categories show results in grids, so the exercise web page is hidden.
                _webWidget?.gameObject.SetActive(false);
                // The callback looks up the tag widget by the category that is current when it
                // runs. It is called synchronously for Course, MultiMedia and SubjectTool, and by
                // the manager for ThreeD.
                RequestTags(_currentCategory, (List<ResourceTag> tags) =>
                {
                    var tagWidget = GetTagWidget(_currentCategory);
                    tagWidget.gameObject.SetActive(true);
                    // The tag widget's own code gives meaning to the second argument, 428.
                    tagWidget.SetData(tags,428);
                });
            }
            else
            {
                // The exercise categories and all have no tags, so the tag area is hidden and a
                // search starts at once when a keyword is stored.
                _tagTr.gameObject.SetActive(false);
          
                if(!string.IsNullOrEmpty(ResourcesCenterDataMgr.Instance._searchKeyword))
                    OnSearch(ResourcesCenterDataMgr.Instance._searchKeyword);
            }
        }


        /// <summary>
        /// 选择资源请求标签列表
        /// </summary>
        private void RequestTags(DataModel.ResourceCategory category, System.Action<List<DataModel.ResourceTag>> callback)
        {
            // Course and MultiMedia tags come from the second-level styles and SubjectTool's from
            // a fixed list; all three call back at once. ThreeD tags are fetched by the manager.
            // Any other category never calls the callback.
            if (category == ResourceCategory.Course)
            {
                //课件直接使用入口菜单上的一级类型作为标签
                var tags = GetResourceTagsFromCourse();
                callback?.Invoke(tags);
            }
            else if (category == ResourceCategory.MultiMedia)
            {
                //多媒体直接使用入口菜单上的一级类型作为标签
                var tags = GetResourceTagsFromMutiMedia();
                callback?.Invoke(tags);
            }
            else if (category == ResourceCategory.ThreeD)        
            {
                //三维模型 
                GetResourceTagsFromThreeD(callback);
            }
            else if (category == ResourceCategory.SubjectTool)
            {
                //学科工具直接使用入口菜单上的一级类型作为标签
                var tags = GetResourcesTagsFromSubjectTool();
                callback?.Invoke(tags);
            }            
        }

        /// <summary>
        /// 课件的一级分类作为标签
        /// </summary>
        /// <returns></returns>
        private List<ResourceTag> GetResourceTagsFromCourse()
        {
            // Makes one tag per second-level style of Styles[0], with the style's Type as
            // Identifier. OnTagSelected then passes that identifier to SwitchListHandler, where it
            // picks the handler and becomes _subCategory.
            var tags = new List<ResourceTag>();
            for (int t = 0; t < ResourceListStyle.Styles[0].Lv2Styles.Count; ++t)
            {
                var lv2 = ResourceListStyle.Styles[0].Lv2Styles[t];
                var tag = new ResourceTag();
                tag.Title = lv2.Name;
                tag.Identifier = lv2.Type;

                tags.Add(tag);
            }
            return tags;
        }
        /// <summary>
        /// 多媒体的一级分类作为标签
        /// </summary>
        /// <returns></returns>
        private List<ResourceTag> GetResourceTagsFromMutiMedia()
        {
            // Same mapping as the course tags, taken from Styles[3]. Each Type becomes a
            // subcategory name matched against SwitchListHandler's cases.
            var tags = new List<ResourceTag>();
            for(int i=0;i< ResourceListStyle.Styles[3].Lv2Styles.Count;i++)
            {
                var lv2 = ResourceListStyle.Styles[3].Lv2Styles[i];
                var tag = new ResourceTag();
                tag.Title = lv2.Name;
                tag.Identifier = lv2.Type;

                tags.Add(tag);
            }

            return tags;
        }
     
        /// <summary>
        /// 获取分类标签
        /// </summary>
        /// <param name="callback"></param>
        private void GetResourceTagsFromThreeD(System.Action<List<ResourceTag>> callback)
        {
            List<ResourceTag> tags = null;
            //资源中心分类     
            ResourcesCenterDataMgr.Instance.RefreshThreeModeCategories("ThreeModel", "", callback);

        }
        private List<ResourceTag> GetResourcesTagsFromSubjectTool()
        {
            // Five fixed tags, with "全部" (all) first and Identifier "0". The chosen Identifier
            // becomes _tagId, while the subcategory stays "SubjectTool".
            var tags = new List<ResourceTag>();
            
            ResourceTag resourceTag0 = new ResourceTag();
            resourceTag0.Title = "全部";
            resourceTag0.Identifier = "0";
            tags.Add(resourceTag0);

            ResourceTag resourceTag1 = new ResourceTag();
            resourceTag1.Title = "物理";
            resourceTag1.Identifier = "$SB0400";
            tags.Add(resourceTag1);

            ResourceTag resourceTag2 = new ResourceTag();
            resourceTag2.Title = "数学";
            resourceTag2.Identifier = "$SB0200";
            tags.Add(resourceTag2);

            ResourceTag resourceTag3 = new ResourceTag();
            resourceTag3.Title = "语文";
            resourceTag3.Identifier = "$SB0100";
            tags.Add(resourceTag3);

            ResourceTag resourceTag4 = new ResourceTag();
            resourceTag4.Title = "英语";
            resourceTag4.Identifier = "$SB0300";
            tags.Add(resourceTag4);


            return tags;
        }

        /// <summary>
        /// 切换数据加载方式
        /// </summary>
        private void ChangeState(State state)
        {
            // currentState is written first because the response handlers read it to decide
            // whether a reply still counts. Every status view is then hidden and only the one for
            // the new state is shown. State.None shows none of them, so results stay visible. The
            // tips parent is always hidden at the end, so callers that want the tips must set them
            // after this call.
            currentState = state;
            _defaultStatusIcon.gameObject.SetActive(false);

            HideLoading();
            HideEmptyTips();

            _wiferror.gameObject.SetActive(false);
            switch (state)
            {
                case State.Searching:
                    _searchResultTipsText.text = string.Empty; //搜索加载描述
                    ShowLoading();
                    break;
                case State.SearchEmpty:
                    _searchResultTipsText.text = string.Empty;
                    ShowEmptyTips();
                    break;
                case State.Default:
                    _searchResultTipsText.text = string.Empty;
                    _defaultStatusIcon.gameObject.SetActive(true);
                    break;
                case State.Error:
                    _searchResultTipsText.text = string.Empty;
                    _wiferror.gameObject.SetActive(true);
                    break;
                case State.None:
                    break;
            }
            //再切换一级分类界面时，不更新搜索提示信息
            _searchResultTipsText.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Disposed and cleared by HideLoading whenever it is set.
        /// </summary>
        private IDisposable _rotateLoadingIconTask;
        private void ShowLoading()
        {
            // The cancel button appears for every category except the two exercise categories.
            _cancelLoadingBtn.gameObject.SetActive(!(_currentCategory == DataModel.ResourceCategory.BaseExercises|| _currentCategory == DataModel.ResourceCategory.ColorfulExercises));
            _loadingTr.gameObject.SetActive(true);
            var iconTr = _loadingTr.Find("Icon");
        }

        private void HideLoading()
        {
            // Also disposes any running loading-icon task, so nothing keeps running after the
            // loading view is hidden.
            _loadingTr.gameObject.SetActive(false);
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }
        }

        private void ShowEmptyTips()
        {
            // Fills the Msg child of the empty view with SEARCH_EMPTY_TIPS, using the stored
            // keyword as {0}. Msg must have a Text component.
            _emptyIcon.Find("Msg").GetComponent<Text>().text = string.Format(SEARCH_EMPTY_TIPS,ResourcesCenterDataMgr.Instance._searchKeyword);
            _emptyIcon.gameObject.SetActive(true);
        }

        private void HideEmptyTips()
        {
            _emptyIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// True until the first OnEnable, which then turns on the all toggle rather than the stored
        /// category.
        /// </summary>
        public bool isStart = true;
        /// <summary>
        /// Every category toggle, in the order SetupCategory creates them: all at index 0, then
        /// Styles[i] at i + 1.
        /// </summary>
        public List<Toggle> Lv1SubTogs = new List<Toggle>();
        /// <summary>
        /// 入口状态
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Results, or the exercise page, are on screen and no status view is shown.
            /// OnCancelLoadingBtn and ChangeState treat this state like any other when leaving it.
            /// </summary>
            None,
            /// <summary>
            /// 默认状态
            /// </summary>
            Default,

            /// <summary>
            /// 搜索中
            /// </summary>
            Searching,

            /// <summary>
            /// 搜索为空
            /// </summary>
            SearchEmpty,
            /// <summary>
            /// Set when a reply is null or, for grid categories, has a status other than 200; shows
            /// the error view.
            /// </summary>
            Error,
        }
    }
}
