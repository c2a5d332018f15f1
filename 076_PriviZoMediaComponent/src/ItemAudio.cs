/*
 * Builds and runs one audio element on a slide: a UI icon (Root), a separate media player object
 * and a floating control panel. Create instantiates the icon, places it from the stored data,
 * starts the AudioInit coroutine and registers the item and its edit/play-mode listeners;
 * AudioInit runs one frame later and builds the player and panel, then loads the file. The
 * player's ready, end and error events then drive visibility, trimming of cut audio and looping.
 * Playback methods forward to the player and notify StateChangeDelegate, while SyncData writes the
 * Root transform back into the shared ItemDataAudio.
 */
using QUASABEX.MediaPlayer;
using PriviZo.DataProvider.BaseData;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// 媒体元素-音频元素:抽象创建数据过程
    /// 编辑音频文件-保存到PPT目录下，引用播放
    /// 支持动态创建和删除
    /// </summary>
    public class ItemAudio : BaseInstance
    {
        /// <summary>
        /// Invoked at the end of AudioInit, after the player and control panel are set up, not when
        /// Create returns.
        /// </summary>
        public UnityAction OnAudioCreateCompletedCallback;

        /// <summary>
        /// Created in AudioInit, so it is null for at least one frame after Create; every playback
        /// method checks for that.
        /// </summary>
        [Regardless]
        private IMediaPlayerCtrl _audioPlayer; //大部分会脱离GameObject，会更换
        /// <summary>
        /// Player GameObject created in AudioInit under the shared "AudioPlayers" container, and
        /// destroyed in Destroy.
        /// </summary>
        [Regardless]
        private GameObject _playerObj;
        /// <summary>
        /// Floating control panel created once in AudioInit and destroyed along with this item in
        /// Destroy.
        /// </summary>
        [Regardless]
        private AudioPlayerView audioController;
        /// <summary>
        /// Called after Play, Pause, Stop and at the end of playback, so UI can refresh from the
        /// current state.
        /// </summary>
        [Regardless]
        private StateChangeCallBack stateChangeCallBack;

        public IMediaPlayerCtrl AudioPlayer { get { return _audioPlayer; } }

        /// <summary>
        /// Static, so one handler receives load errors from every audio item together with the item
        /// that failed.
        /// </summary>
        private static UnityAction<Exception, ItemAudio> _onLoadError;
        /// <summary>
        /// 音频加载出错
        /// </summary>
        public static UnityAction<Exception, ItemAudio> OnLoadError
        {
            get { return _onLoadError; }
            set { _onLoadError = value; }
        }



        /// <summary>
        /// 音量
        /// </summary>
        private float oldvalue;

        public ItemDataAudio ItemDataAudio
        {
            // Yields null when Data holds some other type, and most members below would then
            // throw.
            get { return Data as ItemDataAudio; }
        }

        public StateChangeCallBack StateChangeDelegate
        {
            get { return stateChangeCallBack; }
            set { stateChangeCallBack = value; }
        }

        #region audio player var
        /// <summary>
        /// Only updates the stored value; SetMediaVolume also pushes the value to a live player and
        /// the slider.
        /// </summary>
        public float Volume { get { return ItemDataAudio.Volume; } set { ItemDataAudio.Volume = value; } }
        public float ControlTimer { get { return ItemDataAudio.controlTimer; } set { ItemDataAudio.controlTimer = value; } }
        public bool IsLoop
        {
            get { return ItemDataAudio.isLoop; }
            set
            {
                ItemDataAudio.isLoop = value;
                // Before AudioInit has run there is no player, and AudioInit later copies this
                // stored flag into it.
                if (_audioPlayer != null)
                {
                    _audioPlayer.Isloop = value;
                }
            }
        }
        public AudioPlayerView AudioController
        {
            get { return audioController; }
            set { audioController = value; }
        }

        /// <summary>
        /// 跨PPT的音频是否播放
        /// </summary>
        public bool IsCrossPPTPlay { get { return ItemDataAudio.isCrossPPTPlay; } set { ItemDataAudio.isCrossPPTPlay = value; } }

        /// <summary>
        /// PPT演示模式下是否显示音频
        /// </summary>
        public bool IsHideWhenPlay { get { return ItemDataAudio.isHideWhenPlay; } set { ItemDataAudio.isHideWhenPlay = value; } }

        /// <summary>
        /// 播放方式：自动/手动
        /// </summary>
        public AudioStartType StartType
        {
            get
            {
                return ItemDataAudio.startType;
            }
            set
            {
                // Assigns only when the value actually changes.
                if (ItemDataAudio.startType != value)
                {
                    ItemDataAudio.startType = value;
                    if (value == AudioStartType.auto)
                    {
                    }

                }
            }
        }
#endregion

        public string FileTitle
        {
            get { return ItemDataAudio.fileTitle; }
            set { ItemDataAudio.fileTitle = value; }
        }

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ItemAudio()
        {
            Data = new ItemDataAudio();
        }

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="data"></param>
        public ItemAudio(ItemDataAudio data)
        {
            Data = data;
        }

        public ItemAudio(ItemDataAudio data, UnityAction OnAudioCreateCompletedCallback)
        {
            Data = data;
            this.OnAudioCreateCompletedCallback = OnAudioCreateCompletedCallback;
        }

        /// <summary>
        /// Copies the playback settings only; id, paths, size, transform and cut fields keep the
        /// ItemDataAudio defaults.
        /// </summary>
        public ItemAudio(IItemAudioData data)
        {
            ItemDataAudio dataAudio = new ItemDataAudio()
            {
                isCrossPPTPlay = data.IsCrossPPTPlay,
                isHideWhenPlay = data.IsHideWhenPlay,
                isLoop = data.IsLoop,
                startType = data.StartType,
                volume = data.Volume,
                controlTimer = data.ControlTimer
            };

            Data = dataAudio;
        }

        /// <summary>
        /// 创建音频元素
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="callback"></param>
        public override void Create(GameObject parent, Action callback)
        {
            // Calling Create again on an item that already has a Root skips building it, but still
            // runs base.Create and the callback.
            if (Root == null)
            {
                //初始化显示
                GameObject obj = MediaResources.AUDIO_PREFAB;
                if (obj != null)
                {
                    Root = UnityEngine.Object.Instantiate(obj);
                    // The player object created in AudioInit gets this same name.
                    Root.name = "Audio=" + ItemDataAudio.Id;
                    //父类赋值
                    ParseToParent(parent);
                  
                    RectTransform rt = Root.GetComponent<RectTransform>();
                    // The size is also set inside ParseToParent; this sets it again and keeps the
                    // RectTransform for the collider below.
                    rt.sizeDelta = new Vector3(ItemDataAudio.Width, ItemDataAudio.Height);


                    var coolider = Root.GetComponent<BoxCollider>();
                    if (coolider == null)
                    {
                        coolider = Root.AddComponent<BoxCollider>();
                    }

                    // The collider matches the rect with zero depth, e.g. a 200x100 rect gives
                    // size (200, 100, 0).
                    coolider.size = new Vector3(rt.sizeDelta.x, rt.sizeDelta.y, 0);

                    // Player setup runs as a coroutine that first waits one frame, so the player
                    // is not ready when Create returns.
                    ND3DPPTCommon.Task.CreateTask(AudioInit(), true);
                    LoadAudioIcon();
                    ItemManager.Instance.AddItemAudio(Root, this);

                    // Entering edit mode stops playback; entering play mode may hide the item and
                    // stop it (EnterPlayMode).
                    MediaModuleEvent.OnEnterEditEvent.AddListener(Stop);
                    MediaModuleEvent.OnEnterPlayEvent.AddListener(EnterPlayMode);
                    // Root stays hidden until OnAudioReady confirms the file has an audio track; a
                    // missing or invalid file leaves it hidden.
                    Root.SetActive(false);
                }
                else
                {
                    Debug.Log("## Uni Output ## cls:ItemAudio func:OnCreateModel info: obj audio null ");
                }
            }
            base.Create(parent, callback);
            // Runs whether or not the prefab was found, and before AudioInit has built the player.
            callback?.Invoke();
        }

        /// <summary>
        /// 事实attach到对象上
        /// </summary>
        /// <param name="parentGameObj"></param>
        private GameObject ParseToParent(GameObject parentGameObj)
        {
            if (Root != null && ItemDataAudio != null)
            {
                Transform parent = Root.transform;
                if (parentGameObj != null)
                {
                    // With worldPositionStays false the stored local values below are taken
                    // relative to the new parent.
                    parent.SetParent(parentGameObj.transform, false);
                }
                // Applies the stored transform; SyncData does the reverse mapping.
                parent.localPosition = ItemDataAudio.LocalPosition;
                parent.localRotation = Quaternion.Euler(ItemDataAudio.LocalRotation);
                parent.localScale = ItemDataAudio.LocalScale;
                parent.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemDataAudio.Width, ItemDataAudio.Height);
            }

            return Root;
        }

        /// <summary>
        /// 移除节点
        /// </summary>
        public override void Destroy()
        {
            // Stop runs first, while the player and panel still exist, so the UI and state
            // callback are reset before teardown.
            Stop();
            if (MediaModuleEvent.OnEnterEditEvent != null) MediaModuleEvent.OnEnterEditEvent.RemoveListener(Stop);
            if (MediaModuleEvent.OnEnterPlayEvent != null) MediaModuleEvent.OnEnterPlayEvent.RemoveListener(EnterPlayMode);
            if (AudioController != null)
            {
                AudioController.onChangeVolumeStart -= OnVolumeChangeStart;
                AudioController.onChangeVolumeEnd -= OnVolumeChangeEnd;
                UnityEngine.Object.Destroy(AudioController.gameObject);
            }

            if (_audioPlayer != null)
            {
                if (_audioPlayer.OnMovieEnd != null) _audioPlayer.OnMovieEnd.RemoveListener(OnAudioEnd);
                if (_audioPlayer.OnMovieReady != null) _audioPlayer.OnMovieReady.RemoveListener(OnAudioReady);
                if (_audioPlayer.OnMovieErrorOccurred != null) _audioPlayer.OnMovieErrorOccurred.RemoveListener(OnAudioError);
            }
            // The player object is destroyed only if a player component was found on it.
            if (_audioPlayer != null && _playerObj != null)
            {
                UnityEngine.Object.Destroy(_playerObj);
            }

            if (Root != null)
            {
                // Unregisters the Root key used by AddItemAudio in Create before the object goes
                // away.
                ItemManager.Instance.RemoveItemAudio(Root);
                UnityEngine.Object.Destroy(Root);
            }

            base.Destroy();
        }

        public IEnumerator AudioInit()
        {
            // Waits one frame before building the player; callers of Create must not expect a
            // player immediately.
            yield return null;
            GameObject prefAudioPlayer = MediaResources.AUDIO_PLAYER;
            _playerObj = UnityEngine.Object.Instantiate(prefAudioPlayer);
            _playerObj.name = "Audio=" + ItemDataAudio.Id;
            // The prefab is expected to carry PPTMediaPlayer; if it doesn't, the player stays
            // null.
            _audioPlayer = _playerObj.GetComponent<PPTMediaPlayer>();
            if (_audioPlayer != null)
            {
                _audioPlayer.Isloop = IsLoop;
                _audioPlayer.Volume = Volume;
            }
            // One container found by name is shared by every audio item's player; the first item
            // to run creates it at scene root.
            GameObject audioContainer = GameObject.Find("AudioPlayers");
            if (audioContainer == null)
            {
                audioContainer = new GameObject();
                audioContainer.name = "AudioPlayers";
                audioContainer.transform.SetParent(null);
            }
            _playerObj.transform.SetParent(audioContainer.transform);

            GameObject prebAudioPlayerCtrl = MediaResources.AUDIO_CONTROLPANEL;
            // The panel is built at most once per item.
            if (AudioController == null && prebAudioPlayerCtrl != null)
            {
                GameObject playerGobj = UnityEngine.Object.Instantiate(prebAudioPlayerCtrl);
                AudioController = playerGobj.GetComponent<AudioPlayerView>();

                if (AudioController != null)
                {
                    AudioController.transform.SetParent(MediaResources.UIFollow.transform);
                    // Scaled to the current screen, see GetAuidoScale.
                    AudioController.transform.localScale = GetAuidoScale();
                    UIStalkers uiStalkers = AudioController.GetComponent<UIStalkers>();
                    if (uiStalkers == null)
                    {
                        uiStalkers = AudioController.gameObject.AddComponent<UIStalkers>();
                    }
                    AudioController.onChangeVolumeStart += OnVolumeChangeStart;
                    AudioController.onChangeVolumeEnd += OnVolumeChangeEnd;
                }
                // The panel starts hidden if the icon is already showing.
                if (Root.activeSelf)
                {
                    playerGobj.SetActive(false);
                }

                GameObject parent = playerGobj.transform.parent.gameObject;
                if (parent != null)
                {
                    // Raises the sorting order of the parent canvas that holds the control panel.
                    Canvas cavs = parent.GetComponent<Canvas>();
                    if (cavs != null)
                    {
                        cavs.sortingOrder = 1;
                    }
                }
            }

            string filePath = ItemDataAudio.AbsolutePath;
            // With no file on disk no listeners are attached and nothing loads, so OnAudioReady
            // never runs and Root stays hidden.
            if (File.Exists(filePath))
            {
                _audioPlayer.OnMovieEnd.AddListener(OnAudioEnd);
                _audioPlayer.OnMovieReady.AddListener(OnAudioReady);
                _audioPlayer.Load(filePath);
                // The error listener is attached only after Load has been called.
                _audioPlayer.OnMovieErrorOccurred.AddListener(OnAudioError);
            }

            if (AudioController != null)
            {
                AudioController.Init(this);
                UIAudioItem uiAudio = Root.GetComponent<UIAudioItem>();
                if (uiAudio != null)
                {
                    uiAudio.ControlPanel = AudioController.gameObject;
                    // Pointer enter/exit on the icon are routed to the handlers below.
                    UIEventListen.Get(Root).onEnter = OnMouseEnter;
                    UIEventListen.Get(Root).onExit = OnMouseExit;
                }

                RectTransform target = uiAudio != null ? uiAudio.GetComponent<RectTransform>() : null;
                if (target != null)
                {
                    // The panel follows the icon's rect on screen.
                    AudioController.StalkTo(target);
                }
            }
            if (OnAudioCreateCompletedCallback != null)
            {
                OnAudioCreateCompletedCallback.Invoke();
            }
        }

        /// <summary>
        /// 获取音频播放器的UI尺寸
        /// </summary>
        /// <returns></returns>
        private Vector3 GetAuidoScale()
        {
            Vector3 scale = Vector3.zero;

            Vector2 curScreenAsp = MediaModule.Instance.CurScreenResolution;
            // Scales relative to a 1920x1200 reference; e.g. 1920x1080 gives (1, 0.9, 1), and a
            // ratio of 0.5 then makes (0.5, 0.45, 0.5).
            scale.x = curScreenAsp.x / 1920;
            scale.y = curScreenAsp.y / 1200;
            scale.z = 1;

            // The ratio multiplies z as well as x and y.
            scale *= MediaModule.Instance.CurScreenRatio;
            return scale;
        }

        /// <summary>
        /// 鼠标事件响应
        /// </summary>
        /// <param name="eventData"></param>
        private void OnMouseExit(PointerEventData eventData)
        {

            //通过AVProVideo面板的UI，拉动了进度条导致了鼠标脱离视频范围
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                // Leaving the icon while the pointer is over the control panel does not count as
                // an exit.
                if (AppUtility.IsParent(eventData.pointerCurrentRaycast.gameObject.transform, AudioController.transform))
                {
                    return;
                }


            }
            if (MediaModule.Instance.CurrentSelectedObjList != null && MediaModule.Instance.CurrentSelectedObjList.Contains(Root))
            {
            }
        }

        private void OnMouseEnter(PointerEventData eventData)
        {
        }

        /// <summary>
        /// 音频播放控件,出现错误
        /// </summary>
        /// <param name="arg0"></param>
        private void OnAudioError(Exception arg0)
        {
            // Logs the error, then forwards it to the shared static OnLoadError handler.
            Debug.LogError(string.Format("AudioError : {0}", arg0.ToString()));
            OnLoadError?.Invoke(arg0, this);
        }

        /// <summary>
        /// 同步
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();
            if (Root != null)
            {
                // Copies the live transform back into the data, the reverse of ParseToParent, so
                // the saved item matches what is shown.
                Transform trans = Root.transform;
                ItemDataAudio.LocalPosition = trans.localPosition;
                ItemDataAudio.LocalRotation = trans.localRotation.eulerAngles;
                ItemDataAudio.LocalScale = trans.localScale;

                // Width and height come from the rect size, not from sizeDelta, so anchors are
                // taken into account.
                if (trans is RectTransform)
                {
                    ItemDataAudio.Width = (trans as RectTransform).rect.width;
                    ItemDataAudio.Height = (trans as RectTransform).rect.height;
                }
            }
        }





        /// <summary>
        /// 处理音频播放完成事件
        /// </summary>
        public void OnAudioEnd()
        {
            //更新播放条数据等
            AudioController.onPlayingFinished();

            // Listeners are notified before any looping restart below.
            if (stateChangeCallBack != null)
            {
                stateChangeCallBack(this);
            }

            // Loop restarts from the cut start, or from wherever the player stands if there is no
            // cut, through the panel's play button handler so the UI stays in step.
            if (IsLoop)
            {
                if (ItemDataAudio.bCutAudio)
                {
                    _audioPlayer.SeekTimeMs = ItemDataAudio.startLocation;
                }
                AudioController.OnBtnPlayClick();
            }
            else
            {
                // Without looping a cut clip is stopped and sought back to its start, so the next
                // Play begins at the cut start point.
                if (ItemDataAudio.bCutAudio)
                {
                    _audioPlayer?.Stop();
                    _audioPlayer.SeekTimeMs = ItemDataAudio.startLocation;
                }
            }
        }

        /// <summary>
        /// 处理音频Ready事件
        /// </summary>
        public void OnAudioReady()
        {
            string err = string.Empty;
            // A load error or a file with no audio track leaves Root in its current state, which
            // after Create is hidden.
            if (!_audioPlayer.IsError(ref err) && _audioPlayer.mediaInfo.hasAudio)
            {
                // In edit mode the icon always shows; in any other mode it hides when
                // IsHideWhenPlay is set.
                if (IsHideWhenPlay && MediaModule.Instance.CurPPTState != PPT_MODE.EDIT_MODE)
                {
                    Root.SetActive(false);
                }
                else
                {
                    Root.SetActive(true);
                }
            }
            else
            {
                LogHelper.LogError("无效音频文件，错误信息：" + err);
            }
            // The cut range is checked against the real duration now that it is known.
            UpdateCutData();

            // Seeks to the cut start so the first play begins at the stored start point.
            if (ItemDataAudio.bCutAudio)
            {
                _audioPlayer.SeekTimeMs = ItemDataAudio.startLocation;
            }

            //获取播放器截图
            MediaModuleEvent.OnSnapShotEvent.Invoke(this);
        }

        private void UpdateCutData()
        {
            // The check returns true when cutting is off, so that case also takes the else branch.
            if (!CheckMediaCutDataAvail())
            {
                //所有的数据做了规范化
                ItemDataAudio.bCutAudio = false;
                // Invalid cut data is discarded and the whole file plays, e.g. start 12000 ms on a
                // 10000 ms file.
                ItemDataAudio.startLocation = 0;
                ItemDataAudio.endLocation = 0;
                ItemDataAudio.audioDuration = _audioPlayer.mediaInfo.duration;
            }
            else
            {
                // Durations are in milliseconds: 60000 total, 5000 start, 10000 end gives 45000.
                ItemDataAudio.audioDuration = _audioPlayer.mediaInfo.duration - ItemDataAudio.startLocation - ItemDataAudio.endLocation;

                //假如剪切时间过短
                if (ItemDataAudio.audioDuration < 0)
                {
                    //所有的数据做了规范化
                    ItemDataAudio.bCutAudio = false;
                    ItemDataAudio.startLocation = 0;
                    ItemDataAudio.endLocation = 0;
                    ItemDataAudio.audioDuration = _audioPlayer.mediaInfo.duration;
                }
            }
        }

        private bool CheckMediaCutDataAvail()
        {
            bool isAvail = true;
            // With cutting off there is nothing to check, so the data counts as valid.
            if (!ItemDataAudio.bCutAudio)
            {
                //禁用剪切
                return true;
            }

            //监测范围是否合理
            if (ItemDataAudio.startLocation > _audioPlayer.mediaInfo.duration
                || ItemDataAudio.audioDuration > _audioPlayer.mediaInfo.duration
                || ItemDataAudio.startLocation + ItemDataAudio.audioDuration > _audioPlayer.mediaInfo.duration)
            {
                isAvail = false;
            }

            if (ItemDataAudio.startLocation < 0
                || ItemDataAudio.audioDuration < 0
                || ItemDataAudio.startLocation + ItemDataAudio.audioDuration < 0)
            {
                isAvail = false;
            }
            return isAvail;
        }

        #region audio player function

        /// <summary>
        /// 播放音频
        /// </summary>
        public bool Play()
        {
            // False means the player has not been created yet, e.g. within a frame of Create.
            if (_audioPlayer == null)
            {
                return false;
            }

            //当播放剪切过的音频时，时间精度问题，每次剪切点播放一致问题：延迟1帧播放
            if (ItemDataAudio.bCutAudio && _audioPlayer.CurrentStates != MediaPlayStates.mpsPause)
            {
                ND3DPPTCommon.Task.CreateTask(WaitForPlayAudioOneFrame(), true);
            }
            else
            {
                _audioPlayer.Play();
            }
            
            // Fires right away, even when playback is deferred one frame, so listeners may still
            // see the previous state.
            if (stateChangeCallBack != null)
            {
                stateChangeCallBack(this);
            }
            return true;
        }

        /// <summary>
        /// 等待一帧播放
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitForPlayAudioOneFrame()
        {
            // One frame's delay before playing cut audio from a stopped state.
            yield return null;
            _audioPlayer.Play();
        }

        /// <summary>
        /// 暂停音频
        /// </summary>
        public void Pause()
        {
            // Ignored while there is no player.
            if (_audioPlayer == null)
            {
                return;
            }

            _audioPlayer.Pause();
            if (stateChangeCallBack != null)
            {
                stateChangeCallBack(this);
            }
        }

        /// <summary>
        /// 响应演示状态
        /// </summary>
        public void EnterPlayMode()
        {
            if (IsHideWhenPlay)
            {
                // SetActive also hides the control panel.
                SetActive(false);
            }
            Stop();
        }
        /// <summary>
        /// 停止播放音频
        /// </summary>
        public void Stop()
        {
            // Before AudioInit has run, the UI is not reset and no callback fires.
            if (_audioPlayer == null)
            {
                return;
            }

            if (audioController != null)
            {
                audioController.ResetUIState();
            }
          
            // Listeners are called before the player stops, so a query here still reports the old
            // state.
            if (stateChangeCallBack != null)
            {
                stateChangeCallBack(this);
            }
            // Rewind then Stop leaves the player at zero; a cut clip is then moved to its start
            // point.
            _audioPlayer?.Rewind(false);
            _audioPlayer?.Stop();
            if (ItemDataAudio.bCutAudio)
            {
                _audioPlayer.SeekTimeMs = ItemDataAudio.startLocation;
            }
        }

        /// <summary>
        /// 设置音频播放位置（以毫秒来表示）
        /// </summary>
        /// <param name="pos"></param>
        public void SetAudioPosition(float pos)
        {
            if (_audioPlayer != null)
            {
                // Position is in milliseconds of the whole file, not relative to the cut start.
                _audioPlayer.SeekTimeMs = pos;
            }
        }

        /// <summary>
        /// 是否循环播放
        /// </summary>
        /// <param name="value"></param>
        public void SetMediaPlrLoop(bool value)
        {
            // The IsLoop setter updates both the stored data and the live player.
            IsLoop = value;
        }

        /// <summary>
        /// 音频控制UI开关
        /// </summary>
        /// <param name="visible"></param>
        public void SetMediaPlrCtrlsVisible(bool visible)
        {
            if (AudioController != null)
            {
                AudioController.ShowControlPanel(visible);
            }
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="vol">音量值[0,1]</param>
        public void SetMediaVolume(float vol)
        {
            if (_audioPlayer != null)
            {
                // Player, stored data and slider are updated together so all three agree.
                _audioPlayer.Volume = vol;
            }
            Volume = vol;
            if (audioController != null)
            {
                // The slider is moved without running its change handlers.
                audioController.SetVolumeSliderWithoutListener(vol);
            }
        }

        /// <summary>
        /// 恢复音量
        /// </summary>
        public void RecoverVolume()
        {

        }

        /// <summary>
        /// 处理音量改变开始
        /// </summary>
        /// <param name="value"></param>
        public void OnVolumeChangeStart(float value)
        {
            // Records the volume at the start of a slider drag.
            oldvalue = value;
        }

        /// <summary>
        /// 处理音量改变结束
        /// </summary>
        /// <param name="value"></param>
        public void OnVolumeChangeEnd(float value)
        {
        }

        /// <summary>
        /// 监听音频播放完成事件
        /// </summary>
        /// <param name="OnMediaPlayEnd"></param>
        public void AddMediaPlayEndEvent(UnityAction OnMediaPlayEnd)
        {
            // Adding this before the player exists has no effect.
            if (_audioPlayer != null)
            {
                _audioPlayer.OnMovieEnd.AddListener(OnMediaPlayEnd);
            }
        }

        /// <summary>
        /// 获取音频音量 0-1
        /// </summary>
        /// <returns></returns>
        public float GetVolume()
        {
            // Reports 0 before the player exists, not the stored Volume.
            float vol = 0;
            if (_audioPlayer != null)
            {
                vol = _audioPlayer.Volume;
            }
            return vol;
        }

        /// <summary>
        /// 播放位置时间信息
        /// </summary>
        /// <returns></returns>
        public string GetCurrentTimeString()
        {
            float seekTime = 0;
            if (_audioPlayer != null)
            {
                seekTime = (float)_audioPlayer.SeekTimeMs;
                if (ItemDataAudio.bCutAudio)
                {
                    // Shown relative to the cut start: seek 15000 ms with start 5000 ms shows 10
                    // seconds.
                    seekTime -= ItemDataAudio.startLocation;
                }
            }
            // Helper.GetTimeString takes seconds here.
            seekTime = (float)seekTime / 1000;
            string timeStr = Helper.GetTimeString(seekTime, false);
            return timeStr;
        }

        /// <summary>
        /// 音频总时长
        /// </summary>
        /// <returns></returns>
        public string GetTotalTimeString()
        {
            float seekTime = 0;
            if (_audioPlayer != null && _audioPlayer.mediaInfo != null)
            {
                // Cut clips report their trimmed length, e.g. 45000 ms shows 45 seconds.
                if (ItemDataAudio.bCutAudio)
                {
                    seekTime = ItemDataAudio.audioDuration;
                }
                else
                {
                    seekTime = _audioPlayer.mediaInfo.duration;
                }
            }
            seekTime = (float)seekTime / 1000;
            string timeStr = Helper.GetTimeString(seekTime, false);
            return timeStr;
        }

        /// <summary>
        /// 获取音频播放器状态
        /// </summary>
        /// <returns></returns>
        public AudioPlayBackState GetPlayState()
        {
            // Any player state other than play or pause, and a missing player, is reported as
            // stoped.
            if (_audioPlayer != null)
            {
                if (_audioPlayer.CurrentStates == MediaPlayStates.mpsPlay)
                {
                    return AudioPlayBackState.playing;
                }
                else if (_audioPlayer.CurrentStates == MediaPlayStates.mpsPause)
                {
                    return AudioPlayBackState.paused;
                }
            }
            return AudioPlayBackState.stoped;
        }

        public string GetTimeString(float time)
        {
            // Callers in this class pass seconds.
            return Helper.GetTimeString(time, false);
        }

        /// <summary>
        /// 获取音频的总长度
        /// </summary>
        /// <returns></returns>
        public float GetAudioLength()
        {
            // Milliseconds; the trimmed length for cut clips, else the full duration, and 0 before
            // the player or media info exists.
            float seekTime = 0;
            if (_audioPlayer != null && _audioPlayer.mediaInfo != null)
            {
                if (ItemDataAudio.bCutAudio)
                {
                    seekTime = ItemDataAudio.audioDuration;
                }
                else
                {
                    seekTime = _audioPlayer.mediaInfo.duration;
                }
            }
            return seekTime;
        }

        /// <summary>
        /// 获取音频播放进度的位置
        /// </summary>
        /// <returns></returns>
        public float GetAudioPosition()
        {
            float seekTime = 0;
            if (_audioPlayer != null)
            {
                // Raw milliseconds of the whole file; unlike GetCurrentTimeString it is not offset
                // by the cut start.
                seekTime = _audioPlayer.SeekTimeMs;
            }
            return seekTime;
        }

        /// <summary>
        /// 重新加载播放
        /// </summary>
        public void Refresh()
        {
            if (_audioPlayer != null)
            {
                // Reloads the current path into the existing player, whose listeners from
                // AudioInit stay attached.
                string path = ItemDataAudio.AbsolutePath;
                _audioPlayer.Load(path);
            }
            if (audioController != null)
            {
                audioController.SetTitle(ItemDataAudio.FileTitle);
            }
        }

        /// <summary>
        /// 设置可见
        /// </summary>
        /// <param name="active"></param>
        public void SetActive(bool active)
        {
            // Root must exist; there is no null check here.
            Root.SetActive(active);
            if (!active && AudioController != null)
            {
                audioController.ShowControlPanel(false);
            }
        }

        private void LoadAudioIcon()
        {
            try
            {
                if (Root != null)
                {
                    Image image = Root.GetComponent<Image>();
                    // Reads the icon only when a path is set and the file exists; otherwise the
                    // prefab's image is kept.
                    if (ItemDataAudio != null && !string.IsNullOrEmpty(ItemDataAudio.iconPath) && File.Exists(ItemDataAudio.iconPath))
                    {
                        byte[] bytes = File.ReadAllBytes(ItemDataAudio.iconPath);
                        if (bytes != null)
                        {
                            //创建Texture
                            int width = 100;
                            int height = 100;
                            // The 100x100 size is only initial; LoadImage resizes the texture to
                            // the image's real size.
                            Texture2D texture = new Texture2D(width, height);
                            texture.LoadImage(bytes);
                            // Compressed before Apply so the compressed data is uploaded.
                            texture.Compress(true);
                            texture.Apply();//将TEXTURE实际应用到贴图上
                            //创建Sprite
                            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                            image.sprite = sprite;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing Image component or unreadable file, is logged and
                // leaves the icon unchanged.
                Debug.LogErrorFormat("## Uni Error ## Cls:ItemAudio Func:LoadAudioIcon Info:{0}", e);
            }
        }
        #endregion

        /// <summary>
        /// 音频播放状态
        /// </summary>
        public enum AudioPlayBackState
        {
            /// <summary>
            /// Result of GetPlayState, mapped from the player's play and pause states.
            /// </summary>
            playing = 0,
            paused = 1,
            stoped = 2,
        }

        /// <summary>
        /// 播放状态改变回调
        /// </summary>
        /// <param name="itemAudio"></param>
        public delegate void StateChangeCallBack(ItemAudio itemAudio);
    }
}
