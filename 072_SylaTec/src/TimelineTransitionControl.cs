/*
 * Plays a Timeline transition on one PlayableDirector and raises timed callbacks around it. Play
 * first calls Stop to tear down the previous run, binds the given objects to the timeline outputs,
 * rescales every clip to the requested speed while recording end, page-fade and switch-page times,
 * then rebuilds the graph and starts it. A one-shot play runs two coroutine tasks that fire the
 * callbacks at those times. A looping play instead alternates forward playback with frame-by-frame
 * rewinding. Pause, Resume, Skip and Stop all act on the shared current director and the stored
 * tasks.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections;
using System;
using System.Linq;
using GalroRo;
using ND3DPPTCommon;

namespace SylaTec
{
    public class TimelineTransitionControl
    {
        private static object locker = new object();

        private static TimelineTransitionControl _instantce;

        /// <summary>
        /// Lazily created singleton; the second null check inside the lock keeps two threads from
        /// both creating an instance.
        /// </summary>
        public static TimelineTransitionControl Instance
        {
            get
            {
                if (_instantce == null)
                {
                    lock (locker)
                    {
                        if (_instantce == null)
                        {
                            _instantce = new TimelineTransitionControl();
                        }
                    }
                }

                return _instantce;
            }
        }

        public delegate void timelineTransitionStartDelegate(PlayableDirector playableDirector);


        public delegate void timelineTransitionMidDelegate(PlayableDirector playableDirector);


        public delegate void timelineTransitionEndDelegate(PlayableDirector playableDirector);

        public delegate void timelinePageFadeOutDelegate(PlayableDirector playableDirector);

        public delegate void timelineTransitionSwitchPageEndDelegate(PlayableDirector playableDirector);

        public event timelineTransitionStartDelegate timelineTransitionStart;

        public event timelineTransitionMidDelegate timelineTransitionMid;

        public event timelineTransitionEndDelegate timelineTransitionEnd;

        public event timelinePageFadeOutDelegate timelinePageFadeOut;

        public event timelineTransitionSwitchPageEndDelegate timelineTransitionSwitchPageEnd;

        /// <summary>
        /// Set true by the callback coroutine and by Resume; set false by Pause, Stop, Skip and
        /// when the callback coroutine ends. A looping play only becomes true through Resume.
        /// </summary>
        public bool IsPlaying = false;

        private PlayableDirector curPlayableDirector = null;

        /// <summary>
        /// Scaled timeline length in seconds, filled by SetTimelineSpeed; it times the mid and end
        /// callbacks and the forward leg of a loop.
        /// </summary>
        private double timelineEndSeconds = 0;

        /// <summary>
        /// Scaled start of the clip named "pptpageFadein"; together with the duration below it
        /// stays 0 when the timeline has no such clip.
        /// </summary>
        private double timelinePageFadeStart = 0;

        private double timelinePageFadeDuration = 0;

        /// <summary>
        /// End of the first clip on output track 0, after scaling; the switch-page-end callback
        /// fires at this time.
        /// </summary>
        private double timelineSwtichPageEnd = 0;

        public double TimelinePageFadeOutDuration
        {
            get
            {
                return timelinePageFadeDuration;
            }

            set
            {
                timelinePageFadeDuration = value;
            }
        }

        private float TimelineSpeed = 1f;

        private Task invokeTask = null;

        private Task timelineSwitchPageTimingTask = null;

        /// <summary>
        /// Holds the wait for the end of the forward leg of a loop, while PlayPingPong holds the
        /// current rewind step; Stop cancels both.
        /// </summary>
        private Task PlayPingPongPositiveEnd = null;

        private Task PlayPingPong = null;

        private bool IsLoopPlay = false;

        /// <summary>
        /// Record whether the mid and switch-page-end callbacks have already fired, so Skip only
        /// fires the ones still due.
        /// </summary>
        private bool midInvoked = false;

        private bool switchPageEndInvoked = false;

        private TimelineTransitionControl()
        {

        }

        /// <summary>
        /// 播放timeline转场
        /// </summary>
        /// <param name="playableDirector"></param>
        /// <param name="bindingObjs"></param>
        /// <param name="timelineSpeed"></param>
        public void Play(PlayableDirector playableDirector, GameObject[] bindingObjs, float timelineSpeed = 1f, bool isLoop = false)
        {
            // Stored before Stop, so StartPingPongLoop and playBack see the new mode; Stop does
            // not change it.
            IsLoopPlay = isLoop;

            // Stop runs even when the new director is null, so a null call still ends the current
            // transition and restores the page camera.
            Stop();

            if (playableDirector != null)
            {

                // The director starts only through the explicit Play call below.
                playableDirector.playOnAwake = false;

                curPlayableDirector = playableDirector;

                TimelineSpeed = timelineSpeed;

                timelineEndSeconds = 0;

                timelinePageFadeStart = 0;

                timelinePageFadeDuration = 0;

                midInvoked = false;

                switchPageEndInvoked = false;

                try
                {
                    //Timeline绑定（使用Timeline绑定AssetBundle特效播放，必须在播放前进行绑定）
                    int j = 0;
                    // Outputs with a non-null sourceObject are paired in order with bindingObjs,
                    // and j counts only those outputs. Example: outputs A, one without a source,
                    // then B, with bindingObjs [camera, fx], bind A to the camera and B to fx.
                    foreach (PlayableBinding playableBinding in curPlayableDirector.playableAsset.outputs)
                    {
                        if (playableBinding.sourceObject != null)
                        {
                            GameObject targetGobj = null;

                            //绑定多个对象
                            if (!(j + 1 > bindingObjs.Length))
                            {
                                targetGobj = bindingObjs[j];
                            }

                            //只绑定有Animator组件/AudioSource组件的节点
                            if (targetGobj != null && (targetGobj.GetComponentInChildren<Animator>() != null || targetGobj.GetComponentInChildren<AudioSource>() != null))
                            {
                                curPlayableDirector.SetGenericBinding(playableBinding.sourceObject, targetGobj);
                            }
                            else
                            {
                                curPlayableDirector.SetGenericBinding(playableBinding.sourceObject, null);

                                Debug.LogError("CS:TimelineTransitionManager | Func:Play | Info:current PlayableDirector can't binding Null or Gameobject Without Animator/AudioSource");
                            }

                            j++;
                        }
                        else
                        {
                            Debug.LogError("CS:TimelineTransitionManager | Func:Play | Info:current PlayableDirector can't be Null");
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex);
                }

                // Scaling happens before RebuildGraph and Play, so the graph is built from the
                // changed clip times and the coroutines started below read the timings recorded
                // here.
                SetTimelineSpeed(TimelineSpeed);

                curPlayableDirector.RebuildGraph();

                // DirectorWrapMode.None lets the director stop at the end; a looping play holds the
                // last frame, and ping-pong looping is driven by hand through StartPingPongLoop.
                curPlayableDirector.Play(curPlayableDirector.playableAsset, isLoop ? DirectorWrapMode.Hold : DirectorWrapMode.None);

                //是否循环播放时间线
                if (isLoop)
                {
                    //开始循环播放
                    StartPingPongLoop();
                }
                else
                {
                    //转场过程回调计时器
                    invokeTask = Task.CreateTask(timelineTransitionDelegateInvoke());

                    //转场页面消失计时器
                    timelineSwitchPageTimingTask = Task.CreateTask(timelineSwitchPageEndInvoke());
                }

            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause()
        {

            // Pauses the director and every stored task together, so the callback timers and
            // rewind steps stay in step with the frozen timeline.
            if (curPlayableDirector != null)
            {
                curPlayableDirector.Pause();
            }

            if (invokeTask != null)
            {
                invokeTask.Pause();
            }

            if (timelineSwitchPageTimingTask != null)
            {
                timelineSwitchPageTimingTask.Pause();
            }

            if (PlayPingPong != null)
            {
                PlayPingPong.Pause();
            }

            if (PlayPingPongPositiveEnd != null)
            {
                PlayPingPongPositiveEnd.Pause();
            }

            IsPlaying = false;
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void Resume()
        {
            // Mirrors Pause and sets IsPlaying to true whether or not anything was playing.
            if (curPlayableDirector != null)
            {
                curPlayableDirector.Resume();
            }

            if (invokeTask != null)
            {
                invokeTask.Unpause();
            }

            if (timelineSwitchPageTimingTask != null)
            {
                timelineSwitchPageTimingTask.Unpause();
            }

            if (PlayPingPong != null)
            {
                PlayPingPong.Unpause();
            }

            if (PlayPingPongPositiveEnd != null)
            {
                PlayPingPongPositiveEnd.Unpause();
            }

            IsPlaying = true;
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            // Loop tasks are stopped and their fields cleared. The callback tasks are only
            // stopped; their fields are replaced on the next one-shot Play.
            if (PlayPingPong != null)
            {
                PlayPingPong.Stop();

                PlayPingPong = null;
            }

            if (PlayPingPongPositiveEnd != null)
            {
                PlayPingPongPositiveEnd.Stop();

                PlayPingPongPositiveEnd = null;
            }

            if (invokeTask != null)
            {
                invokeTask.Stop();
            }

            if (timelineSwitchPageTimingTask != null)
            {
                timelineSwitchPageTimingTask.Stop();
            }

            if (curPlayableDirector != null)
            {
                curPlayableDirector.Stop();

                // Bound objects are destroyed with allowDestroyingAssets set to true, so only
                // objects that belong to this transition should be bound.
                foreach (PlayableBinding playableBinding in curPlayableDirector.playableAsset.outputs)
                {
                    if (playableBinding.sourceObject != null)
                    {
                        UnityEngine.Object deleteObject = curPlayableDirector.GetGenericBinding(playableBinding.sourceObject);
                        //添加的CameraManager.MainCamera下也绑定了Animator,得判断只要删除添加的那个Animator
                        if (!CameraManager.MainCamera.gameObject.Equals(deleteObject))
                        {
                            UnityEngine.GameObject.DestroyImmediate(deleteObject , true);
                        }
                    }
                }

                // The object above the director is destroyed, not only the director itself.
                GameObject.DestroyImmediate(curPlayableDirector.transform.parent?.gameObject);
                curPlayableDirector = null;
            }
            IsPlaying = false;

            // Runs on every Stop, including the one at the start of Play. It moves the main camera
            // back to the current page's scene-track point and completes the page root's
            // FadeAction if there is one.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                var sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(FileManager.Instance.CurrentFile.CurrentPage);

                SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);

                if (FileManager.Instance.CurrentFile.CurrentPage.Root != null)
                {
                    FadeAction script = FileManager.Instance.CurrentFile.CurrentPage.Root.GetComponent<FadeAction>();
                    if (script != null)
                    {
                        script.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// 跳过
        /// </summary>
        public void Skip()
        {
            // Nothing fires when no director is current.
            if (curPlayableDirector != null)
            {
                // Pausing first halts the director and both timers before the callbacks below run.
                this.Pause();

                //转场页面消失回调
                if (timelineTransitionSwitchPageEnd != null && !switchPageEndInvoked)
                {
                    timelineTransitionSwitchPageEnd(curPlayableDirector);
                }

                //转场中间时间点回调
                if (timelineTransitionMid != null && !midInvoked)
                {
                    timelineTransitionMid(curPlayableDirector);
                }

                //转场结束回调
                if (timelineTransitionEnd != null)
                {
                    timelineTransitionEnd(curPlayableDirector);
                }

                this.Stop();
            }

            IsPlaying = false;
        }

        //代理回调方法
        private IEnumerator timelineTransitionDelegateInvoke()
        {
            // Start fires at once, mid after half the scaled length, and end after the other half
            // plus 0.2 s. Example: a 3 s timeline gives mid at 1.5 s and end at 3.2 s.
            IsPlaying = true;
            //转场开始回调
            if (timelineTransitionStart != null)
            {
                timelineTransitionStart(curPlayableDirector);
            }
            //转场过程中间时间点回调
            yield return new WaitForSeconds((float)timelineEndSeconds / 2f);
            midInvoked = true;
            if (timelineTransitionMid != null)
            {
                timelineTransitionMid(curPlayableDirector);
            }

            //转场结束回调 (多加0.2时间是确保新场景已经完整显示出来)
            yield return new WaitForSeconds((float)timelineEndSeconds / 2f + 0.2f);
            // Stop is called here only when an end handler is subscribed; otherwise the director
            // is left as it is when the timeline ends.
            if (timelineTransitionEnd != null)
            {
                timelineTransitionEnd(curPlayableDirector);
                this.Stop();
            }
            IsPlaying = false;
        }

        /// <summary>
        /// 转场页面消失的回调相关计算
        /// </summary>
        /// <returns></returns>
        private IEnumerator timelineSwitchPageEndInvoke()
        {
            // The fade timer starts at 0 s when the timeline has no "pptpageFadein" clip, because
            // timelinePageFadeStart is reset to 0 on each play.
            yield return new WaitForSeconds((float)timelinePageFadeStart);

            if (timelinePageFadeOut != null)
            {
                timelinePageFadeOut(curPlayableDirector);
            }

            // The second wait is relative to the first, so switch-page end lands at
            // timelineSwtichPageEnd from the start. Example: a fade clip at 1.0 s and a first
            // track-0 clip ending at 2.5 s give fade-out at 1.0 s and switch-page end at 2.5 s.
            yield return new WaitForSeconds((float)(timelineSwtichPageEnd - timelinePageFadeStart));
            // The flag is set before the handler runs, so a Skip during the handler does not fire
            // it again.
            switchPageEndInvoked = true;

            if (timelineTransitionSwitchPageEnd != null)
            {
                timelineTransitionSwitchPageEnd(curPlayableDirector);
            }
        }

        /// <summary>
        /// 设置Timeline播放速度
        /// </summary>
        /// <param name="timelineSpeed"></param>
        private void SetTimelineSpeed(float timelineSpeed)
        {
            // The clip times on the TimelineAsset are changed in place, scaled by the change from
            // the clip's current timeScale. Example: speed 2 turns a clip at 4 s lasting 2
            // s into one at 2 s lasting 1 s.
            TimelineAsset timelineAsset = (TimelineAsset)curPlayableDirector.playableAsset;
            if (timelineAsset != null)
            {
                foreach (var track in timelineAsset.GetOutputTracks())
                {
                    foreach (TimelineClip clip in track.GetClips())
                    {

                        // The ratio is taken against the clip's current timeScale, so applying the
                        // same speed again to the same asset gives a ratio of 1 and leaves the
                        // times unchanged. Going from speed 2 back to 1 gives 0.5 and restores the
                        // original times.
                        double speedRatio = timelineSpeed / clip.timeScale;

                        clip.timeScale = timelineSpeed;

                        // Duration and start are divided by the change in speed so the clip fits
                        // the playback; a speed of 0 would give infinite values.
                        clip.duration /= speedRatio;

                        clip.start /= speedRatio;

                        // If several clips carry this name, the last one visited sets the fade
                        // values; both values are already scaled.
                        if ("pptpageFadein".Equals(clip.displayName))
                        {
                            timelinePageFadeStart = clip.start;

                            timelinePageFadeDuration = clip.duration;
                        }

                    }
                }

                //Timeline结束时间
                try
                {
                    // A timeline with no output track, or with no clip on track 0, throws on the
                    // next line; the error is logged and the switch-page time keeps its earlier
                    // value.
                    timelineEndSeconds = timelineAsset.duration;
                    //场景转场结束时间
                    timelineSwtichPageEnd = timelineAsset.GetOutputTrack(0).GetClips().ToArray()[0].end;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("#CS:TimelineTransitionControl | Func:SetTimelineSpeed | Info:" + ex + " #");
                }
            }
        }

        /// <summary>
        /// 开始循环播放
        /// </summary>
        private void StartPingPongLoop()
        {
            // Both checks end the loop once Stop clears the director or a later non-loop Play
            // clears IsLoopPlay.
            if (curPlayableDirector != null && IsLoopPlay)
            {
                // Time 0 means the loop just began or a rewind just finished, so the timeline
                // plays forward and PlayEnd is scheduled. Any other time means the forward leg
                // ended on the held last frame, so the director is paused and rewound.
                if (curPlayableDirector.time == 0)//正向播放
                {
                    curPlayableDirector.Play(curPlayableDirector.playableAsset, DirectorWrapMode.Hold);

                    PlayPingPongPositiveEnd = Task.CreateTask(PlayEnd());
                }
                else//反向播放
                {
                    curPlayableDirector.Pause();

                    PlayPingPong = Task.CreateTask(playBack());
                }
            }
        }


        private IEnumerator playBack()
        {

            // Each rewind step first waits one frame.
            yield return null;
            if (curPlayableDirector != null && IsLoopPlay)
            {
                // The step is per frame, not per second, so rewind speed depends on frame rate. At
                // speed 1 and 30 frames per second it rewinds one timeline second per second; at
                // 60 frames per second it rewinds two.
                curPlayableDirector.time -= TimelineSpeed / 30f;

                curPlayableDirector.Evaluate();

                if (curPlayableDirector.time < 0)
                {
                    // Overshooting below 0 is clamped to exactly 0, so StartPingPongLoop takes the
                    // forward branch.
                    curPlayableDirector.time = 0;

                    curPlayableDirector.Evaluate();

                    curPlayableDirector.Pause();

                    StartPingPongLoop();
                }
                else
                {
                    // The next step goes in a new task that is kept in PlayPingPong, so Stop
                    // cancels the current step; steps also end through the IsLoopPlay and
                    // null-director checks.
                    PlayPingPong = Task.CreateTask(playBack());
                }
            }
        }

        private IEnumerator PlayEnd()
        {
            // After waiting the scaled length, the director's time is no longer 0, so
            // StartPingPongLoop switches to rewinding.
            yield return new WaitForSeconds((float)timelineEndSeconds);
            StartPingPongLoop();
        }
    }
}
