/*
 * Plays one resource-center audio file in a dialog and reports its playback state back to the list
 * item that started it. OnEnter finds the PPTMediaPlayer on the same GameObject and subscribes to
 * its end, ready, error and progress events. SetData resolves the entity's local file, loads it
 * and plays it, and stores the entity and handler that later callbacks report to. While playing,
 * progress updates push a "current/total" time string to the handler; the end of playback pauses
 * the item and closes the dialog.
 */
using RenderHeads.Media.AVProVideo;
using System;
using QUASABEX.MediaPlayer;
using EltaTix.ResourcesCenterData;
using UnityEngine;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "AudioPreview.prefab")]
    public class AudioPreview : DlgModelBase
    {
        /// <summary>
        /// Set in OnEnter and stays null if the GameObject has no PPTMediaPlayer; the event hookup
        /// and both time helpers check for that.
        /// </summary>
        private PPTMediaPlayer _audioPlayer;
        private ListViewAudioHandler currentHandler;
        public ResourceEntity CurrentEntity = null;

        public PPTMediaPlayer AudioPlayer => _audioPlayer;
        protected override void OnEnter()
        {
            base.OnEnter();
            _audioPlayer = gameObject.GetComponent<PPTMediaPlayer>();
            if (_audioPlayer != null)
            {
                _audioPlayer.Isloop = false;
                _audioPlayer.Volume = 1f;
                _audioPlayer.OnMovieEnd.AddListener(OnAudioEnd);
                _audioPlayer.OnMovieReady.AddListener(OnAudioReady);
                _audioPlayer.OnMovieErrorOccurred.AddListener(OnAudioError);
                _audioPlayer.OnProgressChanged.AddListener(OnAudioProgress);
            }
        }

        /// <summary>
        /// Stops playback, tells the handler to show the item as paused, then closes this dialog.
        /// It runs from the player's end event and again from OnExit after the listeners are
        /// removed.
        /// </summary>
        public void OnAudioEnd()
        {
            _audioPlayer.Stop();
            if (CurrentEntity != null){
                if(currentHandler != null){
                    currentHandler.setAudioPause(CurrentEntity);
                }
            }
            UIManager.Instance.Close(this);
        }

        private void OnAudioReady()
        {
            if (CurrentEntity != null){
                if(currentHandler != null){
                    currentHandler.setAudioReady(CurrentEntity);
                }
            }
        }

        private void OnAudioError(Exception e)
        {
            if (CurrentEntity != null){
                if(currentHandler != null){
                    currentHandler.setAudioPause(CurrentEntity);
                }
            }
        }

        protected override void OnExit()
        {
            if (_audioPlayer != null)
            {
                _audioPlayer.OnMovieEnd.RemoveListener(OnAudioEnd);
                _audioPlayer.OnMovieReady.RemoveListener(OnAudioReady);
                _audioPlayer.OnMovieErrorOccurred.RemoveListener(OnAudioError);
                _audioPlayer.OnProgressChanged.RemoveListener(OnAudioProgress);
            }
            OnAudioEnd();
            base.OnExit();
        }

        /// <summary>
        /// 音波点击后的函数 loda文件
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="listViewAudioHandler"></param>
        public void SetData(ResourceEntity entity, ListViewAudioHandler listViewAudioHandler)
        {
            this.currentHandler = listViewAudioHandler;
            CurrentEntity = entity;
            // LoadFile maps the entity identifier under the "Audio" category to a local path. Only
            // an existing file is loaded and played; otherwise an error is logged and nothing
            // plays.
            string path = ResourcesCenterDataMgr.Instance.LoadFile("Audio", entity.Identifier);
            if (System.IO.File.Exists(path))
            {
                _audioPlayer.Load(path);
                _audioPlayer.Play();
            }
            else
            {
                Debug.LogError("音频文件不存在！！ ");
            }
        }
        public void SetAudioItemStatePause()
        {

        }

        public void OnAudioProgress(float progress)
        {
            if (_audioPlayer != null)
            {
                // Reports only while the player is in the play state, so progress events that
                // arrive while paused or stopped leave the item's time text unchanged.
                if (_audioPlayer.CurrentStates == MediaPlayStates.mpsPlay)
                {
                    if (CurrentEntity != null){
                        if(currentHandler != null){
                            currentHandler.ChangAudioTime(CurrentEntity,GetCurrentTimeString() + "/" + GetTotalTimeString());
                        }
                    }
                }
            }
        }

        public string GetCurrentTimeString()
        {
            float time = 0;
            if (_audioPlayer != null)
            {
                // SeekTimeMs is in milliseconds, so dividing by 1000 gives seconds; for example,
                // 83500 becomes 83.5 before formatting. With no player the time is 0.
                time = _audioPlayer.SeekTimeMs;
            }
            time = time /1000;
            string res = PriviZo.MediaComponent.Helper.GetTimeString(time, false);
            return res;
        }

        public string GetTotalTimeString()
        {
            float time = 0;
            if (_audioPlayer != null && _audioPlayer.mediaInfo != null)
            {
                // The duration is converted from milliseconds in the same way. With no player or
                // no media info yet, the total formats as zero.
                time = _audioPlayer.mediaInfo.duration;
            }
            time = time / 1000;
            string res = PriviZo.MediaComponent.Helper.GetTimeString(time, false);
            return res;
        }
    }
}
