/*
 * Turns media playback events into statistics events. Init subscribes the handlers and Release
 * removes them, with _isInit keeping the two paired. Each handler looks up the data for one event
 * type and passes it to StatisticManager.
 */
using PriviZo.DataProvider;
using PriviZo.MediaComponent;
using PriviZo.Statistic;
using UnityEngine;

namespace EltaTix
{
    internal class StatisticsMediaModule
    {
        private static StatisticsMediaModule _instance;
        public static StatisticsMediaModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new StatisticsMediaModule();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Guards Init and Release so handlers are added and removed at most once per cycle.
        /// </summary>
        private bool _isInit = false;

        private static object locker = new object();

        private StatisticsMediaModule() { }

        public void Init()
        {
            if (!_isInit)
            {
                AddListener();
                _isInit = true;
            }
        }

        public void Release()
        {
            // Does nothing if Init has not run, so a second call has no effect.
            if (_isInit)
            {
                RemoveListener();
                _isInit = false;
            }
        }

        private void AddListener()
        {
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.AddListener(OnVideoEnterFullScreenPlayEvent);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.AddListener(OnVideoExitFullScreenPlayEvent);
            // Removing before adding keeps these C# event handlers from being attached twice if
            // AddListener runs again.
            MediaModuleEvent.OnPlayOrPauseVideoAction -= OnVideoPlayOrPauseEvent;
            MediaModuleEvent.OnPlayOrPauseVideoAction += OnVideoPlayOrPauseEvent;
            MediaModuleEvent.OnPlayOrPauseAudioAction -= OnAudioPlayOrPauseEvent;
            MediaModuleEvent.OnPlayOrPauseAudioAction += OnAudioPlayOrPauseEvent;
        }
        private void RemoveListener()
        {
            MediaModuleEvent.OnItemEnterFullScreenPlayEvent.RemoveListener(OnVideoEnterFullScreenPlayEvent);
            MediaModuleEvent.OnItemExitFullScreenPlayEvent.RemoveListener(OnVideoExitFullScreenPlayEvent);
            MediaModuleEvent.OnPlayOrPauseVideoAction -= OnVideoPlayOrPauseEvent;
            MediaModuleEvent.OnPlayOrPauseAudioAction -= OnAudioPlayOrPauseEvent;
        }

        /// <summary>
        /// Records one full-screen video play each time a video enters full screen. The item
        /// argument is not used.
        /// </summary>
        private void OnVideoEnterFullScreenPlayEvent(ItemVideo item)
        {
            #region 统计代码
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Video_FullPlay]);
            #endregion
        }

        /// <summary>
        /// 退出全屏或者视频播放完成后退出全屏
        /// </summary>
        private void OnVideoExitFullScreenPlayEvent(ItemVideo arg0)
        {
            #region 统计代码
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Video_ExitFull]);
            #endregion
        }
        private void OnVideoPlayOrPauseEvent(ItemVideo item,bool isPlay)
        {
            #region 统计代码
            // Only the play transition is counted; pausing records nothing.
            if (isPlay)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Video_Play]);
            }
            #endregion
        }
        private void OnAudioPlayOrPauseEvent(ItemAudio item, bool isPlay)
        {
            #region 统计代码
            // Same rule as for video: only plays are counted, with a debug log line before the
            // audio statistic is sent.
            if (isPlay)
            {
                Debug.Log("OnAudioPlayOrPauseEvent");
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Audio_Play]);
            }
            #endregion
        }
    }
}
