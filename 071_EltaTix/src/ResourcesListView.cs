/*
 * Drives one resource-list window of the resource center, using the data manager singleton for
 * list, tag and count data. SetResourceCategory picks the window style, and a one-frame-delayed
 * Start then builds the sub-category toggles, or loads an exercise web page for the two exercise
 * categories. A selected sub-category swaps in a list handler and calls RequestItemData, and
 * ResponseItemData then sets the grid, pager, counts and status panels from the result. Search,
 * tag and page changes all go back through RequestItemData, and searching keeps a backup of the
 * browse result so clearing the search can restore it without a new request.
 */
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.DataProvider.BaseData;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// The attribute names the asset bundle and prefab this dialog is built from. Fields marked
    /// TransformBind are filled by UiBind.AutoSetField in OnEnter from the child at the given path,
    /// so they are null before OnEnter runs.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "ResourcesList.prefab")]
    public class ResourcesListView : DlgModelBase
    {
        /// <summary>
        /// Handed to each ListViewCourseHandler made in the default branch of
        /// OnSubCategorySelected; it is copied when that handler is created, so it must be set
        /// before a sub-category is chosen.
        /// </summary>
        public Action<DlgBase> onExpandSubList;
        /// <summary>
        /// Read by Start and most request methods to choose which loader and which layout branch to
        /// use; SetResourceCategory is the setter that also applies the matching style.
        /// </summary>
        public ResourceCategory _resourceCategory;
        string _subCategory;
        BaseListViewHandler _listViewHandler;
        string _tagId = string.Empty;
        ResourceListStyle.Lv1Style _lv1Style;
        ResourceListStyle.Lv2Style _lv2Style;
        int _currentPage = 1;

        /// <summary>
        /// Current status of the data panel as last set by ChangeState; ResponseItemData reads it
        /// to pick between the search-empty and request-empty messages.
        /// </summary>
        State _state;
        enum State
        {
            None,
            Requesting,
            Searching,
            RequestEmpty,
            SearchEmpty,
            NetError
        }
        string _searchKeyword = string.Empty;
        /// <summary>
        /// Format string for the search-empty message; {0} is filled with _searchKeyword in
        /// ChangeState.
        /// </summary>
        private const string SEARCH_EMPTY_TIPS = "在YanYi中没有搜索到与“<color=#64AFD5FF>{0}</color>” \n相关的资源 \n您可以尝试：";
        [TransformBind("Title/Title", typeof(Text))]
        Text _titleText;
        [TransformBind("Title/BtnClose", typeof(Button))]
        Button _closeBtn;
        [TransformBind("SearchPanel", typeof(RectTransform))]
        RectTransform _searchAreaTr;
        [TransformBind("CategoryPanel", typeof(RectTransform))]
        RectTransform _categoryTr;
        [TransformBind("CategoryPanel/SubCategory", typeof(RectTransform))]
        RectTransform _subCategoryTr;
        [TransformBind("CategoryPanel/TagPanel", typeof(RectTransform))]
        RectTransform _tagTr;
        [TransformBind("CategoryPanel/SubCategory/Viewport/Content", typeof(RectTransform))]
        RectTransform _subCategoryContainerTr;
        [TransformBind("DataPanel", typeof(RectTransform))]
        RectTransform _dataTr;
        [TransformBind("PagePanel", typeof(RectTransform))]
        RectTransform _pageTr;
        [TransformBind("PagePanel/BtnShowAll", typeof(Button))]
        Button _showAllBtn;

        GameObject _subCategoryTemplate;
        GameObject _emptyIcon;
        GameObject _loadingIcon;
        GameObject _netError;

        SearchWidget _searchWidget;
        TagWidget _tagWidget;
        GridDataWidget _dataWidget;
        PageWidget _pageWidget;
        WebWidget _webWidget;

        ResourceResultEntity _currentResult;


        /// <summary>
        /// Page and result saved when a search starts, so OnClearSearchResult can restore the
        /// browse view; RequestItemData clears them when called with no keyword.
        /// </summary>
        int _bakCurrentPage;
        ResourceResultEntity _bakCurrentResult;
        /// <summary>
        /// True from the first OnSearch until OnClearSearchResult; keeps repeated searches from
        /// overwriting the saved browse state.
        /// </summary>
        bool _showingSearchResult = false;

        /// <summary>
        /// Tags from the last OnTagResult, kept even when null or empty; the show-more dialog for
        /// 3D reads them.
        /// </summary>
        List<ResourceTag> _currTags;
        GameObject _tagWidgetPrefab;
        /// <summary>
        /// Per-frame rotation subscription for the loading icon; ShowLoading and HideLoading
        /// dispose it so at most one runs.
        /// </summary>
        IDisposable _rotateLoadingIconTask;

        /// <summary>
        /// Subscriptions that update sub-category labels from counts; created in Start and disposed
        /// in OnExit.
        /// </summary>
        List<IDisposable> _disposableSubscribe = null;
        /// <summary>
        /// Counters owned by this view, keyed by sub-category type and seeded from the manager's
        /// shared counts, so OnExit can dispose them without touching the manager's own properties.
        /// </summary>
        Dictionary<string, ReactiveProperty<int>> _totalProperty = null;

        protected override void OnEnter()
        {
            base.OnEnter();
            // Must run first: every TransformBind field used below, such as _closeBtn and
            // _searchAreaTr, is null until this fills it.
            UiBind.AutoSetField(this, transform);

            _tagWidgetPrefab = RCUtil.LoadAsset<GameObject>("ResourceTagWidget.prefab");
            _subCategoryTemplate = RCUtil.LoadAsset<GameObject>("SubCategoryItem.prefab");
            _emptyIcon = transform.Find("DataPanel/EmptyIcon").gameObject;
            _loadingIcon = transform.Find("DataPanel/Loading/Icon").gameObject;
            _netError = transform.Find("DataPanel/NetError").gameObject;
            // Retry sends a plain request; RequestItemData still turns it into a search if a
            // keyword is active.
            _netError.transform.Find("Retry").GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("Retry");
                RequestItemData(State.Requesting);
            });
            _closeBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.Close<ResourcesListView>();
            });

            var prefabSearchWidget = RCUtil.LoadAsset<GameObject>("SearchWidget.prefab");
            var goSearchWidget = GameObject.Instantiate(prefabSearchWidget);
            _searchWidget = goSearchWidget.AddComponent<SearchWidget>();
            _searchWidget.transform.SetParent(_searchAreaTr, false);
            // Search and clear callbacks from the widget drive the backup and restore logic in
            // OnSearch and OnClearSearchResult.
            _searchWidget.onSearch = OnSearch;
            _searchWidget.onClear = OnClearSearchResult;


            // The component is added only once, so re-entering the dialog reuses the existing
            // CalcCornerPos instead of stacking copies.
            if (!gameObject.GetComponent<CalcCornerPos>())
            {
                var cal = gameObject.AddComponent<CalcCornerPos>();
            }
            var dlg = UIManager.Instance.GetExistDlg<DlgEduResList>();
            var calcCornerPos = gameObject.GetComponent<CalcCornerPos>();
            // Places this window to the right of the open DlgEduResList dialog, whose
            // RectTransform is used as the target.
            calcCornerPos.LeftRight = LeftRight.Right;
            calcCornerPos.Target = dlg.GetComponent<RectTransform>();
        }
        protected override void OnExit()
        {
            base.OnExit();
            UIManager.Instance.Close<ResourcesSubListView>();
            if (_disposableSubscribe != null)
            {
                foreach (var disp in _disposableSubscribe)
                {
                    disp.Dispose();
                }
                _disposableSubscribe.Clear();
            }

            if (_totalProperty != null)
            {
                foreach (var r in _totalProperty.Values)
                {
                    r.Dispose();
                }
                _totalProperty.Clear();
            }
        }

        // Start is called before the first frame update
        IEnumerator Start()
        {
            // Waits one frame before any setup, so a category set through SetResourceCategory in
            // the same frame the view is created is in place before the branch below reads it.
            yield return 1;
            if (_disposableSubscribe == null)   
            {
                _disposableSubscribe = new List<IDisposable>();
            }
            if (_totalProperty == null)
            {
                _totalProperty = new Dictionary<string, ReactiveProperty<int>>();
            }
            // The exercise categories have no search box, sub-categories or grid; their content
            // comes from a web page loaded by RequestExercisesData.
            if (_resourceCategory == ResourceCategory.BaseExercises || _resourceCategory == ResourceCategory.ColorfulExercises)
            {
                _searchAreaTr.gameObject.SetActive(false);
                RequestExercisesData();
                yield break;
            }
            SetupSubCategory();
        }
        protected override void SetLanguage()
        {
            SetupTags();
        }

        //一级页面进度状态
        private void ChangeState(State state)
        {
            // Every status panel and both empty-state messages are hidden first, so each state
            // below only turns on what it needs and no earlier message lingers.
            _netError.gameObject.SetActive(false);
            _emptyIcon.gameObject.SetActive(false);

            var reqMsgTr = _emptyIcon.transform.Find("ReqMsg");
            var searchMsgTr = _emptyIcon.transform.Find("SearchMsg");
            reqMsgTr.gameObject.SetActive(false);
            searchMsgTr.gameObject.SetActive(false);

            _state = state;
            switch (state)
            {
                // Searching and Requesting look the same on screen; they differ only in the _state
                // value that ResponseItemData checks later.
                case State.Searching:
                    _emptyIcon.SetActive(false);
                    ShowLoading();
                    break;
                case State.Requesting:
                    _emptyIcon.SetActive(false);
                    ShowLoading();
                    break;
                case State.SearchEmpty:
                    _emptyIcon.SetActive(true);

                    searchMsgTr.gameObject.SetActive(true);
                    searchMsgTr.GetComponent<Text>().text = string.Format(SEARCH_EMPTY_TIPS, _searchKeyword);

                    var btn = searchMsgTr.transform.Find("t1").GetComponent<Button>();
                    // Listeners are removed first because this branch runs on every empty search;
                    // without that, each run would add another OnGlobalSearch call to the same
                    // button.
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(OnGlobalSearch);
                    HideLoading();
                    break;
                case State.RequestEmpty:
                    _emptyIcon.SetActive(true);

                    reqMsgTr.gameObject.SetActive(true);
                    reqMsgTr.GetComponent<Text>().text = "该章节暂时没有资源";
                    HideLoading();
                    break;
                case State.NetError:
                    _netError.SetActive(true);
                    HideLoading();
                    break;
                // State.None, set after a successful response, only stops the spinner.
                default:
                    HideLoading();
                    break;
            }
        }

        /// <summary>
        /// Passes the current keyword to the shared data manager, then shows the search list,
        /// reusing an existing one or opening a new one. It then closes this window and, if the
        /// main dialog implements IRightContainer, appends the search list to its right container.
        /// </summary>
        void OnGlobalSearch()
        {
            Debug.LogFormat("OnGlobalSearch:{0}", _searchKeyword);
            ResourcesCenterDataMgr.Instance._searchKeyword = _searchKeyword;

            var dlgSearchList = UIManager.Instance.GetExistDlg<SearchListView>();
            if (dlgSearchList == null)
            {
                dlgSearchList = UIManager.Instance.Open<SearchListView>();
            }
            else
            {
                dlgSearchList.gameObject.SetActive(true);
            }
            
            UIManager.Instance.Close<ResourcesListView>();
            var dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null && dlg as IRightContainer != null)
            {
                (dlg as IRightContainer).AppendInRightContainer(dlgSearchList);
            }
        }

        /// <summary>
        /// Shows the loading panel and rotates its icon by -10 degrees about the forward axis each
        /// frame, so at 60 frames per second it turns 600 degrees a second. Any earlier rotation
        /// subscription is disposed first, so repeated calls never stack up spin speed.
        /// </summary>
        void ShowLoading()
        {
            _loadingIcon.transform.parent.gameObject.SetActive(true);
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }
            _rotateLoadingIconTask = Observable.EveryUpdate().Subscribe((_) =>
            {
                _loadingIcon?.transform.Rotate(Vector3.forward, -10);
            });
        }
        void HideLoading()
        {
            // The null-conditional lets this run even when the icon is gone; the subscription is
            // released either way.
            _loadingIcon?.transform.parent.gameObject.SetActive(false);
            if (_rotateLoadingIconTask != null)
            {
                _rotateLoadingIconTask.Dispose();
                _rotateLoadingIconTask = null;
            }
        }

        /// <summary>
        /// Starts a search at page 1. The browse page and result are saved only on the first
        /// search, so searching "a" and then "b" keeps the pre-search view for restoring. The
        /// isBtnClick argument is not used here.
        /// </summary>
        void OnSearch(string keyword, bool isBtnClick = false)
        {
            //暂存真正显示出来的数据
            if (!_showingSearchResult)
            {
                _bakCurrentPage = _currentPage;
                _bakCurrentResult = _currentResult;
            }
            _showingSearchResult = true;
            _currentPage = 1;

            _searchKeyword = keyword;
            // isAll is passed as true so the loaders that accept the flag get it for searches.
            RequestItemData(State.Searching, true);
        }
        /// <summary>
        /// Leaves search mode only if a search is showing. The saved browse result is redrawn
        /// directly when there is one; otherwise a fresh request is sent, for example when the
        /// search began before any result had arrived.
        /// </summary>
        void OnClearSearchResult()
        {
            if (_showingSearchResult)
            {
                _showingSearchResult = false;
                _currentPage = _bakCurrentPage;
                _currentResult = _bakCurrentResult;
                _searchKeyword = string.Empty;
                _dataWidget.ClearAll();
                UnityEngine.Debug.LogFormat("_currentResult is null:{0}", _currentResult == null);
                if (_currentResult != null)
                {
                    ResponseItemData(_currentResult);
                }
                else
                {
                    RequestItemData();
                }
            }

        }

        /// <summary>
        /// Hides the grid and loads the word-card list in its place; ResponseWordcardData opens
        /// that list and restores the grid on back.
        /// </summary>
        void OnExpandWordcardList()
        {
            _dataWidget.gameObject.SetActive(false);
            RequestWordcardData();
        }

        /// <summary>
        /// Maps the category to its top-level style by fixed index: Course 0, ThreeD 1, SubjectTool
        /// 2, MultiMedia 3, BaseExercises 4, ColorfulExercises 5. It then applies the style's title
        /// and width. It must run before Start's deferred body, since SetupSubCategory and the tag
        /// widget both read _lv1Style.
        /// </summary>
        public void SetResourceCategory(ResourceCategory category)
        {
            Debug.LogFormat("SetResourceCategory:{0}", category);
            _resourceCategory = category;
            switch (_resourceCategory)
            {
                case ResourceCategory.Course:
                    _lv1Style = ResourceListStyle.Styles[0];
                    break;
                case ResourceCategory.ThreeD:
                    _lv1Style = ResourceListStyle.Styles[1];
                    break;
                case ResourceCategory.SubjectTool:
                    _lv1Style = ResourceListStyle.Styles[2];
                    break;
                case ResourceCategory.MultiMedia:
                    _lv1Style = ResourceListStyle.Styles[3];
                    break;
                case ResourceCategory.BaseExercises:
                    _lv1Style = ResourceListStyle.Styles[4];
                    break;
                case ResourceCategory.ColorfulExercises:
                    _lv1Style = ResourceListStyle.Styles[5];
                    break;
            }
            this._titleText.text = _lv1Style.Name;
            var rt = (RectTransform)transform;
            // The width is set on both the RectTransform and the LayoutElement so that a parent
            // layout group keeps the style width instead of resizing the window.
            rt.sizeDelta = new Vector2(_lv1Style.WindowWidth, rt.sizeDelta.y);
            GetComponent<LayoutElement>().preferredWidth = _lv1Style.WindowWidth;
        }

        /// <summary>
        /// SubjectTool and ThreeD go straight to a fixed sub-category with no toggle row. ThreeD
        /// still shows the category panel, where its tags appear. Other categories get one toggle
        /// per level-two style, labelled "Name ( count )". The count label follows a per-view
        /// counter, and the first toggle is switched on, which fires its listener and loads that
        /// sub-category.
        /// </summary>
        void SetupSubCategory()
        {
            if (_resourceCategory == ResourceCategory.SubjectTool) 
            {
                OnSubCategorySelected("SubjectTool");
            }
            else if (_resourceCategory == ResourceCategory.ThreeD)
            {
                _categoryTr.gameObject.SetActive(true);
                OnSubCategorySelected("ThreeModel");
            }
            else
            {
                _categoryTr.gameObject.SetActive(true);
                _subCategoryTr.gameObject.SetActive(true);
                _categoryTr.GetComponent<LayoutElement>().preferredHeight = 30;
                _subCategoryTr.GetComponent<LayoutElement>().preferredHeight = 30;

                var sg = _subCategoryContainerTr.GetComponent<ToggleGroup>();
                for (int i = 0; i < _lv1Style.Lv2Styles.Count; i++)
                {
                    var style = _lv1Style.Lv2Styles[i];
                    var go = GameObject.Instantiate(_subCategoryTemplate);
                    go.SetActive(true);
                    go.transform.SetParent(_subCategoryContainerTr, false);
                    var nameText = go.GetComponent<Text>();
                    if (_resourceCategory == ResourceCategory.Course)
                    {
                        nameText.fontSize = 14;
                    }
                    // Only the manager's current count value is copied; the label then follows
                    // this view's own counter, which ResetResourceCount updates from each
                    // response.
                    var oldReactiveTotal = ResourcesCenterDataMgr.Instance.GetResourceCount(style.Type);
                    var newReactiveTotal = CloneTotal(style.Type, oldReactiveTotal.Value);

                    nameText.text = string.Format("{0} ( {1} )", style.Name, newReactiveTotal.Value);
                    var dispose = newReactiveTotal.Subscribe(x =>
                    {
                        nameText.text = string.Format("{0} ( {1} )", style.Name, x);
                    });
                    _disposableSubscribe.Add(dispose);
                    var toggle = go.GetComponent<Toggle>();
                    toggle.group = sg;
                    // The selected toggle shows its underline and uses its pressed colour for both
                    // normal and highlighted states, so it stays visibly marked. Deselected
                    // toggles go back to white with a yellow highlight. Selection is what triggers
                    // OnSubCategorySelected.
                    toggle.onValueChanged.AddListener(x =>
                    {
                        toggle.transform.Find("Underline").gameObject.SetActive(x);
                        if (x)
                        {
                            var cc = toggle.colors;
                            cc.highlightedColor = cc.pressedColor;
                            cc.normalColor = cc.pressedColor;
                            toggle.colors = cc;
                            OnSubCategorySelected(style.Type);
                        }
                        else
                        {
                            var cc = toggle.colors;
                            cc.normalColor = Color.white;
                            cc.highlightedColor = new Color32(255, 220, 115, 255);
                            toggle.colors = cc;
                        }
                    });
                    // Setting isOn on the first toggle fires onValueChanged, so the first
                    // sub-category loads without a user click.
                    if (i == 0)
                    {
                        toggle.isOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the counter for a type, creating it if missing and setting its value to total.
        /// Reusing the existing one keeps earlier label subscriptions attached, so building the
        /// toggles again for the same type does not leave orphaned counters.
        /// </summary>
        ReactiveProperty<int> CloneTotal(string type, int total)
        {
            ReactiveProperty<int> target = null;
            _totalProperty.TryGetValue(type, out target);
            if (target != null)
            {
                target.Value = total;
                return target;
            }
            target = new ReactiveProperty<int>();
            target.Value = total;
            _totalProperty[type] = target;
            return target;
        }

        /// <summary>
        /// Updates a type's counter only if one exists. ThreeD and SubjectTool build no toggles, so
        /// nothing is created for them, and responses for those types change no label.
        /// </summary>
        void ResetResourceCount(string type, int total)
        {
            ReactiveProperty<int> target = null;
            _totalProperty.TryGetValue(type, out target);
            if (target != null)
            {
                target.Value = total;
            }
        }
        /// <summary>
        /// Runs on every non-empty response. Listeners are removed first so one click opens one
        /// dialog. The button is visible only for ThreeD, where it opens ShowMoreView with the last
        /// tags, and SubjectTool, where it opens ShowMoreViewSubjectTool with the manager's subject
        /// tags.
        /// </summary>
        void AddShowMoreButton()
        {
            _showAllBtn.onClick.RemoveAllListeners();
            _showAllBtn.gameObject.SetActive(_resourceCategory == ResourceCategory.ThreeD || _resourceCategory == ResourceCategory.SubjectTool);
            _showAllBtn.onClick.AddListener(() =>
            {
                switch (_resourceCategory)
                {
                    case ResourceCategory.ThreeD:
                        var dlgThreeTag = UIManager.Instance.Open<ShowMoreView>();
                        dlgThreeTag.SetData(_currTags);
                        break;
                    case ResourceCategory.SubjectTool:
                        var dlgST = UIManager.Instance.Open<ShowMoreViewSubjectTool>();
                        dlgST.OnBack = () =>
                        {
                            UIManager.Instance.Close<ShowMoreViewSubjectTool>();
                        };
                        dlgST.SetData(ResourcesCenterDataMgr.Instance.SubjectTags);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Swaps in the handler and level-two style for the chosen sub-category. The grid and pager
        /// are created once and reused, and only their adapter changes. It then resets to page 1
        /// with no tag and calls SetupTags, which fires the item and tag requests.
        /// </summary>
        void OnSubCategorySelected(string subCategory)
        {
            UIManager.Instance.Close<ResourcesSubListView>();

            _subCategory = subCategory;
            switch (_subCategory)
            {
                //课程页
                case "Image":
                    _lv2Style = _lv1Style.Lv2Styles[0];
                    _listViewHandler = new ListViewImageHandler();
                    break;
                case "Video":
                    _lv2Style = _lv1Style.Lv2Styles[1];
                    _listViewHandler = new ListViewVideoHandler();
                    break;
                // Lv2Styles index order differs from case order: Audio uses index 3 and Animation
                // uses index 2.
                case "Audio":
                    _lv2Style = _lv1Style.Lv2Styles[3];
                    _listViewHandler = new ListViewAudioHandler();
                    break;
                case "Animation":
                    _lv2Style = _lv1Style.Lv2Styles[2];
                    _listViewHandler = new ListViewFlashHandler();
                    break;
                //3D页
                case "ThreeModel":
                    _lv2Style = _lv1Style.Lv2Styles[0];
                    _listViewHandler = new ListViewThreeDHandler();
                    break;
                //工具页
                case "SubjectTool":
                    _lv2Style = _lv1Style.Lv2Styles[0];
                    _listViewHandler = new ListViewSubjectToolHandler();
                    (_listViewHandler as ListViewSubjectToolHandler).onExpandWordcard = OnExpandWordcardList;
                    break;
                //多媒体页
                default:
                    _lv2Style = _lv1Style.Lv2Styles[0];
                    _listViewHandler = new ListViewCourseHandler(_subCategory);
                    _listViewHandler.onOpenSubList = this.onExpandSubList;
                    break;
            }
            _listViewHandler.IsShowAtSearchList = false;
            //数据列表
            if (_dataWidget == null)
            {
                var prefab = RCUtil.LoadAsset<GameObject>("GridDataWidget.prefab");
                var go = GameObject.Instantiate(prefab);
                _dataWidget = go.AddComponent<GridDataWidget>();
                _dataWidget.transform.SetParent(_dataTr, false);
                _dataWidget.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                _dataWidget.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            }
            // Rebinding each time keeps the grid in step with the handler and style just chosen.
            _dataWidget.SetDataAdapter(_listViewHandler, _lv2Style);

            //分页控件
            if (_pageWidget == null)
            {
                _pageTr.GetComponent<LayoutElement>().preferredHeight = 50;
                var prefab = RCUtil.LoadAsset<GameObject>("PageWidget.prefab");
                var go = GameObject.Instantiate(prefab);
                _pageWidget = go.AddComponent<PageWidget>();
                _pageWidget.gameObject.SetActive(false);
                _pageWidget.transform.SetParent(_pageTr, false);
                _pageWidget.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                // A page change keeps the current tag and keyword; RequestItemData turns it into a
                // search request when a keyword is set.
                _pageWidget.onPageChanged = (i) =>
                {
                    Debug.LogFormat("OnPageChange:{0}", i);
                    _currentPage = i;
                    RequestItemData();
                };
            }
            _currentPage = 1;
            _tagId = string.Empty;
            SetupTags();
        }

        /// <summary>
        /// Clears and hides the tag row, requests items for the current filter and, for Course,
        /// ThreeD and MultiMedia only, asks for that sub-category's tags. The tag row reappears
        /// only if OnTagResult gets a non-empty list.
        /// </summary>
        void SetupTags()
        {
            _tagWidget?.ClearAll();
            _tagTr.gameObject.SetActive(false);
            RequestItemData();
            switch (_resourceCategory)
            {
                case ResourceCategory.Course:
                    ResourcesCenterDataMgr.Instance.RefreshCoursesCategories(_subCategory, OnTagResult);
                    break;
                case ResourceCategory.ThreeD:
                    ResourcesCenterDataMgr.Instance.RefreshThreeModeCategories(_subCategory, "", OnTagResult);
                    break;
                case ResourceCategory.MultiMedia:
                    ResourcesCenterDataMgr.Instance.RefreshMediaListCategories(_subCategory, OnTagResult);
                    break;
                default:
                    break;
            }
            Debug.LogFormat("Req Tag Data:{0}", _subCategory);
        }

        /// <summary>
        /// Stores the tags and, when there are any, creates the tag widget once, then fills it at
        /// the window width minus 40. For example, a 500-wide style gives the tags 460. Picking the
        /// already-active tag is ignored; a new tag resets to page 1 and re-requests.
        /// </summary>
        void OnTagResult(List<ResourceTag> tags)
        {
            _currTags = tags;
            if (tags == null || tags.Count == 0)
            {
                return;
            }
            if (_tagWidget == null)
            {
                var go = GameObject.Instantiate(_tagWidgetPrefab);
                _tagWidget = go.AddComponent<TagWidget>();
                _tagWidget.transform.SetParent(_tagTr, false);
                _tagWidget.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                _tagWidget.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                // The tag panel's preferred height follows the widget, so wrapped tag rows push
                // the data panel down.
                _tagWidget.onHeightChanged = (height) =>
                {
                    _tagTr.GetComponent<LayoutElement>().preferredHeight = height;
                };
                _tagWidget.onTagSelected = (tagId) =>
                {
                    if (_tagId != tagId)
                    {
                        _tagId = tagId;
                        _currentPage = 1;
                        RequestItemData();
                    }
                };
            }
            _tagTr.gameObject.SetActive(true);
            _tagWidget.SetData(tags, _lv1Style.WindowWidth - 40);
        }

        #region Req and Res
        /// <summary>
        /// Sends the list request for the current category, sub-category, tag and page, after
        /// clearing the grid and showing the loading state. ResponseItemData is the callback for
        /// all four loaders. The exercise categories have no case here and are loaded by
        /// RequestExercisesData.
        /// </summary>
        void RequestItemData(State state = State.Requesting, bool isAll = false)
        {

            // A non-search call made while a keyword is active, such as a page change or retry, is
            // upgraded to Searching, so the pager moves through search results. With no keyword,
            // the search backup is dropped.
            if (state != State.Searching)
            {
                if (string.IsNullOrEmpty(_searchKeyword))
                {
                    _bakCurrentResult = null;
                    _bakCurrentPage = 1;
                }
                else
                {
                    state = State.Searching;
                }
            }
            Debug.LogFormat("RequestItemData:state-{0}", state);
            if (_dataWidget != null)
            {
                _dataWidget.ClearAll();
            }
            ChangeState(state);
            // A set keyword also forces isAll; ThreeD and SubjectTool loaders do not take the
            // flag.
            if (!isAll)
            {
                isAll = !string.IsNullOrEmpty(_searchKeyword);
            }
            switch (_resourceCategory)
            {
                case ResourceCategory.Course:
                    ResourcesCenterDataMgr.Instance.LoadCourses(_subCategory, _tagId, ResponseItemData, _currentPage, _searchKeyword, isAll, 20);
                    break;
                case ResourceCategory.ThreeD:
                    ResourcesCenterDataMgr.Instance.LoadThreeModes(_subCategory, _tagId, ResponseItemData, _currentPage, _searchKeyword, 20);
                    break;
                case ResourceCategory.SubjectTool:
                    ResourcesCenterDataMgr.Instance.LoadSubjectTools(_subCategory, "", ResponseItemData, false, _currentPage, _searchKeyword, 20);
                    break;
                case ResourceCategory.MultiMedia:
                    ResourcesCenterDataMgr.Instance.LoadMedias(_subCategory, _tagId, ResponseItemData, _currentPage, _searchKeyword, isAll, 20);
                    break;
            }

        }

        /// <summary>
        /// Handles every list response in three cases. A status other than 200 drops the current
        /// result and shows the network error panel. A zero count hides the grid and pager and
        /// shows the empty message for the current state. Otherwise it stores the result, binds it
        /// to the handler and sets the pager to its page count at the current page. The
        /// sub-category count label is updated in all three cases.
        /// </summary>
        void ResponseItemData(ResourceResultEntity data)
        {
            Debug.LogFormat("ResponseItemData:state-{0}", _state);

            if (data.StatusCode != 200)
            {
                _currentResult = null;
                _dataWidget.gameObject.SetActive(false);
                ChangeState(State.NetError);
            }
            else if (data.Count == 0)
            {
                _pageWidget.gameObject.SetActive(false);
                _dataWidget.gameObject.SetActive(false);

                // The message depends on the state set when the request went out: a search shows
                // the keyword message with its global-search button, and a plain request shows the
                // empty-section text.
                if (_state == State.Searching)
                {
                    Debug.LogFormat("未搜索到有效数据");
                    ChangeState(State.SearchEmpty);
                }
                else if (_state == State.Requesting)
                {
                    ChangeState(State.RequestEmpty);
                }
            }
            else
            {
                AddShowMoreButton();
                _currentResult = data;
                _dataWidget.gameObject.SetActive(true);
                _listViewHandler.SetData(data);
                _pageWidget.gameObject.SetActive(true);
                _pageWidget.SetPageData(data.TotalPage(), _currentPage);
                ChangeState(State.None);
            }
            // Data.Total feeds the per-view counter, so a toggle label like "Name ( 12 )" changes
            // to match each response, search results included.
            ResetResourceCount(data.SubCategory, data.Total);
        }

        /// <summary>
        /// Loads the exercise page for the current category with the current keyword;
        /// ResponseExercisesData handles both categories.
        /// </summary>
        void RequestExercisesData()
        {
            ChangeState(State.Requesting);
            switch (_resourceCategory)
            {
                case ResourceCategory.BaseExercises:
                    ResourcesCenterDataMgr.Instance.LoadBaseExercises("BaseExercises", ResponseExercisesData, _searchKeyword, 5);
                    break;
                case ResourceCategory.ColorfulExercises:
                    ResourcesCenterDataMgr.Instance.LoadColorfulExercises("ColorfulExercises", ResponseExercisesData, _searchKeyword, false, 5);
                    break;
            }
        }
        /// <summary>
        /// Creates the web widget once inside the data panel and opens the result's offline path at
        /// the panel's current size. The widget stays hidden for 1.5 seconds before it is shown and
        /// the loading state is cleared. The status code is not checked here.
        /// </summary>
        void ResponseExercisesData(ResourceResultEntity data)
        {
            if (_webWidget == null)
            {
                _webWidget = UIManager.Instance.Open<WebWidget>();
                _webWidget.transform.SetParent(_dataTr, false);
                _webWidget.OnQuestionInsert = OnExerciseInsert;
            }
            _currentResult = data;
            _webWidget.gameObject.SetActive(false);
            _webWidget.OpenUrl(data.OfflinePath, _dataTr.rect.width, _dataTr.rect.height);
            Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
            {
                ChangeState(State.None);
                _webWidget.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Called by the web widget with a question guid. It loads that exercise's info, runs the
        /// category's process step, then inserts the resulting local path through InsertItemCef at
        /// 560 by 400. Both categories follow the same steps and differ only in the manager calls.
        /// </summary>
        private void OnExerciseInsert(string guid)
        {
            switch (_resourceCategory)
            {
                case ResourceCategory.BaseExercises:
                    ResourcesCenterDataMgr.Instance.LoadBaseExercisesInfo(guid, (entity) =>
                    {
                        ResourcesCenterDataMgr.Instance.BaseExercisesProcess(entity, (resourceEntity) =>
                        {
                            //insert to ppt
                            var insertCef = new InsertItemCef();
                            insertCef.SetCefWidth(560);
                            insertCef.SetCefHeight(400);
                            insertCef.Insert(resourceEntity.SubjectToolLocalPath, null);
                        });

                    });
                    break;
                case ResourceCategory.ColorfulExercises:
                    ResourcesCenterDataMgr.Instance.LoadColorfulExercisesInfo(guid, (entity) =>
                    {
                        ResourcesCenterDataMgr.Instance.ColorfulExercisesProcess(entity, (resourceEntity) =>
                        {
                            //insert to ppt
                            var insertCef = new InsertItemCef();
                            insertCef.SetCefWidth(560);
                            insertCef.SetCefHeight(400);
                            insertCef.Insert(resourceEntity.SubjectToolLocalPath, null);
                        });
                    });
                    break;
            }

        }
        /// <summary>
        /// Reuses _currentPage and _searchKeyword, so a word-card list opened during a search or on
        /// page 3 starts from that page and keyword.
        /// </summary>
        void RequestWordcardData()
        {
            ChangeState(State.Requesting);
            ResourcesCenterDataMgr.Instance.LoadWordCardDatas(ResponseWordcardData, _currentPage, _searchKeyword, false, 20);
        }
        /// <summary>
        /// Opens the word-card list inside the data panel with the returned items. Its back action
        /// shows the grid again, undoing OnExpandWordcardList, and closes the list.
        /// </summary>
        void ResponseWordcardData(ResourceResultEntity data)
        {
            ChangeState(State.None);
            var wordListView = UIManager.Instance.Open<WordcardList>();
            wordListView.transform.SetParent(_dataTr, false);
            wordListView.onBack = () =>
            {
                _dataWidget.gameObject.SetActive(true);
                UIManager.Instance.Close<WordcardList>();
            };
            wordListView.SetData(data.Items);
        }
        #endregion
    }

}
