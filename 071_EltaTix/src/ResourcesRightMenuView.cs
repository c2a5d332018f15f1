/*
 * Drives the right-hand resource menu: a chapter toggle, a search button and six category toggles.
 * Category toggles open a resource list or a chapter-guide dialog, and search opens a search list;
 * each is docked into the main dialog's right container. Awake binds fields from the transform
 * hierarchy, wires the listeners, subscribes toggle badges to reactive counters and initialises
 * the chapter and resource data managers. selectedToggle and selectedToggleExist are shared by the
 * open and close paths, so a close caused by a replacement view leaves the new toggle on. After
 * every open or close, HandleRightCollapse schedules a short-delayed check of whether any
 * right-side view is still showing.
 */
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using EltaTix.ChapterEditor;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.ChapterSelection;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using UnityEngine.EventSystems;


namespace EltaTix
{
    /// <summary>
    /// 教育资源右侧菜单
    /// </summary>
    public class ResourcesRightMenuView : MonoBehaviour
    {
        #region private Field

        [TransformBind("EduResTypesContainer", typeof(ToggleGroup))]
        private ToggleGroup toggleGroup;
        [TransformBind("EduResTypesContainer/ToggleEduRes", typeof(Toggle))]
        private Toggle _chapterToggle;
        
        [TransformBind("EduResTypesContainer/SearchContainer/BtnSearch")]
        private Button searchBtn;

        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleCourse", typeof(Toggle))]
        private Toggle courseToggle;
        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/Toggle3DResource", typeof(Toggle))]
        private Toggle threeDToggle;
        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleSubjectTool", typeof(Toggle))]
        private Toggle subjectToolToggle;
        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleMedia", typeof(Toggle))]
        private Toggle multiMediaToggle;
        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleExercise", typeof(Toggle))]
        private Toggle baseExerciseToggle;
        [TransformBind("EduResTypesContainer/EduResTypesMask/EduResTypesContent/ToggleInteractExercise", typeof(Toggle))]
        private Toggle colorfulExerciseToggle;

        /// <summary>
        /// Toggle whose view is open now; OnCloseListView switches it off when that view closes. It
        /// stays null until the first toggle turns on.
        /// </summary>
        private Toggle selectedToggle = null;
        /// <summary>
        /// Set true only around a close that is replacing a view, so that if the close reports back
        /// through OnCloseListView the new selection stays on; it is false at all other times.
        /// </summary>
        private bool selectedToggleExist = false;

        /// <summary>
        /// 鼠标按下
        /// </summary>
        private bool isMousePress = false;
        #endregion

        #region public Field
        /// <summary>
        /// 资源列表 展开 收缩
        /// </summary>
        public Action<DlgBase> onAddToExtendAction;

        /// <summary>
        /// Handed to ChapterCourseMgr.OptenChapterView once the hover delay in CheckShowChapter has
        /// elapsed.
        /// </summary>
        public System.Action<RectTransform> onUpdateChapteInfoPosition;

        /// <summary>
        /// Running hover coroutine; OnChapterExit stops it, and CheckShowChapter clears it when it
        /// finishes on its own.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Pending delayed collapse check; HandleRightCollapse disposes it before scheduling a new
        /// one, so only the latest check fires.
        /// </summary>
        private IDisposable _handleOfCollapse;

        #endregion

        #region Unity API
        private void Awake()
        {
            UiBind.AutoSetField(this, transform);
            PPTStateManager.Instance.OnStateTransitionChanged += OnEnterPalyMode;
            //章节目录
            _chapterToggle.onValueChanged.AddListener(OnChapterSelect);
            UIEventListen.Get(_chapterToggle.gameObject).onEnter = OnChapterEnter;
            UIEventListen.Get(_chapterToggle.gameObject).onExit = OnChapterExit;
            //搜索
            searchBtn.onClick.AddListener(OnSearchBtnClick);
            // The search button is shown only when the module UI manager reports that named item
            // as active.
            searchBtn?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("EduResSearchContainer"));

