/*
 * Drives the course selection dialog between its view and the chapter data manager. The
 * constructor opens the view, loads the saved settings and hooks period clicks to load that
 * period's grade data, after which the view moves to the teaching-material state. Each later step
 * forwards to the data manager with callbacks that either fill the next menu or mark the chapter
 * chosen through IsSetChapterFinish, which also drives the next-step button. SelectFinishCall
 * commits the result to the content manager and the saved config.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PriviZo.ChapterSelection;
using PriviZo.Network.ContentManager;
using UnityEngine;
using Debug = UnityEngine.Debug;
using EltaTix.ResourcesCenterData;

namespace EltaTix.ChapterEditor
{
    public class UICourseSelectControl
    {
        #region 数据属性

        private readonly UICourseSelectView _courseSelectView;
        private readonly ChapterDataManager _chapterDataManager;

        /// <summary>
        /// Every write pushes the value to the view's next-step button, so code that completes or
        /// resets a choice goes through this property rather than the field. The null-conditional
        /// call tolerates a view that failed to open.
        /// </summary>
        public bool IsSetChapterFinish
        {
            get => _setChapterFinish;
            set
            {
                _setChapterFinish = value;
                //提示可以设置下一步
                _courseSelectView?.SetNextStepButton(_setChapterFinish);
            }
        }

        private bool _setChapterFinish = false;

        #endregion

        #region 创建操作

        /// <summary>
        /// Shared by the period click handler, which restarts it, and LoadAllGradeCallBack, which
        /// stops it and logs the elapsed milliseconds.
        /// </summary>
        Stopwatch sp = new Stopwatch();
        public UICourseSelectControl(ChapterDataManager chapterDataManager)
        {
            Debug.Log("UICourseSelectControl: START");

            _chapterDataManager = chapterDataManager;
            _courseSelectView = UIManager.Instance.Open<UICourseSelectView>();
            // When the view cannot be opened, the constructor stops here: the saved config is not
            // loaded and no period click handler is registered.
            if (_courseSelectView == null)
            {
                Debug.Log("UICourseSelectControl IS  NULL");
                return;
            }

            _chapterDataManager.LoadBySaveConfig();
            _courseSelectView.Control = this;
            this.IsSetChapterFinish = false;
            // Each click restarts the timer and reloads the saved config. Only then does it set
            // the clicked index (0 to 3) as the group and load that group's grade data.
            // LoadAllGradeCallBack runs once the load reports back.
            _courseSelectView.PeriodClickAction((index) =>
             {
                 sp.Restart();
                 _chapterDataManager.LoadBySaveConfig();
                 _chapterDataManager.SetSelectGrop(index);
                 //加载对应该学段的所有数据
                 _chapterDataManager.LoadAllGradeData(LoadAllGradeCallBack);
             });

            _courseSelectView.Show(false);

            Debug.Log("UICourseSelectControl: END");
        }

        /// <summary>
        /// Only advances the view to the teaching-material state. The stopwatch reading is logged
        /// just for timing.
        /// </summary>
        void LoadAllGradeCallBack()
        {
            sp.Stop();
            Debug.LogWarning($"时间--->{sp.ElapsedMilliseconds}毫秒-->");
            //全部加载成功则可弹出新界面
            _courseSelectView.SetCourseState(UICourseSelectView.CourseViewState.Teachingmaterial);
        }
        #endregion 创建操作

        #region 功能函数

        public void ShowCourseSelectView()
        {
            // Unity's object check is also false for a destroyed view, in which case nothing
            // happens. SetAsLastSibling moves the view to the end of its parent's children so it
            // draws above its siblings.
            if (!_courseSelectView) return;
            _courseSelectView.Show(true);
            _courseSelectView.transform.SetAsLastSibling();
        }
        #region 章节选择

        public int GetGroupIndex()
        {
            return _chapterDataManager.GetGroupIndex();
        }

        public List<BookTypeModel> GetLearningPeriod()
        {
            return _chapterDataManager.GetLearningPeriod();
        }

        /// <summary>
        /// Special models here and normal grades in LoadSubjects both end in the subject menu.
        /// Either way the finished flag is cleared first, which disables the next-step button until
        /// a chapter is chosen again.
        /// </summary>
        public void LoadSpecialData(BookTypeModel model)
        {
            _chapterDataManager.LoadSpecialGrade(model, (list) =>
            {
                this.IsSetChapterFinish = false;
                _courseSelectView.ActiveSubjectLoading(false);
                //显示学科菜单
                _courseSelectView.SetSubjectDatas(list);
            });
        }

        public void LoadSubjects(BookTypeModel grade)
        {
            _chapterDataManager.LoadSubjectData(grade, (list) =>
            {
                this.IsSetChapterFinish = false;
                _courseSelectView.ActiveSubjectLoading(false);
                //显示学科菜单
                _courseSelectView.SetSubjectDatas(list);
            });
        }

        /// <summary>
        /// The first callback receives publishing entries to list. The second carries no data and
        /// marks the selection finished at once, skipping the chapter steps.
        /// </summary>
        public void LoadPublishing(BookTypeModel data)
        {
            _chapterDataManager.LoadPublishingData(data, (list) =>
            {
                this.IsSetChapterFinish = false;
                //显示版本菜单
                _courseSelectView.ActivePublishingLoading(false);
                _courseSelectView.SetPressDatas(list);
            }, () => {
                Debug.LogWarning("智库选择完成 直接跳过章节选择");
                //进入直接跳过章节选择
                this.IsSetChapterFinish = true;
            });
        }

        public void SetCurrentSubjectExt1(BookTypeModel data)
        {
            _chapterDataManager.SetCurrentSubjectExt1(data);
        }

        public void SetCurrentSubjectExt2(BookTypeModel data)
        {
            _chapterDataManager.SetCurrentSubjectExt2(data);
        }

        public void SetCurrentSubjectExt3(BookTypeModel data)
        {
            _chapterDataManager.SetCurrentSubjectExt3(data);
        }

        /// <summary>
        /// LoadVersionData reports one of three outcomes. If a chapter is found directly, both
        /// lower menus are removed and the selection finishes. If a list comes back on the second
        /// callback, both menus are removed and ShowNextMenu fills the sub menu. On the third
        /// callback, a non-empty list fills the copies menu.
        /// </summary>
        public void SetPressSelect(BookTypeModel data)
        {
            //选择印刷版本
            //自动加载详细章节
            _chapterDataManager.LoadVersionData(data, () =>
            {
                //有选择到章节 则不需要选择 印刷版本和副版本
                _courseSelectView?.RmoveCopies();
                _courseSelectView?.RemoveCopiesSubs();
                AutoSelectChapter();
            }, (list) =>
            {
                //若没有选择到章节 继续继续副版本
                //显示副版本
                _courseSelectView?.RmoveCopies();
                _courseSelectView?.RemoveCopiesSubs();
                ShowNextMenu(list);
            }, (list) =>
            {
                //若没有选择到章节 继续继续副版本 教材 副版本
                //显示副版本
                this.IsSetChapterFinish = false;
                // With no copies to offer, teaching material is loaded with a null model. Its
                // first callback removes both menus and clears the sub data, its second removes
                // the sub menu and finishes the selection, and no list callback is given.
                if (list.Count == 0)
                {
                    //没数据选择教材
                    _chapterDataManager.LoadTeachMaterialData(null,
                        () =>
                        {
                            //有选择到章节 则不需要选择 教材
                            _courseSelectView?.RmoveCopies();
                            _courseSelectView?.RemoveCopiesSubs();
                            _chapterDataManager.SetTeachSubData(null);
                        },
                    () =>
                    {
                        //有选择到章节 则不需要选择 教材 副版本
                        _courseSelectView?.RemoveCopiesSubs();
                        AutoSelectChapter();
                    }, null);
                }
                else
                    _courseSelectView.SetCopiesDatas(list);
            });
        }

        /// <summary>
        /// 加载教材数据
        /// </summary>
        /// <param name="data"></param>
        public void SetLoadTeachMaterialData(BookTypeModel data)
        {
            // Here the no-argument first callback is null and the second finishes the selection.
            // Any list returned goes to ShowNextMenu for the copies sub menu.
            _chapterDataManager.LoadTeachMaterialData(data,null,
                () =>
                {
                    //有选择到章节 则不需要选择 教材 副版本
                    _courseSelectView?.RemoveCopiesSubs();
                    AutoSelectChapter();
                }, ShowNextMenu);
        }

        /// <summary>
        /// Clears the sub data before setting the flag, so an automatic finish never keeps a sub
        /// selection made earlier. Setting the flag also enables the next-step button.
        /// </summary>
        private void AutoSelectChapter()
        {
            Debug.LogWarning("自动设置章节完成，可以进行下一步");
            _chapterDataManager.SetTeachSubData(null);
            this.IsSetChapterFinish = true;
        }

        /// <summary>
        /// 显示下一步菜单
        /// </summary>
        private void ShowNextMenu(List<BookTypeModel> datas)
        {
            Debug.LogWarning($"有下一步数据需设置:{datas.Count}");
            _courseSelectView.SetCopiesSubDatas(datas);
        }

        /// <summary>
        /// 进入章节设置流程
        /// </summary>
        /// <param name="data"></param>
        public void GoChapterSetting(BookTypeModel data)
        {
            // The sub data is set before SetChapters starts. The finished flag becomes true only
            // when SetChapters calls back, so the next step stays disabled meanwhile.
            Debug.LogWarning("进入设置章节流程->" + data.identifier);
            _chapterDataManager.SetTeachSubData(data);
            _chapterDataManager.SetChapters(data.identifier, () =>
              {
                  this.IsSetChapterFinish = true;
                  Debug.LogWarning("手动设置章节完成，可进行下一步");
              });
        }

        //匹配对应的页面菜单选择
        public string GetCurrentSelectPeriodName => _chapterDataManager.GetPeriodName();

        public string GetCurrentSelectGradeName => _chapterDataManager.GetShowGradeName();

        public List<string> GetCurrentSelectSubjectName => _chapterDataManager.GetShowSubjectNames();

        public List<string> GetCurrentSelectPublishing => _chapterDataManager.GetShowPublishingNames();

        #endregion 章节选择

        #region 章节设置

        public List<ChapterInfo> GetRootChapters => _chapterDataManager.GetRootChapterInfos();
        public string GetChapterName => _chapterDataManager.CurrentChapterName;

        /// <summary>
        /// The chapter id comes from the teaching material code when IsEvbetorSelect is true, and
        /// from the current chapter's identifier otherwise. It is set before the view hides and the
        /// config is saved, and the resource totals are refreshed last.
        /// </summary>
        public void SelectFinishCall()
        {
            if (IsEvbetorSelect())
            {
                ContentManager.Instance.ChapterID  = _chapterDataManager.TeachingMaterialCode;
            }
            else
            {
                ContentManager.Instance.ChapterID = _chapterDataManager.CurrentChapter.identifier;
            }
            _courseSelectView.Show(false);
            _chapterDataManager.SaveToConfig();
            ResourcesCenterDataMgr.Instance.UpdateAllTotal();
         
            Debug.LogWarning("我要备课回调");
        }

        #region 章节详细设置

        public List<ChapterInfo> GetSelectChapterInfos(string chapterid)
        {
            return _chapterDataManager.GetChapterInfos(chapterid);
        }

        public void SelectChapter(ChapterInfo model)
        {
            _chapterDataManager.SetSelectChapter(model);
        }

        public void SetOnExitAction(Action<DlgBase> action)
        {
            _courseSelectView.onExitAction = action;
        }

        public void RestoreByClose()
        {
            _chapterDataManager.LoadBySaveConfig();
        }

        public string GetCurrentMaterialCovel()
        {
            return _chapterDataManager.GetCurrentMaterialCovel();
        }

        #endregion 章节详细设置

        #endregion 章节设置

        #region 章节拖拽

        public bool IsSpecialBookTypeModel(BookTypeModel model)
        {
            return _chapterDataManager.SpecialModelName.ContainsKey(model.pattern_path);
        }

        public bool IsEvbetorSelect()
        {
            return _chapterDataManager.IsNdlibSelect();
        }

        public BookTypeModel IsSelectedInFree(List<BookTypeModel> primarys, List<BookTypeModel> middles)
        {
            return _chapterDataManager.IsSelectedInFree(primarys,middles);
        }

        public BookTypeModel IsSelectedInSenior(List<BookTypeModel> seniors)
        {
            return _chapterDataManager.IsSelectedInSenior(seniors);
        }

        public BookTypeModel IsSelectedInKpro(List<BookTypeModel> kpros)
        {
            return _chapterDataManager.IsSelectedInKpro(kpros);
        }

        /// <summary>
        /// 判断当前选择到的学科是否开放
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public BookTypeModel IsSelectedSubject(List<BookTypeModel> datas)
        {
            return _chapterDataManager.IsSelectedSubject(datas);
        }

        public BookTypeModel IsSelectSubjectStep2(List<BookTypeModel> datas)
        {
            return _chapterDataManager.IsSelectSubjectStep2(datas);
        }

        public BookTypeModel IsSelectSubejctStep3(List<BookTypeModel> datas)
        {
            return _chapterDataManager.IsSelectSubjectStep3(datas);
        }

        public BookTypeModel IsSelectSubjectStep4(List<BookTypeModel> datas)
        {
            return _chapterDataManager.IsSelectSubjectStep4(datas);
        }

        public BookTypeModel IsSelectPress(List<BookTypeModel> publishs)
        {
            return _chapterDataManager.IsSelectPress(publishs);
        }

        public BookTypeModel IsSelectCopies(List<BookTypeModel> copies)
        {
            return _chapterDataManager.IsSelectCopies(copies);
        }

        public BookTypeModel IsSelectCopiesSubs(List<BookTypeModel> datas)
        {
            return _chapterDataManager.IsSelectCopiesSubs(datas);
        }

        /// <summary>
        /// 设置根章节
        /// </summary>
        public void UpdateChapterRoadPath()
        {
            // Stores the path list that AutoChapterStep consumes. Calling this again replaces
            // whatever steps were left.
            _chapterInfos = _chapterDataManager.FindChapterRoadPath();
        }

        /// <summary>
        /// Pops from the end of the list: for a path [A, B, C], successive calls return C, B, A and
        /// then null. A null or empty list also returns null.
        /// </summary>
        private ChapterInfo GetChapterStepData()
        {
            if (_chapterInfos == null || !(_chapterInfos.Count > 0))
            {
                return null;
            }

            var data = _chapterInfos.Last();
            _chapterInfos.Remove(data);
            return data;
        }

        /// <summary>
        /// 从根节点逐级打开到当前章节 菜单可用
        /// </summary>
        /// <param name="showCall"></param>
        public void AutoChapterStep(Action<ChapterInfo> showCall)
        {
            // Advances one level per call, so the caller calls again after each level is shown.
            // Once the list is used up, or if UpdateChapterRoadPath never ran, showCall is not
            // invoked.
            var data = GetChapterStepData();
            if (data == null)
            {
                return;
            }
            showCall?.Invoke(data);
        }

        /// <summary>
        /// 判断是否早已选中章节
        /// </summary>
        /// <returns></returns>
        public bool IsSelectChapter()
        {
            return !string.IsNullOrEmpty(GetChapterName);
        }

        #endregion 章节拖拽
        #endregion 功能函数

        #region 变量

        /// <summary>
        /// Set by UpdateChapterRoadPath and shrunk by GetChapterStepData. It stays null until the
        /// first update.
        /// </summary>
        private List<ChapterInfo> _chapterInfos;
        #endregion 变量
    }
}
