/*
 * Runs slideshow playback as a lazily created singleton. Between EnterControl and ExitControl it
 * subscribes to transition, file, mouse, keyboard, action and painter events, and passes each one
 * on to a list of registered IPlayComponent instances. Every navigation request is offered to the
 * components first, in registration order, and the page changes only when none of them claims the
 * step. A page change either happens directly or through a TransitionPlayControl effect whose
 * completion handler finishes it. Entering installs a fresh undo stack for the current file, and
 * exiting undoes everything recorded on it before restoring the saved stack.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Autofac;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using DeskToolsComponent;
using PriviZo.UndoRedo;
using BasicOperation;
using SylaTec;
using PriviZo.DataProvider;
using PriviZo.ActionComponent;
using AIAssistant;
using PriviZo.InputEvent;

namespace EltaTix
{
    /// <summary>
    /// 播放总控制
    /// </summary>
    public class PlayControl : StateControlBase
    {
        /// <summary>
        /// Created on the first read of Instance and never reset here, so the same object, with its
        /// component list and page indices, is reused across every enter and exit cycle.
        /// </summary>
        private static PlayControl instance = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Target page of the most recent switch, and -1 after InitData until one happens. It is
        /// assigned before any transition starts so that OnTransitCompleted and EndSwitchPage know
        /// where to land.
        /// </summary>
        private int currentPlayPageIndex = -1;
        /// <summary>
        /// Page being left by the most recent switch. It equals currentPlayPageIndex only in the
        /// auto-run same-page case allowed by the private SwitchPage, which OnTransitCompleted
        /// detects by comparing the two.
        /// </summary>
        private int previousPlayPageIndex = -1;
        /// <summary>
        /// True while the show sits in its end state past the last page. InvokeSwitchTailPage sets
        /// it; going back, ExitControl and a completed file switch clear it.
        /// </summary>
        private bool isTailPage = false;
        /// <summary>
        /// Order matters: every navigation loop stops at the first component that returns true, so
        /// the registration order in EnterControl is the priority order. The list is emptied on
        /// exit and rebuilt with new instances on the next enter.
        /// </summary>
        private List<IPlayComponent> _controlComponents = new List<IPlayComponent>();

        // 是否进入状态
        private bool _isEnter = false;

        // 记录当前的Undo栈
        private UndoRedoStack stackCurrentFile = null;

        // 记录当前进入轮播模式时的帧数
        private int _enterFrameCount = 0;

        // 快捷转页输入的页码数字
        private List<int> pageNumber = new List<int>();

        /// <summary>
        /// Uses double-checked locking: the outer null test skips the lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from
        /// creating two instances.
        /// </summary>
        public static PlayControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PlayControl();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The setter changes only the flag and raises no event. InvokeSwitchTailPage is the path
        /// that also notifies OnSwitchTailPage listeners.
        /// </summary>
        public bool IsTailPage
        {
            get { return isTailPage; }
            set { isTailPage = value; }
        }

        /// <summary>
        /// Private so that the only way to get the controller is through Instance.
        /// </summary>
        private PlayControl()
        { }

        /// <summary>
        /// The _isEnter guard makes a repeated call before ExitControl a no-op, so components are
        /// not registered twice and no handler is subscribed twice.
        /// </summary>
        public override void EnterControl()
        {
            if (_isEnter == true)
                return;
            base.EnterControl();
            _isEnter = true;
            //注册PlayComponent
            RegisterComponent(new PlayTransitionComponent());
            RegisterComponent(new PlayActionComponent());
            RegisterComponent(new PlayMediaComponent());
            RegisterComponent(new PlayTemplateComponent());
            RegisterComponent(new BrushComponent());
            RegisterComponent(new PlayAIAssistantComponent());

            // OnTransitCompleted is what finishes a transitioned page switch. Without this
            // subscription, a switch that starts an effect would never call SwitchCurrentPage or
            // EndSwitchPage.
            TransitionPlayControl.Instance.OnTransitStart += OnTransitStart;
            TransitionPlayControl.Instance.OnTransitEffectMid += OnTransitionEffectMid;
            TransitionPlayControl.Instance.OnTransitCompleted += OnTransitCompleted;
            // Item-level enter events go only to the items of the current page, and they fire
            // before the components receive OnEnterPlayState.
            DoEnterItemsEvent();
            _controlComponents.ForEach(x => x.OnEnterPlayState(currentPlayPageIndex));
            //初始化播放左键点击事件
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseLeftClick);
            FileManager.Instance.OnItemCreated += Instance_OnItemCreated;//在实例化物件前调用enterplaystate，解决playchart组件把写死的参数（如子弹数）带入
            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            // 监听播放按键消息
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
            //绑定右键纪录菜单
            DependencyInjection.Container.Resolve<ItemMenuControl>().Register();
            // Both action listeners retake a snapshot of the current page, and both skip it under
            // the same condition.
            ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
            PainterManager.Instance.OnPainterStateChanged += Instance_OnPainterStateChanged;
            // InitData runs after all subscriptions. It resets the page indices and replaces the
            // file's undo stack, so anything undoable done during play lands on the new stack.
            InitData();
        }

        /// <summary>
        /// 退出轮播状态时处理相关的数据
        /// </summary>
        public override void ExitControl()
        {
            // Handlers are detached before RevertData runs, so the page switch and the undos it
            // performs are not routed back into this class's handlers.
            base.ExitControl();
            IsTailPage = false;
            _isEnter = false;
            TransitionPlayControl.Instance.OnTransitStart -= OnTransitStart;
            TransitionPlayControl.Instance.OnTransitEffectMid -= OnTransitionEffectMid;
            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitCompleted;
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseLeftClick);
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(OnKeyboardEventListener);
            //解绑右键纪录菜单
            DependencyInjection.Container.Resolve<ItemMenuControl>().Release();
            ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);
            PainterManager.Instance.OnPainterStateChanged -= Instance_OnPainterStateChanged;
            ExternalExeModule.Instance.CloseDesktopTool();
            // If one component's OnExitPlayState throws, the exception is logged and the remaining
            // components in the ForEach are skipped, but ClearComponent and RevertData below still
            // run.
            try
            {
                _controlComponents.ForEach(x => x.OnExitPlayState(previousPlayPageIndex, currentPlayPageIndex));
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e, "");
            }
            // Components are dropped before the undo state is restored. The next EnterControl
            // registers fresh instances.
            ClearComponent();
            RevertData();
        }

        /// <summary>
        /// 进入轮播模式的处理
        /// </summary>
        private void InitData()
        {
            // Called on enter and again after each completed file switch, so each file starts play
            // with no recorded switch.
            currentPlayPageIndex = -1;
            previousPlayPageIndex = -1;
            _enterFrameCount = Time.frameCount;

            // The file's existing stack is kept so RevertData can put it back once play ends or
            // the file changes.
            stackCurrentFile = UndoRedoManager.Instance.GetMappingObjectStack(FileManager.Instance.CurrentFile);
            UndoRedoStack newFileUndoRedoStack = new UndoRedoStack();
            UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, newFileUndoRedoStack);

            // Refreshes header and footer clocks on whatever page is current when play begins.
            RefreshTime();
        }

        /// <summary>
        /// 退出轮播模式时还原数据
        /// </summary>
        private void RevertData()
        {
            // 动效还在执行中，就让它停在那
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                // Moves the file straight onto the target of the in-flight transition. When
                // reached from ExitControl, OnTransitCompleted, which normally does this, is
                // already unsubscribed.
                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
            }
            // The count is read once, so the loop makes exactly that many Undo calls, reverting
            // every operation recorded on the play-time stack that InitData installed.
            int undoCount = UndoRedoManager.Instance.GetUndoCount();
            for (int i = 0; i < undoCount; i++)
            {
                UndoRedoManager.Instance.Undo();
            }

            // Reinstalls the stack saved in InitData, discarding the play-time stack along with
            // its history.
            UndoRedoManager.Instance.SetCurrentUndoRedoStack(FileManager.Instance.CurrentFile, stackCurrentFile);
            // Clears any item selection left over from play.
            DependencyInjection.Container.Resolve<ItemSelection>().Select(null);
        }

        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            // Reverts the outgoing file's play-time changes while it is still the current file,
            // then lets each component react before the switch proceeds.
            RevertData();
            _controlComponents.ForEach(x => x.OnFileSwitchStart());
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // Play-state bookkeeping restarts for the newly loaded file: tail state off, indices
            // reset, new undo stack.
            IsTailPage = false;
            InitData();
        }

        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        { }

        /// <summary>
        /// 翻页处理
        /// </summary>
        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            // Forwards FileManager's own last and current indices to every component, then
            // refreshes clocks on the newly shown page.
            _controlComponents.ForEach(x => x.OnCurrentPageChange(e.LastIndex, e.CurrentIndex));
            RefreshTime();
        }

        /// <summary>
        /// 新增物件后触发进入轮播状态时执行的流程
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            // Only items created while a file is open are handled. A single pooled event-data
            // object is shared by all items and returned to the pool after the loop.
            if (e.Items != null && FileManager.Instance.CurrentFile != null)
            {
                EventDataBase eventdata = SylaTec.SinglePool<EventDataBase>.Get();
                for (int i = 0; i < e.Items.Count; i++)
                {
                    // Unity's ExecuteEvents delivers ICreatedHandler to components on each item's
                    // root GameObject.
                    ExecuteEvents.Execute<ICreatedHandler>(e.Items[i].Root, eventdata, PlayStateEvents.createdHandler);
                }
                SylaTec.SinglePool<EventDataBase>.Release(eventdata);
            }
        }

        /// <summary>
        /// Revert Action时重新拍摄当前页快照
        /// </summary>
        private void OnActionRevert(PriviZo.ActionComponent.ActionData actionData)
        {
            // 如果是一键动画不立刻进行快照，在动画播放完调用，对当前页进行快照
            if (actionData != null && !PlayActionControl.Instance.IsOneKeyActionComplete)
            {
                // The null-conditional covers the case where no file is open, in which case no
                // snapshot is taken.
                PageInstance page = FileManager.Instance.CurrentFile?.CurrentPage;
                if (page != null)
                {
                    SnapshotHelper.SnapshotPage(page);
                }
            }
        }

        /// <summary>
        /// Action Complete时重新拍摄当前页快照
        /// </summary>
        private void OnActionCompeleted(PriviZo.ActionComponent.ActionData actionData)
        {
            // 如果是一键动画不立刻进行快照，在动画播放完调用，对当前页进行快照
            if (actionData != null && !PlayActionControl.Instance.IsOneKeyActionComplete)
            {
                // Same guard and snapshot as OnActionRevert, so a revert and a completion of an
                // action leave the page snapshot in the same state.
                PageInstance page = FileManager.Instance.CurrentFile?.CurrentPage;
                if (page != null)
                {
                    SnapshotHelper.SnapshotPage(page);
                }
            }
        }

        /// <summary>
        /// 注册组件
        /// </summary>
        /// <param name="componnet"></param>
        private void RegisterComponent(IPlayComponent componnet)
        {
            // Null is ignored. Duplicates are not checked, so the same instance added twice
            // receives every callback twice.
            if (componnet != null)
            {
                _controlComponents.Add(componnet);
            }
        }
        /// <summary>
        /// 取消注册组件
        /// </summary>
        /// <param name="componnet"></param>
        public void UnregisterComponent(IPlayComponent componnet)
        {
            // List.Remove drops only the first occurrence, so a component registered twice stays
            // in the list once.
            if (_controlComponents.Contains(componnet))
            {
                _controlComponents.Remove(componnet);
            }
        }
        /// <summary>
        /// 清空所有注册的componnet
        /// </summary>
        private void ClearComponent()
        {
            // Empties the list but does not notify the components. ExitControl calls
            // OnExitPlayState on them before this.
            _controlComponents.Clear();
        }

        /// <summary>
        /// 检查往前翻页是否有动画
        /// </summary>
        /// <returns></returns>
        public bool CheckHasActionBeforeSwitchLastPage()
        {
            // Requires an open file, because CurrentFile is dereferenced without a null check when
            // the tail-page flag is false.
            bool hasAction = false;
            // While in the tail state, stepping back always counts as having an action, without
            // asking the components.
            if (IsTailPage)     // 尾页之间翻页按动画处理
            {
                hasAction = true;
            }
            else
            {
                // 1.检查组件有无处理前一页动画的
                for (int i = 0; i < _controlComponents.Count; i++)
                {
                    // Stops at the first component that reports pending backward work for the
                    // current page.
                    if (_controlComponents[i].CheckHasActionBeforeSwitchLastPage(FileManager.Instance.CurrentFile.CurrentPageIndex))
                    {
                        hasAction = true;
                        break;
                    }
                }
            }

            return hasAction;
        }

        /// <summary>
        /// 播放前一页
        /// </summary>
        public void SwitchLastPage()
        {
            // Ignored outside the Play state. The body handles three cases in order: a finished
            // end-page animation, the tail state, and then component steps or a page change.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // Clears the page animation before any branch runs, so a backward step always
                // leaves no current page animation set.
                PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                // 如果是在结束页的翻页动画，再按退格，需要结束翻页动画并跳转到前一页
                var playModeDlg = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                var pageAniPlayDlg = UIManager.Instance.GetExistDlg<DlgPageAniPlay>();
                // Requires DlgPlayMode to be open and to have a direct child named BtnPlayOverTip,
                // because the result of Find is used without a null check.
                GameObject BtnPlayOverTip = playModeDlg.transform.Find("BtnPlayOverTip").gameObject;
                bool hasMoreActions = true;
                // 结束翻页的翻页特效
                bool needPlayPageEndAni = false;
                // 播放结束页翻页动画，再按退格时直接跳到上一页
                if (pageAniPlayDlg != null && BtnPlayOverTip.activeInHierarchy && pageAniPlayDlg.isEnd)
                {
                    IsTailPage = false;
                    BtnPlayOverTip.SetActive(false);
                    UIManager.Instance.Close(pageAniPlayDlg);
                }
                else
                {
                    // 尾页之间翻页
                    if (IsTailPage)
                    {
                        // Case two: leaving the tail state. hasMoreActions is set to false so no
                        // component step or page change follows, and the end-page animation is
                        // replayed at the bottom of the method.
                        needPlayPageEndAni = true;
                        IsTailPage = false;
                        hasMoreActions = false;
                        // Listeners of SwitchLeaveTailPage are told first, then items on the
                        // current page receive ILeaveTailPageHandler.
                        onSwitchLeaveTailPage.Raise(this, System.EventArgs.Empty);
                        DoLeaveTailPageEvent();
                    }
                    if (pageAniPlayDlg != null && pageAniPlayDlg.isEnd)
                    {
                        // A finished page-animation dialog is closed, and that alone consumes the
                        // step.
                        UIManager.Instance.Close(pageAniPlayDlg);
                    }
                    else
                    {
                        // A black screen that is fading out blocks the step. A black screen in any
                        // other mode is removed at once, and the step continues.
                        if (ScreenEffectControl.Instance.IsBlackBackShow)
                        {
                            if (ScreenEffectControl.Instance.IsScreenEffectDieoutMode) //渐隐中，不切换
                            {
                                hasMoreActions = false;
                            }
                            else //渐隐模式下将黑屏立即取消
                            {
                                PresenterViewController.StopScreenEffectImmediate();
                            }
                        }
                        if (hasMoreActions)
                        {
                            // 上一步动画
                            for (int i = 0; i < _controlComponents.Count; i++)
                            {
                                // The first component that handles the backward step consumes it.
                                // When that component is PlayActionComponent, the page view is
                                // flagged as reverting an action.
                                if (_controlComponents[i].OnSwitchLastPage(FileManager.Instance.CurrentFile.CurrentPageIndex))
                                {
                                    if (_controlComponents[i] is PlayActionComponent)
                                    {
                                        PageViewShowControl.Instance.CurPageActionState = CurNPageStateEnum.PreRevertAction;
                                    }
                                    hasMoreActions = false;
                                    break;
                                }
                            }
                            // 换页
                            if (hasMoreActions && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {
                                int curIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                                int prevIndex = PlaySwitch.Instance.GetPrevShowPage(curIndex, FileManager.Instance.CurrentFile);
                                // The test is on the current index, not the result of
                                // GetPrevShowPage. Example: on index 2, SwitchPage(page, 2,
                                // prevIndex, true) runs with bMoveBack true, so the effect of the
                                // page being left is used. On index 0, OnSwitchBeforeFirstPage is
                                // raised instead.
                                if (curIndex != 0)
                                {
                                    SwitchPage(FileManager.Instance.CurrentFile.CurrentPage, curIndex, prevIndex, true);
                                    PageViewShowControl.Instance.SetNextPageShowMark(prevIndex, true);
                                }
                                else
                                {
                                    onSwitchBeforeFirstPage.Raise(this, System.EventArgs.Empty);
                                }
                            }
                        }
                    }
                }

                // Runs after all state changes, so the end-page animation starts with IsTailPage
                // already false.
                if (needPlayPageEndAni)
                {
                    PageAnimationManager.Instance.PlayEndPageAnimation();
                }

            }
        }

        /// <summary>
        /// 检查往后翻页是否有动画
        /// </summary>
        /// <returns></returns>
        public bool CheckHasActionBeforeSwitchNextPage()
        {
            // Requires an open file. The result is true if any component has pending forward work
            // or the current page is the last one.
            bool hasAction = false;
            // 1.检查组件有无处理后一页动画的
            for (int i = 0; i < _controlComponents.Count; i++)
            {
                if (_controlComponents[i].CheckHasActionBeforeSwitchNextPage(FileManager.Instance.CurrentFile.CurrentPageIndex))
                {
                    hasAction = true;
                    break;
                }
            }

            // 2.检查是否是最后一页
            if (!hasAction)
            {
                // Example: with PageCount 5, index 4 gives true, so moving forward from the last
                // page is treated as having an action because it leads to the tail state.
                if (FileManager.Instance.CurrentFile.CurrentPageIndex == FileManager.Instance.CurrentFile.PageCount - 1)
                {
                    hasAction = true;
                }
            }

            return hasAction;
        }

        /// <summary>
        /// Ignored outside the Play state. When the play-over tip is showing and no page-animation
        /// dialog is open, a forward step ends the show; otherwise it tries component steps, then
        /// the tail or wrap logic, then a page change.
        /// </summary>
        public void SwitchNextPage()
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                var playModeDlg = UIManager.Instance.GetExistDlg<DlgPlayMode>();
                // Requires DlgPlayMode to be open. Find looks only at direct children for
                // BtnPlayOverTip.
                Transform BtnPlayOverTipTransform = playModeDlg.transform.Find("BtnPlayOverTip");
                if (!BtnPlayOverTipTransform.gameObject.activeInHierarchy)
                {
                    // The page animation is cleared only while the play-over tip is hidden, so it
                    // is kept while the show is waiting to end.
                    PageAnimationManager.Instance.SetCurrentPageAnimation(null);
                }
                var pageAniPlayDlg = UIManager.Instance.GetExistDlg<DlgPageAniPlay>();
                if (BtnPlayOverTipTransform != null && BtnPlayOverTipTransform.gameObject.activeInHierarchy && pageAniPlayDlg == null)
                {
                    // The show ends only if the recording prompt's callback reports true: the
                    // state moves to Edit and an exit statistic is recorded. The method returns at
                    // once either way.
                    NormalVideoRecorderUtility.PlayStateStopRecordTip((b) =>
                    {
                        if (b)
                        {
                            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit]);
                        }
                    });
                    return;
                }
                else
                {
                    // 组件中有要过一步动画的就直接放动画
                    bool hasGotoNextPage = true;
                    // Each component in priority order may consume the forward step, for example
                    // by playing its next animation, and the first one that does stops the loop.
                    for (int i = 0; i < _controlComponents.Count; i++)
                    {
                        if (_controlComponents[i].OnSwitchNextPage(FileManager.Instance.CurrentFile.CurrentPageIndex))
                        {
                            hasGotoNextPage = false;
                            break;
                        }
                    }

                    // Computed before the tail checks. The code below treats a result equal to the
                    // current index as reaching the end of the show.
                    int targetIndex = PlaySwitch.Instance.GetNextShowPage(FileManager.Instance.CurrentFile.CurrentPageIndex, FileManager.Instance.CurrentFile);
                    if (hasGotoNextPage)
                    {
                        //找得到尾页且没有播放退出动画
                        bool hasend = false;
                        PageAnimation pageanim = null;
                        // The loop does not break, so hasend is true when any page animation in
                        // the file is not a head animation.
                        for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                        {
                            pageanim = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                            if (!pageanim.isHead)
                            {
                                hasend = true;
                            }
                        }

                        if (hasend)
                        {
                            // At the end of the show with no dialog open: auto-run wraps to index
                            // 0, otherwise the end-page animation plays and the show enters the
                            // tail state without changing page.
                            if (pageAniPlayDlg == null && targetIndex == FileManager.Instance.CurrentFile.CurrentPageIndex)
                            {
                                if (AutoRunController.Instance.IsUseAutoRun)
                                {
                                    hasGotoNextPage = true;
                                    targetIndex = 0;
                                }
                                else
                                {
                                    PageAnimationManager.Instance.PlayEndPageAnimation();
                                    InvokeSwitchTailPage();
                                    DoSwitchTailPageEvent();
                                    hasGotoNextPage = false;
                                }
                            }
                            // A finished page-animation dialog with the play-over tip hidden also
                            // leads to the tail state, or to a wrap to index 0 under auto-run, but
                            // no end animation is started here.
                            if (pageAniPlayDlg != null && pageAniPlayDlg.isEnd && !BtnPlayOverTipTransform.gameObject.activeInHierarchy)
                            {
                                if (AutoRunController.Instance.IsUseAutoRun)
                                {
                                    hasGotoNextPage = true;
                                    targetIndex = 0;
                                }
                                else
                                {
                                    InvokeSwitchTailPage();
                                    DoSwitchTailPageEvent();
                                    hasGotoNextPage = false;
                                }
                            }
                        }
                        else
                        {
                            // With no end-page animations, reaching the end goes straight to the
                            // tail state, or wraps to index 0 under auto-run.
                            if (pageAniPlayDlg == null && targetIndex == FileManager.Instance.CurrentFile.CurrentPageIndex)
                            {
                                if (AutoRunController.Instance.IsUseAutoRun)
                                {
                                    hasGotoNextPage = true;
                                    targetIndex = 0;
                                }
                                else
                                {
                                    InvokeSwitchTailPage();
                                    DoSwitchTailPageEvent();
                                    hasGotoNextPage = false;
                                }
                            }
                        }

                        // Any page-animation dialog is closed once no component consumed the step,
                        // whichever tail branch ran.
                        UIManager.Instance.Close(pageAniPlayDlg);
                    }

                    //渐变过程中不切换页面（点击退出播放）
                    if (ScreenEffectControl.Instance.IsBlackBackShow)
                    {
                        // Same black-screen rule as the backward step: a fade-out blocks the page
                        // change, and any other black screen is removed immediately.
                        if (ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
                        {
                            hasGotoNextPage = false;
                        }
                        else//渐隐模式下将黑屏立即取消
                        {
                            PresenterViewController.StopScreenEffectImmediate();
                        }
                    }

                    if (hasGotoNextPage && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        // When a page-animation dialog was open at the start of this call, the
                        // press only closes it and the page does not change.
                        if (pageAniPlayDlg == null)
                        {
                            SwitchPage(FileManager.Instance.CurrentFile.CurrentPage, FileManager.Instance.CurrentFile.CurrentPageIndex, targetIndex);
                            PageViewShowControl.Instance.SetNextPageShowMark(targetIndex);
                        }
                        else
                        {
                            UIManager.Instance.Close(pageAniPlayDlg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 调用翻到尾页事件
        /// </summary>
        public void InvokeSwitchTailPage()
        {
            // The flag is set before the event is raised, so handlers already see IsTailPage as
            // true.
            IsTailPage = true;
            onSwitchTailPage.Raise(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Shared by both step directions. It records the indices, raises OnSwitchTargetPage,
        /// brackets the change with StartSwitchPage, and either starts a delayed transition that
        /// ends in OnTransitCompleted or switches immediately and calls EndSwitchPage itself.
        /// </summary>
        private void SwitchPage(PageInstance fromPage, int fromPageIndex, int targetIndex, bool bMoveBack = false)
        {
            PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, targetIndex);
            if (targetPage != null)
            {
                // && binds tighter than ||. Example: a single-page show under auto-run has current
                // 0 and target 0, so the switch still proceeds with previous equal to current, and
                // the file is then switched to itself rather than to another page.
                if (fromPageIndex != targetIndex || AutoRunController.Instance.IsUseAutoRun && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    // Stored before anything is started, because the completion handler and
                    // EndSwitchPage read these fields later.
                    previousPlayPageIndex = fromPageIndex;
                    currentPlayPageIndex = targetIndex;

                    OnSwitchTargetPageArgs currentEventArgs = new OnSwitchTargetPageArgs();
                    currentEventArgs.file = FileManager.Instance.CurrentFile;
                    currentEventArgs.curPageIndex = previousPlayPageIndex;
                    currentEventArgs.targetIndex = targetIndex;
                    // curPageIndex carries the page being left. This event is raised only here,
                    // before StartSwitchPage.
                    onSwitchTargetPage.Raise(this, currentEventArgs);

                    StartSwitchPage(previousPlayPageIndex, targetIndex);
                    SceneTrack startTrack = SceneTrackController.Instance.GetSceneTrackByPage(fromPage);
                    SceneTrack endTrack = SceneTrackController.Instance.GetSceneTrackByPage(targetPage);
                    // Going back uses the effect of the page being left, and going forward uses
                    // the effect of the target page.
                    int effectID = bMoveBack ? fromPage.pageData.EffectType : targetPage.pageData.EffectType;
                    // The transition runs only when both pages have a scene track and the chosen
                    // effect type is nonzero. Otherwise the page is switched at
                    // once, and EndSwitchPage is raised here instead of in OnTransitCompleted.
                    if (startTrack != null && endTrack != null && effectID != 0)
                    {
                        // The effect is deferred through ForegroundControl. The lambda captures
                        // fromPage, targetPage and startTrack, so it uses this call's pages even
                        // if it runs later.
                        DependencyInjection.Container.Resolve<ForegroundControl>().OnDelayStartEffect(() =>
                        {
                            int curTrackIndex = fromPage.TrackIndex;
                            List<SceneCustomizedTransition> customizedTransitionInfo = null;
                            // 计算是否自定义切换过渡！
                            int customizedNum = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransitionCount();
                            // A customized transition applies only when the target page's track
                            // follows the source track cyclically. Example: with 4 tracks and a
                            // source track of 3, (3+1)%4 = 0, so the target must be on track 0;
                            // with 2 customized transitions, tranIndex = 4%3 = 1.
                            if (customizedNum > 0 && ((curTrackIndex + 1) % SceneTrackManager.Instance.GetSceneTrackCount()) == targetPage.TrackIndex)
                            {
                                int tranIndex = (curTrackIndex + 1) % (customizedNum + 1);
                                customizedTransitionInfo = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransition(tranIndex);
                            }

                            // A null or empty customized list falls back to the standard effect,
                            // with camera clipping planes taken from the starting track.
                            if (customizedTransitionInfo != null && customizedTransitionInfo.Count > 0)
                            {
                                TransitionPlayControl.Instance.StartCustomizedTransition(fromPage, targetPage, customizedTransitionInfo);
                            }
                            else
                            {
                                TransitionPlayControl.Instance.SetEffectCamClips(startTrack.CamPoint.ClippingPlaneNear, startTrack.CamPoint.ClippingPlaneFar);
                                TransitionPlayControl.Instance.StartEffect(effectID, fromPage, targetPage, bMoveBack);
                            }
                        });
                    }
                    else
                    {
                        if (startTrack == null)
                        {
                            LogHelper.Log(" Uni Output  cls:PlayControl func:SwitchNextPage info: start Track null !! ", LogHelper.LogType.Error);
                        }
                        if (endTrack == null)
                        {
                            LogHelper.Log(" Uni Output  cls:PlayControl func:SwitchNextPage info: endTrack Track null !! ", LogHelper.LogType.Error);
                        }
                        // The auto-run same-page case re-enters the current page through
                        // SwitchCurrentPageToSelf, because switching to the already current index
                        // is not used here.
                        if (FileManager.Instance.CurrentFile.CurrentPageIndex == targetIndex)
                        {
                            FileManager.Instance.SwitchCurrentPageToSelf(FileManager.Instance.CurrentFile);
                        }
                        else
                        {
                            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
                        }
                        // Without a transition, the switch completes synchronously, so components
                        // see OnSwitchPageEnd before this method returns.
                        EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 外部切换轮播页面
        /// </summary>
        /// <param name="targetIndex">Target index.</param>
        public void SwitchPage(int targetIndex)
        {
            // Lets any component intercept a jump to targetIndex through OnSwitchToPage. Unlike
            // the private overload, it raises no OnSwitchTargetPage, does not check for effect
            // type 0, always uses the source page's effect going forward, and does nothing when
            // the target is already current.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                bool needswitch = true;
                for (int i = 0; i < _controlComponents.Count; i++)
                {
                    if (_controlComponents[i].OnSwitchToPage(targetIndex))
                    {
                        needswitch = false;
                        break;
                    }
                }

                if (needswitch && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    PageInstance fromPage = FileManager.Instance.CurrentFile.CurrentPage;
                    int fromPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                    PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, targetIndex);
                    if (targetPage != null)
                    {
                        // Jumping to the page already shown is a no-op, with no Start or End
                        // switch notifications.
                        if (fromPageIndex != targetIndex)
                        {
                            currentPlayPageIndex = targetIndex;
                            previousPlayPageIndex = fromPageIndex;

                            StartSwitchPage(previousPlayPageIndex, targetIndex);
                            SceneTrack startTrackInfo = SceneTrackController.Instance.GetSceneTrackByPage(fromPage);
                            SceneTrack endTrackInfo = SceneTrackController.Instance.GetSceneTrackByPage(targetPage);

                            // Both pages need a scene track for an animated jump. If either is
                            // missing, the code falls through to an immediate switch.
                            if (startTrackInfo != null && endTrackInfo != null)
                            {
                                DependencyInjection.Container.Resolve<ForegroundControl>().OnDelayStartEffect(() =>
                                {
                                    int curTrackIndex = fromPage.TrackIndex;
                                    // 计算是否自定义切换过渡！
                                    List<SceneCustomizedTransition> customizedTransitionInfo = null;
                                    int customizedNum = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransitionCount();
                                    if (customizedNum > 0 && ((curTrackIndex + 1) % SceneTrackManager.Instance.GetSceneTrackCount()) == targetPage.TrackIndex)
                                    {
                                        int tranIndex = (curTrackIndex + 1) % (customizedNum + 1);
                                        customizedTransitionInfo = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransition(tranIndex);
                                    }

                                    if (customizedTransitionInfo != null && customizedTransitionInfo.Count > 0)
                                    {
                                        TransitionPlayControl.Instance.StartCustomizedTransition(fromPage, targetPage, customizedTransitionInfo);
                                    }
                                    else
                                    {
                                        TransitionPlayControl.Instance.SetEffectCamClips(startTrackInfo.CamPoint.ClippingPlaneNear, startTrackInfo.CamPoint.ClippingPlaneFar);
                                        // The effect type always comes from the page being left,
                                        // and bMoveBack is false whatever the direction of the
                                        // jump.
                                        TransitionPlayControl.Instance.StartEffect(fromPage.pageData.EffectType, fromPage, targetPage, false);
                                    }
                                });
                            }
                            else
                            {
                                // 没过渡特效或者两个相机配置相同无需过渡，直接换页面
                                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
                                // Completes a jump without a transition synchronously, matching
                                // the fallback in the private overload.
                                EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches with no transition effect at all. Every component gets OnSwitchPageImmediate
        /// first, even if no switch follows, and CurrentFile must be set because it is dereferenced
        /// without a check.
        /// </summary>
        public bool SwitchPageImmediate(int targetIndex)
        {
            bool bSwitched = false;
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                _controlComponents.ForEach(x => x.OnSwitchPageImmediate(FileManager.Instance.CurrentFile.CurrentPageIndex));

                if (FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    int fromPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                    PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, targetIndex);
                    if (targetPage != null)
                    {
                        if (fromPageIndex != targetIndex)
                        {
                            currentPlayPageIndex = targetIndex;
                            previousPlayPageIndex = fromPageIndex;
                            // Start, the file switch and End run back to back within this call, so
                            // components see both notifications before it returns.
                            StartSwitchPage(previousPlayPageIndex, targetIndex);
                            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
                            bSwitched = true;
                            EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
                        }
                    }
                }
            }

            // True only when the page actually changed. It is false outside Play, with no current
            // page, with an invalid target, or when the target is already current.
            return bSwitched;
        }

        /// <summary>
        /// 转场特效调用完毕时调用
        /// </summary>
        private void OnTransitCompleted(object sender, System.EventArgs e)
        {
            // 真正的换页处理
            if (FileManager.Instance.CurrentFile != null)
            {
                // Matches the auto-run same-page case allowed by the private SwitchPage. Every
                // other completion moves the file to the target recorded before the transition
                // started.
                if (AutoRunController.Instance.IsUseAutoRun && previousPlayPageIndex == currentPlayPageIndex && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    FileManager.Instance.SwitchCurrentPageToSelf(FileManager.Instance.CurrentFile);
                }
                else
                {
                    FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
                }
                //通知Ready to Start Animation
                EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
            }
        }

        /// <summary>
        /// 转场特效开始时调用
        /// </summary>
        private void OnTransitStart(object sender, System.EventArgs e)
        {
            // Stops any action sound when a transition begins, so sound from the outgoing page
            // does not play over the effect.
            ActionModule.Instance.StopSound();
        }

        /// <summary>
        /// 转场过度中会由这个事件调用
        /// </summary>
        private void OnTransitionEffectMid(object sender, System.EventArgs e)
        {
            // In the transitioned paths above, the file's current page changes only in
            // OnTransitCompleted, so this hides the page being left at the midpoint of the effect.
            if (FileManager.Instance.CurrentFile?.CurrentPage != null)
            {
                FileManager.Instance.CurrentFile.CurrentPage.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新时间
        /// </summary>
        private void RefreshTime()
        {
            // Calls ShowCurrentTime on every header/footer item of the current page. It runs at
            // play start and after each page switch raised by FileManager.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage.ListItems != null)
                {
                    for (int i = 0; i < FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count; i++)
                    {
                        var tempItem = FileManager.Instance.CurrentFile.CurrentPage.GetItem(i);
                        if (tempItem != null && tempItem is HeadFoot.ItemHeadFoot)
                        {
                            (tempItem as HeadFoot.ItemHeadFoot).ShowCurrentTime();
                        }
                    }
                }
            }
        }

        #region 监听
        private void OnMouseLeftClick(MouseManager.ResonseInfo eventinfo)
        {
            bool doSwitchPage = true;
            // A click on an object blocks the step when the object's layer is none of UI, PPTItem
            // or Selectable, or when it is PlayerLayer. A click that hits no object advances.
            if (eventinfo.objTarget != null && ((eventinfo.objTarget.layer != LayerId.UI && eventinfo.objTarget.layer != LayerId.PPTItem && eventinfo.objTarget.layer != LayerId.Selectable) || eventinfo.objTarget.layer == LayerId.PlayerLayer))
            {
                doSwitchPage = false;
            }
            //画笔状态下点击不切页
            else if (GestureFX.TouchEffectManager.Instance.GetEnable())
            {
                // While the touch effect is enabled, clicks do not change the page.
                doSwitchPage = false;
            }
            else if (ScreenEffectControl.Instance.IsBlackBackShow)
            {
                // A click on a black screen never advances. It removes the black screen at once
                // unless the screen is fading out.
                doSwitchPage = false;
                if (!ScreenEffectControl.Instance.IsScreenEffectDieoutMode)
                {
                    PresenterViewController.StopScreenEffectImmediate();
                }
            }

            if (doSwitchPage)
            {
                // Clicks use the same path as the next-page key, including component steps and the
                // tail state.
                SwitchNextPage();
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Next_PageOrAnimation]);
            }
        }

        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // Shortcuts are tested in a fixed order and only the first match acts. End-show
                // asks the recording prompt first and leaves play only if the prompt's callback
                // reports true.
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.EndShow, eventinfo))
                {
                    NormalVideoRecorderUtility.PlayStateStopRecordTip((b) =>
                    {
                        if (b)
                        {
                            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                            Dictionary<string, string> paras = new Dictionary<string, string>();
                            paras.Add("operate", "ESC");
                            paras.Add("type", "midway");
                            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit], paras);
                        }
                    });
                    return;
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.NextPage, eventinfo))
                {
                    SwitchNextPage();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Next_PageOrAnimation]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.PrevPage, eventinfo))
                {
                    SwitchLastPage();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Prev_PageOrAnimation]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.TurnToPage, eventinfo))
                {
                    // Returns -2 while digits are still being typed or when the key is ignored, -1
                    // for Enter with no digits, and otherwise a zero-based page index.
                    int pageNum = ShortcutTurnToPage(eventinfo);
                    // pageNum 为-2时不做任何操作
                    if (pageNum == -2) return;

                    if (pageNum == -1)
                    {
                        SwitchNextPage();
                        PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Next_PageOrAnimation]);
                    }
                    else
                    {
                        SwitchPage(pageNum);
                    }
                    // This statistic is recorded for both the -1 and the page-number result.
                    // ShortcutTurnToPage may already have recorded it once during the same call.
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_TurnToPage]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.BrushPointer, eventinfo))
                {
                    PainterManager.Instance.ShowMouseArrow();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.StartNormalBrushPaint, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        PainterManager.Instance.StartPaint(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.StartEarse, eventinfo))
                {
                    PainterManager.Instance.StartErase();
                }
                else if (!eventinfo.isKeyUp && !ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.TurnToPage, eventinfo))
                {
                    if (eventinfo.keys.Count > 0)
                    {
                        pageNumber.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 快捷转页
        /// </summary>
        /// <returns>-1转下页 -2啥操作也不做</returns>
        public int ShortcutTurnToPage(KeyboardManager.ResonseInfo eventinfo)
        {
            // Keeps the typed digits in pageNumber between calls. Only the first key of each event
            // is recorded, and keys that are not digits leave the buffer unchanged.
            int targetPage = -2;
            if (pageNumber.Count == 0)
            {
                if (eventinfo.keys?.Count > 0)
                {
                    // With an empty buffer, Enter means "next page" and returns -1. Any other key
                    // starts the number.
                    if (eventinfo.keys.Contains(KeyCode.Return) || eventinfo.keys.Contains(KeyCode.KeypadEnter))
                    {
                        targetPage = -1;
                        pageNumber.Clear();
                    }
                    else
                    {
                        RecordInputNumber(ref pageNumber, eventinfo.keys[0]);
                    }
                }
            }
            else if (ShortcutKeysManager.Instance.LastFunction == ShortcutKeysManager.ShortcutKeysFunctionName.TurnToPage)
            {
                // Further digits and Enter are handled only while the last shortcut function was
                // TurnToPage. Otherwise the buffer is kept and -2 is returned.
                if (eventinfo != null && eventinfo.keys?.Count > 0)
                {
                    if (eventinfo.keys.Contains(KeyCode.Return) || eventinfo.keys.Contains(KeyCode.KeypadEnter))
                    {
                        targetPage = 0;
                        for (int i = 0; i < pageNumber.Count; i++)
                        {
                            // Each digit is weighted by a power of ten according to its position.
                            // Example: buffer [1, 2] gives 1*10 + 2*1 = 12.
                            targetPage += (int)(pageNumber[i] * Mathf.Pow(10f, pageNumber.Count - i - 1));
                        }
                        // The comparison is lifted to int?, so with no file open it is false and
                        // no upper clamp applies. Example: 12 in a 10-page file becomes 10.
                        if (targetPage > FileManager.Instance.CurrentFile?.PageCount)
                        {
                            targetPage = FileManager.Instance.CurrentFile.PageCount;
                        }

                        // The number is clamped to at least 1, then made zero-based. Example:
                        // typed 0 becomes 1 and returns index 0, and clamped 10 returns index 9.
                        if (targetPage < 1) targetPage = 1;
                        targetPage -= 1;
                        pageNumber.Clear();
                    }
                    else
                    {
                        RecordInputNumber(ref pageNumber, eventinfo.keys[0]);
                    }
                }
                // Recorded on every call that reaches this branch, whether the key was a digit or
                // Enter.
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_TurnToPage]);
            }

            return targetPage;
        }

        private void RecordInputNumber(ref List<int> numbers, KeyCode key)
        {
            // Both top-row and keypad digit keys map to the values 0 to 9. Any other key adds
            // nothing.
            switch (key)
            {
                case KeyCode.Alpha0:
                    numbers.Add(0);
                    break;
                case KeyCode.Alpha1:
                    numbers.Add(1);
                    break;
                case KeyCode.Alpha2:
                    numbers.Add(2);
                    break;
                case KeyCode.Alpha3:
                    numbers.Add(3);
                    break;
                case KeyCode.Alpha4:
                    numbers.Add(4);
                    break;
                case KeyCode.Alpha5:
                    numbers.Add(5);
                    break;
                case KeyCode.Alpha6:
                    numbers.Add(6);
                    break;
                case KeyCode.Alpha7:
                    numbers.Add(7);
                    break;
                case KeyCode.Alpha8:
                    numbers.Add(8);
                    break;
                case KeyCode.Alpha9:
                    numbers.Add(9);
                    break;
                case KeyCode.Keypad0:
                    numbers.Add(0);
                    break;
                case KeyCode.Keypad1:
                    numbers.Add(1);
                    break;
                case KeyCode.Keypad2:
                    numbers.Add(2);
                    break;
                case KeyCode.Keypad3:
                    numbers.Add(3);
                    break;
                case KeyCode.Keypad4:
                    numbers.Add(4);
                    break;
                case KeyCode.Keypad5:
                    numbers.Add(5);
                    break;
                case KeyCode.Keypad6:
                    numbers.Add(6);
                    break;
                case KeyCode.Keypad7:
                    numbers.Add(7);
                    break;
                case KeyCode.Keypad8:
                    numbers.Add(8);
                    break;
                case KeyCode.Keypad9:
                    numbers.Add(9);
                    break;
            }
        }
        #endregion

        public void StartSwitchPage(int fromPageIndex, int toPageIndex)
        {
            // Components are notified before the items on the two pages, so component state is
            // updated first.
            _controlComponents.ForEach(x => x.OnSwitchPageStart(fromPageIndex, toPageIndex));
            DoStartSwitchPageEvent(fromPageIndex, toPageIndex);
        }

        public void EndSwitchPage(int fromPageIndex, int toPageIndex)
        {
            // Every path that finishes a switch calls this with the same indices that were passed
            // to StartSwitchPage.
            _controlComponents.ForEach(x => x.OnSwitchPageEnd(fromPageIndex, toPageIndex));
            DoEndSwitchPageEvent(fromPageIndex, toPageIndex);
        }

        public List<IPlayComponent> GetIPlayComponent()
        {
            // Returns the live list, not a copy, so changes made by a caller alter which
            // components handle later navigation.
            return _controlComponents;
        }

        #region external event
        private void DoEnterItemsEvent()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                EventDataBase eventdata = SylaTec.SinglePool<EventDataBase>.Get();
                // Only items on the current page receive the enter event, with one pooled data
                // object that is released afterwards.
                DoEvent<EventDataBase, IEnterPlayStateHandler>(FileManager.Instance.CurrentFile.CurrentPage, eventdata, PlayStateEvents.enterPlayStateHandler);
                SylaTec.SinglePool<EventDataBase>.Release(eventdata);
            }
        }

        private void DoStartSwitchPageEvent(int fromPageIndex, int toPageIndex)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                SwitchPageData switchPageData = SylaTec.SinglePool<SwitchPageData>.Get();
                switchPageData.switchFromPage = fromPageIndex;
                switchPageData.switchToPage = toPageIndex;
                // The same pooled data object goes to items on the page being left, then to items
                // on the target page. When the two indices are equal, those items receive the
                // event twice.
                DoEvent<SwitchPageData, IStartSwitchPageHandler>(FileManager.Instance.CurrentFile.GetPage(fromPageIndex), switchPageData, PlayStateEvents.startSwitchPageItemHandler);
                DoEvent<SwitchPageData, IStartSwitchPageHandler>(FileManager.Instance.CurrentFile.GetPage(toPageIndex), switchPageData, PlayStateEvents.startSwitchPageItemHandler);
                SylaTec.SinglePool<SwitchPageData>.Release(switchPageData);
            }
        }

        private void DoSwitchTailPageEvent()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                EventDataBase eventdata = SylaTec.SinglePool<EventDataBase>.Get();
                DoEvent<EventDataBase, ISwitchTailPageHandler>(FileManager.Instance.CurrentFile.CurrentPage, eventdata, PlayStateEvents.switchTailPageHandler);
                SylaTec.SinglePool<EventDataBase>.Release(eventdata);

                // In Auto play mode, the top bar is shown on entering the tail state, and
                // DoLeaveTailPageEvent hides it again.
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.Auto)
                {
                    var dlgTopBar = UIManager.Instance.GetExistDlg<PlayerUI.DlgTopBar>();
                    if (dlgTopBar != null)
                    {
                        dlgTopBar.ShowTopBar(true);
                    }
                }
            }
        }

        private void DoLeaveTailPageEvent()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                EventDataBase eventdata = SylaTec.SinglePool<EventDataBase>.Get();
                DoEvent<EventDataBase, ILeaveTailPageHandler>(FileManager.Instance.CurrentFile.CurrentPage, eventdata, PlayStateEvents.leaveTailPageHandler);
                SylaTec.SinglePool<EventDataBase>.Release(eventdata);

                // Mirrors DoSwitchTailPageEvent: items get the leave event first, then the
                // Auto-mode top bar is hidden if it exists.
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.Auto)
                {
                    var dlgTopBar = UIManager.Instance.GetExistDlg<PlayerUI.DlgTopBar>();
                    if (dlgTopBar != null)
                    {
                        dlgTopBar.ShowTopBar(false);
                    }
                }
            }
        }

        private void DoEndSwitchPageEvent(int fromPageIndex, int toPageIndex)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                SwitchPageData switchPageData = SylaTec.SinglePool<SwitchPageData>.Get();
                switchPageData.switchFromPage = fromPageIndex;
                switchPageData.switchToPage = toPageIndex;
                // Same order and same double delivery on equal indices as DoStartSwitchPageEvent,
                // but with the end handler.
                DoEvent<SwitchPageData, IEndSwitchPageHandler>(FileManager.Instance.CurrentFile.GetPage(fromPageIndex), switchPageData, PlayStateEvents.endSwitchPageItemHandler);
                DoEvent<SwitchPageData, IEndSwitchPageHandler>(FileManager.Instance.CurrentFile.GetPage(toPageIndex), switchPageData, PlayStateEvents.endSwitchPageItemHandler);
                SylaTec.SinglePool<SwitchPageData>.Release(switchPageData);
            }
        }

        /// <summary>
        /// A null page is skipped. For each item, Unity's ExecuteEvents calls the functor on
        /// components of the item's root GameObject that implement W.
        /// </summary>
        private void DoEvent<T, W>(PageInstance page, T data, ExecuteEvents.EventFunction<W> functor) where T : EventDataBase where W : IEventInterfaces
        {
            if (page != null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ExecuteEvents.Execute<W>(page.ListItems[i].Root, data, functor);
                }
            }
        }
        #endregion
        #region 播放模式中原事件重载
        /// <summary>
        /// Assigning replaces any previous delegate rather than adding to it.
        /// </summary>
        public System.Action OnReplayPPTEvent
        {
            get { return onReplayPPTEvent; }
            set { onReplayPPTEvent = value; }
        }
        #endregion

        #region 播放模式中原事件重载

        /// <summary>
        /// Event data for OnSwitchTargetPage. curPageIndex is the page being left and targetIndex
        /// is the destination.
        /// </summary>
        public class OnSwitchTargetPageArgs : System.EventArgs
        {
            public FileInstance file;
            public int curPageIndex;
            public int targetIndex;
        }

        /// <summary>
        /// Raised only by InvokeSwitchTailPage, after IsTailPage has been set.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<System.EventHandler> onSwitchTailPage = new ND3DPPTCommon.WeakEvent<System.EventHandler>();

        public event System.EventHandler OnSwitchTailPage
        {
            add { onSwitchTailPage.Add(value); }
            remove { onSwitchTailPage.Remove(value); }
        }

        /// <summary>
        /// Raised in SwitchLastPage when a backward step leaves the tail state, before the
        /// item-level leave event.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<System.EventHandler> onSwitchLeaveTailPage = new ND3DPPTCommon.WeakEvent<System.EventHandler>();

        public event System.EventHandler SwitchLeaveTailPage
        {
            add { onSwitchLeaveTailPage.Add(value); }
            remove { onSwitchLeaveTailPage.Remove(value); }
        }

        /// <summary>
        /// Raised when a backward step on index 0 is not consumed by any component.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<System.EventHandler> onSwitchBeforeFirstPage = new ND3DPPTCommon.WeakEvent<System.EventHandler>();

        public event System.EventHandler OnSwitchBeforeFirstPage
        {
            add { onSwitchBeforeFirstPage.Add(value); }
            remove { onSwitchBeforeFirstPage.Remove(value); }
        }

        /// <summary>
        /// Raised only by the private SwitchPage, before StartSwitchPage notifies components and
        /// items.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<System.EventHandler<OnSwitchTargetPageArgs>> onSwitchTargetPage
                                = new ND3DPPTCommon.WeakEvent<System.EventHandler<OnSwitchTargetPageArgs>>();

        public event System.EventHandler<OnSwitchTargetPageArgs> OnSwitchTargetPage
        {
            add { onSwitchTargetPage.Add(value); }
            remove { onSwitchTargetPage.Remove(value); }
        }

        private System.Action onReplayPPTEvent = null;

        #endregion


        private void Instance_OnPainterStateChanged(object sender, PainterStateChangedEventArgs e)
        {
            // Turning the painter on disables the 3D gizmos and turning it off enables them again.
            EnableGizmo(!e.IsOn);
        }

        #region 播放过程禁止操作3D控件
        /// <summary>
        /// The box-line drawing, dragging and editor selection switches are always set together to
        /// the same value.
        /// </summary>
        private void EnableGizmo(bool enable)
        {
            SelectionManager.Instance.ISDrawBoxLineEnabled = enable;
            OperationManager.Instance.DragEnabled = enable;
            EditorObjectSelection.Instance.SetEnabled(enable);
        }
        #endregion
    }
}