            // 课件资源模块
            courseToggle.onValueChanged.AddListener(OnCourseResource);
            // 3D资源模块
            threeDToggle.onValueChanged.AddListener(OnThreeDResource);
            // 学科工具模块
            subjectToolToggle.onValueChanged.AddListener(OnSubjectToolResource);
            // 多媒体模块
            multiMediaToggle.onValueChanged.AddListener(OnMultiMediaResource);
            // 基础习题
            baseExerciseToggle.onValueChanged.AddListener(OnBaseExerciseTResource);
            // 互动练习
            colorfulExerciseToggle.onValueChanged.AddListener(OnColorfulExerciseTResource);
          
            // 资源计数监听
            ObserverResourceCount();
            // Chapter data must be initialised first, because its IsChpaterSelect result is what
            // the resource data manager's Init receives.
            ChapterDataManager.Instance.Init();
            ResourcesCenterDataMgr.Instance.Init(ChapterDataManager.Instance.IsChpaterSelect());
        }

        private void OnEnterPalyMode(object sender, SylaTec.StateTransitionEventArgs e)
        { 
            // Entering Play state closes any open audio preview dialog.
            if(e.CurState == SylaTec.FSMStateEnum.Play)
            {
                UIManager.Instance.Close<AudioPreview>();
            }
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            ChapterCourseMgr.Instance.UnInitUIControl();
        }

        /// <summary>
        /// Each subscription runs its handler on every new value. Counters that share a handler are
        /// re-summed from their current values, ignoring the pushed value, so that badge shows the
        /// group total.
        /// </summary>
        private void ObserverResourceCount()
        {
            ResourcesCenterDataMgr.Instance.CourseWareTotal.Subscribe(CourseCountChanged);
            ResourcesCenterDataMgr.Instance.LessoPlanTotal.Subscribe(CourseCountChanged);
            ResourcesCenterDataMgr.Instance.EbookTotal.Subscribe(CourseCountChanged);
            ResourcesCenterDataMgr.Instance.ThreeDTotal.Subscribe(ThreedCountChanged);
            ResourcesCenterDataMgr.Instance.SubjectToolTotal.Subscribe(SubjectToolCountChanged);
            ResourcesCenterDataMgr.Instance.ImageTotal.Subscribe(MultiMediaCountChanged);
            ResourcesCenterDataMgr.Instance.AudioTotal.Subscribe(MultiMediaCountChanged);
            ResourcesCenterDataMgr.Instance.AnimationTotal.Subscribe(MultiMediaCountChanged);
            ResourcesCenterDataMgr.Instance.VideoTotal.Subscribe(MultiMediaCountChanged);
            ResourcesCenterDataMgr.Instance.BaseExercisesTotal.Subscribe(BaseExerciseCountChanged);
            ResourcesCenterDataMgr.Instance.ColorfulExercisesTotal.Subscribe(ColorExerciseCountChanged);
        }

        /// <summary>
        /// Badge shows courseware, lesson-plan and ebook totals summed in parentheses; for example,
        /// 3 + 2 + 0 shows "(5)". Errors such as a missing TextCurrent child are logged rather than
        /// thrown.
        /// </summary>
        private void CourseCountChanged(int x)
        {
            try
            {
                int course = ResourcesCenterDataMgr.Instance.CourseWareTotal.Value + ResourcesCenterDataMgr.Instance.LessoPlanTotal.Value + ResourcesCenterDataMgr.Instance.EbookTotal.Value;
                courseToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", course);
            }
            catch (Exception e)
            { Debug.LogError("ResourceRightMenuView :: CourseCountChanged :: " + e.Message); }
        }

