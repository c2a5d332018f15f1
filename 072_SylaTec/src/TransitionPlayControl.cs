/*
 * Coordinates page-to-page transitions in a Unity scene from three parts: an "out" action on the
 * leaving page, a screen effect started through CustomTransitionManager, and an "in" action on the
 * arriving page. A separate Timeline path with page fades runs through StartCustomizedTransition.
 * StartEffect stores a TransitionInfo and either starts the effect at once or waits for the out
 * action's start event, which schedules the effect after a short delay. The effect's mid or
 * completed event then launches the in action. Two flags, one for the effect and one for the in
 * action, must both be true before StopEffect restores page transforms and OnTransitCompleted is
 * raised. Init must run first to hook the component, action, timeline, state and file events;
 * Release stops any transition and removes those hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Playables;

using Autofac;
using PriviZo;
using PriviZo.Snapshot;
using PriviZo.PPTPage;

using ND3DPPTCommon;
using GalroRo;

using PriviZo.TransitionEffect;

namespace SylaTec
{
    /// <summary>
    /// Process-wide singleton. All transition state lives in single instance fields, so only one
    /// regular transition and one Timeline transition are tracked at a time.
    /// </summary>
    public class TransitionPlayControl
    {
        /// <summary>
        /// Created lazily on first access. The second null check inside the lock stops two threads
        /// that both saw null from each creating an instance.
        /// </summary>
        private static TransitionPlayControl instance = null;
        public static TransitionPlayControl Instance
        {

            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TransitionPlayControl();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Lock object used only by the Instance getter.
        /// </summary>
        private static object locker = new object();

        #region 转场事件，特效播放事件
        /// <summary>
        /// Each public event keeps its handlers in the matching WeakEvent field below. The class
        /// fires them through that field's Raise, always with this object as sender and
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler OnTransitStart
        {
            add { weakOnTransitStart.Add(value); }
            remove { weakOnTransitStart.Remove(value); }
        }

        /// <summary>
        /// Raised when both the effect and the in action are done, after StopEffect has already
        /// cleared the transition state. It is also raised when a Timeline transition ends or has
        /// nothing to play.
        /// </summary>
        public event EventHandler OnTransitCompleted
        {
            add { weakOnTransitCompleted.Add(value); }
            remove { weakOnTransitCompleted.Remove(value); }
        }

        public event EventHandler OnTransEffectPathStart
        {
            add { onTransEffectPathStart.Add(value); }
            remove { onTransEffectPathStart.Remove(value); }
        }

        /// <summary>
        /// Raised both by the screen effect's midpoint and by the Timeline mid event.
        /// </summary>
        public event EventHandler OnTransitEffectMid
        {
            add { onTransitEffectMid.Add(value); }
            remove { onTransitEffectMid.Remove(value); }
        }

        public event EventHandler OnTransitEffectCompleted
        {
            add { onTransitEffectCompleted.Add(value); }
            remove { onTransitEffectCompleted.Remove(value); }
        }

        public event EventHandler OnTransitEffectStart
        {
            add { onTransitEffectStart.Add(value); }
            remove { onTransitEffectStart.Remove(value); }
        }

        public event EventHandler OnTransitEffectEnd
        {
            add { onTransitEffectEnd.Add(value); }
            remove { onTransitEffectEnd.Remove(value); }
        }

        public event EventHandler OnTransitEffectExit
        {
            add { onTransitEffectExit.Add(value); }
            remove { onTransitEffectExit.Remove(value); }
        }

        public event EventHandler OnTransitEffectAdd
        {
            add { onTransitEffectAdd.Add(value); }
            remove { onTransitEffectAdd.Remove(value); }
        }
        #endregion

        #region 转场动作队列相关
        /// <summary>
        /// Non-null from a successful StartEffect until StopEffect. Every listener checks it, so
        /// events arriving after a stop leave the pages alone.
        /// </summary>
        private TransitionInfo currentTransitionInfo = null;
        /// <summary>
        /// 播放过渡效果动作时，记录页面节点的位置、旋转和缩放
        /// </summary>
        private Dictionary<Transform, List<Vector3>> dicTransitPageParentRecord = new Dictionary<Transform, List<Vector3>>();
        #endregion
        #region 转场动画
        /// <summary>
        /// Coroutine tasks kept so StopEffect can stop them: one delays the effect after the out
        /// action starts, the other runs the in action.
        /// </summary>
        private Task taskInvokeEffectAnimation = null;
        private Task taskInvokeContentAnimation = null;
        /// <summary>
        /// The two completion flags. Whichever handler sets the second one to true calls StopEffect
        /// and raises OnTransitCompleted.
        /// </summary>
        private bool isEffectAnimationCompleted = false;
        private bool isContentInAnimationCompleted = false;
        /// <summary>
        /// Set when the effect reports its midpoint. While it is false, the effect-completed
        /// handler starts the in action instead, so the in action is not launched from both
        /// handlers.
        /// </summary>
        private bool isPlayEffectMidEvent = false;
        /// <summary>
        /// True after the in-action coroutine snapped the main camera to the arriving page's track.
        /// StopEffect then snaps the camera again, this time to the file's current page.
        /// </summary>
        private bool isSetCameraPosition = false;
        #endregion

        #region 自定义Timeline转场
        /// <summary>
        /// Stored by StartCustomizedTransition so OntimelinePageFadeOut can find the arriving page.
        /// </summary>
        private CustomizedTransitionInfo currentCustomizedTransitionInfo = null;
        /// <summary>
        /// FadeAction components added at runtime to a page root. Each is completed and destroyed
        /// either by its own OnFadeComplete handler or by StopEffect.
        /// </summary>
        private FadeAction fadeOutAction = null;
        private FadeAction fadeInAction = null;
        #endregion

        #region 事件广播
        private WeakEvent<EventHandler> weakOnTransitStart = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> weakOnTransitCompleted = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransEffectPathStart = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectMid = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectCompleted = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectStart = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectEnd = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectExit = new WeakEvent<EventHandler>();
        private WeakEvent<EventHandler> onTransitEffectAdd = new WeakEvent<EventHandler>();

        #endregion

        /// <summary>
        /// Private so the only instance comes from the Instance property.
        /// </summary>
        private TransitionPlayControl()
        {
        }

        #region 初始化

        /// <summary>
        /// Clears stored transition info and initialises both resolved managers before subscribing.
        /// Release removes exactly these subscriptions, so the two lists must be changed together.
        /// </summary>
        public void Init()
        {
            currentTransitionInfo = null;
            currentCustomizedTransitionInfo = null;
            DependencyInjection.Container.Resolve<CustomTransitionManager>().Init();
            DependencyInjection.Container.Resolve<SmoothEffectManager>().Init();

            TransitionEffectComponent teComponent = TransitionEffectComponent.Instance;
            teComponent.OnTransEffectPathStartListener += OnTransEffectPathStartListener;
            teComponent.OnTransitEfctCompletedListener += OnTransitEfctCompletedListener;
            teComponent.OnTransEffectMidListener += OnTransEffectMidListener;
            teComponent.OnTransitEffectStartListener += OnTransitEffectStartListener;
            teComponent.OnTransitEffectEndListener += OnTransitEffectEndListener;
            teComponent.OnTransitExitListener += OnTransitExitListener;
            teComponent.OnTransEffectAddCompListener += OnTransEffectAddListener;

            TransitionActionManager.Instance.OnTransitionActionOutStart += Instance_OnTransitionActionOutStart;
            TransitionActionManager.Instance.OnTransitionActionOutCompleted += Instance_OnTransitionActionOutCompleted;
            TransitionActionManager.Instance.OnTransitionActionInStart += Instance_OnTransitionActionInStart;
            TransitionActionManager.Instance.OnTransitionActionInCompleted += Instance_OnTransitionActionInCompleted;

            TimelineTransitionControl.Instance.timelineTransitionStart += OnTimelineTransitionStartListener;
            TimelineTransitionControl.Instance.timelineTransitionMid += OnTimelineTransitionMidListener;
            TimelineTransitionControl.Instance.timelineTransitionEnd += OnTimelineTransitionEndListener;
            TimelineTransitionControl.Instance.timelinePageFadeOut += OntimelinePageFadeOut;
            TimelineTransitionControl.Instance.timelineTransitionSwitchPageEnd += OnTimelineTransitionSwitchPageEndListener;

            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            FileManager.Instance.OnFileSwitchStart += Instance_OnFileSwitchStart;
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;

            // Assigned through the FadeAction type, so it applies to every FadeAction added later
            // by the fade handlers.
            string fadeActePathInStreamingAssets = string.Format("{0}/{1}", Application.streamingAssetsPath, 
                "ThirdPlugins/ActionComponent/3dppt_action.ab");
            FadeAction.AssetBundleAssetsPath = fadeActePathInStreamingAssets;
        }
        #endregion

        #region 特效
        /// <summary>
        /// Stops any running transition first, so tasks, fades, the effect and recorded page
        /// transforms are cleaned up. Only then does it mirror Init by releasing the managers and
        /// removing every subscription.
        /// </summary>
        public void Release()
        {
            StopEffect();

            currentTransitionInfo = null;
            taskInvokeEffectAnimation = null;
            taskInvokeContentAnimation = null;

            DependencyInjection.Container.Resolve<CustomTransitionManager>().Release();
            DependencyInjection.Container.Resolve<SmoothEffectManager>().Release();

            TransitionEffectComponent teComponent = TransitionEffectComponent.Instance;
            teComponent.OnTransEffectPathStartListener -= OnTransEffectPathStartListener;
            teComponent.OnTransitEfctCompletedListener -= OnTransitEfctCompletedListener;
            teComponent.OnTransEffectMidListener -= OnTransEffectMidListener;
            teComponent.OnTransitEffectStartListener -= OnTransitEffectStartListener;
            teComponent.OnTransitEffectEndListener -= OnTransitEffectEndListener;
            teComponent.OnTransitExitListener -= OnTransitExitListener;
            teComponent.OnTransEffectAddCompListener -= OnTransEffectAddListener;

            TransitionActionManager.Instance.OnTransitionActionOutStart -= Instance_OnTransitionActionOutStart;
            TransitionActionManager.Instance.OnTransitionActionOutCompleted -= Instance_OnTransitionActionOutCompleted;
            TransitionActionManager.Instance.OnTransitionActionInStart -= Instance_OnTransitionActionInStart;
            TransitionActionManager.Instance.OnTransitionActionInCompleted -= Instance_OnTransitionActionInCompleted;

            currentCustomizedTransitionInfo = null;
            TimelineTransitionControl.Instance.timelineTransitionStart -= OnTimelineTransitionStartListener;
            TimelineTransitionControl.Instance.timelineTransitionMid -= OnTimelineTransitionMidListener;
            TimelineTransitionControl.Instance.timelineTransitionEnd -= OnTimelineTransitionEndListener;
            TimelineTransitionControl.Instance.timelinePageFadeOut -= OntimelinePageFadeOut;
            TimelineTransitionControl.Instance.timelineTransitionSwitchPageEnd -= OnTimelineTransitionSwitchPageEndListener;

            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            FileManager.Instance.OnFileSwitchStart -= Instance_OnFileSwitchStart;
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
        }

        /// <summary>
        /// True when either the screen effect or a content action is playing; the Timeline path and
        /// fades are not checked. The first check always runs because isPlaying starts false; the
        /// action manager is asked only when the effect reports false.
        /// </summary>
        public bool CheckIsPlaying()
        {
            bool isPlaying = false;
            if (!isPlaying)
            {
                isPlaying = TransitionEffectComponent.Instance.IsPlaying();
            }

            if (!isPlaying)
            {
                isPlaying = TransitionActionManager.Instance.IsPlaying();
            }

            return isPlaying;
        }

        public void Exit()
        {
            TransitionEffectComponent.Instance.Exit();
        }

        /// <summary>
        /// This and the next two getters return null when the manager cannot be resolved.
        /// </summary>
        public List<string> GetThemeEffectTypes()
        {
            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if(customTransitionManager != null)
            {
                return customTransitionManager.ThemeEffectTypes;
            }
            return null;
        }

        public TransitionData GetCurrDefaultTransition()
        {
            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if (customTransitionManager != null)
            {
                return customTransitionManager.CurrDefaultTransition;
            }
            return null;
        }

        public List<TransitionData> GetCurrTransitionDatas()
        {
            List<TransitionData> results = null;
            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if (customTransitionManager != null)
            {
                results = customTransitionManager.CurrTransitionDatas;
            }
            return results;
        }

        /// <summary>
        /// 获取过渡前的相机
        /// </summary>
        /// <returns></returns>
        public Camera GetTransitionEffectCamCompl00()
        {
            return TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00;
        }

        public Camera GetTransitionEffectCamCompl01()
        {
            return TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01;
        }

        /// <summary>
        /// A bitwise AND only clears bits. For example, a mask of 0b1111 combined with 0b0101 gives
        /// 0b0101, and later calls can only narrow it further, never bring back a layer.
        /// </summary>
        public void SetEffectCamCompl00CullingMask(int mask)
        {
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00.cullingMask &= mask;
        }

        public void SetEffectCamCompl01CullingMask(int mask)
        {
            TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01.cullingMask &= mask;
        }

        /// <summary>
        /// Same AND rule as above, applied to the main camera mask held by the effect component.
        /// </summary>
        public void SetMainCamCullingMask(int mask)
        {
            TransitionEffectComponent.Instance.MainCamCullingMask &= mask;
        }

        /// <summary>
        /// Unlike the camera setters, this one replaces the manager's filter mask outright.
        /// </summary>
        public void SetFilterCullingMask(int cullingMask)
        {
            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if (customTransitionManager != null)
            {
                customTransitionManager.FilterCullingMask = cullingMask;
            }
        }

        /// <summary>
        /// 效果放置在摄影机前面／后面的替代方案
        /// </summary>
        /// <param name="nearClip"></param>
        /// <param name="farClip"></param>
        public void SetEffectCamClips(float nearClip, float farClip)
        {
            // Forwarded unchanged; nothing happens when the manager cannot be resolved.
            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if (customTransitionManager != null)
            {
                customTransitionManager.SetEffectCamClips(nearClip, farClip);
            }
        }

        /// <summary>
        /// Returns without touching the current state when a page is null, the manager is missing,
        /// or no TransitionData exists for effectID. Otherwise any previous TransitionInfo is
        /// overwritten.
        /// </summary>
        public void StartEffect(int effectID, PageInstance fromPage, PageInstance toPage, bool bMoveBack = false)
        {
            if(fromPage == null || toPage == null)
            {
                return;
            }

            CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            if (customTransitionManager == null)
            {
                return;
            }

            TransitionData transitonData = customTransitionManager.GetTransitionData(effectID);
            if (transitonData == null)
            {
                return;
            }

            // The flags are reset per run. Values left true by an earlier transition would
            // otherwise let the first completion check end this one immediately.
            isEffectAnimationCompleted = false;
            isContentInAnimationCompleted = false;
            isPlayEffectMidEvent = false;
            isSetCameraPosition = false;

            currentTransitionInfo = new TransitionInfo()
            {
                effectID = effectID,
                fromPage = fromPage,
                toPage = toPage,
                bMoveBack = bMoveBack,
                file = FileManager.Instance.CurrentFile,
            };

            // Means "start the effect now". It stays true unless an out action actually starts.
            bool bEffectDone = true;
            // All four resource paths are copied so the in-action coroutine can pick one by
            // direction later without the TransitionData.
            currentTransitionInfo.contentAnimationOutForward = transitonData.ContentAnimationOutForward;
            currentTransitionInfo.contentAnimationInForward = transitonData.ContentAnimationInForward;
            currentTransitionInfo.contentAnimationOutReverse = transitonData.ContentAnimationOutReverse;
            currentTransitionInfo.contentAnimationInReverse = transitonData.ContentAnimationInReverse;

            //先播放自定义的元素转场动画
            if (fromPage.ListItems.Count > 0 && currentTransitionInfo != null)
            {
                // bMoveBack selects the reverse resource and false selects the forward one. An
                // empty choice skips the out action entirely.
                string contentAnimationOutResPath = string.Empty;
                if (bMoveBack)
                {
                    contentAnimationOutResPath = transitonData.ContentAnimationOutReverse;
                }
                else
                {
                    contentAnimationOutResPath = transitonData.ContentAnimationOutForward;
                }

                if (!string.IsNullOrEmpty(contentAnimationOutResPath))
                {
                    string animationResPath = Path.Combine(Application.streamingAssetsPath, contentAnimationOutResPath);
                    GameObject goAction = null;

                    // The action targets the root's first child. With no root or no children, the
                    // effect starts directly.
                    if (fromPage.Root != null && fromPage.Root.transform.childCount > 0)
                    {
                        //动画作用在子节点上
                        goAction = fromPage.Root.transform.GetChild(0).gameObject;
                    }

                    if (goAction != null)
                    {
                        // When PlayAction reports a start, the effect is not started here.
                        // Instance_OnTransitionActionOutStart raises OnTransitStart and schedules
                        // the effect instead.
                        bool startAction = TransitionActionManager.Instance.PlayAction(contentAnimationOutResPath, goAction, true);
                        bEffectDone = (!startAction);
                    }
                }
            }

            //特效播放
            if (bEffectDone)
            {
                // Direct path: the start event is raised before the manager starts the effect with
                // the stored pages and direction.
                weakOnTransitStart.Raise(this, EventArgs.Empty);
                customTransitionManager.StartEffect(effectID, fromPage, toPage, bMoveBack, 1f);
            }
        }

        #region 自定义Timeline转场
        /// <summary>
        /// Ignored while a Timeline transition plays. OnTransitStart is raised even for a null or
        /// empty list; in that case OnTransitCompleted follows at once, so subscribers still see a
        /// start and a completion.
        /// </summary>
        public void StartCustomizedTransition(PageInstance fromPage, PageInstance toPage, List<SceneCustomizedTransition> sceneCustomizedTransitions)
        {
            if (TimelineTransitionControl.Instance.IsPlaying) return;

            weakOnTransitStart.Raise(this, EventArgs.Empty);
            bool startCustomizedTransition = false;

            if (sceneCustomizedTransitions != null && sceneCustomizedTransitions.Count > 0)
            {
                // Created only when there is something to play, so OntimelinePageFadeOut does
                // nothing on the empty path.
                currentCustomizedTransitionInfo = new CustomizedTransitionInfo()
                {
                    fromPage = fromPage,
                    toPage = toPage,
                    customizedTransitions = sceneCustomizedTransitions
                };

                //转场前等待5帧让页面加载完成
                Task.CreateTask(FadeInAfter5Seconds(fromPage), true);

                // Timeline playback starts in this same frame, while the fade-in on fromPage,
                // scheduled just above, begins five frames later.
                TimelineTransitionManager.Instance.StartEffect(sceneCustomizedTransitions);

                startCustomizedTransition = true;
            }

            if (!startCustomizedTransition)
            {
                // 无转场效果
                weakOnTransitCompleted.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Yields null five times, which waits five frames. Then, if the page has a root and items,
        /// it activates the root and adds a FadeAction played with flag false over 0.5 seconds. The
        /// component is later removed by FadeInAction_OnFadeComplete or by StopEffect.
        /// </summary>
        IEnumerator FadeInAfter5Seconds(PageInstance targetPage)
        {
            for (int i = 0; i < 5; i++)
            {
                yield return null;
            }

            if(targetPage != null && targetPage.Root != null && targetPage.ListItems != null && targetPage.ListItems.Count > 0)
            {
                targetPage.Root.SetActive(true);
                fadeInAction = targetPage.Root.AddComponent<FadeAction>();
                fadeInAction.OnFadeComplete += FadeInAction_OnFadeComplete;
                fadeInAction.PlayFadeEffect(false, 0.5f);
            }


        }

        /// <summary>
        /// Unsubscribes before Complete and DestroyImmediate, then clears the field. A later call
        /// finds null and does nothing, and StopEffect will not try to destroy the component again.
        /// </summary>
        private void FadeOutAction_OnFadeComplete(object sender, EventArgs e)
        {
            if (fadeOutAction != null)
            {
                fadeOutAction.OnFadeComplete -= FadeOutAction_OnFadeComplete;
                fadeOutAction.Complete();
                UnityEngine.Object.DestroyImmediate(fadeOutAction);
                fadeOutAction = null;
            }
        }

        /// <summary>
        /// Same clean-up as for the fade-out, applied to the fade-in component.
        /// </summary>
        private void FadeInAction_OnFadeComplete(object sender, EventArgs e)
        {
            if (fadeInAction != null)
            {
                fadeInAction.OnFadeComplete -= FadeInAction_OnFadeComplete;
                fadeInAction.Complete();
                UnityEngine.Object.DestroyImmediate(fadeInAction);
                fadeInAction = null;
            }
        }

        private void PlayCustomnizedTransition(SceneCustomizedTransition customizedTransition)
        {
        }
        #endregion

        /// <summary>
        /// Clean-up shared by Release, the state, page and file switch handlers, and every
        /// completion check. Each part tests its own field, so it can run when nothing is playing.
        /// </summary>
        public void StopEffect()
        {
            if (currentTransitionInfo != null)
            {
                // Both pages are reverted before the record dictionary is cleared, because
                // RevertPageState needs the recorded entries.
                RevertPageState(currentTransitionInfo.fromPage);
                RevertPageState(currentTransitionInfo.toPage);

                //立即调整下目标页面镜头到正确的位置
                if (isSetCameraPosition)
                {
                    // Uses the file's current page, not the stored toPage, and does nothing when
                    // either is missing.
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        PriviZo.PPTSceneModule.SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(FileManager.Instance.CurrentFile.CurrentPage);
                        SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, track);
                    }
                }
            }

            isSetCameraPosition = false;
            currentTransitionInfo = null;
            // Clearing drops any records that were not reverted above, so a later transition
            // starts with no stale transforms.
            dicTransitPageParentRecord.Clear();

            // Running coroutines are stopped so they cannot start an effect or an action for a
            // cleared transition. Their Finished handlers are also detached.
            if (taskInvokeEffectAnimation != null)
            {
                taskInvokeEffectAnimation.Stop();
                taskInvokeEffectAnimation.Finished -= TaskInvokeEffectAnimation_Finished;
                taskInvokeEffectAnimation = null;
            }

            if (taskInvokeContentAnimation != null)
            {
                taskInvokeContentAnimation.Stop();
                taskInvokeContentAnimation.Finished -= TaskInvokeContentAnimation_Finished;
                taskInvokeContentAnimation = null;
            }

            TransitionActionManager.Instance.StopAction();

            // The effect is exited only while it reports playing.
            if (TransitionEffectComponent.Instance.IsPlaying())
            {
                TransitionEffectComponent.Instance.Exit();
            }

            // Interrupted fades get the same Complete-and-destroy treatment as in their own
            // completion handlers.
            if (fadeOutAction != null)
            {
                fadeOutAction.OnFadeComplete -= FadeOutAction_OnFadeComplete;
                fadeOutAction.Complete();
                UnityEngine.Object.DestroyImmediate(fadeOutAction);
                fadeOutAction = null;
            }

            if (fadeInAction != null)
            {
                fadeInAction.OnFadeComplete -= FadeInAction_OnFadeComplete;
                fadeInAction.Complete();
                UnityEngine.Object.DestroyImmediate(fadeInAction);
                fadeInAction = null;
            }

            // Stops the Timeline and forgets its info, so a later page fade-out event does
            // nothing.
            TimelineTransitionControl.Instance.Stop();
            currentCustomizedTransitionInfo = null;
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 状态切换时停止特效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            StopEffect();
        }

        /// <summary>
        /// 换页播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            StopEffect();
        }

        /// <summary>
        /// 换文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnFileSwitchStart(object sender, FileSwitchEventArgs e)
        {
            StopEffect();
        }

        /// <summary>
        /// Relays the effect component's path-start event to the public event.
        /// </summary>
        private void OnTransEffectPathStartListener()
        {
            onTransEffectPathStart.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Effect finished. If the mid event never came, the in action is started here instead. If
        /// the arriving page has no items, the content flag is set at once, and the check below
        /// ends the transition in this same call.
        /// </summary>
        private void OnTransitEfctCompletedListener()
        {
            isEffectAnimationCompleted = true;

            onTransitEffectCompleted.Raise(this, EventArgs.Empty);

            if (!isPlayEffectMidEvent)
            {
                isPlayEffectMidEvent = false;

                //播放目标页面进场动画
                if (currentTransitionInfo != null && currentTransitionInfo.toPage != null && currentTransitionInfo.toPage.ListItems.Count > 0)
                {
                    taskInvokeContentAnimation = Task.CreateTask(WaitForInvokeContentAnimationIn(), true);
                    taskInvokeContentAnimation.Finished += TaskInvokeContentAnimation_Finished;
                }
                else
                {
                    isContentInAnimationCompleted = true;
                }
            }

            // When an in coroutine has just been started, the content flag is still false, because
            // the coroutine sets it only after its 0.05-second wait. Completion then comes from
            // the coroutine or the action-in handler.
            if (isEffectAnimationCompleted && isContentInAnimationCompleted)
            {
                StopEffect();
                weakOnTransitCompleted.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Midpoint of the effect. The in action starts here, overlapping the second half of the
        /// effect, and the flag stops the completed handler from starting it again.
        /// </summary>
        private void OnTransEffectMidListener()
        {
            isPlayEffectMidEvent = true;
            onTransitEffectMid.Raise(this, EventArgs.Empty);

            //播放目标页面进场动画
            if (currentTransitionInfo != null && currentTransitionInfo.toPage != null && currentTransitionInfo.toPage.ListItems.Count > 0)
            {
                taskInvokeContentAnimation = Task.CreateTask(WaitForInvokeContentAnimationIn(), true);
                taskInvokeContentAnimation.Finished += TaskInvokeContentAnimation_Finished;
            }
            else
            {
                isContentInAnimationCompleted = true;
            }
        }

        /// <summary>
        /// Clears the field so StopEffect does not try to stop a task that has already finished.
        /// </summary>
        private void TaskInvokeContentAnimation_Finished(Task task, bool manual)
        {
            taskInvokeContentAnimation.Finished -= TaskInvokeContentAnimation_Finished;
            taskInvokeContentAnimation = null;
        }

        /// <summary>
        /// 进场动作：
        /// 按播放方向取配置的进场动画资源
        /// 进场动作开始播放时，等其完成后才停止特效
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitForInvokeContentAnimationIn()
        {
            // Stays empty when the page has no items or no in resource is configured, which skips
            // both the camera snap and the action.
            string animationInResPath = string.Empty;

            //设置一下相机，防止动作做跳动
            if (currentTransitionInfo != null && currentTransitionInfo.toPage != null && currentTransitionInfo.toPage.ListItems.Count > 0)
            {
                if (currentTransitionInfo.bMoveBack)
                {
                    animationInResPath = currentTransitionInfo.contentAnimationInReverse;
                }
                else
                {
                    animationInResPath = currentTransitionInfo.contentAnimationInForward;
                }

                if (!string.IsNullOrEmpty(animationInResPath))
                {
                    // Snaps the main camera to the arriving page's track before the action starts.
                    // The flag tells StopEffect to snap again on the current page.
                    isSetCameraPosition = true;
                    PriviZo.PPTSceneModule.SceneTrack trackInfo = SceneTrackController.Instance.GetSceneTrackByPage(currentTransitionInfo.toPage);
                    SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, trackInfo);
                }
            }

            // A short 0.05-second pause between the camera snap and the action start.
            yield return new WaitForSeconds(0.05f);
            // Marked done first, so when no action starts (no path, no root child, or PlayAction
            // returns false) the check below can finish the transition.
            isContentInAnimationCompleted = true;

            if (currentTransitionInfo != null && currentTransitionInfo.toPage != null && currentTransitionInfo.toPage.ListItems.Count > 0)
            {
                if (!string.IsNullOrEmpty(animationInResPath))
                {
                    string animationResPath = Path.Combine(Application.streamingAssetsPath, animationInResPath);
                    GameObject goAction = null;

                    if (currentTransitionInfo.toPage.Root != null && currentTransitionInfo.toPage.Root.transform.childCount > 0)
                    {
                        goAction = currentTransitionInfo.toPage.Root.transform.GetChild(0).gameObject;
                    }

                    if (goAction != null)
                    {
                        bool startAction = TransitionActionManager.Instance.PlayAction(animationInResPath, goAction, false);
                        if (startAction)
                        {
                            // A started action leaves completion to
                            // Instance_OnTransitionActionInCompleted.
                            isContentInAnimationCompleted = false;
                        }
                    }
                }
            }
            
            // Ends the transition here only if the effect has also finished; otherwise the
            // effect-completed handler does it.
            if (isEffectAnimationCompleted && isContentInAnimationCompleted)
            {
                StopEffect();
                weakOnTransitCompleted.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This and the following relays forward the effect component's events unchanged to the
        /// public events, with this object as sender.
        /// </summary>
        private void OnTransitEffectStartListener()
        {
            onTransitEffectStart.Raise(this, EventArgs.Empty);
        }

        private void OnTransitEffectEndListener()
        {
            onTransitEffectEnd.Raise(this, EventArgs.Empty);
        }

        private void OnTransitExitListener()
        {
            onTransitEffectExit.Raise(this, EventArgs.Empty);
        }

        private void OnTransEffectAddListener()
        {
            onTransitEffectAdd.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// The Timeline listeners map onto the same public events and ignore the director. They
        /// touch no flag and do not call StopEffect.
        /// </summary>
        private void OnTimelineTransitionStartListener(PlayableDirector playable)
        {
            weakOnTransitStart.Raise(this, EventArgs.Empty);
        }

        private void OnTimelineTransitionMidListener(PlayableDirector playable)
        {
            onTransitEffectMid.Raise(this, EventArgs.Empty);
        }

        private void OnTimelineTransitionEndListener(PlayableDirector playable)
        {
            weakOnTransitCompleted.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fades the arriving page's root with flag true over the Timeline's configured fade-out
        /// duration. It runs only while a customized transition is stored and that page has a root
        /// and items.
        /// </summary>
        private void OntimelinePageFadeOut(PlayableDirector playable)
        {
            if (currentCustomizedTransitionInfo != null)
            {
                if (currentCustomizedTransitionInfo.toPage != null && currentCustomizedTransitionInfo.toPage.Root != null && currentCustomizedTransitionInfo.toPage.ListItems != null && currentCustomizedTransitionInfo.toPage.ListItems.Count > 0)
                {
                    currentCustomizedTransitionInfo.toPage.Root.SetActive(true);
                    fadeOutAction = currentCustomizedTransitionInfo.toPage.Root.AddComponent<FadeAction>();
                    fadeOutAction.OnFadeComplete += FadeOutAction_OnFadeComplete;
                    fadeOutAction.PlayFadeEffect(true, (float)TimelineTransitionControl.Instance.TimelinePageFadeOutDuration);
                }
            }
        }

        private void OnTimelineTransitionSwitchPageEndListener(PlayableDirector playable)
        {

        }

        /// <summary>
        /// Restores the leaving page's recorded transform once its out action ends.
        /// </summary>
        private void Instance_OnTransitionActionOutCompleted(object sender, TransitionActionEventArgs e)
        {
            if (currentTransitionInfo != null)
            {
                RevertPageState(currentTransitionInfo.fromPage);
            }
        }

        /// <summary>
        /// Raised here because StartEffect skipped OnTransitStart when an out action started. The
        /// leaving page's transform is recorded so later handlers can restore it.
        /// </summary>
        private void Instance_OnTransitionActionOutStart(object sender, TransitionActionEventArgs e)
        {
            //开始进入转场
            weakOnTransitStart.Raise(this, EventArgs.Empty);

            if (currentTransitionInfo != null)
            {
                RecordPageState(currentTransitionInfo.fromPage);
            }

            // The effect starts after 10% of the out action's duration. For example, a Duration of
            // 2.0 gives 0.2 seconds, while 0 or a negative value gives a wait of one frame.
            double delay = e.Duration * 0.1;
            taskInvokeEffectAnimation = Task.CreateTask(WaitForInvokeEffectAnimation(delay), true);
            taskInvokeEffectAnimation.Finished += TaskInvokeEffectAnimation_Finished;
        }

        /// <summary>
        /// Clears the field so StopEffect does not try to stop a task that has already finished.
        /// </summary>
        private void TaskInvokeEffectAnimation_Finished(Task task, bool manual)
        {
            taskInvokeEffectAnimation.Finished -= TaskInvokeEffectAnimation_Finished;
            taskInvokeEffectAnimation = null;
        }

        /// <summary>
        /// 播放离场动作后，延迟一段时间，开始播放转场特效
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        IEnumerator WaitForInvokeEffectAnimation(double duration)
        {
            // A positive delay waits that many seconds; otherwise the coroutine yields a single
            // frame.
            if (duration > 0)
            {
                yield return new WaitForSeconds((float)duration);
            }
            else
            {
                yield return null;
            }

            // Re-checked because StopEffect may have cleared the info during the wait. The effect
            // then uses the stored pages and direction with the same 1f value as the direct path.
            if (currentTransitionInfo != null)
            {
                CustomTransitionManager customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();

                if (customTransitionManager != null)
                {
                    customTransitionManager.StartEffect(currentTransitionInfo.effectID,
                        currentTransitionInfo.fromPage, currentTransitionInfo.toPage, currentTransitionInfo.bMoveBack, 1f);
                }
            }
        }

        /// <summary>
        /// In action done: restores the arriving page's transform, marks the content flag, and ends
        /// the transition if the effect has also finished.
        /// </summary>
        private void Instance_OnTransitionActionInCompleted(object sender, TransitionActionEventArgs e)
        {
            if (currentTransitionInfo != null)
            {
                RevertPageState(currentTransitionInfo.toPage);
            }

            isContentInAnimationCompleted = true;

            if (isEffectAnimationCompleted && isContentInAnimationCompleted)
            {
                StopEffect();
                weakOnTransitCompleted.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Restores and hides the leaving page, then records the arriving page's transform so the
        /// in-completed handler can put it back.
        /// </summary>
        private void Instance_OnTransitionActionInStart(object sender, TransitionActionEventArgs e)
        {
            if (currentTransitionInfo != null)
            {
                RevertPageState(currentTransitionInfo.fromPage);
                if (currentTransitionInfo.fromPage != null && currentTransitionInfo.fromPage.Root != null)
                {
                    currentTransitionInfo.fromPage.Root.SetActive(false);
                }
                RecordPageState(currentTransitionInfo.toPage);
            }
        }
        #endregion

        /// <summary>
        /// 记录页面节点的位置、旋转和缩放，之后再恢复
        /// </summary>
        private void RecordPageState(PageInstance page)
        {
            // Only the root's first child is recorded; a root without children records nothing.
            if (page != null && page.Root != null)
            {
                try
                {
                    Transform target = null;
                    if (page.Root.transform.childCount > 0)
                    {
                        target = page.Root.transform.GetChild(0);
                    }
                    if (target != null)
                    {
                        // Entries are keyed by transform. Recording the same page twice before a
                        // revert appends a second triple, and RevertPageState reads only indices 0
                        // to 2, which is the first recorded state.
                        if (!dicTransitPageParentRecord.ContainsKey(target))
                            dicTransitPageParentRecord.Add(target, new List<Vector3>());

                        // The order is position, Euler angles, scale; RevertPageState reads the
                        // indices in the same order.
                        dicTransitPageParentRecord[target].Add(target.localPosition);
                        dicTransitPageParentRecord[target].Add(target.localEulerAngles);
                        dicTransitPageParentRecord[target].Add(target.localScale);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so a failed record never stops the
                    // transition.
                    LogHelper.LogError(ex, "");
                }
            }
        }

        /// <summary>
        /// 恢复记录的页面节点状态
        /// </summary>
        private void RevertPageState(PageInstance page)
        {
            // Any exception inside the try is logged and not rethrown.
            if (page != null)
            {
                try
                {
                    Transform target = null;
                    if (page.Root.transform.childCount > 0)
                    {
                        target = page.Root.transform.GetChild(0);
                    }
                    if (target != null)
                    {
                        // With no recorded entry the transform is left as it is. The entry is
                        // removed after restoring, so a second revert of the same page, such as
                        // the one in StopEffect, does nothing.
                        if (dicTransitPageParentRecord.ContainsKey(target))
                        {
                            if (dicTransitPageParentRecord[target] != null)
                            {
                                target.localPosition = dicTransitPageParentRecord[target][0];
                                target.localEulerAngles = dicTransitPageParentRecord[target][1];
                                target.localScale = dicTransitPageParentRecord[target][2];
                            }

                            dicTransitPageParentRecord.Remove(target);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Logged only; the caller carries on as if the page had been restored.
                    LogHelper.LogError(ex, "");
                }
            }
        }
    }
}
