/*
 * Plays a slide page's video and audio items in order while the page is being recorded. SwitchPage
 * resets each media item and queues it: items that some page action targets go into one queue, and
 * all other media go into another. StartRecordPage starts the plain queue, and each item's
 * completion starts the next one. Action-linked items start only when the action module reports an
 * action finished for that item. InitRecordComponent and ReleaseRecordComponent bracket a
 * recording session by turning page-switch control off and back on and by adding and removing the
 * action listener.
 */
using Autofac;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.PPTPage;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace EltaTix
{
    public class RecordMediaComponent : IRecordComponent
    {
        /// <summary>
        /// Media with no page action, played back to back from StartRecordPage and advanced by each
        /// item's completion callback.
        /// </summary>
        private readonly Queue<BaseInstance> _mediaInstances = new Queue<BaseInstance>();
        /// <summary>
        /// Media targeted by a page action; the head item leaves only once a finished action names
        /// its id.
        /// </summary>
        private readonly Queue<BaseInstance> _mediaHasActionInstances = new Queue<BaseInstance>();
        /// <summary>
        /// Cross-page audios that StopMedia left playing; they keep sounding across page switches
        /// until ReleaseRecordComponent stops them.
        /// </summary>
        private readonly List<ItemAudio> _globalAudios = new List<ItemAudio>();
        
        private PageInstance _recordPage;
        private BaseInstance _curPlayingMedia;
        private BaseInstance _curPlayingMediaHasAction;
        
        public void InitRecordComponent()
        {
            // Page switching by MediaPlayControl is turned off for the session so that media
            // playback alone drives the recorded page.
            Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().EnableSwitchPaageControl = false;
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompeleted);
        }

        public void ReleaseRecordComponent()
        {
            Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().EnableSwitchPaageControl = true;
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompeleted);

            // Stopping the page first moves any cross-page audio into _globalAudios, so the loop
            // below also stops it.
            StopRecordPage();
            _recordPage = null;
            _globalAudios.ForEach(audio => audio?.Stop());
            _globalAudios.Clear();
        }

        /// <summary>
        /// Each finished action retries the head of the action-linked queue, which starts only if
        /// its own action is among the finished ones.
        /// </summary>
        private void OnActionCompeleted(ActionData actionData)
        {
            PlayNextMediaHasAction();
        }

        public void SwitchPage(PageInstance page)
        {
            _recordPage = page;
            if(_recordPage != null)
            {
                Autofac.DependencyInjection.Container.Resolve<MediaPlayControl>().Reset(page);
                // Ids of the items that have actions; the query is lazy and is enumerated again
                // for each Contains call below.
                var hasActionItems = _recordPage.Actions.Select(action => action.itemId);
                _recordPage.ListItems.ForEach(item =>
                {
                    if (item is ItemVideo || item is ItemAudio)
                    {
                        // Each media item is rewound or stopped before it is queued, so playback
                        // starts from a known state.
                        ResetMedia(item);
                        if (hasActionItems.Contains(item.Data.Id))
                        {
                            _mediaHasActionInstances.Enqueue(item);
                        }
                        else
                        {
                            _mediaInstances.Enqueue(item);
                        }
                    }
                });
            }
        }

        public void StartRecordPage()
        {
            PlayNextMedia();
        }

        public void StopRecordPage()
        {
            // Completion handlers are detached before stopping, so a stop cannot trigger the next
            // item.
            StopMedia(_curPlayingMedia);
            StopMedia(_curPlayingMediaHasAction);
            _curPlayingMedia = null;
            _curPlayingMediaHasAction = null;
            _mediaInstances.Clear();
            _mediaHasActionInstances.Clear();
        }

        private void ResetMedia(BaseInstance item)
        {
            if (item is ItemVideo)
            {
                var video = item as ItemVideo;
                video.Reset();
            }
            else if (item is ItemAudio)
            {
                var audio = item as ItemAudio;
                audio.Stop();
            }
        }

        private void StopMedia(BaseInstance item)
        {
            if (item is ItemVideo)
            {
                var video = item as ItemVideo;
                video.PlayCompletedEvent -= OnVideoPlayCompletedEvent;
                // Window-mode videos are shown full screen by PlayMedia, and this switches them
                // back.
                if(video.ItemVideoData.FullScreenMode == (int)FullScreenMode.Window)
                {
                    video.SwitchToWindows();
                }
                video.Stop();
            }
            else if (item is ItemAudio)
            {
                var audio = item as ItemAudio;
                audio.AudioPlayer?.OnMovieEnd?.RemoveListener(OnAudioPlayCompleted);
                // 跨幻灯页播放音频不停止播放
                if (!audio.IsCrossPPTPlay)
                {
                    audio.Stop();
                }
                else
                {
                    // A cross-page audio is not stopped here but kept so that release can stop it
                    // later.
                    _globalAudios.Add(audio);
                }
            }
        }

        private void PlayMedia(BaseInstance item)
        {
            if (item is ItemVideo)
            {
                var video = item as ItemVideo;
                // The handler detaches itself on completion, and StopMedia detaches it as well, so
                // it is not attached twice for one playback.
                video.PlayCompletedEvent += OnVideoPlayCompletedEvent;
                if (video.ItemVideoData.FullScreenMode == (int)FullScreenMode.Window)
                {
                    video.SwitchToScreen();
                }
                video.Play();
            }
            else if (item is ItemAudio)
            {
                var audio = item as ItemAudio;
                audio.AudioPlayer?.OnMovieEnd?.AddListener(OnAudioPlayCompleted);
                audio.Play();
            }
            else
            {
                // Only videos and audios can be played; any other item is logged and the queue
                // stops advancing.
                LogHelper.LogError($"{GetType()} PlayMedia : no meida instance, type={item?.GetType()}");
            }
        }

        private void OnVideoPlayCompletedEvent(ItemVideo video)
        {
            video.PlayCompletedEvent -= OnVideoPlayCompletedEvent;
            // The completed video is matched against the two current slots to decide which queue
            // advances.
            if (_curPlayingMedia == video)
            {
                PlayNextMedia();
            }
            else if (_curPlayingMediaHasAction == video)
            {
                PlayNextMediaHasAction();
            }
        }
        
        private void OnAudioPlayCompleted()
        {
            // The end event carries no sender, so the code checks the plain slot first and then
            // the action slot with MedieIsPlayOver.
            if (MedieIsPlayOver(_curPlayingMedia))
            {
               (_curPlayingMedia as ItemAudio)?.AudioPlayer?.OnMovieEnd?.RemoveListener(OnAudioPlayCompleted);
                PlayNextMedia();
            }
            else if (MedieIsPlayOver(_curPlayingMediaHasAction))
            {
                (_curPlayingMediaHasAction as ItemAudio)?.AudioPlayer?.OnMovieEnd?.RemoveListener(OnAudioPlayCompleted);
                PlayNextMediaHasAction();
            }
        }

        private void PlayNextMedia()
        {
            if (_mediaInstances.Count > 0)
            {
                _curPlayingMedia = _mediaInstances.Dequeue();
                PlayMedia(_curPlayingMedia);
            }
        }
        
        private void PlayNextMediaHasAction()
        {
            if (_mediaHasActionInstances.Count > 0 && _recordPage != null)
            {
                // With nothing playing yet, the slot is null and MedieIsPlayOver returns true, so
                // the first item is allowed to start.
                var bPlayNext = MedieIsPlayOver(_curPlayingMediaHasAction);
                if (bPlayNext)
                {
                    var curMedieInstance = _mediaHasActionInstances.Peek();
                    var hasPlayActions = PlayActionControl.Instance.GetPlayOverActions();

                    // Peek leaves the item queued, so if no finished action names it yet, a later
                    // action completion retries.
                    bPlayNext = hasPlayActions != null && hasPlayActions.Any(action => action.Action.itemId == curMedieInstance.Data.Id);
                }

                if (bPlayNext)
                {
                    _curPlayingMediaHasAction = _mediaHasActionInstances.Dequeue();
                    PlayMedia(_curPlayingMediaHasAction);
                }
            }
        }

        /// <summary>
        /// 媒体内容是否播放完毕
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool MedieIsPlayOver(BaseInstance item)
        {
            // Null or non-media items count as finished.
            bool bResult = true;
            if (item is ItemVideo)
            {
                var videoInstance = item as ItemVideo;
                if(videoInstance.ItemVideoData != null && videoInstance.VideoPlayer?.MpCtrl != null)
                {
                    // A video counts as finished when its end point matches the full duration
                    // within 0.005; for example, endLocation 12.0 against a duration of 12.003
                    // gives 0.003, which is true.
                    bResult = System.Math.Abs(videoInstance.ItemVideoData.endLocation - videoInstance.VideoPlayer.MpCtrl.VideoDuration) < 0.005;
                }
            }
            else if (item is ItemAudio)
            {
                var data = (item as ItemAudio).ItemDataAudio;
                if(data != null)
                {
                    // Audio uses the same 0.005 tolerance between audioDuration and endLocation.
                    bResult = System.Math.Abs(data.audioDuration - data.endLocation) < 0.005;
                }
            }
            return bResult;
        }
    }
}
