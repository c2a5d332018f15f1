/*
 * Runtime wrapper around one video item. It owns a VideoPlayerService, builds the player under a
 * parent in Create, registers the root in ItemManager and listens for the module's edit and play
 * events, then undoes all of that in Destroy. Almost every other method forwards to the player
 * only when the player exists; before Create or after Destroy it does nothing or returns a
 * fallback value. Transform setters write the ItemDataVideo first and the root second, and
 * SyncData copies the root's transform back into the data.
 */
using System;
using System.Collections;
using ND3DPPTCommon;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.MediaComponent {
	public class ItemVideo : BaseInstance {
		private bool isParsed = false;                                         	 // 是否被解析过
		private UnityAction OnVideoCreateCompletedCallback = null;
		
		/// <summary>
		/// Null when Data holds something other than an ItemDataVideo, because it uses an as-cast.
		/// </summary>
		public ItemDataVideo ItemVideoData { get { return (Data as ItemDataVideo); } }
		public bool IsParsed { get { return isParsed; } }
		/// <summary>
		/// Before Create there is no root, so the value is only stored; SetRootParent applies it
		/// once the root is built.
		/// </summary>
		public Vector3 LocalPosition { 
			get { return Data.LocalPosition; } 
			set { 
				Data.LocalPosition = value; 
				if (Root != null)
				{
					Root.transform.localPosition = value;
				}
			} 
		}

		/// <summary>
		/// Stored as Euler angles and applied through localEulerAngles.
		/// </summary>
		public Vector3 LocalRotation { 
			get { return Data.LocalRotation; } 
			set { 
				Data.LocalRotation = value; 
				if (Root != null)
				{ 
					Root.transform.localEulerAngles = value;
				}
			} 
		}

		public Vector3 LocalScale { 
			get { return Data.LocalScale; } 
			set { 
				Data.LocalScale = value;
				if (Root != null)
				{
					Root.transform.localScale = value;
				}
			} 
		}
		
		public VideoPlayerService VideoPlayer {
			get { return _videoPlayer; }
		}
		
		/// <summary>
		/// Null until Create and again after Destroy; the forwarding methods check it before use.
		/// </summary>
		[Regardless] private VideoPlayerService _videoPlayer = null;
		
		/// <summary>
		/// Static, so one handler serves all video items; OnVideoError passes the failing item as
		/// the second argument.
		/// </summary>
		private static UnityAction<Exception, ItemVideo> _onLoadError = null;
		public static UnityAction<Exception, ItemVideo> OnLoadError {
			get { return _onLoadError; }
			set { _onLoadError = value; }
		}
		
		/// <summary>
		/// Per-item listener that OnPlayCompletedListen invokes when the player reports that
		/// playback ended.
		/// </summary>
		private UnityAction<ItemVideo> _playCompletedEvent = null;
		public UnityAction<ItemVideo> PlayCompletedEvent {
			get { return _playCompletedEvent; }
			set { _playCompletedEvent = value; }
		}

		/// <summary>
		/// Constant false for every video item.
		/// </summary>
		public bool CanSwitchPageOnClick {
			get { return false; }
		}

		/// <summary>
		/// This constructor starts from default settings by creating a new ItemDataVideo.
		/// </summary>
		public ItemVideo() {
			Data = new ItemDataVideo();
		}
        
		public ItemVideo(ItemDataVideo data) {
			Data = data;
		}

		public ItemVideo(ItemDataVideo data, UnityAction onVideoCreateCompletedActionCallback) {
			Data = data;
			OnVideoCreateCompletedCallback = onVideoCreateCompletedActionCallback;
		}
		
		/// <summary>
		/// The setup runs only while Root is null, so a repeated Create only reaches base.Create
		/// and the callback.
		/// </summary>
		public override void Create(GameObject parent, Action callback) {
			if (Root == null) {
				_videoPlayer = new VideoPlayerService();
				Debug.Log(string.Format(" ## Uni Output ## cls:ItemVideo func:Create info: video item {0} add play video completed event ", Data.Id));
				// Subscribed before the player is created, so any completion raised after this
				// point reaches this item.
				_videoPlayer.PlayCompletedEvent += OnPlayCompletedListen;
				// The player builds its objects under the parent and returns their top transform,
				// which becomes Root.
				Transform mainObj = _videoPlayer.CreateMediaPlayer(this, parent.transform);
				Root = mainObj.gameObject;
                // Example: an item with Id 5 gets the root name Video=5.
                Root.name = "Video="+ Data.Id;
				// Applies the stored local position, rotation and scale now that Root exists.
				SetRootParent(parent);
				// Registering the root turns the media camera on through ItemManager.
				ItemManager.Instance.AddItemVideo(Root, this);

                // Edit and play events switch the player's edit mode on and off; Destroy removes
                // these same listeners.
                MediaModuleEvent.OnEnterEditEvent.AddListener(EnterEditMode);
                MediaModuleEvent.OnEnterPlayEvent.AddListener(LeaveEditMode);
                SetMediaPlrCtrlsVisible(false);

                // Only the stored volume and media mode are pushed into the new player here.
                ItemDataVideo itemVideoData = Data as ItemDataVideo;
				//尝试获取存储的媒体音量值
				if (itemVideoData != null) {
					var localVolumn = 0.0f;
					localVolumn = itemVideoData.volumn;
					if (_videoPlayer != null) {
						_videoPlayer.SetVolumn(localVolumn);
					}
					//尝试设置媒体播放设置
					SetMediaPlrMode(itemVideoData.MediaMode);
				}

				// Schedules a coroutine that does nothing except wait for the end of the current
				// frame.
				Task.CreateTask(VideoDelayCompleted(), true);
			}
			base.Create(parent, callback);
			// Invoked after base.Create on every call, including repeat calls where no player is
			// built.
			callback?.Invoke();
		}

		/// <summary>
		/// Logs an error and stops on a null item; otherwise it forwards to PlayCompletedEvent, or
		/// logs a warning when nothing is subscribed.
		/// </summary>
		private void OnPlayCompletedListen(ItemVideo video) {
			if (video == null) {
				Debug.LogError(" ## Uni Output ## cls: ItemVideo func:OnPlayCompltedListen info: item video is null ");
				return;
			}
			
			Debug.Log(string.Format(" ## Uni Output ## cls: ItemVideo func:OnPlayCompletedListen info: video item {0} play complete ! ", video.Data.Id));
			if (_playCompletedEvent != null) {
				_playCompletedEvent(video);
			} else {
				Debug.LogWarning(" ## Uni Output ## cls: ItemVideo func:OnPlayCompltedListen info: not register play video completed event ");
			}
		}
		
		/// <summary>
		/// The listeners are removed first so a later edit or play event cannot reach a released
		/// player.
		/// </summary>
		public override void Destroy() {
            if (MediaModuleEvent.OnEnterEditEvent != null) MediaModuleEvent.OnEnterEditEvent.RemoveListener(EnterEditMode);
            if (MediaModuleEvent.OnEnterPlayEvent != null) MediaModuleEvent.OnEnterPlayEvent.RemoveListener(LeaveEditMode);
            // Any exception from Release, unregistering or GameObject.Destroy is swallowed.
            try
            {
                if (_videoPlayer != null)
                {
                    // Unhooked before Release, and the field is cleared so later forwarding calls
                    // become no-ops.
                    _videoPlayer.PlayCompletedEvent -= OnPlayCompletedListen;
                    _videoPlayer.Release();
                    _videoPlayer = null;
                }

                if (Root != null)
                {
                    // Unregistered while Root is still a valid key; this can turn the media camera
                    // off.
                    ItemManager.Instance.RemoveItemVideo(Root);
                    GameObject.Destroy(Root);
                }
            } catch (Exception)
            {
            }
		}

		public IEnumerator VideoDelayCompleted() {
			yield return new WaitForEndOfFrame();			
		}
		
		/// <summary>
		/// Logs the exception, then passes it and this item to the static OnLoadError handler if
		/// one is set.
		/// </summary>
		internal void OnVideoError(Exception arg0) {
			Debug.LogError(string.Format("LoadVideoError : {0}", arg0.ToString()));
			if (_onLoadError != null) {
				_onLoadError(arg0, this);
			}
		}
		
		/// <summary>
		/// Does nothing if Root, the data or the parent is missing, and returns Root in every case.
		/// </summary>
		private GameObject SetRootParent(GameObject parentGameObj) {

			if (Root != null && ItemVideoData != null && parentGameObj != null) {
				Transform rootTran = Root.transform;
				// With worldPositionStays false the local values are kept as they were; the stored
				// values then overwrite them.
				rootTran.SetParent(parentGameObj.transform, false);
				rootTran.localPosition = ItemVideoData.LocalPosition;
				rootTran.localRotation = Quaternion.Euler(ItemVideoData.LocalRotation);
				rootTran.localScale = ItemVideoData.LocalScale;
			}
			return Root;
		}
		
		/// <summary>
		/// Sync the data.
		/// </summary>
		public override void SyncData() {
			base.SyncData();
			if (Root != null) {
				// The reverse of SetRootParent: the root's current transform is written into the
				// data.
				ItemVideoData.LocalPosition = Root.transform.localPosition;
				ItemVideoData.LocalRotation = Root.transform.localRotation.eulerAngles;
				ItemVideoData.LocalScale = Root.transform.localScale;
                // Width and height are copied from the scale only after the player control reports
                // infoReady. Example: a scale of (1.6, 0.9, 1) gives Width 1.6 and Height 0.9.
                if (Root.transform != null &&_videoPlayer!=null&&_videoPlayer.MpCtrl!=null&&_videoPlayer.MpCtrl.infoReady) {
                    ItemVideoData.Width=Root.transform.localScale.x;
                    ItemVideoData.Height = Root.transform.localScale.y;
                }
            }
		}

		/// <summary>
		/// 展演模式(幻灯片播放)预处理
		/// </summary>
		public void PrePlay() {
			if (_videoPlayer != null) {
				_videoPlayer.PrePlay();
			}
		}

		public void CheckFullScreen() {
			if (_videoPlayer != null) {
				_videoPlayer.CheckFullScreen();
			}
		}

		/// <summary>
		/// Stops playback before returning the player to windowed display.
		/// </summary>
		public void PostPlay() {
			if (_videoPlayer != null) {
				_videoPlayer.Stop();
				_videoPlayer.SwitchToWindows();
			}
		}

		/// <summary>
		/// 播放
		/// </summary>
		public void Play() {
			if (_videoPlayer != null) {
				_videoPlayer.Play();
			}
		}

		/// <summary>
		/// 暂停
		/// </summary>
		public void Pause() {
			if (_videoPlayer != null) {
				_videoPlayer.Pause();
			}
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop() {
			if (_videoPlayer != null) {
				_videoPlayer.Stop();
			}
		}

		public void Reset(){
			if (_videoPlayer != null) {
				_videoPlayer.Reset();
			}
		}

		/// <summary>
		/// 快进
		/// </summary>
		/// <param name="seconds">秒数</param>
		public void Forward(float seconds, UnityAction<bool> toEnd){
			if (_videoPlayer != null) {
				_videoPlayer.Forward(seconds, toEnd);
			}
		}
		
		/// <summary>
		/// 倒退
		/// </summary>
		/// <param name="seconds">秒数</param>
		public void Backward(float seconds, UnityAction<bool> toStart){
			if (_videoPlayer != null) {
				_videoPlayer.Backward(seconds, toStart);
			}
		}

		/// <summary>
		/// 从当前播放位置跳转到起始点重新播放
		/// </summary>
		public void Replay() {
			if (_videoPlayer != null) {
				_videoPlayer.Replay();
			}
		}
		/// <summary>
		/// 设置媒体播放器模式
		/// </summary>
		/// <param name="mode">Mode.</param>
		public void SetMediaPlrMode(MEDIA_MODE mode) {
			if (_videoPlayer != null) {
				// The enum is stored on the player as its integer value.
				_videoPlayer.iMediaMode = (int)mode;
			}
		}

		/// <summary>
		/// 设置媒体切换过渡效果
		/// </summary>
		/// <param name="isChecked">If set to <c> true </c> is checked.</param>
		public void SetMediaPlrSwitchEffect(bool isChecked) {
			if (_videoPlayer != null) {
				_videoPlayer.bSwitchEffect = isChecked;
			}
		}
		/// <summary>
		/// 设置媒体播放时间启动模式
		/// </summary>
		/// <param name="playSetting">Play setting.</param>
		public void SetMediaPlrStartMode(PLAYING_SETTING playSetting) {
			if (_videoPlayer != null) {
				_videoPlayer.iStartSetting = (int)playSetting;
			}
		}

		/// <summary>
		/// 获取媒体开始播放设置
		/// </summary>
		/// <returns>The media plr start mode.</returns>
		public int GetMediaPlrStartMode() {
			if (_videoPlayer != null) {
				return _videoPlayer.iStartSetting;
			}
			// -1 signals that no player exists.
			return -1;
		}

		/// <summary>
		/// 获取视频时长
		/// </summary>
		/// <returns>The media plr video duration.</returns>
		public float GetMediaPlrVideoDuration() {
			if (_videoPlayer != null) {
				return _videoPlayer.iVideoDuration;
			}
			return 0;
		}

		/// <summary>
		/// 获取当前视频模式
		/// </summary>
		/// <returns>The cur video window mode.</returns>
		public Window_MODE GetCurVideoWindowMode() {
			if (_videoPlayer != null && _videoPlayer.MpCtrl != null) {
				return _videoPlayer.MpCtrl.CurWindowMode;
			}
			// Returns NONE when either the player or its control is missing.
			return Window_MODE.NONE;
		}

		/// <summary>
		/// 设置媒体播放结束模式
		/// </summary>
		/// <param name="playSetting">Play setting.</param>
		public void SetMediaPlrEndMode(PLAYING_SETTING playSetting) {
		}
		/// <summary>
		/// 设置展示模式为全屏
		/// </summary>
		public void SetMediaPlrFullScreen() {
			// Records index 0 on the player before switching to screen display; SwitchToScreen
			// below switches without recording the index.
			SetMediaPlrFullScreenData(0);
            if (_videoPlayer != null) {
 				_videoPlayer.SwitchToScreen();
			}
		}
		
		public void SwitchToScreen(){
			if (_videoPlayer != null) {
 				_videoPlayer.SwitchToScreen();
			}
		}
		
		/// <summary>
		/// 设置展示模式为窗口
		/// </summary>
		public void SetMediaPlrWindow() {
			// Records index 1, the counterpart of SetMediaPlrFullScreen's 0, before switching back
			// to windowed display.
			SetMediaPlrFullScreenData(1);
            if (_videoPlayer != null) {
				_videoPlayer.SwitchToWindows();
			}
		}
		
		public void SwitchToWindows(){
            if (_videoPlayer != null) {
				_videoPlayer.SwitchToWindows();
			}
		}
		
		public void SetMediaVolume( float volume, bool showVolumePanel=false) {
			if (_videoPlayer != null) {
				_videoPlayer.SetVolumn(volume, showVolumePanel);
			}
			// The data is updated even when there is no player, so GetMediaVolume returns the last
			// requested volume.
			ItemVideoData.volumn = volume;
		}

		public float GetMediaVolume() {
			return ItemVideoData.volumn;
		}

		public void SetMediaPlrLoop(bool value) {
			if (_videoPlayer != null) {
				_videoPlayer.bLoop = value;
			}
		}

		public bool GetMediaPlrLoop() {
			// Unlike volume, loop is read from the player, so it is false before Create;
			// SetMediaPlrLoop also leaves ItemDataVideo.bLoop unchanged.
			return _videoPlayer != null && _videoPlayer.bLoop;
		}

		public void SetVideoStyle(int value) {
			if (_videoPlayer != null) {
				_videoPlayer.videoStyleID = value;
			}
		}

		public void PreviewVideoStyle(int value) {
			if (_videoPlayer != null) {
				_videoPlayer.PreviewVideoStyle(value);
			}
		}

		public void CancelPreviewVideoStyle() {
			if (_videoPlayer != null) {
				_videoPlayer.CancelPreviewVideoStyle();
			}
		}

		public void SetMediaPlrCtrlHide(bool value) {
			if (_videoPlayer != null) {
				_videoPlayer.bCtrlsHide = value;
			}
		}

		public void SetMediaPlrCtrlsVisible(bool value) {
			if (_videoPlayer != null) {
				_videoPlayer.SetCtlPanelVisible(value);
			}
		}

		public QUASABEX.MediaPlayer.MediaPlayStates GetMediaPlayState() {
			if (_videoPlayer != null && _videoPlayer.MpCtrl != null) {
				return _videoPlayer.MpCtrl.CurState;
			}
			// Without a player or its control this returns the enum's zero value.
			return default(QUASABEX.MediaPlayer.MediaPlayStates);
		}

		public void EnterEditMode() {
			if (_videoPlayer != null) {
				_videoPlayer.EnterEditMode();
			}
		}

		public void LeaveEditMode() {
			if (_videoPlayer != null) {
				_videoPlayer.LeaveEditMode();
			}
		}


		public void SetMediaPlrFullScreenData(int index ) {
			if (_videoPlayer != null) {
				_videoPlayer.iFullScreenMode = index;
			}
		}		

		public bool GetMediaPlrFullScreen() {
			if (_videoPlayer != null && _videoPlayer.MpCtrl != null) {
			    // Reads the view's isFullScreen flag, not the stored full-screen index.
			    return _videoPlayer.MpCtrl.MediaPlayerView.isFullScreen;
			}
			return false;
		}

		public void AddWindowBtnClickEvent( UnityAction OnSwitchWindowBtnClickEvent) {
			if (_videoPlayer != null) {
				_videoPlayer.AddWindowBtnClickEvent(OnSwitchWindowBtnClickEvent);
			}
		}

		public void AddFullScreenBtnClickEvent(UnityAction OnSwitchFullScreenBtnClickEvent) {
			if (_videoPlayer != null) {
				_videoPlayer.AddFullScreenBtnClickEvent(OnSwitchFullScreenBtnClickEvent);
			}
        }

        public void AddMediaPlayEndEvent(UnityAction OnMoviePlayEnd) {
            if (_videoPlayer != null) {
                _videoPlayer.AddMoviePlayEndEvent(OnMoviePlayEnd);
            }
        }

		public void RefreshRes() {
			if (_videoPlayer != null) {
				// Reloads the video from the data's absolute path, the same value that VideoPath
				// exposes.
				_videoPlayer.LoadVideoRes(ItemVideoData.AbsolutePath);
			}
		}

		public void ReSetSize() {
			if (_videoPlayer != null) {
				_videoPlayer.ReSetSize();
			}
		}

		public void SetCtrlPanelTag(string tag) {
			if (_videoPlayer != null) {
				_videoPlayer.SetCtlPanelTag(tag);
			}
		}

		public void SetCtrlPanelLayer(int layer) {
			if (_videoPlayer != null) {
				_videoPlayer.SetCtrlPanelLayer(layer);
			}
		}

		public void SetTransModelTag(string tag) {
			if(Root != null){
				AppUtility.SetGameObjectAllChildTag(Root.transform, tag);
			}
		}

		/// <summary>
		/// Deactivating also hides the control panel; activating leaves the panel as it was.
		/// </summary>
		public void SetActive(bool active){
			if(Root != null){
				Root.SetActive(active);
			}

			if (_videoPlayer != null) {
				if (active == false) {
					_videoPlayer.SetCtlPanelVisible(active);
				}
			}
		}
	}
}
