/*
 * Drives slide-show playback. PlayControl is a singleton that tracks the previous and current
 * played page and forwards navigation to registered IPlayComponent objects. It switches pages
 * through FileManager, running a transition effect when one is set and both pages have scene
 * tracks. Any component may consume a next or previous request, and then no page changes.
 * PlayState is the state-machine state that sets up the screen, the play dialog, touch input and
 * the two default components before calling PlayControl.OnEnter, and undoes this on leaving,
 * ending on page 0.
 */
using GalroRo;
using PriviZo.PPTPage;
using SylaTec;
using System.Collections.Generic;
using Autofac;
using PriviZo.PPTSceneModule;
using ND3DPPTCommon;
using System;
using System.Linq;
using UIManager = ValsaRo.BaseUIManager;

/// <summary>
/// 播放状态控件管理
/// </summary>
namespace ValsaRo
{
    #region 公共接口定义

    /// <summary>
    /// 播放状态下使用控件的父类
    /// </summary>
    internal class PlayControl
    {
        private static PlayControl _instance;
        private static readonly object locker = new object();
        public static PlayControl Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PlayControl();
                        }
                    }
                }
                return _instance;
            }

        }

        /// <summary>
        /// Both indices are -1 until the first switch. SwitchPage sets them before the transition
        /// starts, so during an effect currentPlayPageIndex already holds the target page.
        /// </summary>
        private int previousPlayPageIndex = -1;
        private int currentPlayPageIndex = -1;

        /// <summary>
        /// Raised by SwitchNextPage when there is no further page to show.
        /// </summary>
        public System.Action onPlayOver;

        /// <summary>
        /// Receives every playback event, in registration order. PlayState registers the transition
        /// and action components and clears the list when leaving.
        /// </summary>
        List<IPlayComponent> _controlComponents = new List<IPlayComponent>();
        private PlayControl() { }

        /// <summary>
        /// Expects the components to be registered already. PlayState adds them before calling
        /// this, and each one receives OnEnterPlayState with the page that playback starts on.
        /// </summary>
        public void OnEnter()
        {
            currentPlayPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
            TransitionPlayControl.Instance.OnTransitCompleted += OnTransitEfctCompleted;
            FileManager.Instance.OnSwitchPageStart += OnSwithPageStart;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;

            RefreshTime();
            _controlComponents.ForEach(
            x => x.OnEnterPlayState(currentPlayPageIndex)
            );
        }

        /// <summary>
        /// Removes the same three handlers that OnEnter added. If a component throws, the error is
        /// logged and components after it in the list do not get OnExitPlayState.
        /// </summary>
        public void OnExit()
        {
            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitEfctCompleted;
            FileManager.Instance.OnSwitchPageStart -= OnSwithPageStart;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            try
            {
                _controlComponents.ForEach(
                x => x.OnExitPlayState(previousPlayPageIndex, currentPlayPageIndex)
                );
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "");
            }
        }

        /// <summary>
        /// Null is ignored, but duplicates are not checked, so a component registered twice
        /// receives each event twice.
        /// </summary>
        public void RegisterComponent(IPlayComponent componnet)
        {
            if (componnet != null)
            {
                _controlComponents.Add(componnet);
            }
        }

        public void UnregisterComponent(IPlayComponent componnet)
        {
            if (_controlComponents.Contains(componnet))
            {
                _controlComponents.Remove(componnet);
            }
        }

        public void ClearComponent()
        {
            _controlComponents.Clear();
        }

        /// <summary>
        /// A component that returns true takes the request, and the remaining components are not
        /// asked. The page changes only when no component takes it and the current page is past
        /// index 0; the target is whatever GetPrevShowPage picks.
        /// </summary>
        public void SwitchLastPage()
        {
            bool res = true;

            for (int i = 0; i < _controlComponents.Count; i++)
            {
                if (_controlComponents[i].OnSwitchLastPage(currentPlayPageIndex))
                {
                    res = false;
                    break;
                }
            }
            if (res && currentPlayPageIndex > 0)
            {
                PageInstance resPage = FileManager.Instance.CurrentFile.CurrentPage;
                int nowIndex = currentPlayPageIndex;
                int toIndex = PlaySwitch.Instance.GetPrevShowPage(nowIndex, FileManager.Instance.CurrentFile);
                // Going back uses the source page's switch time and, inside SwitchPage, the source
                // page's effect type.
                SwitchPage(resPage, nowIndex, toIndex, true, resPage.pageData.SwitchTime);
            }
        }

        /// <summary>
        /// Uses the same consumption rule as SwitchLastPage. When no component takes the request
        /// and GetNextShowPage returns the current index, the end has been reached, so onPlayOver
        /// fires instead of a switch.
        /// </summary>
        public void SwitchNextPage()
        {
            bool res = true;
            for (int i = 0; i < _controlComponents.Count; i++)
            {
                if (_controlComponents[i].OnSwitchNextPage(currentPlayPageIndex))
                {
                    res = false;
                    break;
                }
            }
            if (res)
            {
                // Reads FileManager's current index, not currentPlayPageIndex. The two differ
                // while a transition is running, because FileManager only switches once the effect
                // completes.
                int toIndex = PlaySwitch.Instance.GetNextShowPage(FileManager.Instance.CurrentFile.CurrentPageIndex, FileManager.Instance.CurrentFile);
                if (toIndex == FileManager.Instance.CurrentFile.CurrentPageIndex)
                {
                    //播放结束
                    onPlayOver?.Invoke();
                }
                else
                {
                    PageInstance resPage = FileManager.Instance.CurrentFile.CurrentPage;
                    SwitchPage(resPage, currentPlayPageIndex, toIndex, false, resPage.pageData.SwitchTime);
                }
            }
        }

        /// <summary>
        /// Does nothing when the target page is missing or equals the source. Otherwise components
        /// get OnSwitchPageStart, and the switch either runs through an effect and is finished
        /// later by OnTransitEfctCompleted, or happens at once. Example: moving from 3 to 4 where
        /// page 4 has EffectType 0 sets previous to 3 and current to 4, calls StartSwitchPage(3,4),
        /// switches FileManager to 4 and calls EndSwitchPage(3,4) straight away.
        /// </summary>
        private void SwitchPage(PageInstance resPage, int currentPageIndex, int targetIndex, bool bMoveBack = false, float time = 1f)
        {
            //先做一些各个控件的开始切换
            PageInstance targetPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, targetIndex);

            if (targetPage != null)
            {
                if (currentPageIndex != targetIndex)
                {
                    previousPlayPageIndex = currentPageIndex;
                    currentPlayPageIndex = targetIndex;

                    StartSwitchPage(previousPlayPageIndex, targetIndex);

                    //开始播放场景切换效果
                    SceneTrack startTrack = SceneTrackController.Instance.GetSceneTrackByPage(resPage);
                    SceneTrack endTrack = SceneTrackController.Instance.GetSceneTrackByPage(targetPage);

                    // Going back plays the effect of the page being left. Going forward plays the
                    // effect of the page being entered.
                    int effectType;
                    if (bMoveBack)
                    {
                        effectType = resPage.pageData.EffectType;
                    }
                    else
                    {
                        effectType = targetPage.pageData.EffectType;
                    }
                    // EffectType 0 means no effect. Either that or a missing track sends the
                    // switch down the immediate path below.
                    if ((startTrack != null) && (endTrack != null) && effectType != 0)
                    {
                        CustomTransitionManager _trasitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
                        if (_trasitionManager != null)
                        {
                            // The clip planes come from the starting track's camera point, so the
                            // effect camera matches the view being left.
                            _trasitionManager.SetEffectCamClips(startTrack.CamPoint.ClippingPlaneNear, startTrack.CamPoint.ClippingPlaneFar);
                            _trasitionManager.DelayStartEffect(effectType, resPage, targetPage, bMoveBack, time);
                        }
                    }
                    else
                    {
                        if (startTrack == null)
                        {
                            LogHelper.Log("## Uni Output ## cls:PlayControl func:SwitchPage info: start Track null !! ", LogHelper.LogType.Warning);
                        }
                        if (endTrack == null)
                        {
                            LogHelper.Log("## Uni Output ## cls:PlayControl func:SwitchPage info: endTrack Track null !! ", LogHelper.LogType.Warning);
                        }

                        // On the immediate path, FileManager moves to the new page now, and
                        // EndSwitchPage runs here instead of from OnTransitEfctCompleted.
                        FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
                        //结束继续播放动画
                        EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 开始卷动之前进行
        /// </summary>
        void StartSwitchPage(int fromPageIndex, int toPageIndex)
        {
            _controlComponents.ForEach(
                x => x.OnSwitchPageStart(fromPageIndex, toPageIndex)
                );
        }

        /// <summary>
        /// 卷动结束之后进行，只调用一次
        /// </summary>
        void EndSwitchPage(int fromPageIndex, int toPageIndex)
        {
            _controlComponents.ForEach(
                x => x.OnSwitchPageEnd(fromPageIndex, toPageIndex)
                );
        }

        /// <summary>
        /// Handles FileManager's page-switch event. The header and footer clocks are refreshed on
        /// every change.
        /// </summary>
        void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            _controlComponents.ForEach(
                x => x.OnCurrentPageChange(e.LastIndex, e.CurrentIndex)
                );
            RefreshTime();
        }

        void OnSwithPageStart(object sender, GalroRo.PageSwitchEventArgs e)
        {
        }

        /// <summary>
        /// Completes an effect-driven switch started in SwitchPage. It moves FileManager to the
        /// target page, then tells the components that the switch has ended.
        /// </summary>
        void OnTransitEfctCompleted(object scender, EventArgs arg)
        {
            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, currentPlayPageIndex);
            EndSwitchPage(previousPlayPageIndex, currentPlayPageIndex);
        }

        /// <summary>
        /// 刷新时间
        /// </summary>
        private void RefreshTime()
        {
            // Walks the current page's items and has each header or footer item show the current
            // time. A missing file, page or item list skips the refresh.
            if (FileManager.Instance.CurrentFile != null)
            {
                if (FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (FileManager.Instance.CurrentFile.CurrentPage.ListItems != null)
                    {
                        for (int index = 0; index < FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count; index++)
                        {
                            var baseItem = FileManager.Instance.CurrentFile.CurrentPage.GetItem(index);
                            if (baseItem != null)
                            {
                                if (baseItem is HeadFoot.ItemHeadFoot)
                                {
                                    (baseItem as HeadFoot.ItemHeadFoot).ShowCurrentTime();
                                }
                            }
                        }
                    }
                }
            }
        }

    }
    #endregion

    /// <summary>
    /// PPT播放状态下的状态类
    /// </summary>
    public class PlayState : FSMState
    {
        /// <summary>
        /// Created on entering and destroyed on leaving, so this touch input only exists during
        /// playback.
        /// </summary>
        private UnityEngine.GameObject _easyTouchObj = null;

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            //set orientation left
            UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.LandscapeLeft;
            // Playback forces landscape. On Android it also hides the status bar and switches to
            // full screen.
            if (PlatformUtility.IsAndroid)
            {
                AndroidStatusBar.statusBarState = AndroidStatusBar.States.Hidden;
                UnityEngine.Screen.fullScreen = true;
            }
            //打开播放UI
            UIManager.Instance.Open<DlgPlayState>();
            // A fresh EasyTouch object is created each time playback starts. The reference is kept
            // so DoBeforeLeaving can destroy it.
            _easyTouchObj = new UnityEngine.GameObject("EasyTouch", typeof(HedgehogTeam.EasyTouch.EasyTouch));
            _easyTouchObj.GetComponent<HedgehogTeam.EasyTouch.EasyTouch>().alwaysSendSwipe = true;

            // Turns off selection box lines, dragging and object selection while playing.
            // DoBeforeLeaving turns them back on.
            EnableGizmo(false);
            PageTextureManager.Instance.ClearCache();
            AssetUnloadHelper.UnloadUnusedAssets();

            // Registration has to happen before PlayControl.OnEnter so these components receive
            // OnEnterPlayState.
            PlayControl.Instance.RegisterComponent(new PlayTransitionComponent());
            PlayControl.Instance.RegisterComponent(new PlayActionComponent());
            //通知播放控制状态进行一些必要的初始化工作
            PlayControl.Instance.OnEnter();
        }

        /// <summary>
        /// OnExit runs before ClearComponent so the components still get OnExitPlayState.
        /// Afterwards the page scale is reset to 1 and the document goes back to page 0.
        /// </summary>
        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();

            UIManager.Instance.Close<DlgPlayState>();

            if (_easyTouchObj != null)
            {
                UnityEngine.Object.Destroy(_easyTouchObj);
                _easyTouchObj = null;
            }

            EnableGizmo(true);
            //通知播放控制状态退出
            PlayControl.Instance.OnExit();
            //清除播放控制的控件
            PlayControl.Instance.ClearComponent();
            PageScaleController.Instance.SetPageScale(1f);

            FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, 0);
        }

        private void EnableGizmo(bool enable)
        {
            BasicOperation.SelectionManager.Instance.ISDrawBoxLineEnabled = enable;
            BasicOperation.OperationManager.Instance.DragEnabled = enable;
            BasicOperation.EditorObjectSelection.Instance.SetEnabled(enable);
        }
    }
}
