/*
 * Plays a recording one page at a time. Each VideoRecorderPagePlayWork plays the scene transition
 * from the previous page, then switches to its own page, informs the controller's components and
 * times the page. The queue reports when each work finishes and when all of them have. A work
 * subscribes to the shared transition-completed event in Do and unsubscribes in StopRecord, which
 * both Complete and Stop run. The controller creates one work per page and ends the session from
 * the queue's events.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using SylaTec;
using UnityEngine.Events;
using FileManager = GalroRo.FileManager;

namespace EltaTix
{
    public class VideoRecorderPagePlayWork : SylaTec.Work
    {
        public PriviZo.PPTFile.FileInstance File;
        public int PageIndex;
        public int PlayTime;

        /// <summary>
        /// Created only when recording of the page starts, so it is null while the transition
        /// plays.
        /// </summary>
        private TaskTimer _timer;
        
        public override void Do()
        {
            base.Do();

            // Subscribed before the transition is requested, so its completion is not missed.
            // While subscribed, any transition completion starts this page's recording.
            TransitionPlayControl.Instance.OnTransitCompleted += Instance_OnTransitCompleted;
            var page = File?.GetPage(PageIndex);
            if (PlayTime > 0 && page != null)
            {
                // If no previous page comes back, PlayTransition returns false and the page is
                // recorded straight away.
                var previousPage = File.GetPage(PageIndex - 1);
                var transitionPlayed = PlayTransition(previousPage, page);
                // True once the transition is asked for, even when a foreground's fade delays its
                // start; the recording then starts when the transition completes.
                if (!transitionPlayed)
                {
                    DoRecord();
                }
            }
            else
            {
                LogHelper.Log($"{GetType()} PlayTime:{PlayTime}, page!=null{page!=null}, PageIndex:{PageIndex}");
                // A work with no positive play time or no page completes at once, so the queue
                // moves on.
                Complete();
            }
        }

        /// <summary>
        /// When stopped during the transition, the timer is still null and the null-conditional
        /// skips it. StopRecord then ends any transition that is still playing.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            _timer?.Stop();
            StopRecord();
        }

        /// <summary>
        /// The timer calls this when the page's play time runs out.
        /// </summary>
        protected override void Complete()
        {
            base.Complete();
            StopRecord();
        }

        private void Instance_OnTransitCompleted(object sender, EventArgs e)
        {
            DoRecord();
        }

        /// <summary>
        /// The page is made current and the components are told about it before timing and page
        /// recording start.
        /// </summary>
        private void DoRecord()
        {
            var page = File.GetPage(PageIndex);
            FileManager.Instance.SwitchCurrentPage(File, PageIndex);
            VideoRecorderController.Instance.SwitchPage(page);
            StartTimer(PlayTime);
            VideoRecorderController.Instance.StartRecordPage();
        }

        /// <summary>
        /// Runs on both Complete and Stop. The handler is therefore always removed, and the
        /// components always get StopRecordPage, even when recording of the page never began.
        /// </summary>
        private void StopRecord()
        {
            TransitionPlayControl.Instance.OnTransitCompleted -= Instance_OnTransitCompleted;
            VideoRecorderController.Instance.StopRecordPage();
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                TransitionPlayControl.Instance.StopEffect();    
            }
        }

        /// <summary>
        /// Returns true as soon as both tracks are found, before the transition actually starts;
        /// the lambda runs when the foreground control allows it. Custom transitions follow the
        /// same next-track rule as VideoRecorderHelper.CalculateTransitionTime. Otherwise the
        /// built-in effect uses the from page's effect type and the from track's camera clip
        /// planes.
        /// </summary>
        private bool PlayTransition(PageInstance from, PageInstance to)
        {
            var isPlaying = false;
            if (from != null && to != null)
            {
                var startTrackInfo = SceneTrackController.Instance.GetSceneTrackByPage(from);
                var endTrackInfo = SceneTrackController.Instance.GetSceneTrackByPage(to);
                if (startTrackInfo != null && endTrackInfo != null)
                {
                    var foregroundControl = Autofac.ResolutionExtensions.Resolve<ForegroundControl>(Autofac.DependencyInjection.Container);

                    foregroundControl.OnDelayStartEffect(() =>
                    {
                        var fromTrackIndex = from.TrackIndex;
                        List<SceneCustomizedTransition> customTransition = null;
                        var customizedCount = SylaTec.SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransitionCount();  
                        if (customizedCount > 0 && (fromTrackIndex + 1) % SceneTrackManager.Instance.GetSceneTrackCount() == to.TrackIndex)
                        {
                            var customizedIndex = (fromTrackIndex + 1) % customizedCount;
                            customTransition = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransition(customizedIndex);
                        }

                        if (customTransition != null && customTransition.Count > 0)
                        {
                            TransitionPlayControl.Instance.StartCustomizedTransition(from, to, customTransition);
                        }
                        else
                        {
                            TransitionPlayControl.Instance.SetEffectCamClips(startTrackInfo.CamPoint.ClippingPlaneNear,
                                startTrackInfo.CamPoint.ClippingPlaneFar);
                            TransitionPlayControl.Instance.StartEffect(from.pageData.EffectType, from, to, false);
                        }
                    });
                    isPlaying = true;
                }
            }
            return isPlaying;
        }

        private void StartTimer(int time)
        {
            _timer = new TaskTimer();
            _timer.Start(time, Complete);
        }
    }

    public class VideoRecorderPagePlayWorkQueue : WorkQueue
    {
        public event System.Action OnPagePlayCompleted;
        public event System.Action OnAllPagePlayCompleted;

        public void CreateWork(PriviZo.PPTFile.FileInstance file, int index, int time)
        {
            var pagePlayWork = new VideoRecorderPagePlayWork()
            {
                File = file,
                PageIndex = index,
                PlayTime = time,
            };
            AddWork(pagePlayWork);
        }

        /// <summary>
        /// For each finished work, OnPagePlayCompleted fires first, then OnAllPagePlayCompleted
        /// once WorkDict is empty. Each invoke has its own try, so a handler that throws for one
        /// event does not stop the other.
        /// </summary>
        protected override void DoResult(Work work)
        {
            try
            {
                OnPagePlayCompleted?.Invoke();
            }
            catch(Exception e)
            {
                LogHelper.LogError(e);
            }
            
            if (WorkDict.Count == 0)
            {
                try
                {
                    OnAllPagePlayCompleted?.Invoke();
                }
                catch(Exception  e)
                {
                    LogHelper.LogError(e);
                }
            }
        }
    }
}
