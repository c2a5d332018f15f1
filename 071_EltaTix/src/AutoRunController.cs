/*
 * Advances the slideshow automatically during Play. When Play starts or the page changes, any
 * pending timer and video hook are cleared. It then waits in one of three ways. If an AI is
 * present and set to talk, it waits for the AI to finish speaking. If the page has auto-play
 * videos, it waits for the longest one to complete. Otherwise it waits one second. Advancing is
 * skipped while the AI is in the Exit state. While the window is minimized, the wait is retried
 * every second. InitModule must be called before any of this happens, and ReleaseModule undoes its
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.MediaComponent;
using PriviZo.PPTPage;
using UnityEngine;

namespace EltaTix
{
    public class AutoRunController
    {
        /// <summary>
        /// The state and page-switch handlers return immediately while this is false. InitModule
        /// sets it to false, so it must be set to true after InitModule.
        /// </summary>
        private bool isUseAutoRun;
        public bool IsUseAutoRun { get { return isUseAutoRun; } set { isUseAutoRun = value; } }

        /// <summary>
        /// Written by two window events and read by DoPlayMedia when its wait ends.
        /// </summary>
        bool isWindowMinimize = false;
        /// <summary>
        /// The pending page-advance coroutine. It is stopped before every new decision so that two
        /// timers cannot both advance the page.
        /// </summary>
        Task AutoRunTask = null;
        /// <summary>
        /// The video whose completion is hooked. It is kept so the hook can be removed when the
        /// page or state changes.
        /// </summary>
        ItemVideo autoRunVideo = null;

        private void ReleaseAutoRunVideo()
        {
            if (autoRunVideo != null)
            {
                autoRunVideo.PlayCompletedEvent -= OnPlayComplete;
                autoRunVideo = null;
            }
        }

        private static AutoRunController _instace = null;

        public void ReadAutoRunConfig()
        {
            IsUseAutoRun = false;
        }

        private AutoRunController()
        {
        }

        /// <summary>
        /// Double-checked locking on locker, so concurrent first accesses still create a single
        /// instance.
        /// </summary>
        public static AutoRunController Instance
        {
            get
            {
                if (_instace == null)
                {
                    lock (locker)
                    {
                        if (_instace == null)
                        {
                            _instace = new AutoRunController();
                        }
                    }
                }
                return _instace;
            }
        }

        public void InitModule()
        {
            ReadAutoRunConfig();
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            WindowController.Instance.OnWindowStyleChanged += OnWindowStyleChanged;
            WndProcController.OnMinWindowEvent += OnMinWindowEvent;            
        }

        public void ReleaseModule()
        {
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            WindowController.Instance.OnWindowStyleChanged -= OnWindowStyleChanged;
            WndProcController.OnMinWindowEvent -= OnMinWindowEvent;
        }

        /// <summary>
        /// Edit does nothing. Play starts the auto-run decision. None stops the timer and drops the
        /// video hook.
        /// </summary>
        void OnStateTransition(object sender,StateTransitionEventArgs e)
        {
            if (!IsUseAutoRun) return;
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    break; 
                case FSMStateEnum.Play:
                    OnPlayState();
                    break; 
                case FSMStateEnum.None:
                    if (AutoRunTask != null)
                    {
                        AutoRunTask.Stop();
                    }
                    ReleaseAutoRunVideo();
                    break;
            }
        }

        void OnPlayState()
        {
            ReleaseAutoRunVideo();
            if (AutoRunTask != null)
            {
                AutoRunTask.Stop();
            }
            var curPageInstance = FileManager.Instance.CurrentFile.CurrentPage;
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // The decision is postponed: MakeRunTask repeats it on the current page once the
                // AI stops speaking.
                if (AIManager.Instance.CurrentAI != null && AITalkingDataManager.Instance.IsPerformTalk(AIAssistantComponent.AITalkingDataType.Talk))
                {                    
                    AIManager.Instance.OnAISpeakEnd += MakeRunTask;                    
                }
                else
                {
                    ItemVideo biggestVideo = null;
                    // Returns true with a null video when every auto-play video reports a duration
                    // of 0 or less. In that case neither a hook nor a timer is set.
                    if (GetmBiggestItem(curPageInstance, out biggestVideo))
                    {
                        if (biggestVideo != null)
                        {
                            biggestVideo.PlayCompletedEvent += OnPlayComplete;
                            autoRunVideo = biggestVideo;
                        }                        
                    }
                    else
                    {
                        // No auto-play video on the page, so the page advances after a fixed
                        // one-second stay.
                        AutoRunTask = Task.CreateTask(DoPlayMedia(1), true);
                    } 
                }
            }
        }

        void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (!IsUseAutoRun) return;
            ReleaseAutoRunVideo();
            if (AutoRunTask != null)
            {
                AutoRunTask.Stop();
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // The page is looked up from the event's file and index rather than from
                // CurrentPage.
                var curPage = FileManager.Instance.GetPage(e.File, e.CurrentIndex);
                if (AIManager.Instance.CurrentAI != null && AITalkingDataManager.Instance.IsPerformTalk(AIAssistantComponent.AITalkingDataType.Talk))
                {                    
                    AIManager.Instance.OnAISpeakEnd += MakeRunTask;                    
                }
                else
                {
                    ItemVideo biggestVideo = null;
                    if (GetmBiggestItem(curPage, out biggestVideo))
                    {
                        if (biggestVideo != null)
                        {
                            biggestVideo.PlayCompletedEvent += OnPlayComplete;
                            autoRunVideo = biggestVideo;
                        }
                    }
                    else
                    {
                        AutoRunTask = Task.CreateTask(DoPlayMedia(1), true);                       
                    }                   
                }
            }
        }

        /// <summary>
        /// The handler removes itself after firing, so one video completion advances at most one
        /// page.
        /// </summary>
        void OnPlayComplete(ItemVideo item)
        {            
            if (AIManager.Instance.AIState != EAIState.Exit)
            {
                PlayControl.Instance.SwitchNextPage();
            }
            item.PlayCompletedEvent -= OnPlayComplete;
        }

        void MakeRunTask(bool isComplete)
        {
            // When the speech ended incomplete and the AI is still active, it returns without
            // unsubscribing and keeps waiting for a later speech end.
            if(!isComplete && AIManager.Instance.CurrentAI.IsActive()) return;
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                ItemVideo biggestVideo = null;
                if (GetmBiggestItem(FileManager.Instance.CurrentFile.CurrentPage, out biggestVideo))
                {
                    if (biggestVideo != null)
                    {
                        // The previous hook is released only when a new video replaces it.
                        ReleaseAutoRunVideo();
                        biggestVideo.PlayCompletedEvent += OnPlayComplete;
                        autoRunVideo = biggestVideo;
                    }
                }
                else
                {
                    AutoRunTask = Task.CreateTask(DoPlayMedia(1), true);
                }
            }
            // Reached in every case except the early return, including when the state is no longer
            // Play.
            AIManager.Instance.OnAISpeakEnd -= MakeRunTask;
        }

        /// <summary>
        /// Returns whether the page has any auto-play video, and outputs the longest one. Only a
        /// strictly greater duration replaces the current best, so the first of equal videos wins:
        /// durations 5000, 8000, 8000 pick the second item.
        /// </summary>
        bool GetmBiggestItem(PageInstance page,out ItemVideo biggestItem)
        {
            bool hasAutoVideo = false;
            float videoItemDur = 0;
            biggestItem = null;
            if (page != null&&page.ListItems!=null)
            {
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo item = page.ListItems[i] as ItemVideo;
                    if (item != null)
                    {
                        if ((int)PLAYING_SETTING.AUTO_PLAY == item.GetMediaPlrStartMode())
                        {
                            hasAutoVideo = true;
                            if (item.GetMediaPlrVideoDuration() > videoItemDur)
                            {
                                biggestItem = item;
                                videoItemDur = item.GetMediaPlrVideoDuration();
                            }
                        }                        
                    }
                }
            }
            return hasAutoVideo;
        }

        /// <summary>
        /// The longest auto-play duration is divided by 1000 and one is added, so 8000 gives 9. A
        /// page with no auto-play video gives 1.
        /// </summary>
        float GetStayTime(PageInstance page)
        {
            float time = 0;
            if (page != null && page.ListItems != null)
            {
                float maxStayTime = 0;
                for (int i = 0; i < page.ListItems.Count; i++)
                {
                    ItemVideo item = page.ListItems[i] as ItemVideo;
                    if (item != null)
                    {
                        if (item.ItemVideoData.StartSetting == PLAYING_SETTING.AUTO_PLAY)
                        {
                            maxStayTime = item.GetMediaPlrVideoDuration() > maxStayTime ? item.GetMediaPlrVideoDuration() : maxStayTime;
                        }
                    }
                }
                time += maxStayTime / 1000f; 
            }
            if (time == 0)
                time = 1;
            else
                time++;
            return time; 
        }

        /// <summary>
        /// WaitForSecondsRealtime counts real time, ignoring Time.timeScale. While the window is
        /// minimized, the coroutine reschedules itself one second later instead of advancing, and
        /// it repeats until the window is restored.
        /// </summary>
        IEnumerator DoPlayMedia(float stayDuration)
        {
            yield return new WaitForSecondsRealtime(stayDuration);
            
            if (!isWindowMinimize)
            {
                if (AIManager.Instance.AIState != EAIState.Exit)
                {
                    PlayControl.Instance.SwitchNextPage();
                }
            }
            else
            {
                AutoRunTask = Task.CreateTask(DoPlayMedia(1), true);
            }
        }

        /// <summary>
        /// The flag changes only during Play. Style changes in other states leave it as it was.
        /// </summary>
        void OnWindowStyleChanged(object sender, WindowStyleEventArgs e)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                if (e.Style == WStyle.MINISIZE)
                {
                    isWindowMinimize = true;
                }
                else
                {
                    isWindowMinimize = false;
                }
            }
        }

        /// <summary>
        /// Also requires an open file, so minimize events with no file loaded are ignored.
        /// </summary>
        void OnMinWindowEvent(bool isMinize)
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && FileManager.Instance.CurrentFile != null)
            {
                if (isMinize)
                {
                    isWindowMinimize = true;
                }
                else
                {
                    isWindowMinimize = false;
                }

            }
        }

        static object locker = new object();
    }
}