        /// <summary>
        /// Single-counter badges display the pushed value directly, without a try block.
        /// </summary>
        private void ThreedCountChanged(int x)
        { threeDToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", x); }

        private void SubjectToolCountChanged(int x)
        { subjectToolToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", x); }

        private void MultiMediaCountChanged(int x)
        {
            try
            {
                // For example, 4 images, 1 audio, 0 animations and 2 videos display "(7)".
                int multiMedia = ResourcesCenterDataMgr.Instance.ImageTotal.Value + ResourcesCenterDataMgr.Instance.AudioTotal.Value + ResourcesCenterDataMgr.Instance.AnimationTotal.Value + ResourcesCenterDataMgr.Instance.VideoTotal.Value;
                multiMediaToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", multiMedia);
            }
            catch (Exception e)
            { Debug.LogError("ResourceRightMenuView :: MultiMediaCountChanged :: " + e.Message); }
        }

        private void BaseExerciseCountChanged(int x)
        {
            try
            { baseExerciseToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", x); }
            catch(Exception e)
            { Debug.LogError("ResourceRightMenuView :: BaseExerciseCountChanged :: " + e.Message); }
        }

        private void ColorExerciseCountChanged(int x)
        {
            colorfulExerciseToggle.transform.Find("TextCurrent").GetComponent<Text>().text = string.Format("({0})", x);
        }

        /// <summary>
        /// 章节
        /// </summary>
        /// <param name="isOn"></param>
        private void OnChapterSelect(bool isOn)
        {
            // Once any toggle turns on, the group may no longer switch everything off; only
            // OnCloseListView turns allowSwitchOff back on.
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = _chapterToggle;
                // Cleared so that when the course select dialog closes through OnCloseListView,
                // this toggle is switched off.
                selectedToggleExist = false;
                ChapterCourseMgr.Instance.OpenCourseSelectDlg(OnCloseListView);              
            }
        }

        /// <summary>
        /// 章节鼠标进入
        /// </summary>
        /// <param name="eventData"></param>
        private void OnChapterEnter(PointerEventData eventData)
        {
            // Samples once, at entry, whether any of the three mouse buttons is held;
            // CheckShowChapter waits while this flag is true before it starts timing.
            isMousePress = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
            // Kept in _task so that leaving the toggle can cancel the coroutine before the delay
            // elapses.
            _task = Task.CreateTask(CheckShowChapter(), true);
        }

        /// <summary>
        /// 检查显示章节
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckShowChapter()
        {
            while(isMousePress)
            {
                yield return new WaitForEndOfFrame();
            }
            // Time comes from unscaled frame deltas, so Time.timeScale does not affect the 0.8 s
            // hover delay; at 60 fps about 48 frames pass before the chapter view opens.
            float time = 0;
            while(true)
            {
                yield return new WaitForEndOfFrame();
                time += Time.unscaledDeltaTime;
                if(time >= 0.8f/*s*/)
                {
                    ChapterCourseMgr.Instance.OptenChapterView(onUpdateChapteInfoPosition);
                    break;
                }
            }
            // Clearing the handle lets OnChapterExit skip stopping a task that has already
            // finished.
            _task = null;
        }

        /// <summary>
        /// 章节鼠标离开事件
        /// </summary>
        /// <param name="eventData"></param>
        private void OnChapterExit(PointerEventData eventData)
        {
            // Leaving the toggle cancels a pending hover and closes the chapter view, whether or
            // not it had opened.
            if(_task != null)
            {
                _task.Stop();
                _task = null;
            }
            ChapterCourseMgr.Instance.CloseChapterView();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void OnSearchBtnClick()
        {
            // Search takes the place of the guide and of any category list. The guide is closed
            // and the search list is opened or re-shown. The resource list is closed with
            // selectedToggleExist false, so its toggle turns off if the close reports back.
            UIManager.Instance.Close<ResourcesGuideChapter>();

            var listView = UIManager.Instance.GetExistDlg<SearchListView>();
            if (listView == null)
            {
                listView = UIManager.Instance.Open<SearchListView>();
            }
            else
            {
                listView.gameObject.SetActive(true);
            }
            var dlg = UIManager.Instance.GetExistDlg<ResourcesListView>();
            if (dlg != null) {
                selectedToggleExist = false;
                UIManager.Instance.Close<ResourcesListView>();
            }
            var main = UIManager.Instance.GetExistDlg<DlgMain>();
            if (main != null && main != null)
            {
                ((IRightContainer)main).AppendInRightContainer(listView);
            }

            // Search list visibility changed, so the collapse state is rechecked.
            HandleRightCollapse();
        }

        /// <summary>
        /// 课件资源
        /// </summary>
        /// <param name="isOn"></param>
        private void OnCourseResource(bool isOn)
        {
            // All six category handlers follow the same pattern: lock the group against
            // switch-off, remember the toggle, then let OpenView choose between the list and the
            // chapter guide. The isOn false call to the previous toggle does nothing here.
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = courseToggle;
                OpenView(ResourceCategory.Course);
            }
        }

        /// <summary>
        /// 3D素材
        /// </summary>
        /// <param name="isOn"></param>
        private void OnThreeDResource(bool isOn)
        {
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = threeDToggle;
                OpenView(ResourceCategory.ThreeD);
            }
        }

        /// <summary>
        /// 学科工具
        /// </summary>
        /// <param name="isOn"></param>
        private void OnSubjectToolResource(bool isOn)
        {
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = subjectToolToggle;
                OpenView(ResourceCategory.SubjectTool);
            }
        }

