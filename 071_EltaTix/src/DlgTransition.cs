/*
 * Lets the user browse, preview and apply scene transition effects for presentation pages. OnEnter
 * finds the UI nodes, builds category toggles from a JSON group file, builds one reusable list
 * item per available transition, and orders the list by default, new, searched, hot and name.
 * Selecting, hovering and direction toggles all go through LoadVideo into one lazily created video
 * player, which holds at most one queued path while a load runs. The apply buttons write the
 * effect ID into page data between undo start and end records, and count usage in a roaming JSON
 * file. They then play the effect in the scene with the dialog hidden, and a delayed task shows
 * the dialog again. OnExit destroys the player, stops tasks and unbinds events, and keeps the
 * direction choice in a static field for the next opening.
 */
using DG.Tweening;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using Newtonsoft.Json;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 场景动画管理对话框
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtransition.ab")]
    public class DlgTransition : DlgModelBase, IModal
    {
        #region 成员
        /// <summary>
        /// Running DOTween tween that moves the vertical scrollbar toward scrollTargetValue; it is
        /// cleared when it completes or when a new scroll request finishes it early.
        /// </summary>
        private DG.Tweening.Tweener scrollTweener;
        /// <summary>
        /// Cached from the scroll rect at the end of OnEnter; the scroll tween reads and writes
        /// this scrollbar's value rather than the content position.
        /// </summary>
        private Scrollbar verticalScrollbar;

        /// <summary>
        /// 需要UILoopScroll插件的内容容器节点。
        /// </summary>
        private Transform _containerTran = null;
        /// <summary>
        /// 转场界面
        /// </summary>
        private Transform _transitionContainerTran = null;
        /// <summary>
        /// 无搜索结果提示界面。
        /// </summary>
        private Transform _noneSearchTipTran = null;
        /// <summary>
        /// 记录正向播放开关状态
        /// </summary>
        private static bool _isCheckToggleForward = true;
        /// <summary>
        /// 搜索输入框
        /// </summary>
        private InputField _inputSearch = null;
        /// <summary>
        /// 清空搜索输入框
        /// </summary>
        private Button _btnClearSearchInput = null;
        /// <summary>
        /// 特效播放正向
        /// </summary>
        private Toggle _toggleForward = null;
        /// <summary>
        /// 特效播放正向提示
        /// </summary>
        private Text _toggleForwardTip = null;
        /// <summary>
        /// 特效播放反向
        /// </summary>
        private Toggle _toggleReverse = null;
        /// <summary>
        /// 特效播放反向提示
        /// </summary>
        private Text _toggleReverseTip = null;
        /// <summary>
        /// 预览视屏
        /// </summary>
        private RectTransform _previewMideaRT = null;
        /// <summary>
        /// 场景动画列表滚动组件
        /// </summary>
        private ScrollRect _scrollRect = null;
        /// <summary>
        /// 特效列表项的原型
        /// </summary>
        private GameObject _itemPrefab = null;
        /// <summary>
        /// 分类标题的原型
        /// </summary>
        private GameObject _classifyTogglePrefab = null;
        /// <summary>
        /// 分类Slider
        /// </summary>
        private RectTransform _classifyHighlightSliderTran;
        /// <summary>
        /// 当前分类的高光Slider位置
        /// </summary>
        private Tween _classifyHighlightTween = null;
        /// <summary>
        /// 列表项。
        /// </summary>
        private List<TransitionItem> _itemList = new List<TransitionItem>();
        /// <summary>
        /// 当前选择的类型信息
        /// </summary>
        private TransitionGroup _currentGroup = null;
        /// <summary>
        /// 记录当前选择的项。
        /// </summary>
        private SylaTec.TransitionData _selectItemData = null;
        /// <summary>
        /// 应用全部转场
        /// </summary>
        private Button _btnApplyAll;
        /// <summary>
        /// 应用当前转场
        /// </summary>
        private Button _btnApplyCurrent;
        /// <summary>
        /// 预览
        /// </summary>
        private Button _btnPreview;

        /// <summary>
        /// 分类列表
        /// </summary>
        private List<ClassifyItem> _classifyGroups = new List<ClassifyItem>();

        /// <summary>
        /// The classify toggle prototype itself, given null group data, so it stands for all
        /// transitions; OnSearch also selects it silently to drop a category filter.
        /// </summary>
        private ClassifyItem _allClassify = null;

        /// <summary>
        /// Single video player for the preview panel, created on the first load and destroyed in
        /// OnExit; null means no video has been loaded since the dialog opened.
        /// </summary>
        private SmashPlayController _smashPlayController;
        /// <summary>
        /// True from the start of a Load until the player reports initialized or failed; while it
        /// is set, new requests only overwrite _waitLoadVideoPath.
        /// </summary>
        private bool _isLoadingVideo = false;
        /// <summary>
        /// Latest path requested during a running load. Only the last request survives, and it is
        /// loaded once the current load ends, whether that load succeeded or failed; empty means
        /// nothing is queued.
        /// </summary>
        private string _waitLoadVideoPath = string.Empty;
        /// <summary>
        /// False while the selected item's video has not yet played through; in that state hovering
        /// other items does not replace the preview.
        /// </summary>
        private bool _selectItemPlayed = true;
        /// <summary>
        /// Index of the neighbour page used as the target of a smooth preview, kept so the
        /// completion handler can hide that page again.
        /// </summary>
        private int _previewPageIndex;
        /// <summary>
        /// Pending one-second delay that shows the dialog again after an in-scene preview; it is
        /// replaced if another preview ends first and stopped on exit.
        /// </summary>
        private ND3DPPTCommon.Task taskDelayShowContainerTran = null;
        /// <summary>
        /// 搜索记录本地路径
        /// </summary>
        private string searchRecordsPath
        {
            get
            {
                // Lives under the roaming directory, so counts persist across sessions;
                // RecordUserOperation rewrites the file in full.
                return Path.Combine(AppManager.Instance.RoamingDirctory, "Transition/SearchRecords.ini");
            }
        }

        private List<TransitionUser> _searchRecords = null;
        private List<TransitionUser> searchRecords
        {
            get
            {
                // Loaded once and cached. A missing, empty or unreadable file leaves an empty
                // list, so the getter returns a list and never null.
                if (_searchRecords == null)
                {
                    try
                    {
                        string path = searchRecordsPath;
                        if (File.Exists(path))
                        {
                            _searchRecords = ReadConfigByPath<List<TransitionUser>>(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }

                    if (_searchRecords == null)
                    {
                        _searchRecords = new List<TransitionUser>();
                    }
                }
                return _searchRecords;
            }
        }
        /// <summary>
        /// 热门记录本地路径
        /// </summary>
        private string hotRecordsPath
        {
            get
            {
                return Path.Combine(AppManager.Instance.RoamingDirctory, "Transition/Hot.ini");
            }
        }

        private List<TransitionUser> _hotRecords = null;
        private List<TransitionUser> hotRecords
        {
            get
            {
                // Same lazy, cached loading as searchRecords, against the hot records file that
                // RecordHot updates whenever a transition is applied.
                if (_hotRecords == null)
                {
                    try
                    {
                        string path = hotRecordsPath;
                        if (File.Exists(path))
                        {
                            _hotRecords = ReadConfigByPath<List<TransitionUser>>(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }

                    if (_hotRecords == null)
                    {
                        _hotRecords = new List<TransitionUser>();
                    }
                }
                return _hotRecords;
            }
        }
        #endregion

        #region 生命周期
        /// <summary>
        /// 进入对话框。
        /// </summary>
        protected override void OnEnter()
        {
            // Every Find below uses a fixed child path of the dialog prefab; a renamed node in the
            // asset makes Find return null and the following member access throw.
            base.OnEnter();
            _containerTran = this.transform.Find("Container");
            _containerTran.AddComponent<FormBounce>();
            _containerTran.AddComponent<CanvasGroup>();
            _containerTran.AddComponent<UIMiddleCenterAdapter>();
            this.transform.AddComponent<FormBounce>();
            _transitionContainerTran = _containerTran.Find("MainContainer/TransitionContainer");
            _noneSearchTipTran = _containerTran.Find("MainContainer/NoneSearchTip");

            // 初始化列表项原型并隐藏
            _itemPrefab = _containerTran.Find("MainContainer/TransitionContainer/Left/Scroll View/Viewport/Content/ItemPrefab").gameObject;
            // The prototype stays hidden as a child of the list content, and InitTransitionList
            // clones it into the same parent; DoScrollToItem accounts for it by subtracting one
            // from an item's sibling index.
            _itemPrefab.SetActive(false);
            _scrollRect = _containerTran.Find("MainContainer/TransitionContainer/Left/Scroll View").GetComponent<ScrollRect>();

            _classifyTogglePrefab = _containerTran.Find("MainContainer/MenuBar/Classify/Toggle").gameObject;
            _classifyHighlightSliderTran = _containerTran.Find("MainContainer/MenuBar/HighlightSlider") as RectTransform;

            // 初始化标题栏
            Button btnClose = _containerTran.Find("TitleContainer/Title/BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(this.OnClose);

            _inputSearch = _containerTran.Find("MainContainer/MenuBar/Search/Input").GetComponent<InputField>();
            _inputSearch.onValueChanged.AddListener(OnInputSearchValueChange);
            _inputSearch.onEndEdit.AddListener(OnEndInputSearch);
            _btnClearSearchInput = _containerTran.Find("MainContainer/MenuBar/Search/Input/BtnClear").GetComponent<Button>();
            _btnClearSearchInput.onClick.AddListener(OnClearSearchInput);
            Button btnSearch = _containerTran.Find("MainContainer/MenuBar/Search/BtnSearch").GetComponent<Button>();
            btnSearch.onClick.AddListener(OnSearch);

            //应用全部转场
            _btnApplyAll = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/BtnApplyAll").GetComponent<Button>();
            _btnApplyAll.onClick.AddListener(OnApplyAll);
            // Applying and previewing need a page, so these three buttons are enabled only when
            // the current file has at least one page at the moment the dialog enters.
            _btnApplyAll.interactable = HavePage();

            //应用当前转场
            _btnApplyCurrent = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/BtnApplyCurrent").GetComponent<Button>();
            _btnApplyCurrent.onClick.AddListener(OnApplyOne);
            _btnApplyCurrent.interactable = HavePage();

            _btnPreview = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/BtnPreview").GetComponent<Button>();
            _btnPreview.onClick.AddListener(OnPreviewSceneTransition);
            _btnPreview.interactable = HavePage();

            _toggleForwardTip = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/Direction/ToggleForward/Label").GetComponent<Text>();
            _toggleForward = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/Direction/ToggleForward").GetComponent<Toggle>();
            _toggleForward.onValueChanged.AddListener(OnToggleForwardValueChange);
            // The forward label starts white; the toggle handlers then switch each label between
            // white and grey as its toggle changes.
            _toggleForwardTip.color = Color.white;

            _toggleReverseTip = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/Direction/ToggleReverse/Label").GetComponent<Text>();
            _toggleReverse = _containerTran.Find("MainContainer/TransitionContainer/Right/Bottom/Direction/ToggleReverse").GetComponent<Toggle>();
            _toggleReverse.onValueChanged.AddListener(OnToggleReverseValueChange);

            _previewMideaRT = _containerTran.Find("MainContainer/TransitionContainer/Right/Preview") as RectTransform;

            // 先移除再添加，以免重复添加 3DPPT-29510
            RemoveDelegate();
            AddDelegate();
            // Entering Play or Edit closes the dialog; see OnStateTransition.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            // The menu is built before the list. RefreshTransitionItems creates the list items on
            // first use through InitTransitionList, then loads the selected or current effect's
            // video but does not start it.
            RefreshClassifyMenu();
            RefreshTransitionItems();
            // Marks the selection as not yet played so hovering cannot replace the first preview;
            // PlayVideo then asks the freshly loading player to start.
            _selectItemPlayed = false;
            PlayVideo();
            // Restores the direction chosen when the dialog last closed; turning a toggle on runs
            // its handler, which previews that direction and reports a statistic.
            if (_isCheckToggleForward)
            {
                _toggleForward.isOn = true;
            }
            else
            {
                _toggleReverse.isOn = true;
            }


            RegisterModal();
            // Taken after the list is built; DoScrollToItem animates this scrollbar.
            verticalScrollbar = _scrollRect.verticalScrollbar;
            MouseHoverTip.AddMouseHoverTip(_toggleForwardTip.gameObject, MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Transition_Forward_Tip"), TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_toggleReverseTip.gameObject, MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Transition_Reverse_Tip"), TextAnchor.MiddleLeft, true);
        }

        /// <summary>
        /// 退出对话框。
        /// </summary>
        protected override void OnExit()
        {
            // Teardown runs only if a video was ever loaded. The player is stopped and destroyed
            // and the loading flag reset, so the next OnEnter builds a fresh player.
            if (_smashPlayController != null)
            {
                _selectItemPlayed = false;
                _smashPlayController.Stop();
                _smashPlayController.gameObject.SetActive(false);
                GameObject.Destroy(_smashPlayController.gameObject);
                _smashPlayController = null;
                _isLoadingVideo = false;

                // Frees assets left unused once the player object is destroyed.
                AssetUnloadHelper.UnloadUnusedAssets();
            }
            base.OnExit();
            // Stopping the pending task keeps a preview that ended just before closing from
            // showing the container again after exit.
            if (taskDelayShowContainerTran != null)
            {
                taskDelayShowContainerTran.Finished -= TaskDelayShowContainerTran_Finished;
                taskDelayShowContainerTran.Stop();
                taskDelayShowContainerTran = null;
            }
            RemoveDelegate();
            KillClassifyHighlight();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            // Both completion handlers are removed in case the dialog closes while an in-scene
            // preview is still running; each handler otherwise removes itself when it fires.
            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitionStop;
            TransitionPlayControl.Instance.OnTransitCompleted -= OnSmoothTransitioinStop;
            // Kept in a static field, so the direction survives closing and reopening within the
            // same run.
            _isCheckToggleForward = _toggleForward.isOn;
            UnregisterModal();
        }

        /// <summary>
        /// 刷新分类菜单。
        /// </summary>
        private void RefreshClassifyMenu()
        {
            // 加载所有场景动画的全局信息
            var allGrous = ReadConfig<Dictionary<string, TransitionGroup>>("TransitionGroup");
            // ReadConfig returns null here when the group file is missing, empty or cannot be
            // parsed; the menu then holds only the all entry.
            if (allGrous == null)
            {
                LogHelper.Log("Can't get TransitionGroup file.", LogHelper.LogType.Warning);
            }
            else
            {
                // 动态添加菜单
                foreach (var item in allGrous)
                {
                    // 获取当前策略分类下的所有动画
                    List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                    // A group gets a toggle only when at least one available transition carries
                    // its key in Tags; a key with zero tagged transitions is skipped.
                    if (collections == null || collections.Count(x => x.Tags.Contains(item.Key)) <= 0) continue;

                    // Clones share the prototype's parent, so they sit in the same menu layout.
                    GameObject goToggle = GameObject.Instantiate <GameObject> (_classifyTogglePrefab);
                    goToggle.transform.SetParent(_classifyTogglePrefab.transform.parent, false);
                    var toggleItem = goToggle.AddComponent<ClassifyItem>();
                    toggleItem.SetData(item.Value);
                    MouseHoverTip.AddMouseHoverTip(toggleItem.gameObject, MultiLanguage.MultiLanguageManager.Instance.GetStringByID(item.Value.GroupLanguageKey), TextAnchor.MiddleLeft, true);
                    toggleItem.onSelect = OnSelectClassify;
                    _classifyGroups.Add(toggleItem);
                }
            }
            // The prototype itself becomes the last entry added, given null group data, which
            // matches a null _currentGroup in ShowSelectClassifyFX.
            _allClassify = _classifyTogglePrefab.AddComponent<ClassifyItem>();
            _allClassify.SetData(null);
            _allClassify.onSelect = OnSelectClassify;
            _classifyGroups.Add(_allClassify);
        }

        /// <summary>
        /// 刷新动画列表。
        /// </summary>
        private void RefreshTransitionItems()
        {

            // 获取当前积极分类下的所有动画
            InitTransitionList();
            //按播放顺序排序
            var listTransitionDatas = TransitionPlayControl.Instance.GetCurrTransitionDatas();
            // Nothing is refreshed when the controller has no transition list.
            if (listTransitionDatas != null)
            {
                var showTransitionData = new List<TransitionData>();
                // With no category the list is built in tiers, and each tier skips entries already
                // added: the default effect, new effects by ShowIndex, searched effects by
                // descending count, hot effects by descending count, then the rest by localized
                // name. Example: default 7, new {3}, searched {5 four times, 3 twice}, hot {9}
                // gives 7, 3, 5, 9, then the remainder alphabetically.
                if (_currentGroup == null)
                {
                    //默认转场方式排第一,最新放在热门后
                    showTransitionData.AddRange(listTransitionDatas.Where(x =>
                    {
                        // The default is looked up for each candidate; a null default adds nothing
                        // to this tier.
                        TransitionData defaultData = TransitionPlayControl.Instance.GetCurrDefaultTransition();
                        return defaultData != null && x.EffectID == defaultData.EffectID;
                    }));
                    var newList = listTransitionDatas.Where(x => x.isNew == true).ToList();
                    newList.Sort((x, y) => x.ShowIndex.CompareTo(y.ShowIndex));
                    
                    newList.ForEach(x =>
                    {
                        if (!showTransitionData.Contains(x))
                        {
                            showTransitionData.Add(x);
                        }
                    });

                    List<TransitionUser> records = searchRecords;
                    if (records != null)
                    {
                        // Sorting reorders the cached record list in place, so the next
                        // RecordUserOperation writes it in this order.
                        records.Sort((x, y) =>
                        {
                            return y.searchedCount.CompareTo(x.searchedCount);
                        });

                        List<TransitionData> recordTempList = new List<TransitionData>();
                        records.ForEach(x =>
                        {
                            // Each record maps to the transitions with its effect ID; a record
                            // whose ID is no longer available adds nothing.
                            recordTempList.AddRange(listTransitionDatas.Where(y => y.EffectID == x.effectId));
                        });
                        recordTempList.ForEach(features =>
                        {
                            if (!showTransitionData.Contains(features))
                            {
                                showTransitionData.Add(features);
                            }
                        });
                    }

                    List<TransitionUser> hotRecords = this.hotRecords;
                    if (hotRecords != null)
                    {
                        hotRecords.Sort((x, y) =>
                        {
                            return y.searchedCount.CompareTo(x.searchedCount);
                        });

                        List<TransitionData> recordTempList = new List<TransitionData>();
                        hotRecords.ForEach(x =>
                        {
                            recordTempList.AddRange(listTransitionDatas.Where(y => y.EffectID == x.effectId));
                        });
                        recordTempList.ForEach(features =>
                        {
                            if (!showTransitionData.Contains(features))
                            {
                                showTransitionData.Add(features);
                            }
                        });
                    }

                    // The remaining transitions are wrapped in SortByChinese objects holding their
                    // localized names; the dictionary maps each wrapper back to its data once the
                    // wrappers are sorted.
                    List<SortByChinese> sortChineseList = new List<SortByChinese>();
                    Dictionary<SortByChinese, TransitionData> tempSortTransiton = new Dictionary<SortByChinese, TransitionData>();
                    listTransitionDatas.ForEach(features =>
                    {
                        if (!showTransitionData.Contains(features))
                        {
                            var sortByChinese = new SortByChinese() { Name = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(features.ThemeText) };
                            sortChineseList.Add(sortByChinese);
                            tempSortTransiton[sortByChinese] = features;
                        }
                    });
                    sortChineseList.Sort();
                    sortChineseList.ForEach(features =>
                    {
                        showTransitionData.Add(tempSortTransiton[features]);
                    });
                    

                }
                else
                {
                    // A category shows only transitions whose Tags contain the group's language
                    // key, in the controller's order.
                    showTransitionData = listTransitionDatas.Where(x => x.Tags.Contains(_currentGroup.GroupLanguageKey)).ToList();
                }
                // Showing refreshes the highlight and the scroll; the selected or current effect's
                // video is then reloaded without being started.
                ShowTransitionItem(showTransitionData);
                //播放选中的特效视频
                LoadSelectTransitionVideo();
            }
        }

        /// <summary>
        /// 刷新动画显示。
        /// </summary>
        /// <param name="showTransitionData"></param>
        private void ShowTransitionItem(List<TransitionData> showTransitionData)
        {

            // 获取当前页使用的场景动画
            int pageEffectID = GetCurrentEffectID();

            // 更新动画项
            for (int i = 0; i < showTransitionData.Count; i++)
            {
                // Items are reused by position: item i takes the i-th data, then marks itself if
                // its effect equals the page's effect.
                _itemList[i].gameObject.SetActive(true);
                _itemList[i].SetData(showTransitionData[i]);
                _itemList[i].SetAlreadyApplyOne(pageEffectID);
            }

            // 隐藏不使用的项
            for (int i = showTransitionData.Count; i < _itemList.Count; i++)
            {
                // Surplus items are deactivated, not destroyed, so the next refresh can reuse
                // them; highlighting and ScrollToShowSelectFX skip inactive items.
                _itemList[i].gameObject.SetActive(false);
            }

            // 刷新高光项
            RefreshHighlightItem();
            // Runs as a coroutine because the scroll needs the layout produced by this frame's
            // changes.
            StartCoroutine(ScrollToShowSelectFX());
        }
        /// <summary>
        /// 滚动到当前特效项
        /// </summary>
        /// <returns></returns>
        private IEnumerator ScrollToShowSelectFX()
        {
            // Waits for the end of the frame so the activations made this frame are in place
            // before the index and layout are read.
            yield return new WaitForEndOfFrame();
            // 获取当前页使用的场景动画
            int index = -1;
            int pageEffectID = GetCurrentEffectID();
            // offset counts the inactive items before the match, which turns a pool index into a
            // row among visible items; pool index 6 with two hidden items before it gives row 4.
            int offset = 0;
            for (int i = 0; i < _itemList.Count; i++)
            {
                // 屏蔽效果中隐藏页过滤
                if (!_itemList[i].gameObject.activeSelf)
                {
                    offset++;
                    continue;
                }

                if (_itemList[i].Data.EffectID == pageEffectID)
                {
                    index = i - offset;
                    break;
                }
            }
            if (index >= 0)
            {
                // Forces a layout rebuild so the content and viewport heights include items
                // activated this frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.transform as RectTransform);
                GridLayoutGroup layoutGroup = _scrollRect.content.GetComponent<GridLayoutGroup>();
                // Example: a viewport of 400 with padding 10 and 10 gives showHeight 380, and
                // content of 1000 leaves 620 of overflow. At normalized position 1 the visible
                // band is 0 to 380. With cell height 100 and spacing 20, row 4 spans 480 to 580,
                // below the band, so pos = 480 / 620 ≈ 0.774 and the new normalized position is
                // about 0.226.
                float showHeight = _scrollRect.viewport.rect.height - layoutGroup.padding.top - layoutGroup.padding.bottom;//显示高度

                float contentLength = _scrollRect.content.rect.height;
                float overflowWidth = contentLength - showHeight;//溢出显示范围

                //计算此时窗口的显示范围
                float seekViewportTopPos = (1 - _scrollRect.verticalNormalizedPosition) * (contentLength < showHeight ? 0 : overflowWidth);//窗口的显示范围的顶部的坐标

                // ScrollRect's normalized position 1 means top, so one minus it scales the
                // overflow into a distance from the top; content shorter than the view has no
                // overflow and stays at 0.
                float seekViewportBottomPos = seekViewportTopPos + showHeight;//窗口显示范围尾部的坐标

                float itemHeight = layoutGroup.cellSize.y;
                float itemTopPos = (itemHeight + layoutGroup.spacing.y) * index;//当前选中项的头部的坐标
                float itemBottomPos = itemTopPos + itemHeight;//选中项尾部的坐标
                /// 如果选中项顶部坐标小于当前窗口顶部坐标则往上滚动。
                /// 如果选中项底部坐标大于当前窗口底部坐标则往底部滚动。
                if (itemTopPos < seekViewportTopPos || itemBottomPos > seekViewportBottomPos)
                {
                    // The item's top over the overflow gives how far down to scroll; Clamp01 keeps
                    // the last rows from pushing past the end, and one minus converts back to the
                    // top-is-1 convention.
                    float pos = itemTopPos / (contentLength - showHeight);
                    _scrollRect.verticalNormalizedPosition = 1 - Mathf.Clamp01(pos);
                }
            }
            else
            {
                // No visible item uses the page's effect, so the list returns to the top.
                _scrollRect.verticalNormalizedPosition = 1;
            }
        }
        #endregion

        #region 功能方法
        /// <summary>
        /// 初始化场景动画列表。
        /// </summary>
        private void InitTransitionList()
        {

            // The pool is built only once per dialog instance, with one clone for each transition
            // available at that time; later refreshes rebind these clones.
            if (_itemList.Count == 0)
            {
                //加载场景动画信息
                List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                if (collections != null)
                {
                    // 创建所有动画列表项
                    for (int i = 0; i < collections.Count; i++)
                    {
                        GameObject goItem = GameObject.Instantiate<GameObject>(_itemPrefab);
                        goItem.transform.SetParent(_itemPrefab.transform.parent, false);
                        goItem.SetActive(true);
                        // Each item reports selection and hover back to this dialog;
                        // ShowTransitionItem replaces the data set here on every refresh.
                        TransitionItem itemMono = goItem.AddComponent<TransitionItem>();
                        itemMono.SetData(collections[i]);
                        itemMono.onSelect.AddListener(OnSelectTransitionItem);
                        itemMono.onMouseEnter.AddListener(OnMouseEnterTransitionItem);
                        itemMono.onMouseExit.AddListener(OnMouseExitTransitionItem);
                        _itemList.Add(itemMono);
                    }
                }
            }
        }

        /// <summary>
        /// 选中列表项。
        /// </summary>
        /// <param name="data"></param>
        private void OnSelectTransitionItem(TransitionData data)
        {
            // Choosing a different item resets the played flag, so hovering cannot replace its
            // preview until its video has played through; reselecting the same item keeps the
            // flag.
            if (_selectItemData != data)
            {
                _selectItemPlayed = false;
            }

            _selectItemData = data;
            RefreshHighlightItem();

            //选择视频项重置视频播放状态
            if (_smashPlayController != null)
            {
                // The current video is paused and rewound before the newly selected one loads.
                if (_smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Play)
                {
                    _smashPlayController.player.Pause();
                }
                _smashPlayController.player.Seek(0);
            }

            for (int i = 0; i < _itemList.Count; i++)
            {
                if (_itemList[i].Data == _selectItemData)
                {
                    // The scroll eases with InOutQuart through ScrollToItem, which first finishes
                    // any scroll still running.
                    ScrollToItem((_itemList[i].transform as RectTransform), DG.Tweening.Ease.InOutQuart);
                }
            }

            // 预览动画播放效果
            PlayPreviewVideoTransition(data);
        }

        public void ScrollToItem(RectTransform rectTrans, DG.Tweening.Ease ease = DG.Tweening.Ease.InOutQuart)
        {
            // A null transform is ignored; otherwise any running scroll is finished first, so the
            // new target is computed from the final position.
            if (rectTrans != null)
            {
                CompleteScrollAnimation();
                DoScrollToItem(rectTrans, ease);
            }
        }
        /// <summary>
        /// Refreshed from the content's grid layout on each scroll; without a grid they keep their
        /// last values, 0 and null at first.
        /// </summary>
        protected float spacing = 0;
        protected RectOffset padding = null;
        /// <summary>
        /// Normalized scrollbar value the running tween heads for; -1 until the first scroll
        /// request.
        /// </summary>
        private float scrollTargetValue = -1;
        private void CompleteScrollAnimation()
        {
            // Only a playing tween is cut short. Kill(true) completes it, and the scrollbar is
            // then set to the stored target so the next calculation starts where the tween would
            // have ended.
            if (scrollTweener != null && scrollTweener.IsPlaying())
            {
                scrollTweener.Pause();
                scrollTweener.Kill(true);
                scrollTweener = null;
                if (verticalScrollbar != null)
                {
                    verticalScrollbar.value = scrollTargetValue;
                }
            }
        }
        private void DoScrollToItem(RectTransform rectTrans, DG.Tweening.Ease ease)
        {
            if (this._scrollRect == null || this._scrollRect.viewport == null || this._scrollRect.content == null || rectTrans == null)
            {
                return;
            }
            // The minus one accounts for the hidden prototype under the same parent, so the first
            // clone maps to row 0.
            var index = rectTrans.GetSiblingIndex() - 1;
            var count = this._itemList.Count;
            if (count <= 0)
            {
                return;
            }

            // Only vertical lists with a vertical scrollbar are handled, since the tween drives
            // the scrollbar value.
            if (this._scrollRect.vertical)
            {
                if (this._scrollRect.verticalScrollbar == null)
                {
                    return;
                }
                var gridLayout = this._scrollRect.content.GetComponent<GridLayoutGroup>();
                if (gridLayout != null)
                {
                    this.spacing = gridLayout.spacing.y;
                    this.padding = gridLayout.padding;
                }
                float itemHeight = 0;

                // A LayoutElement's preferred height is used when present, otherwise the item's
                // rect height.
                var layout = rectTrans.GetComponent<LayoutElement>();
                if (layout == null)
                {
                    itemHeight = rectTrans.rect.height;
                }
                else
                {
                    itemHeight = layout.preferredHeight;
                }
                var itemHeightAndSpacing = itemHeight + this.spacing;

                var length = this._scrollRect.content.rect.height; //滚动区的长度(总长度)
                var vl = this._scrollRect.viewport.rect.height; //视野区的长度
                // Equal content and viewport heights mean nothing can scroll, and the divisions by
                // length minus view below would be by zero.
                if (length == vl)
                {
                    return;
                }

                // Rows are measured downward from the content's top and compared against the
                // content's local y, the distance the list has scrolled down.
                var currentItemArea = index * itemHeightAndSpacing; //当前选中项的总区域（包括间距,从状态下拉容器算起）
                var currentItemAreaEnd = currentItemArea + itemHeight; //当前选中项的区域尾坐标
                //根据内边距适当调整坐标
                if (this.padding != null)
                {
                    // Only the end coordinate is shifted by the top padding.
                    currentItemAreaEnd += this.padding.top;
                }
                var needScroll = false;
                var scrollChangeValue = 0f;

                // Example with rows of 100 plus spacing 20, content 1000 and a view of 400: at
                // content y 500, row 2 starts at 240, so the gap of 260 is rounded up to three
                // whole rows, 360, and the target is 1 - (500 - 360) / 600 ≈ 0.767.
                if (currentItemArea < this._scrollRect.content.transform.localPosition.y)//选中项的坐标比当前视野头部坐标还小
                {
                    scrollChangeValue = this._scrollRect.content.transform.localPosition.y - currentItemArea;
                    scrollChangeValue = (Mathf.CeilToInt(scrollChangeValue / itemHeightAndSpacing)) * itemHeightAndSpacing;

                    this.scrollTargetValue = 1 - (this._scrollRect.content.transform.localPosition.y - scrollChangeValue) / (length - vl);
                    if (this.scrollTargetValue > 1f) this.scrollTargetValue = 1f;

                    needScroll = true;
                }
                else if (currentItemAreaEnd > this._scrollRect.content.transform.localPosition.y + vl)//选中项的尾坐标比当前的视野区底部还大
                {
                    // Example: row 5 starts at 600 and ends at 700, and top padding 10 gives 710;
                    // with content y 200 and a view of 400 the overshoot is 110, so the target is
                    // 1 - 310 / 600 ≈ 0.483. Unlike the upward case, this distance is not rounded
                    // to whole rows.
                    scrollChangeValue = currentItemAreaEnd - (this._scrollRect.content.transform.localPosition.y + vl);
                    this.scrollTargetValue = 1 - (this._scrollRect.content.transform.localPosition.y + scrollChangeValue) / (length - vl);
                    if (this.scrollTargetValue < 0) this.scrollTargetValue = 0;

                    needScroll = true;
                }

                if (needScroll)
                {
                    // A 0.05 second tween that updates independently of the time scale; completion
                    // clears the field so CompleteScrollAnimation has nothing to finish.
                    float time = 0.05f;
                    scrollTweener = DOTween.To(() => verticalScrollbar.value, (x) => verticalScrollbar.value = x, this.scrollTargetValue, time)
                        .SetEase(ease).SetUpdate(true).OnComplete(() =>
                        {
                            scrollTweener = null;
                        });
                }
            }
        }

        /// <summary>
        /// 当鼠标进入列表项时。
        /// </summary>
        private void OnMouseEnterTransitionItem(TransitionData data)
        {
            //鼠标悬停到每一项时,刷新视频资源
            if (_selectItemData != null && !_selectItemPlayed)
            {
                // Hover is ignored while a selected item's video has not yet played through; with
                // no selection, or once it has played, the hovered item's video loads and plays.
                return;
            }
            PlayPreviewVideoTransition(data);
        }

        /// <summary>
        /// 当鼠标移出列表项时。
        /// </summary>
        private void OnMouseExitTransitionItem(TransitionData data)
        {
           
                //鼠标移出每一项时,刷新视频资源
                if (_selectItemData != null && !_selectItemPlayed)
                {
                    // Leaving an item loads the selected or current effect's video again without
                    // starting it, under the same played-through condition.
                    return;
                }
            LoadSelectTransitionVideo();
        }

        /// <summary>
        /// 刷新高亮项。
        /// </summary>
        private void RefreshHighlightItem()
        {
            // Only active items are updated; with no selection every active item loses its
            // highlight.
            for (int i = 0; i < _itemList.Count; i++)
            {
                //屏蔽屏蔽效果
                if (_itemList[i].gameObject.activeSelf)
                    _itemList[i].Highhight(_selectItemData != null && _itemList[i].Data == _selectItemData);
            }
        }

        /// <summary>
        /// 设置正向转场方式
        /// </summary>
        /// <param name="value"></param>
        private void OnToggleForwardValueChange(bool value)
        {
            // 切换转场方式预览
            if (value)
            {
                // Only the event that turns this toggle on previews and reports; turning it off
                // just greys the label.
                PlayPreviewSelectTransitionVideo();
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_Type_Forward]);
            }
            /// 更新Label颜色提示
            _toggleForwardTip.color = value ? new Color32(255, 255, 255, 255) : new Color32(204, 204, 204, 255);
        }

        /// <summary>
        /// 设置反向转场方式
        /// </summary>
        /// <param name="value"></param>
        private void OnToggleReverseValueChange(bool value)
        {
            // 切换转场方式预览
            if (value)
            {
                // Mirrors the forward handler; GetVideoPath checks forward first, so with both
                // toggles on the forward video is used.
                PlayPreviewSelectTransitionVideo();
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_Type_Reverse]);
            }
            // 更新Label颜色提示
            _toggleReverseTip.color = value ? new Color32(255, 255, 255, 255) : new Color32(204, 204, 204, 255);
        }
        /// <summary>
        /// 选择分类
        /// </summary>
        /// <param name="group"></param>
        private void OnSelectClassify(TransitionGroup group)
        {
            // The highlight slider moves before the list changes, and a non-empty search box is
            // cleared so the list reflects the category alone.
            _currentGroup = group;
            ShowSelectClassifyFX(_currentGroup);
            if (!string.IsNullOrEmpty(_inputSearch.text))
            {
                _inputSearch.text = string.Empty;
            }
            // Brings the list back in case the no-results tip was showing.
            ShowTransitionContainer();
            RefreshTransitionItems();

            //埋点方面修改为固化值
            if (group == null)
            {
                // Statistics use fixed event entries: one for the null group, one each for two
                // group keys, and none for any other group.
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_All]);
            }
            else if (group.GroupLanguageKey == "Transition_LensMovement")
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_CameraMotion]);
            }
            else if (group.GroupLanguageKey == "Transition_SmoothCohesion")
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_SmoothCohesion]);
            }
        }

        private void ShowSelectClassifyFX(TransitionGroup toGroup)
        {
            // The first menu toggle whose GroupData equals the target is used; with no match the
            // slider stays where it is.
            var overFlowButtons = _classifyGroups.Where(x => (x.GroupData == toGroup)).ToArray();
            if (overFlowButtons.Length == 0)
                return;
            // Both centres are taken in screen space through the UI camera, and only their
            // horizontal distance is used.
            var pos = GetRectTransformCenterScreenPoint(_classifyHighlightSliderTran);
            var targetPos = GetRectTransformCenterScreenPoint(overFlowButtons[0].transform as RectTransform);
            var deltaPos = targetPos - pos;
            // Already aligned: no new tween is started and a running one is left alone.
            if (deltaPos.x == 0)
                return;
            KillClassifyHighlight();

            // Any previous slide is killed first so only one tween moves the slider; the new one
            // starts from the anchored x, moves by the screen-space distance and takes 0.25
            // seconds.
            _classifyHighlightTween = _classifyHighlightSliderTran.DOLocalMoveX(_classifyHighlightSliderTran.anchoredPosition.x + (float)deltaPos.x, 0.25f);
        }

        private Vector2 GetRectTransformCenterScreenPoint(RectTransform rt)
        {
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so
            // averaging corners 0 and 2 gives the centre.
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]) + RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[2])) * 0.5f;
        }

        private void KillClassifyHighlight()
        {
            // Called before each new slide and on exit, so no highlight tween keeps running after
            // the dialog closes.
            if (_classifyHighlightTween != null)
            {
                _classifyHighlightTween.Kill();
                _classifyHighlightTween = null;
            }
        }

        /// <summary>
        /// 预览场景动画。
        /// </summary>
        private void OnPreviewSceneTransition()
        {
            string themeText = string.Empty;
            // Without a selection the preview uses the first available transition whose ID matches
            // the page's effect; if none matches, nothing plays and the statistic reports an empty
            // name.
            if (_selectItemData == null)
            {
                int pageEffectID = GetCurrentEffectID();
                //加载场景动画信息
                List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                //默认转场方式播什么效果的视频就使用当前效果的转场播放，如果当前效果在转场里找不到，则使用默认转场
                if (collections != null)
                {
                    List<SylaTec.TransitionData> showTransitionData = collections.Where(x => x.EffectID == pageEffectID).ToList();
                    if (showTransitionData.Count > 0)
                    {
                        OnPreviewSceneTransition(showTransitionData[0]);
                        themeText = showTransitionData[0].ThemeText;
                    }
                }
                
            }
            else
            {
                OnPreviewSceneTransition(_selectItemData);
                themeText = _selectItemData.ThemeText;
            }

            //为了实现3DPPT和CEF上报转场主题统一，所以使用StatisticEventMap上报
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_Preview], new Dictionary<string, string>() { { "TransitionName",  themeText} });
        }

        /// <summary>
        /// 预览场景动画。
        /// </summary>
        private void OnPreviewSceneTransition(SylaTec.TransitionData data)
        {
            //判断是场景过渡还是无缝衔接
            if (data != null && FileManager.Instance.CurrentFile != null)
            {
                PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
                if (page != null && page.pageData != null)
                {
                    // Effect types below 1000 preview on the current page alone, passed as both
                    // source and target; other types need a second page to move to.
                    if (data.EffectType < 1000)
                    {
                        SceneTrack track = SceneTrackManager.Instance.GetSceneTrack(page.TrackIndex);
                        if (track != null)
                        {
                            // The dialog container is hidden while the effect plays;
                            // OnTransitionStop schedules it to reappear.
                            _containerTran?.gameObject.SetActive(false);
                            Autofac.DependencyInjection.Container.Resolve<ForegroundControl>().OnDelayStartEffect(() =>
                            {
                                // Removing before adding keeps a single subscription when previews
                                // start repeatedly; the last argument asks for reverse play when
                                // the forward toggle is off.
                                TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitionStop;
                                TransitionPlayControl.Instance.OnTransitCompleted += OnTransitionStop;
                                TransitionPlayControl.Instance.StartEffect(data.EffectID, page, page, !(_toggleForward.isOn));
                            });
                        }
                    }
                    else
                    {
                        SceneTrack pageTrackInfo = SceneTrackManager.Instance.GetSceneTrack(page.TrackIndex);
                        int pageIndex = FileManager.Instance.CurrentFile.GetPageIndex(page);
                        // The target is the next page, or the previous one when the current page
                        // is last; on page index 2 of 3 the target is index 1, and with a single
                        // page the index becomes -1.
                        if (pageIndex < FileManager.Instance.CurrentFile.PageCount - 1)
                        {
                            _previewPageIndex = pageIndex + 1;
                        }
                        else
                        {
                            _previewPageIndex = pageIndex - 1;
                        }

                        PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _previewPageIndex);
                        if (targetPage != null && pageTrackInfo != null)
                        {
                            SceneTrack targetTrackInfo = SceneTrackManager.Instance.GetSceneTrack(targetPage.TrackIndex);
                            if (targetTrackInfo != null)
                            {
                                _containerTran?.gameObject.SetActive(false);
                                Autofac.DependencyInjection.Container.Resolve<ForegroundControl>().OnDelayStartEffect(() =>
                                {

                                TransitionPlayControl.Instance.OnTransitCompleted -= OnSmoothTransitioinStop;
                                    TransitionPlayControl.Instance.OnTransitCompleted += OnSmoothTransitioinStop;
                                // 调整特效开始使用相机的裁剪面。
                                TransitionPlayControl.Instance.SetEffectCamClips(targetTrackInfo.CamPoint.ClippingPlaneNear, targetTrackInfo.CamPoint.ClippingPlaneFar);

                                    // The target page is activated now and again one frame later
                                    // through SetPageActive.
                                    TransitionPlayControl.Instance.StartEffect(data.EffectID, page, targetPage, !(_toggleForward.isOn));
                                //目标页显示, 需要延迟一帧
                                targetPage.SetActive(true);
                                    StartCoroutine(SetPageActive(targetPage));
                                });
                            }
                        }
                        else
                        {
                            //只有一页无法预览
                            DlgToast.ShowToast(MultiLanguageDef.SmoothEffect_OnePage_Tips);
                        }
                    }

                }
            }
        }

        private void PlayPreviewVideoTransition(SylaTec.TransitionData data)
        {
            // Playback is requested only when the video file exists and a load was started.
            if (LoadVideo(data))
            {
                PlayVideo();
            }
        }

        private void PlayVideo()
        {
            //移除OnPointerEnter和OnPointerExit事件，将播放视频改成直接播放
            if (_smashPlayController)
            {
                // Before a video is ready, setting playOnLoaded makes it start once loading ends;
                // any other state except Play, such as paused, resumes at once, and a playing
                // video is left alone. The Unity object test above also treats a destroyed player
                // as absent.
                if (_smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.None
                   || _smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Stop
                    || _smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Initialized)
                {
                    _smashPlayController.playOnLoaded = true;
                }
                else if (_smashPlayController.player.playState != SmashPlayer.Src.Core.Base.PlayState.Play)
                {
                    _smashPlayController.Play();
                }
                
            }
        }

        private void PlayPreviewSelectTransitionVideo()
        {
            // With no selection, the first transition matching the page's effect ID previews, the
            // same fallback that preview and apply use.
            if (_selectItemData == null)
            {
                int pageEffectType = GetCurrentEffectID();
                List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                if (collections != null)
                {
                    IEnumerable<SylaTec.TransitionData> showTransitionData = collections.Where(x => x.EffectID == pageEffectType);
                    if (showTransitionData.Count() > 0)
                    {
                        PlayPreviewVideoTransition(showTransitionData.ElementAt(0));
                    }
                }
            }
            else
            {
                PlayPreviewVideoTransition(_selectItemData);
            }
        }

        private string GetVideoPath(SylaTec.TransitionData data)
        {
            // Stays empty when data is null or neither direction toggle is on; LoadVideo then
            // finds no file and hides the video.
            string videoPath = string.Empty;
            if (data != null)
            {
                if (_toggleForward.isOn)
                {
                    videoPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition/" + data.ForwardMediaPath);
                }
                else if (_toggleReverse.isOn)
                {
                    videoPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition/" + data.ReverseMediaPath);
                }

                // For this effect, if any theme effect type contains 2D, every .mp4 in the path
                // becomes 2D.mp4, so a.mp4 turns into a2D.mp4.
                if (data.EffectID == 1001)
                {
                    var results = TransitionPlayControl.Instance.GetThemeEffectTypes();
                    if (results != null && results.Count > 0)
                    {
                        for (int i = 0; i < results.Count; i++)
                        {
                            if (results[i].Contains("2D"))
                            {
                                videoPath = videoPath.Replace(".mp4", "2D.mp4");
                                break;
                            }
                        }
                    }
                }
            }
            return videoPath;
        }

        private bool LoadVideo(SylaTec.TransitionData data)
        {
            string videoPath = GetVideoPath(data);
            // Returns whether the file exists and a load was requested. A player already past None
            // and Stop stays visible while the new file loads; a missing file hides the preview
            // and returns false.
            if (File.Exists(videoPath))
            {
                if (_smashPlayController != null && _smashPlayController.player.playState != SmashPlayer.Src.Core.Base.PlayState.None && _smashPlayController.player.playState != SmashPlayer.Src.Core.Base.PlayState.Stop)
                {
                    ShowVideo(true);
                }
                LoadVideo(videoPath);
                return true;
            }
            else
            {
                ShowVideo(false);
                return false;
            }


        }

        private void LoadVideo(string videoPath)
        {
            if (string.IsNullOrEmpty(videoPath))
            {
                LogHelper.Log("DlgTransition LoadVideo videoPath is null");
            }
            else
            {
                // Loads run one at a time: during a load the path is only queued, overwriting any
                // earlier queued path, and OnVideoInitialized or OnVideoInitializeFailed starts
                // it.
                if (_isLoadingVideo)
                {
                    _waitLoadVideoPath = videoPath;
                }
                else
                {
                    _isLoadingVideo = true;
                    _waitLoadVideoPath = string.Empty;
                    // First use builds the player object under the preview rectangle with audio
                    // and video components; later loads reuse it after Stop.
                    if (_smashPlayController == null)
                    {
                        GameObject baseGo = new GameObject("Media", typeof(RectTransform), typeof(RawImage), typeof(SmashAudioPlayer), typeof(SmashVideoPlayer), typeof(SmashPlayController));
                        RectTransform rt = baseGo.transform as RectTransform;
                        rt.SetParent(_previewMideaRT, false);
                        // Two units smaller than the preview area on each axis.
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _previewMideaRT.rect.width - 2);
                        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _previewMideaRT.rect.height - 2);
                        // A negative y scale flips the rendered image vertically.
                        rt.localScale = new Vector3(1, -1, 1);
                        RawImage renderImage = baseGo.GetComponent<RawImage>();
                        var smashPlayer = baseGo.GetComponent<SmashVideoPlayer>();
                        smashPlayer.renderTargets.Add(baseGo);
                        smashPlayer.renderUGUIs.Add(renderImage);
                        // The image ignores raycasts, so pointer input passes through the preview
                        // area.
                        renderImage.raycastTarget = false;

                        _smashPlayController = baseGo.GetComponent<SmashPlayController>();
                        _smashPlayController.slave = smashPlayer;
                        _smashPlayController.master = baseGo.GetComponent<SmashAudioPlayer>();
                        _smashPlayController.url = videoPath;
                        // Handlers are attached before Load, so the first load's outcome reaches
                        // them.
                        _smashPlayController.OnInitPlayer();
                        _smashPlayController.onInitialized.AddListener(OnVideoInitialized);
                        _smashPlayController.onInitializeFailed.AddListener(OnVideoInitializeFailed);
                        _smashPlayController.onPlayEnd.AddListener(OnVideoPlayEnd);
                        // Stays hidden until OnVideoInitialized shows it.
                        ShowVideo(false);
                        _smashPlayController.Load(videoPath);
                    }
                    else
                    {
                        _smashPlayController.Stop();
                        _smashPlayController.url = videoPath;
                        _smashPlayController.Load(videoPath);
                    }
                }
            }
        }

        /// <summary>
        /// 显示或隐藏视频，并不影响视频播放。
        /// </summary>
        /// <param name="show"></param>
        private void ShowVideo(bool show)
        {
            if (_smashPlayController != null)
            {
                // Uses alpha on a CanvasGroup added on first use, so playback continues while the
                // video is hidden.
                CanvasGroup cp = _smashPlayController.transform.GetOrAddComponent<CanvasGroup>();
                cp.alpha = show ? 1 : 0;
            }
        }

        /// <summary>
        /// 播放当前选中的视频
        /// </summary>
        private void LoadSelectTransitionVideo()
        {
            // A playing video is paused and rewound, and a video still initializing loses its
            // play-on-load request, so the reload below leaves the preview stopped.
            if (_smashPlayController != null && _smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Play)
            {
                _smashPlayController.Pause();
                _smashPlayController.Seek(0);
            }

            if (_smashPlayController != null && (_smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Initializing
                || _smashPlayController.player.playState == SmashPlayer.Src.Core.Base.PlayState.Initialized))
            {
                _smashPlayController.playOnLoaded = false;
            }

            //判断左侧有没有选中的视屏特效,如果左侧还没有选中视屏特效就使用当前效果对应的视屏特效

            if (_selectItemData == null)
            {
                int pageEffectType = GetCurrentEffectID();
                List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                //默认转播放什么效果的视频就使用当前效果的视频播放，如果当前效果不属于场景过度类别，则使用默认
                //当前效果如果属于场景动效类型就使用当前效果的播放
                if (collections != null)
                {
                    var collection = collections.Where(x => x.EffectID == pageEffectType);
                    if (collection.Count() > 0)
                    {
                        LoadVideo(collection.ElementAt(0));
                    }
                }
            }
            else
            {
                LoadVideo(_selectItemData);
            }
        }

        /// <summary>
        /// 视频初始化完成
        /// </summary>
        private void OnVideoInitialized()
        {
            // Ends the load; with nothing queued the preview becomes visible, otherwise the queued
            // path loads next.
            _isLoadingVideo = false;
            if (string.IsNullOrEmpty(_waitLoadVideoPath))
            {
                ShowVideo(true);
            }
            else
            {
                LoadVideo(_waitLoadVideoPath);
            }
        }

        /// <summary>
        /// 视频初始化失败后载入下一个
        /// </summary>
        private void OnVideoInitializeFailed()
        {
            LogHelper.Log("Video player init failed.", LogHelper.LogType.Warning);
            // A failed load shows nothing; only a queued path is tried next.
            _isLoadingVideo = false;

            if (!string.IsNullOrEmpty(_waitLoadVideoPath))
            {
                LoadVideo(_waitLoadVideoPath);
            }
        }

        /// <summary>
        /// 视频播放完毕
        /// </summary>
        private void OnVideoPlayEnd()
        {
            // After one full play the selection counts as played, so hover previews work again,
            // and the selected video is reloaded and left at its start.
            _selectItemPlayed = true;
            LoadSelectTransitionVideo();
        }

        /// <summary>
        /// 设置页激活延迟处理(需要延迟1帧)
        /// </summary>
        /// <param name="targetPage"></param>
        private IEnumerator SetPageActive(PageInstance targetPage)
        {
            // Waits one frame before activating the page a second time.
            yield return null;
            targetPage.SetActive(true);
        }

        /// <summary>
        /// 场景过渡播放结束
        /// </summary>
        private void OnTransitionStop(object sender, EventArgs e)
        {
            // Runs once per preview: the handler removes itself, replaces any pending task for
            // showing the dialog again with a new one, and follows that task through Finished.
            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitionStop;
            if (taskDelayShowContainerTran != null)
            {
                taskDelayShowContainerTran.Finished -= TaskDelayShowContainerTran_Finished;
                taskDelayShowContainerTran.Stop();
                taskDelayShowContainerTran = null;
            }
            taskDelayShowContainerTran = ND3DPPTCommon.Task.CreateTask(DelayShowContainerTran(), true);
            taskDelayShowContainerTran.Finished += TaskDelayShowContainerTran_Finished;
        }

        private void OnSmoothTransitioinStop(object sender, EventArgs e)
        {
            TransitionPlayControl.Instance.OnTransitCompleted -= OnSmoothTransitioinStop;
            // The neighbour page is hidden again unless the preview left it as the current page.
            if (FileManager.Instance.CurrentFile.CurrentPageIndex != _previewPageIndex)
            {
                PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _previewPageIndex);
                if (targetPage != null)
                {
                    //设置预览目标页不显示
                    targetPage.SetActive(false);
                }
            }

            if (taskDelayShowContainerTran != null)
            {
                taskDelayShowContainerTran.Finished -= TaskDelayShowContainerTran_Finished;
                taskDelayShowContainerTran.Stop();
                taskDelayShowContainerTran = null;
            }
            taskDelayShowContainerTran = ND3DPPTCommon.Task.CreateTask(DelayShowContainerTran(), true);
            taskDelayShowContainerTran.Finished += TaskDelayShowContainerTran_Finished;
        }

        private IEnumerator DelayShowContainerTran()
        {
            // One second after the in-scene preview ends the dialog reappears; a load still in
            // flight is stopped and its flag cleared, then the selected video is reloaded with
            // hover previews allowed.
            yield return new WaitForSeconds(1);
            _containerTran?.gameObject.SetActive(true);
            if (_isLoadingVideo)
            {
                _smashPlayController?.Stop();
                _isLoadingVideo = false;
            }
            _selectItemPlayed = true;
            LoadSelectTransitionVideo();
        }
        private void TaskDelayShowContainerTran_Finished(ND3DPPTCommon.Task task, bool manual)
        {
            // Clears the field when the task ends, so later checks see no pending task.
            taskDelayShowContainerTran.Finished -= TaskDelayShowContainerTran_Finished;
            taskDelayShowContainerTran = null;
        }

        /// <summary>
        /// 设置当前页转场方式。
        /// </summary>
        private void OnApplyOne()
        {
            // Without a selection this button only previews the current effect and leaves the
            // dialog open; with a selection it applies, closes and reports.
            if (_selectItemData == null)
            {
                OnPreviewSceneTransition();
            }
            else
            {
                OnApplyOne(_selectItemData);
                UIManager.Instance.Close(this);
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_ApplyOne], new Dictionary<string, string>() { { "TransitionName", _selectItemData.ThemeText } });
            }
        }

        /// <summary>
        /// 设置当前页转场方式。
        /// </summary>
        private void OnApplyOne(SylaTec.TransitionData data)
        {
            ProfilerLog.StartRecord("转场-应用当前页");
            // Applying the effect already reported for the selection does nothing, not even a
            // preview or a hot record; GetCurrentEffectID gives the shared effect of the selected
            // pages, or the default when they differ.
            if (data != null)
            {
                // 点击置灰的按钮也会进入这个方法，做个兼容处理
                if (GetCurrentEffectID() != data.EffectID)
                {
                    // 上报热门数据
                    RecordHot(data);

                    List<PageInstance> pages = Autofac.DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
                    if (pages != null)
                    {
                        // The undo record is taken from the selected pages before any change. The
                        // current page is added to the list before the record starts.

                        if (FileManager.Instance.CurrentFile.CurrentPage != null && !pages.Contains(FileManager.Instance.CurrentFile.CurrentPage))
                        {
                            pages.Add(FileManager.Instance.CurrentFile.CurrentPage);
                        }
                        // The undo operation records the pages before EffectType changes, and
                        // OnEndChangeTransition adds it to the history only when IsVaild is true
                        // after EndRecord.
                        UndoRedoTransition undoRedo = OnStartChangeTransition(pages);

                        for (int i = 0; i < pages.Count; i++)
                        {
                            // 修改effectID
                            pages[i].pageData.EffectType = data.EffectID;
                        }
                        OnEndChangeTransition(pages, undoRedo);
                    }

                    // 强制刷新动画转换房事选中状态
                    RefreshTransitionItems();
                    // 播放效果
                    OnPreviewSceneTransition(data);
                }
            }
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 设置全部转场方式。
        /// </summary>
        private void OnApplyAll()
        {
            string themeText = string.Empty;
            // Same fallback as preview: without a selection the first transition matching the
            // current effect is applied; the dialog closes either way, even when nothing matched.
            if (_selectItemData == null)
            {
                int pageEffectType = GetCurrentEffectID();
                List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
                if (collections != null)
                {
                    List<TransitionData> showTransitionData = collections.Where(x => x.EffectID == pageEffectType).ToList();
                    if (showTransitionData.Count > 0)
                    {
                        OnApplyAll(showTransitionData[0]);
                        themeText = showTransitionData[0].ThemeText;
                    }
                }
            }
            else
            {
                OnApplyAll(_selectItemData);
                themeText = _selectItemData.ThemeText;
            }

            UIManager.Instance.Close(this);

            //为了实现3DPPT和CEF上报转场主题统一，所以使用StatisticEventMap上报
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_ApplyAll], new Dictionary<string, string>() { { "TransitionName", themeText } });
        }

        /// <summary>
        /// 所有页应用转场方式。
        /// </summary>
        private void OnApplyAll(SylaTec.TransitionData data)
        {
            ProfilerLog.StartRecord("转场-应用全部页");
            if (data != null)
            {
                // 上报热门数据
                RecordHot(data);

                // Unlike applying to one page, every page is rewritten even when it already uses
                // this effect, and the hot count rises on each apply.
                int pageCount = FileManager.Instance.CurrentFile.PageCount;
                List<PageInstance> pages = new List<PageInstance>();
                for (int i = 0; i < pageCount; i++)
                {
                    var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                    pages.Add(page);
                }

                // All pages share one undo operation.
                UndoRedoTransition undoRedo = OnStartChangeTransition(pages);
                for (int i = 0; i < pageCount; i++)
                {
                    PageInstance page = pages[i];
                    // 修改effectID
                    page.pageData.EffectType = data.EffectID;
                }
                OnEndChangeTransition(pages, undoRedo);

                // 强制刷新动画转换房事选中状态
                RefreshTransitionItems();
                // 播放效果
                OnPreviewSceneTransition(data);
            }
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 搜索输入改变
        /// </summary>
        private void OnInputSearchValueChange(string value)
        {
            // The clear button shows only while the box has text.
            _btnClearSearchInput?.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }

        /// <summary>
        /// 键盘按下检测
        /// </summary>
        private void OnEndInputSearch(string value)
        {
            // End-edit also fires when focus leaves the box, so the search runs only when Return
            // or keypad Enter went down this frame.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnSearch();
            }
        }

        /// <summary>
        /// 清空搜索输入框。
        /// </summary>
        private void OnClearSearchInput()
        {
            // Clearing returns to the list for the current category.
            _inputSearch.text = string.Empty;

            ShowTransitionContainer();
            RefreshTransitionItems();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void OnSearch()
        {

            List<TransitionData> collections = TransitionPlayControl.Instance.GetCurrTransitionDatas();
            if (collections != null)
            {
                List<TransitionData> showTransitionData = new List<TransitionData>();
                // Matching is a case-insensitive substring test on the localized theme text; input
                // of " Fade " searches for fade, and a blank keyword matches nothing and shows the
                // no-results tip.
                string keyWord = _inputSearch.text.Trim().ToLower();
                if (!string.IsNullOrEmpty(keyWord))
                {
                    for (int i = 0; i < collections.Count; i++)
                    {
                        TransitionData arrangement = collections[i];
                        if (MultiLanguage.MultiLanguageManager.Instance.GetStringByID(arrangement.ThemeText).ToLower().Contains(keyWord))
                        {
                            showTransitionData.Add(collections[i]);
                        }
                    }
                }

                // 清理高光层。
                if (_currentGroup != null)
                {
                    // The all entry is selected with its callback removed, so OnSelectClassify
                    // cannot clear the search box and rebuild the full list; the category is then
                    // reset here.
                    _allClassify.onSelect = null;
                    _allClassify.SelectThis();
                    _allClassify.onSelect = OnSelectClassify;
                    _currentGroup = null;
                    ShowSelectClassifyFX(_currentGroup);
                }

                if (showTransitionData.Count > 0)
                {
                    // Each matching effect's search count rises by one, which moves it up in the
                    // unfiltered order.
                    RecordSerch(showTransitionData);
                    ShowTransitionContainer();
                    ShowTransitionItem(showTransitionData);
                }
                else
                {
                    ShowNoneSearchTip();
                }
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_Search]);
        }

        /// <summary>
        /// 记录搜索效果
        /// </summary>
        /// <param name="data"></param>
        private void RecordSerch(List<TransitionData> data)
        {
            RecordUserOperation(data, searchRecordsPath);
        }

        /// <summary>
        /// 记录热门效果
        /// </summary>
        /// <param name="data"></param>
        private void RecordHot(TransitionData data)
        {
            List<TransitionData> temp = new List<TransitionData>();
            temp.Add(data);
            RecordUserOperation(temp, hotRecordsPath);
        }

        /// <summary>
        /// 记录操作
        /// </summary>
        /// <param name="data"></param>
        /// <param name="savePath"></param>
        private void RecordUserOperation(List<TransitionData> data, string savePath)
        {

            if (data != null && data.Count > 0)
            {
                // The target list is chosen by comparing the path with the hot path, so the cached
                // list and its file stay in step.
                List<TransitionUser> records = savePath == hotRecordsPath ? hotRecords : searchRecords;
                for (int i = 0; i < data.Count; i++)
                {
                    // Existing entries count up, and new effects start at 1: records {5:2} with
                    // data [5, 8] become {5:3, 8:1}.
                    var searchedEffects = records.Where(x => x.effectId == data[i].EffectID).ToArray();
                    if (searchedEffects.Length == 0)
                    {
                        records.Add(new TransitionUser()
                        {
                            effectId = data[i].EffectID,
                            searchedCount = 1
                        });
                    }
                    else
                    {
                        searchedEffects[0].searchedCount++;
                    }
                }
                try
                {
                    // The whole list is serialized and written over the file after its folder is
                    // created; a failure is logged and the in-memory counts stay updated.
                    string json = JsonConvert.SerializeObject(records);
                    if (!Directory.Exists(Path.GetDirectoryName(savePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                    }
                    File.WriteAllText(savePath, json);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
        }
        /// <summary>
        /// 创建文件事件开始
        /// </summary>
        private void Instance_OnFileCreateStart(object sender, EventArgs e)
        {
        }

        /// <summary>
        ///切换页面事件开始
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
        }

        /// <summary>
        /// 页面切换
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            // Page switches, additions and removals all rebuild the list, so its marks and scroll
            // follow the page's effect.
            RefreshTransitionItems();
        }

        /// <summary>
        /// 页面添加
        /// </summary>
        private void OnPageAdded(object sender, PageAddEventArgs e)
        {
            RefreshTransitionItems();
        }

        /// <summary>
        /// 页面移除
        /// </summary>
        private void OnRemovePage(object sender, PageRemoveEventArgs e)
        {
            RefreshTransitionItems();
        }

        /// <summary>
        /// 显示转场容器
        /// </summary>
        private void ShowTransitionContainer()
        {
            // Swaps the no-results tip for the list and reloads the selected or current video
            // without starting it.
            _transitionContainerTran?.gameObject.SetActive(true);
            _noneSearchTipTran?.gameObject.SetActive(false);
            LoadSelectTransitionVideo();
        }

        /// <summary>
        /// 显示无搜索提示
        /// </summary>
        private void ShowNoneSearchTip()
        {
            // Stops the preview and marks the selection as played, so hovering works again once
            // results return.
            _smashPlayController?.Stop();
            _selectItemPlayed = true;
            _transitionContainerTran?.gameObject.SetActive(false);
            _noneSearchTipTran?.gameObject.SetActive(true);
        }

        /// <summary>
        /// 监听DlgTransition开启需要的状态
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    {
                    }
                    break;
                case FSMStateEnum.Play:
                    {
                        // Entering Play unbinds the file events and closes; entering Edit closes
                        // and rebinds them, removing first so each handler stays bound once.
                        RemoveDelegate();
                        UIManager.Instance.Close(this);
                    }
                    break;
                case FSMStateEnum.Edit:
                    {
                        UIManager.Instance.Close(this);
                        RemoveDelegate();
                        AddDelegate();
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// 绑定事件
        /// </summary>
        private void AddDelegate()
        {
            // Each caller runs RemoveDelegate first, since adding twice would run each handler
            // twice per event.
            FileManager.Instance.OnFileCreateStart += Instance_OnFileCreateStart;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            FileManager.Instance.OnPageAdded += OnPageAdded;
            FileManager.Instance.OnPageRemoved += OnRemovePage;
        }

        /// <summary>
        /// 解除绑定事件
        /// </summary>
        private void RemoveDelegate()
        {
            FileManager.Instance.OnFileCreateStart -= Instance_OnFileCreateStart;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnPageAdded -= OnPageAdded;
            FileManager.Instance.OnPageRemoved -= OnRemovePage;
        }

        /// <summary>
        /// 关闭对话框。
        /// </summary>
        private void OnClose()
        {
            UIManager.Instance.Close(this);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThransitionSet_Close]);
        }

        /// <summary>
        /// 获取当前页使用转场方式。
        /// </summary>
        /// <returns></returns>
        private int GetCurrentEffectID()
        {
            // Stays -1 only when no default exists. No selection uses the current page's effect,
            // pages that all share an effect return it, and mixed effects fall back to the
            // default: selections of 5 and 5 give 5, while 5 and 7 give the default.
            int transitionEffectID = -1;

            List<PageInstance> pages = Autofac.DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
            if (pages != null)
            {
                if (pages.Count == 0)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        transitionEffectID = FileManager.Instance.CurrentFile.CurrentPage.pageData.EffectType;
                    }
                }
                else
                {
                    for (int i = 0; i < pages.Count; i++)
                    {
                        if (i == 0)
                        {
                            transitionEffectID = pages[i].pageData.EffectType;
                        }
                        else
                        {
                            if (transitionEffectID != pages[i].pageData.EffectType)
                            {
                                transitionEffectID = -1;
                                break;
                            }
                        }
                    }
                }
            }
            if (transitionEffectID == -1)
            {
                // 默认转场方式变更,在加载JSON后执行此处代码比较合适。
                TransitionData data = SylaTec.TransitionPlayControl.Instance.GetCurrDefaultTransition();
                if (data != null)
                {
                    transitionEffectID = data.EffectID;
                }
            }
            return transitionEffectID;
        }
        #endregion

        #region 操作日志
        private T ReadConfig<T>(string fileName) where T : new()
        {
            string configPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition/" + fileName + ".json");
            return ReadConfigByPath<T>(configPath);
        }
        private T ReadConfigByPath<T>(string strFullPath) where T : new()
        {
            if (SylaTec.PlatformUtility.IsWindows)
            {
                // On Windows the file is read directly after separators are normalized; a missing
                // or empty file, or a read or parse error, yields default(T).
                strFullPath = strFullPath.Replace('\\', '/');

                if (!File.Exists(strFullPath))
                {
                    LogHelper.Log(string.Format("File:[{0}] not exist!!", strFullPath), LogHelper.LogType.Warning);
                   
                }
                else
                {
                    try
                    {
                        string json = string.Empty;
                        using (StreamReader reader = new StreamReader(strFullPath))
                        {
                            json = reader.ReadToEnd();
                            reader.Close();
                        }

                        if (json == string.Empty)
                        {
                            return default(T);
                        }
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
            }
            else
            {
                // Elsewhere the text comes from a synchronous load helper and an empty result
                // yields default(T); parse errors here reach the caller, which for the record
                // lists is the getter's catch.
                string json = SylaTec.WWWUtility.LoadTextSync(strFullPath);
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
            return default(T);
        }

        /// <summary>
        /// 记录转场开始。
        /// </summary>
        /// <param name="pages"></param>
        /// <returns></returns>
        private UndoRedoTransition OnStartChangeTransition(List<PageInstance> pages)
        {
            // Returns null for a null list; otherwise recording starts from the pages' current
            // state, and the list is refreshed whenever the operation is undone or redone.
            UndoRedoTransition undoRedo = null;
            if (pages != null)
            {
                undoRedo = new UndoRedoTransition();
                undoRedo.StartRecord(pages);
                undoRedo.onRedoUndo += RefreshTransitionItems;
            }
            return undoRedo;
        }

        /// <summary>
        /// 记录转场结束。
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="undoRedo"></param>
        private void OnEndChangeTransition(List<PageInstance> pages, UndoRedoTransition undoRedo)
        {
            if (undoRedo != null)
            {
                // A null record is skipped; otherwise the after state is recorded from the same
                // pages.
                undoRedo.EndRecord(pages);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }

        public void RegisterModal()
        {
            // Registered at the end of OnEnter and unregistered in OnExit.
            ModalProxy.Instance.RegisterModal(this);
        }

        /// <summary>
        /// 解除modal,防止内存不能释放，Close界面后，DlgBase只是隐藏，并没有释放
        /// </summary>
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion

        /// <summary>
        /// 判折这份文件是否有页
        /// </summary>
        /// <returns></returns>
        private bool HavePage()
        {
            // A missing file or a file with zero pages both count as having no page.
            return FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0;
        }

    }
}
