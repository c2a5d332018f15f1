/*
 * Holds at most one MediaPlayerController and exposes its playback, layout and settings through a
 * simpler facade. CreateMediaPlayer releases the previous controller, creates a new one and
 * subscribes to its load-completed event and to the static MediaModuleEvent play-completed event.
 * It then builds the player under the given parent, and Release undoes those subscriptions and
 * drops the controller. Most methods forward to the controller only when one exists, but the
 * properties in the external-interface region use it without a check and need CreateMediaPlayer
 * first. Load completion calls SetDuration and then raises OnLoadMovieCompletedEvent, while play
 * completion is relayed through PlayCompletedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
    public class VideoPlayerService
    {
        public event Action OnLoadMovieCompletedEvent;
        public event Action<ItemVideo> PlayCompletedEvent;

        /// <summary>
        /// Null before the first CreateMediaPlayer and after Release; the null guards throughout
        /// the class test this field.
        /// </summary>
        private MediaPlayerController _mpctrl;

        /// <summary>
        /// Any previous controller is released first, so the static MediaModuleEvent holds only
        /// one subscription from this service at a time.
        /// </summary>
        public Transform CreateMediaPlayer(ItemVideo item, Transform parent, string prefviewpath = "", string prefcontrollerpath = "", string prefplayerpath = "")
        {
            Release();
            _mpctrl = new MediaPlayerController();
            // Both handlers are attached before Create runs, so a completion raised during Create
            // still reaches this service.
            _mpctrl.OnLoadMovieCompletedEvent += OnLoadMovieCompleted;

            // A null item is only skipped for logging; it is still passed to Create.
            if(item != null)
            {
                Debug.Log(string.Format(string.Format(" ## Uni Output ## cls:VideoPlayerService func:CreateMediaPlayer info: media controller add play movie completed event item video {0} ", item.Data.Id)));
            }

            // The static event keeps a reference to this service until Release detaches it, so a
            // service dropped without calling Release stays subscribed.
            MediaModuleEvent.OnPlayMovieCompletedEvent += this.OnPlayMovieCompleted;
            Transform mediatf = _mpctrl.Create(item, prefviewpath, prefcontrollerpath, prefplayerpath, parent);

            return mediatf;
        }

        public void Release()
        {
            if (_mpctrl != null)
            {
                // The static unsubscribe uses the same check because that subscription is made
                // only alongside a controller in CreateMediaPlayer; both handlers are detached
                // before _mpctrl.Release runs.
                _mpctrl.OnLoadMovieCompletedEvent -= OnLoadMovieCompleted;
            }

            if(_mpctrl != null)
            {
                MediaModuleEvent.OnPlayMovieCompletedEvent -= this.OnPlayMovieCompleted;
            }

            // Safe to call when _mpctrl is already null.
            if (_mpctrl != null)
            {
                _mpctrl.Release();
            }
            // Clearing the field turns every guarded method into a no-op until the next
            // CreateMediaPlayer.
            _mpctrl = null;
        } 

        public MediaPlayerController MpCtrl
        {
            get { return _mpctrl;  }
        }

        /// <summary>
        /// Play, Stop and Pause do nothing when no controller exists.
        /// </summary>
        public void Play()
        {
            if (_mpctrl != null)
            {
                _mpctrl.DoMediaControl(QUASABEX.MediaPlayer.MediaPlayStates.mpsPlay);
            }
        }

        public void Stop()
        {
            if (_mpctrl != null)
            {
                // Stop is expressed as the mpsNone play state.
                _mpctrl.DoMediaControl(QUASABEX.MediaPlayer.MediaPlayStates.mpsNone);
            }
        }

        public void Pause()
        {
            if (_mpctrl != null)
            {
                _mpctrl.DoMediaControl(QUASABEX.MediaPlayer.MediaPlayStates.mpsPause);
            }
        }

        /// <summary>
        /// Handlers are added to the current controller's view; a controller created later by
        /// CreateMediaPlayer does not have them, so they must be added again after each creation.
        /// </summary>
        public void AddWindowBtnClickEvent(UnityAction OnSwitchWindowBtnClickEvent)
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.AddWindowBtnClickEvent(OnSwitchWindowBtnClickEvent);
            }
        }

        public void AddFullScreenBtnClickEvent(UnityAction OnSwitchFullScreenBtnClickEvent)
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.AddFullScreenBtnClickEvent(OnSwitchFullScreenBtnClickEvent);
            }
        }

        public void SetCtlPanelTag(string tag)
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.PlayerPanel.SetCtlPanelTag(tag);
            }
        }

        public void SetCtrlPanelLayer(int layer)
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.PlayerPanel.SetCtlPanelLayer(layer);
            }
        }

        public void SetCtlPanelVisible(bool visible)
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.PlayerPanel.SetVisible(visible);
            }
        }

        public Graphic GetPlayScreen()
        {
            if (_mpctrl != null)
            {
                // Returns null when no controller exists, so callers must check the result.
                return _mpctrl.MediaPlayerView.PlayerScreenProxy;
            }
            return null;
        }

        public void SwitchToWindows()
        {
            if (_mpctrl != null)
            {
                // Both switches pass the view's own GameObject as the target of the switch.
                _mpctrl.MediaPlayerView.SwitchWindow(_mpctrl.MediaPlayerView.gameObject);
            }
        }

        public void SwitchToScreen()
        {
            if (_mpctrl != null)
            {
                _mpctrl.MediaPlayerView.SwitchFullScreen(_mpctrl.MediaPlayerView.gameObject);
            }
        }

        #region -- 对外接口 --
        public int iMediaMode
        {
            // Exposes the controller's enum as an int; the cast back in the setter does no range
            // check, so callers must pass a defined MEDIA_MODE value.
            get
            {
                return (int)this._mpctrl.MediaMode;
            }
            set
            {
                this._mpctrl.MediaMode = (MEDIA_MODE)value;
            }
        }

        public int iStartSetting
        {
            get
            {
                return (int)this._mpctrl.StartSetting;
            }
            set
            {
                this._mpctrl.StartSetting = (PLAYING_SETTING)value;
            }
        }

        public float iVideoDuration
        {
            get
            {
                // The getter truncates through an int cast before returning a float, so a duration
                // of 12345.6 reads back as 12345; the setter stores the float unchanged.
                return (int)_mpctrl.VideoDuration;
            }
            set
            {
                _mpctrl.VideoDuration = value;
            }
        }

        public bool bCtrlsHide
        {
            get
            {
                return this._mpctrl.bCtrlsHide;
            }
            set
            {
                this._mpctrl.bCtrlsHide = value;
            }
        }

        public bool bLoop
        {
            get
            {
                return this._mpctrl.bLoop;
            }
            set
            {
                this._mpctrl.bLoop = value;
            }
        }

        public int videoStyleID
        {
            get
            {
                return this._mpctrl.videoStyleID;
            }
            set
            {
                this._mpctrl.videoStyleID = value;
            }
        }

        public bool bSwitchEffect
        {
            get
            {
                return this._mpctrl.IsSwitchEffect;
            }
            set
            {
                this._mpctrl.IsSwitchEffect = value;
            }
        }
        public int iFullScreenMode {
            get 
            {
                return this._mpctrl.FullScreenMode;
            }
            set
            {
                this._mpctrl.FullScreenMode = value;
            }
        }
        /// <summary>
        /// 播放结束后是否回滚到起始位置
        /// </summary>
        public bool bRewindAfterEnding
        {
            get
            {
                return _mpctrl.RewindAfterEnding;
            }
            set
            {
                _mpctrl.RewindAfterEnding = value;
            }
        }

        //编辑模式
        public void EnterEditMode()
        {
            if (_mpctrl != null)
            {
                _mpctrl.EnterEditMode();
            }
        }

        public void LeaveEditMode()
        {
            if (_mpctrl != null)
            {
                _mpctrl.LeaveEditMode();
            }
        }
        
        /// <summary>
        /// 是否显示音量板
        /// </summary>
        public void SetVolumn(float val, bool showVolumePanel = false)
        {
            if (_mpctrl != null)
            {
                _mpctrl.SetVolWithoutEvent(val, showVolumePanel);
            }
        }

        /// <summary>
        /// 视频播放重置
        /// </summary>
        public void Reset()
        {
            if (_mpctrl != null)
            {
                _mpctrl.Reset();
            }
        }
        /// <summary>
        /// 播放、准备就绪
        /// </summary>
        public void PrePlay()
        {
            if (_mpctrl != null)
            {
                _mpctrl.PrePlay();
            }
        }

        /// <summary>
        /// 全屏状态放大缩小进度条适配
        /// </summary>
        public void CheckFullScreen()
        {
            if (_mpctrl != null)
            {
                _mpctrl.CheckFullScreen();
            }
        }
        /// <summary>
        /// 按动画时长 按毫秒级累加
        /// </summary>
        /// <param name="milliSeconds"></param>
        /// <param name="ToEnd"></param>
        public void Forward(float milliSeconds, UnityAction<bool> ToEnd)
        {
            // The seek time and VideoDuration are compared in the same units as milliSeconds. At
            // 9000 with a duration of 10000, a step of 2000 reaches 11000, so the seek is clamped
            // to 10000 and ToEnd gets true. A step of 500 moves to 9500 and ToEnd gets false;
            // landing exactly on the duration also reports true.
            if (_mpctrl != null)
            {
                LogHelper.Log("_mpctrl.SeekTimeMs" + _mpctrl.SeekTimeMs, LogHelper.LogType.Error);
                if ((_mpctrl.SeekTimeMs + milliSeconds) >= _mpctrl.VideoDuration)
                {
                    _mpctrl.SeekTimeMs = _mpctrl.VideoDuration;
                    if (ToEnd != null)
                        ToEnd(true);
                }
                else
                {
                    _mpctrl.SeekTimeMs += milliSeconds;
                    if (ToEnd != null)
                        ToEnd(false);
                }
            }
        }

        /// <summary>
        /// 按动画时长 按毫秒级回退
        /// </summary>
        /// <param name="milliSeconds"></param>
        /// <param name="ToStart"></param>
        public void Backward(float milliSeconds, UnityAction<bool> ToStart)
        {
            // At 300, a step of 500 would go below zero, so the seek is clamped to 0 and ToStart
            // gets true. A step of exactly 300 lands on 0 through the else branch and reports
            // false. Neither callback runs when no controller exists.
            if (_mpctrl != null)
            {
                LogHelper.Log("_mpctrl.SeekTimeMs" + _mpctrl.SeekTimeMs, LogHelper.LogType.Error);
                if ((_mpctrl.SeekTimeMs - milliSeconds) < 0)
                {
                    _mpctrl.SeekTimeMs = 0;
                    if (ToStart != null)
                        ToStart(true);
                }
                else
                {
                    _mpctrl.SeekTimeMs -= milliSeconds;
                    if (ToStart != null)
                        ToStart(false);
                }
            }
        }

        /// <summary>
        /// 重置后重新播放
        /// </summary>
        public void Replay()
        {
            if (_mpctrl != null)
            {
                // Reset runs before play so playback starts again from the reset state.
                _mpctrl.Reset();
                _mpctrl.DoMediaControl(QUASABEX.MediaPlayer.MediaPlayStates.mpsPlay);
            }
        }

        /// <summary>
        /// 视频播放完触发事件
        /// </summary>
        /// <param name="onMoviePlayEnd"></param>
        internal void AddMoviePlayEndEvent(UnityAction onMoviePlayEnd)
        {
            if (_mpctrl != null)
            {
                _mpctrl.AddMoviePlayEndEvent(onMoviePlayEnd);
            }
        }

        /// <summary>
        /// 获取媒体像素宽高
        /// </summary>
        /// <returns></returns>
        public Vector2 GetVideoSize()
        {
            Vector2 size = Vector2.zero;
            if (_mpctrl != null)
            {
                // Returns Vector2.zero when no controller exists, which callers cannot tell apart
                // from a video of zero size.
                size = _mpctrl.GetVideoPixelSize();
            }
            return size;
        }

        /// <summary>
        /// 增加新的视频资源资源列表
        /// </summary>
        /// <param name="resPath"></param>
        public void LoadVideoRes(string resPath)
        {
            if(_mpctrl != null)
            {
                _mpctrl.LoadVideoRes(resPath);
            }
        }


        /// <summary>
        /// 重置媒体尺寸
        /// </summary>
        public void ReSetSize()
        {
            if (_mpctrl != null)
            {
                _mpctrl.ReSetSize();
            }
        }

        public bool SetAfterLoadCallback(Action<ItemVideo> callback)
        {
            // The result tells the caller whether the callback was registered; false means no
            // controller exists yet.
            if (_mpctrl == null)
            {
                return false;
            }
            _mpctrl.SetMovieInfoReadyCallback(callback);
            return true;
        }

        #endregion
        /// <summary>
        /// 预览视频form样式
        /// </summary>
        /// <param name="value"></param>
        public void PreviewVideoStyle(int value)
        {
            if (_mpctrl != null)
            {
                _mpctrl.PreviewVideoStyle(value);
            }
        }
        /// <summary>
        /// 取消预览视频form样式
        /// </summary>
        public void CancelPreviewVideoStyle()
        {
            if (_mpctrl != null)
            {
                _mpctrl.CancelPreviewVideoStyle();
            }
        }
        /// <summary>
        /// 允许使可见和不可见
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetVideoTransparent(bool isVisible)
        {
            if (_mpctrl != null)
            {
                // Transparency is 100 for visible and 0 for hidden, and the control panel's
                // GameObject is activated or deactivated to match.
                if (isVisible)
                {
                    _mpctrl.SetVideoTransparency(100f); ;
                }
                else
                {
                    _mpctrl.SetVideoTransparency(0f); ;
                }
                //播放器按钮
                _mpctrl.MediaPlayerView.PlayerPanel.gameObject.SetActive(isVisible);
            }
        }

        void OnLoadMovieCompleted()
        {
            if (_mpctrl != null)
            {
                // SetDuration runs before the public event, so subscribers see the controller
                // after its duration has been set.
                _mpctrl.SetDuration();
            }

            if (OnLoadMovieCompletedEvent != null)
            {
                OnLoadMovieCompletedEvent();
            }
        }

        private void OnPlayMovieCompleted(ItemVideo itemVideo)
        {
            // This handler sits on a static event and does not compare itemVideo with this
            // service's own item, so it relays every completion raised there; a null item is
            // logged and dropped.
            if (itemVideo == null)
            {
                Debug.LogError(string.Format(" ## Uni Output ## cls:VideoPlayerService func:OnPlayMovieCompleted info: video is null "));
                return;
            }
            Debug.Log(string.Format(" ## Uni Output ## cls:VideoPlayerService func:OnPlayMovieCompleted info: media player add play completed event "));
            // Without subscribers the completion is only logged as a warning.
            if (PlayCompletedEvent != null)
            {
                PlayCompletedEvent(itemVideo);
            }
            else
            {
                Debug.LogWarning(string.Format(" ## Uni Output ## cls:VideoPlayerService func:OnPlayMovieCompleted info: media player add play completed event "));
            }



        }
    }

}
