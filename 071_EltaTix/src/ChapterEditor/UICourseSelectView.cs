/*
 * Drives a three-stage course picker: choose a period, then a teaching material through cascading
 * grade, subject, press and edition lists, then a chapter. The three sub-views are added as
 * components to their panels on the first OnEnter, and SetCourseState shows one stage at a time.
 * Each pick is forwarded to Control, which loads data and calls back into the public Set*Datas and
 * Active*Loading methods to fill the next list. Control must be assigned before Show or any user
 * click, since state changes, the close button and the selection callbacks all read it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using PriviZo.ChapterSelection;
using ND3DPPTCommon.Extension;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.ChapterEditor
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/uicourseselectview.ab", ResName = "UICourseSelectView.prefab")]
    public class UICourseSelectView : DlgFocusable
    {
        /// <summary>
        /// Init passes this object to UiBind.AutoSetField before any of these bound fields are
        /// used.
        /// </summary>
        [TransformBindAttribute("UICourseSelectView/top/titlebg/title", typeof(Text))]
        private Text _topTitle;
        [TransformBindAttribute("UICourseSelectView/top/close", typeof(Button))]
        private Button _closeBtn;

        /// <summary>
        /// Strip naming the current period, with a button that returns to PeriodSelect; shown only
        /// in the two later stages.
        /// </summary>
        [TransformBindAttribute("UICourseSelectView/periodchange", typeof(RectTransform))]
        private RectTransform _periodChange;
        [TransformBindAttribute("UICourseSelectView/periodchange/Text", typeof(Text))]
        private Text _periodChangeContent;
        [TransformBindAttribute("UICourseSelectView/periodchange/button", typeof(Button))]
        private Button _periodChangeButton;

        [TransformBindAttribute("UICourseSelectView/bg/center/period", typeof(RectTransform))]
        private RectTransform _periodPanel;
        [TransformBindAttribute("UICourseSelectView/bg/center/teachingmaterial", typeof(RectTransform))]
        private RectTransform _teachingmaterialPanel;
        [TransformBindAttribute("UICourseSelectView/bg/center/chapterpanel", typeof(RectTransform))]
        private RectTransform _chapterPanel;

        /// <summary>
        /// Created once in Init by AddComponent on the matching panel.
        /// </summary>
        private UICoursePeriodView _periodView;
        private UICourseTeachingMaterialView _teachingmaterialView;

        private UICourseChapterView _chapterview;

        /// <summary>
        /// Written only by Init and SetCourseState.
        /// </summary>
        private CourseViewState _viewState;

        /// <summary>
        /// Guards one-time setup so that re-entering does not add duplicate components, listeners
        /// or sub-views.
        /// </summary>
        private bool _isInit;

        public UICourseSelectControl Control { private get; set; }

        /// <summary>
        /// Indexed by Control.GetGroupIndex() in ShowPeriodChangePanel, so that index has to stay
        /// within 0 to 3.
        /// </summary>
        public string[] PeriodChangeTitle = new string[]
        {
            "义务教育",
            "高中教育",
            "中职高等教育",
            "其他"
        };

        /// <summary>
        /// Declared in the order the user moves through the picker.
        /// </summary>
        public enum CourseViewState
        {
            PeriodSelect,
            Teachingmaterial,
            ChapterSelect
        }

        /// <summary>
        /// On the first entry the components are added before base.OnEnter runs, and the bindings
        /// and sub-views are set up after it.
        /// </summary>
        protected override void OnEnter()
        {
            if (!_isInit)
            {
                var trans = transform;
                var bounceTrans = transform.Find("UICourseSelectView")?.GetComponent<Transform>();
                bounceTrans.AddComponent<FormBounce>();
                bounceTrans.AddComponent<CanvasGroup>();
                trans.AddComponent<FormBounce>();
            }

            base.OnEnter();
            if (!_isInit)
            {
                Init();
                _isInit = true;
            }
        }


        protected override void OnExit()
        {
            base.OnExit();
        }


        /// <summary>
        /// Sets _viewState to PeriodSelect without toggling any panel; the visible panels change
        /// only when SetCourseState is called.
        /// </summary>
        private void Init()
        {
            UiBind.AutoSetField(this, transform);
            _viewState = CourseViewState.PeriodSelect;

            _periodChangeButton.onClick.AddListener(() => { OnPeriodBtnClick(); });

            _periodView = _periodPanel.AddComponent<UICoursePeriodView>();
            
            _teachingmaterialView = _teachingmaterialPanel.AddComponent<UICourseTeachingMaterialView>();
            // The teaching-material view's next-step button leads to TeachingMaterialSelectFinish.
            _teachingmaterialView.SelectNextStep = () => { TeachingMaterialSelectFinish(); };

            if (_teachingmaterialView)
                Debug.Log("_chapterview IS NOT NULL");
            
            // The next-step button starts disabled until a caller enables it through
            // SetNextStepButton.
            SetNextStepButton(false);
            
            _chapterview = _chapterPanel.AddComponent<UICourseChapterView>();
            // The chapter view is initialised before its callbacks are assigned.
            _chapterview.Init();
            _chapterview.PreparesLessonBegin = () => { PreparesLessonBeginAction(); };
            _chapterview.OnChapterClick = data => { SetChapterSelect(data); };
            _chapterview.OnTeachingMaterialClick = () => { OnTeachingMaterialClick(); };
            if (_chapterview)
                Debug.Log("_chapterview IS NOT NULL");

            // Closing hides the dialog, then notifies the exit listener, then lets Control restore
            // its state, in that order.
            _closeBtn.onClick.AddListener(() =>
            {
                Show(false);
                onExitAction?.Invoke(this);
                Control.RestoreByClose();
            });
        }

        /// <summary>
        /// Only works after Init has created the period view; before that, or with a null action,
        /// it logs an error and drops the action.
        /// </summary>
        public void PeriodClickAction(Action<int> clickAction)
        {
            if (_periodView == null || clickAction == null)
            {
                Debug.LogError("学段选择未初始化");
                return;
            }
            _periodView.RegisterAction(clickAction);
        }

        /// <summary>
        /// On showing, the stage depends on Control: if it reports a chapter already selected, the
        /// picker opens at ChapterSelect, otherwise at PeriodSelect. Hiding only deactivates the
        /// object.
        /// </summary>
        public void Show(bool bShow = true)
        {
            if (bShow)
            {
                if (Control.IsSelectChapter())
                {
                    SetCourseState(CourseViewState.ChapterSelect);
                }
                else
                {
                    SetCourseState(CourseViewState.PeriodSelect);
                }
            }
            this.gameObject.SetActive(bShow);
        }

        private void HideAllViews()
        {
            _periodChange.gameObject.SetActive(false);
            _periodPanel.gameObject.SetActive(false);
            _teachingmaterialPanel.gameObject.SetActive(false);
            _chapterPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides all four areas first, so exactly one stage panel is visible afterwards, plus the
        /// period strip for the two later stages.
        /// </summary>
        public void SetCourseState(CourseViewState state)
        {
            HideAllViews();
            _viewState = state;
            switch (_viewState)
            {
                case CourseViewState.PeriodSelect:
                {
                    _topTitle.text = "学段选择";
                    _periodPanel.gameObject.SetActive(true);
                    _periodView.InitShow(Control.GetGroupIndex());
                }
                    break;
                case CourseViewState.Teachingmaterial:
                {
                    _topTitle.text = "章节选择";
                    ShowPeriodChangePanel();
                    _teachingmaterialPanel.gameObject.SetActive(true);
                    _teachingmaterialView.InitGradeDatas(Control,OnGradeSelect);
                }
                    break;
                case CourseViewState.ChapterSelect:
                {
                    _topTitle.text = "章节选择";
                    ShowPeriodChangePanel();
                    _chapterPanel.gameObject.SetActive(true);
                    _chapterview.InitTeachmaterialInfoDatas(Control);
                    _chapterview.InitChapterDatas();
                }
                    break;
            }
        }

        private void OnGradeSelect(BookTypeModel model)
        {
            // Any new grade pick clears the finished flag, so the next-step action is ignored
            // until Control sets it again.
            Control.IsSetChapterFinish = false;
            if (Control.IsSpecialBookTypeModel(model))
            {
                Control.LoadSpecialData(model);
            }
            else
            {
                Control.LoadSubjects(model);
            }
        }

        // 课程类目
        public void SetSubjectDatas(List<BookTypeModel> datas)
        {
            // A null list returns silently, leaving the previous subject list in place.
            if (datas == null)
            {
                return;
            }

            // The callback's first model goes to LoadPublishing, and the other three are stored as
            // subject extensions 1 to 3 before that load starts.
            _teachingmaterialView.InitSubjectDatas(datas, (model1, model2, model3, model4) =>
            {
                Control.IsSetChapterFinish = false;
                Control.SetCurrentSubjectExt1(model2);
                Control.SetCurrentSubjectExt2(model3);
                Control.SetCurrentSubjectExt3(model4);
                Control.LoadPublishing(model1);
                
            });
        }

        // 出版社
        public void SetPressDatas(List<BookTypeModel> datas)
        {
            // A null or empty list shows a tip instead and leaves the previous press list
            // untouched.
            if (datas == null || datas.Count <= 0)
            {
                DlgTextTip.ShowTip("该教材下暂无课程信息", TextAnchor.MiddleCenter);
                return;
            }

            _teachingmaterialView.InitPressDatas(datas, model =>
            {
                Control.SetPressSelect(model);
            });
        }

        // 教材版次
        public void SetCopiesDatas(List<BookTypeModel> data)
        {
            // Passed straight through with no null check; picking an edition hands the model to
            // Control.SetLoadTeachMaterialData.
            _teachingmaterialView.InitCopiesDatas(data, model =>
            {
                Control.SetLoadTeachMaterialData(model);
            });
        }

        /// <summary>
        /// Does nothing until Control marks the chapter setup finished. After that, IsEvbetorSelect
        /// decides between starting the lesson at once, which skips the chapter stage, and moving
        /// on to ChapterSelect.
        /// </summary>
        private void TeachingMaterialSelectFinish()
        {
            if (!Control.IsSetChapterFinish) return;
            if (Control.IsEvbetorSelect())
            {
                PreparesLessonBeginAction();
            }
            else
            {
                SetCourseState(CourseViewState.ChapterSelect);
            }
        }

        /// <summary>
        /// Shared by the chapter view's PreparesLessonBegin and the teaching-material path. Unlike
        /// the close button, it does not hide the dialog itself.
        /// </summary>
        private void PreparesLessonBeginAction()
        {
            Control.SelectFinishCall();
            onExitAction?.Invoke(this);
        }

        private void SetChapterSelect(ChapterInfo data)
        {
            Control.SelectChapter(data);
        }

        public void ActiveSubjectLoading(bool active)
        {
            _teachingmaterialView.ActiveSubjectLoading(active);
        }

        public void ActivePublishingLoading(bool active)
        {
            _teachingmaterialView.ActivePublishingLoading(active);
        }
        

        private void OnTeachingMaterialClick()
        {
            SetCourseState(CourseViewState.Teachingmaterial);
        }
        
        /// <summary>
        /// 显示学段选择面板
        /// </summary>
        private void ShowPeriodChangePanel()
        {
            // For example, a group index of 1 picks the second title, which is appended after a
            // colour-tagged label as rich text.
            string title = PeriodChangeTitle[Control.GetGroupIndex()];
            StringBuilder builder = new StringBuilder();
            builder.Append("<color=").Append("#c6d8e5ff").Append(">").Append("当前学段:").Append("</color>");
            builder.Append(" ").Append(title);
            _periodChangeContent.text = builder.ToString();
            _periodChange.gameObject.SetActive(true);
        }


        private void OnPeriodBtnClick()
        {
            SetCourseState(CourseViewState.PeriodSelect);
        }

        /// <summary>
        /// Picking a sub-edition hands the model to Control.GoChapterSetting.
        /// </summary>
        public void SetCopiesSubDatas(List<BookTypeModel> data)
        {
            _teachingmaterialView.InitCopiesSubDatas(data, model =>
            {
                Control.GoChapterSetting(model);
            });
        }

        public void SetNextStepButton(bool active)
        {
            // The null-conditional makes this do nothing before Init creates the view; the same
            // holds for the two remove methods below.
            _teachingmaterialView?.UpdateNextStepButton(active);
        }

        public void RmoveCopies()
        {
            _teachingmaterialView?.RemoveCopies();
        }

        public void RemoveCopiesSubs()
        {
            _teachingmaterialView?.RemoveCopiesSubs();
        }
    }
}