        /// <summary>
        /// 多媒体素材
        /// </summary>
        /// <param name="isOn"></param>
        private void OnMultiMediaResource(bool isOn)
        {
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = multiMediaToggle;
                OpenView(ResourceCategory.MultiMedia);
            }
        }

        /// <summary>
        /// 基础习题
        /// </summary>
        /// <param name="isOn"></param>
        private void OnBaseExerciseTResource(bool isOn)
        {
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = baseExerciseToggle;
                OpenView(ResourceCategory.BaseExercises);
            }
        }

        /// <summary>
        /// 互动练习
        /// </summary>
        /// <param name="isOn"></param>
        private void OnColorfulExerciseTResource(bool isOn)
        {
            if (toggleGroup) toggleGroup.allowSwitchOff = false;
            if (isOn)
            {
                selectedToggle = colorfulExerciseToggle;
                OpenView(ResourceCategory.ColorfulExercises);
            }
        }

        /// <summary>
        /// 打开列表
        /// </summary>
        /// <param name="category"></param>
        private void OpenListView(ResourceCategory category)
        {
            // An existing list is closed while selectedToggleExist is true, so its exit callback
            // keeps the new selection on. The flag is then reset, so a later close by the user
            // does turn the toggle off.
            var listView = UIManager.Instance.GetExistDlg<ResourcesListView>();
            if (listView != null)
            {
                selectedToggleExist = true;
                UIManager.Instance.Close<ResourcesListView>();
                selectedToggleExist = false;
            }
            else
            {
                selectedToggleExist = false;
            }

            var searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
            if (searchListView != null)
            {
                // The search list is only hidden, not closed, so OnSearchBtnClick can reactivate
                // the same instance.
                searchListView.gameObject.SetActive(false);
            }
            // A new list is opened for the category, and its exit and expand callbacks are wired
            // on every open.
            listView = UIManager.Instance.Open<ResourcesListView>();
            listView.onExitAction = OnCloseListView;
            listView.onExpandSubList = OnExpandListView;
            listView.SetResourceCategory(category);

            var main = UIManager.Instance.GetExistDlg<DlgMain>();
            if (main != null && main != null)
            {
                ((IRightContainer)main).AppendInRightContainer(listView);
            }

            HandleRightCollapse();
        }
        
        private void OnExpandListView(DlgBase dlgBase)
        {
            // Lets the owner react to the expanded sub-list first. SetParent with false then moves
            // the dialog under the open resource list, keeping its local position, rotation and
            // scale; a resource list must be open at this point.
            if (onAddToExtendAction != null) {
                onAddToExtendAction(dlgBase);
            }
            ResourcesListView resListVew = UIManager.Instance.GetExistDlg<ResourcesListView>();
            dlgBase.transform.SetParent (resListVew.transform, false);
        }

        /// <summary>
        /// 列表列表关闭
        /// </summary>
        /// <param name="dlg"></param>
        private void OnCloseListView(DlgBase dlg)
        {
            Debug.Log("---OnCloseListView---");
            // Re-enables switch-off so the remembered toggle can turn off with no other toggle on.
            // That step is skipped during a replacement close, and selectedToggle must already be
            // set.
            if (toggleGroup) toggleGroup.allowSwitchOff = true;
            if (!selectedToggleExist) selectedToggle.isOn = false;
            HandleRightCollapse();
        }

        /// <summary>
        /// 处理右侧菜单收缩
        /// </summary>
        private void HandleRightCollapse()
        {
            // Disposing the previous timer means that a burst of opens and closes runs only a
            // single check.
            if (_handleOfCollapse != null)
            {
                _handleOfCollapse.Dispose();
                _handleOfCollapse = null;
            }
            // Runs 0.05 s later through a UniRx timer; the dialogs are looked up when the timer
            // fires, not when it is scheduled.
            _handleOfCollapse = Observable.Timer(TimeSpan.FromSeconds(0.05f)).Subscribe(_ =>
            {
                var searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
                var resListView = UIManager.Instance.GetExistDlg<ResourcesListView>();
                var courseChapter = UIManager.Instance.GetExistDlg<ResourcesGuideChapter>();
                var eduResListView = UIManager.Instance.GetExistDlg<DlgEduResList>();

                // Collapse is enabled only when no resource list or search list is active and no
                // chapter guide exists; a hidden search list alone still enables it. DlgEduResList
                // must exist when the timer fires.
                if ((resListView == null || !resListView.gameObject.activeSelf)
                    && (searchListView == null || !searchListView.gameObject.activeSelf)
                    && courseChapter == null)
                {
                    eduResListView.EnableEduResListCollapse (true);
                }
                else
                {
                    eduResListView.EnableEduResListCollapse (false);
                }

            });
        }


        private void OpenView(ResourceCategory category)
        {
            // Category content needs a selected chapter; without one, the chapter guide opens
            // instead, titled with the category name.
            if (ChapterDataManager.Instance.IsChpaterSelect())
            {
                OpenListView(category);
            }
            else
            OpenChapterGuideView(category);
        }

        private void OpenChapterGuideView(ResourceCategory category)
        {
            // Any previous guide is closed while the flag is true, so the newly selected toggle
            // survives that close.
            selectedToggleExist = true;
            UIManager.Instance.Close<ResourcesGuideChapter>();
            selectedToggleExist = false;
            var searchListView = UIManager.Instance.GetExistDlg<SearchListView>();
            if (searchListView!=null) {
                searchListView.gameObject.SetActive (false);
            }

            var chapterName = GetResourceCategoryName(category);
            var dlg = UIManager.Instance.Open<ResourcesGuideChapter>();
            // Closing the guide clears its toggle because selectedToggleExist is false again once
            // the previous guide is closed.
            dlg.onExitAction = OnCloseListView;

            dlg.SetTitle(chapterName);
            // Opening chapters from the guide replaces it with the course select dialog and passes
            // OnCloseListView to that dialog.
            dlg.OnOpenChapterAction = () => {
                UIManager.Instance.Close<ResourcesGuideChapter>();
                ChapterCourseMgr.Instance.OpenCourseSelectDlg(OnCloseListView);
            };
            var main = UIManager.Instance.GetExistDlg<DlgMain>();
            if (main != null && main != null)
            {
                ((IRightContainer)main).AppendInRightContainer(dlg);
            }

            HandleRightCollapse();
        }

        /// <summary>
        /// Maps each category to the Name of the style at a fixed index in
        /// ResourceListStyle.Styles, so the config must list Course, ThreeD, SubjectTool,
        /// MultiMedia, BaseExercises and ColorfulExercises in that order. Any other category
        /// returns an empty string, and reading Styles here may trigger the config load.
        /// </summary>
        public string GetResourceCategoryName(ResourceCategory category)
        {
            ResourceListStyle.Lv1Style lv1Style = null;
            switch (category)
            {
                case ResourceCategory.Course:
                    lv1Style = ResourceListStyle.Styles[0];
                    break;
                case ResourceCategory.ThreeD:
                    lv1Style = ResourceListStyle.Styles[1];
                    break;
                case ResourceCategory.SubjectTool:
                    lv1Style = ResourceListStyle.Styles[2]; ;
                    break;
                case ResourceCategory.MultiMedia:
                    lv1Style = ResourceListStyle.Styles[3]; ;
                    break;
                case ResourceCategory.BaseExercises:
                    lv1Style = ResourceListStyle.Styles[4];
                    break;
                case ResourceCategory.ColorfulExercises:
                    lv1Style = ResourceListStyle.Styles[5]; ;
                    break;
            }
            if (lv1Style == null) return string.Empty;
            return lv1Style.Name;
        }
        #endregion
    }
}
