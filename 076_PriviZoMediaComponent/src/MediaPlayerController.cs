/*
 * Builds and drives the player for one video item. Create instantiates a UI prefab under the given
 * parent and moves the player object into a scene-wide "VideoPlayerList" container. It then wires
 * the view and player events, loads the item's file and copies the item's saved settings into a
 * MediaCtrlInfo, which most property setters write back through SaveDataToItem. After the player
 * reports the media ready, the controller validates trim ("cut") data, sizes the item, adds a
 * cover image and applies style models, and from then on it handles play, pause, stop, fullscreen
 * and window switching from UI, keyboard, mouse and gizmo events. A static registry of all created
 * controllers lets global freeze and window-drag events pause, and later resume, every playing
 * instance. Create must run before any other member, because it creates _mediaCtrlInfo, the view
 * and _newMediaPlayer; Release undoes the subscriptions and destroys the objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;

using System.IO;

using ND3DPPTCommon;

using System;

using PriviZo.DataProvider.BaseData;
using QUASABEX.MediaPlayer;
using DG.Tweening;


namespace PriviZo.MediaComponent
{
	public class MediaPlayerController
	{
		/// <summary>
		/// The DOTween sequence used as a timer while a style's start animation plays with the view
		/// hidden; PlayAnimation kills any running one before starting a new one.
		/// </summary>
		Sequence hideViewSequence = null;
		/// <summary>
		/// Assigned in Create only after the player has been built; SaveDataToItem writes settings
		/// into it and SetPlayerFromData reads them from it.
		/// </summary>
		ItemDataVideo _itemData = null;
		ItemVideo _itemVideoInst = null;
		/// <summary>
		/// Starts true, so the first CreateMediaPlayerView wires the play, pause and slider
		/// handlers; OnMovieInfoReady recomputes it from the player's error state and stream info.
		/// </summary>
		bool _isValidVideo = true;
		bool _videoPlayEnd = false;
		string _curVideoGUID = string.Empty;
		/// <summary>
		/// True between the view's begin-drag and end-drag callbacks; OnPlayImageClick ignores
		/// clicks while it is set, so releasing a drag does not toggle playback.
		/// </summary>
		bool dragVideoMark = false;
		/// <summary>
		/// Last style ID passed to PreviewVideoStyle; CancelPreviewVideoStyle compares it with the
		/// saved videoStyleID to decide whether the saved style must be rebuilt.
		/// </summary>
		int previewVideoStyleID = -1;
		/// <summary>
		/// RawImage object created by SetVideoCover next to the screen proxy; OnPlay hides it and
		/// OnStop shows it again.
		/// </summary>
		GameObject _mediaCoverImage = null;
		/// <summary>
		/// Working copy of the item's playback settings: created in Create, filled by
		/// SetDataFromItem, and written back to _itemData by most setters below.
		/// </summary>
		MediaCtrlInfo _mediaCtrlInfo = null;
		/// <summary>
		/// Instance of the current style model, parented under transPlayerRoot; destroyed and
		/// recreated on every style change and left null for NoneStyle.
		/// </summary>
		Transform styleObjTransform = null;
		/// <summary>
		/// Root of the instantiated player prefab; the fullscreen and window switches move and
		/// rotate it, and style changes rescale it.
		/// </summary>
		Transform transPlayerRoot = null;
		/// <summary>
		/// Multicast delegate built up by SetMovieInfoReadyCallback and invoked once, near the end
		/// of the first OnMovieInfoReady.
		/// </summary>
		System.Action<ItemVideo> _movieInfoReadyCallback = null;
		/// <summary>
		/// Set once, in the first OnMovieInfoReady; SetVideoSize, ReSetSize, OnStop's rewind and
		/// edit-mode selection all wait for it, and later ready events only raise
		/// OnLoadMovieCompletedEvent.
		/// </summary>
		public bool infoReady = false;
		/// <summary>
		/// Last normalised progress (0 to 1 over the whole file) reported by the player.
		/// </summary>
		public float fProgressValue = 0f;
		#region 属性
		/// <summary>
		/// Create replaces each of these three paths with its argument when that argument is
		/// non-empty.
		/// </summary>
		public string prefPlayerViewPath = "Prefabs/MediaPlayer/MediaPlayer_UI";
		public string prefPlayerControllerPath = "Prefabs/MediaPlayer/MediaPlayerCtrlPanel_UI";
		public string prefPlayerPath = "Prefabs/MediaPlayer/QUASABEXMediaPlayer";

        /// <summary>
        /// Kept only in this controller, not saved to the item; CheckEndPlayMode and the play and
        /// pause button guards read it.
        /// </summary>
        PLAYING_SETTING _endsetting;

        private MediaPlayerView _mediaplayerview = null;

        /// <summary>
        /// Switched by OnSwitchWindow and OnSwitchFullScreen and exposed through CurWindowMode.
        /// </summary>
        private Window_MODE _curWindowMode = Window_MODE.WINDOW;
        /// <summary>
        /// Player component found under the view prefab in CreateMediaPlayerCtrl;
        /// ReleaseMediaPlayer sets it back to null.
        /// </summary>
        private IMediaPlayerCtrl _newMediaPlayer = null;
		public MEDIA_MODE MediaMode
		{
			get{ return _mediaCtrlInfo.mediaMode;}
			// Saves the new mode even for invalid media; only valid media then gets the mode
			// reapplied and is stopped through DoMediaControl(mpsNone).
			set
			{
				// The test reads the old mode before the assignment, so volume is restored only
				// when leaving the muted mode, for example PLAY_WITHOUTAUDIO to PLAY_ALL; setting
				// PLAY_WITHOUTAUDIO again does nothing.
				if(_mediaCtrlInfo.mediaMode == MEDIA_MODE.PLAY_WITHOUTAUDIO && _mediaCtrlInfo.mediaMode != value )
					_mediaplayerview.OnRecoverVol();
				_mediaCtrlInfo.mediaMode = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);

				//非视频无此界面
				if (!_isValidVideo)
					return;

				CheckMediaMode();
				DoMediaControl(MediaPlayStates.mpsNone);
			}
		}


		/// <summary>
		/// Unlike the neighbouring setters, this one does not call SaveDataToItem, so the value
		/// stays in memory only.
		/// </summary>
		public PLAYING_MODE PlayingMode
		{
			get{ return _mediaCtrlInfo.PlayingMode; }
			set
			{
				_mediaCtrlInfo.PlayingMode = value;
			}
		}

		public PLAYING_SETTING StartSetting
		{
			get{return _mediaCtrlInfo.StartSetting;}
			set
			{
				_mediaCtrlInfo.StartSetting = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
			}
		}

		//视频时长(排除剪切之后的)
		public float VideoDuration
		{
			get{ return _mediaCtrlInfo.videoDuration; }
			// Stored without saving; UpdateCutData overwrites it when the media becomes ready.
			set
			{
				_mediaCtrlInfo.videoDuration = value;
			}
		}

		public PLAYING_SETTING EndSetting
		{
			get{return _endsetting;}
			set{_endsetting = value;}
		}

		public MediaPlayerView MediaPlayerView
		{
			get{return _mediaplayerview;}
		}


		/// <summary>
		/// ui控制面板是否隐藏
		/// </summary>
		public bool bCtrlsHide
		{
			get{return _mediaCtrlInfo.bCtrlsHide;}
			// Saves first, then pushes the new visibility to the view through CheckCtrlsVisible.
			set
			{
				_mediaCtrlInfo.bCtrlsHide = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
				CheckCtrlsVisible();
			}
		}

		/// <summary>
		/// 视频是否循环播放
		/// </summary>
		public bool bLoop
		{
			get{return _mediaCtrlInfo.bLoop;}
			// CheckLoop copies the flag to the player's Isloop, so the change applies to playback
			// at once.
			set
			{
				_mediaCtrlInfo.bLoop = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
				CheckLoop();
			}
		}

		public int videoStyleID
		{
			get{ return _mediaCtrlInfo.videoStyleID; }
			// Saving before CheckVideoStyle matters, because CheckVideoStyle reads the style back
			// through this property and plays the style animation.
			set
			{
				_mediaCtrlInfo.videoStyleID = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
				CheckVideoStyle();
			}
		}

		public bool IsSwitchEffect
		{
			get{ return _mediaCtrlInfo.IsSwitchEffect; }
			set
			{
				_mediaCtrlInfo.IsSwitchEffect = value;
				_mediaplayerview.isSwitchEffect = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
			}
		}
    		
		/// <summary>
		/// 0 全屏, 1 窗口
		/// </summary>
		public int FullScreenMode
		{
			get{ return _mediaCtrlInfo.FullScreenMode; }
			// Stored and saved only; the switch itself happens on the next PrePlay through
			// CheckFullScreen.
			set
			{
				_mediaCtrlInfo.FullScreenMode = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
			}
		}

		public float Volumn
		{
			get{ return _mediaCtrlInfo.volumn; }
			// Saves the value but does not touch the player; OnListenVolChanged sets the player's
			// Volume separately.
			set
			{
				_mediaCtrlInfo.volumn = value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
			}

		}
		/// <summary>
		/// 播放结束后回退
		/// </summary>
		public bool RewindAfterEnding
		{
			get{ return _mediaCtrlInfo.bRewindAfterEnding; }
			// Stored inverted into stayInCurrentFrameWhenPlayBackEnds, so true rewinds at the end
			// and false holds the last frame; the player must not be released yet.
			set
			{
				_mediaCtrlInfo.bRewindAfterEnding = value;
				_newMediaPlayer.stayInCurrentFrameWhenPlayBackEnds = !value;
				_mediaCtrlInfo.SaveDataToItem(_itemData);
			}
		}


		public MediaPlayStates CurState
		{
			get{ return _newMediaPlayer.CurrentStates; }
		}

		public Window_MODE CurWindowMode { get{return _curWindowMode;} }

		//当前播放进度
		public float SeekTimeMs
		{
			get{ return _newMediaPlayer.SeekTimeMs; }
			set{ _newMediaPlayer.SeekTimeMs = value; }
		}

		/// <summary>
		/// Raised on every ready event from the player, including loads after the first, before the
		/// infoReady guard in OnMovieInfoReady.
		/// </summary>
		public event System.Action OnLoadMovieCompletedEvent;
		#endregion

        private float _oldvalue = 0f;
        /// <summary>
        /// World position and local Euler angles of transPlayerRoot saved by OnSwitchFullScreen and
        /// restored by OnSwitchWindow.
        /// </summary>
        private Vector3 position = Vector3.zero;
        private Vector3 rotation = Vector3.zero;

		/// <summary>
		/// The order matters: the view comes first because CreateMediaPlayerCtrl finds the player
		/// inside it and binds the view's screen proxy as render target, and SetEasyMoviePlayer
		/// needs that player to add its listeners and start loading. The method returns
		/// transPlayerRoot, which is null when the prefab could not be instantiated.
		/// </summary>
		public Transform Create(ItemVideo item, string prefviewpath, string prefcontrollerpath, string prefplayerpath, Transform parent)
		{
			ItemDataVideo videoData = item.ItemVideoData;

			if (!string.IsNullOrEmpty(prefviewpath))
			{
				prefPlayerViewPath = prefviewpath;
			}
			if (!string.IsNullOrEmpty(prefcontrollerpath))
			{
				prefPlayerControllerPath = prefcontrollerpath;
			}
			if (!string.IsNullOrEmpty(prefplayerpath))
			{
				prefPlayerPath = prefplayerpath;
			}

			_itemVideoInst = item;
			// A fresh settings object; SetPlayerFromData below fills it from the item.
			_mediaCtrlInfo = new MediaCtrlInfo();

			Transform transPlayerView =  CreateMediaPlayerView(videoData.Width, videoData.Height, parent);

			CreateMediaPlayerCtrl(transPlayerView);
			SetEasyMoviePlayer(item, transPlayerView);

			_curVideoGUID = System.Guid.NewGuid().ToString();

			// These are static events shared by every controller, so Release must remove the same
			// handlers.
			MediaModuleEvent.OnCustomGizmoOprateStartEvent.AddListener(OnGizmoOprateStart);
			MediaModuleEvent.OnCustomGizmoOprateEndEvent.AddListener(OnGizmoOprateEnd);
            MediaModuleEvent.OnKeyBoardEvent.AddListener(OnVideoShortCut);

			// Must be set before SetPlayerFromData, which only logs and skips when _itemData is
			// null.
			this._itemData = videoData;
			SetPlayerFromData();

			// Going through the property writes the item's volume back with SaveDataToItem, then
			// the view's volume control is updated without showing the volume panel.
			Volumn = videoData.volumn;
			_mediaplayerview.SetVol(Volumn, false);

            return transPlayerView;
		}

		/// <summary>
		/// 设置视频大小
		/// </summary>
		public void SetVideoSize()
		{
			Vector2 vVideoSize = Vector2.zero;
			if(_isValidVideo)
			{
				if(!infoReady)
					return;
				if(_itemVideoInst != null && _itemVideoInst.Root != null)
				{
					if((_itemVideoInst.Data.Width == 0) && (_itemVideoInst.Data.Height == 0))
					{   //收藏素材中，默认的宽高 图片00001 => 2 图片2= >0
						vVideoSize.x = _newMediaPlayer.mediaInfo.videoWidth;
						vVideoSize.y = _newMediaPlayer.mediaInfo.videoHeight;
					}else
					{
						vVideoSize.x = _itemVideoInst.Data.Width;
						vVideoSize.y = _itemVideoInst.Data.Height;
					}

				    if (!vVideoSize.Equals(Vector2.zero))
				    {
				        // The ratio always comes from the decoded pixel size, even when the item's
				        // saved size was chosen above.
				        MediaPlayerView.VideoRatio = _newMediaPlayer.mediaInfo.videoWidth/_newMediaPlayer.mediaInfo.videoHeight;
				        // A LocalScale of exactly one marks an item that has never been sized, so
				        // a scale that was already saved or changed by the user is kept.
				        if (_itemVideoInst.ItemVideoData.LocalScale.Equals(Vector3.one))
				        {
				            VideoStyle vs = VideoStyleData.Instance.getStyleByID(videoStyleID);
				            Vector3 modelScale = new Vector3(vVideoSize.x, vVideoSize.y, 1);
				            if (vs.videoStyleType != VideoStyleType.NoneStyle)
				            {
				                // Styled models scale by the width alone, so the style's base
				                // proportions decide the shape of the model.
				                modelScale = vs.modelScaleBase*vVideoSize.x;
				            }
				            _itemVideoInst.Root.transform.localScale = modelScale;
				            _itemVideoInst.ItemVideoData.LocalScale = modelScale;
				        }
				    }
				    else
				    {
				        MediaPlayerView.VideoRatio = 1;
				        if (_itemVideoInst.ItemVideoData.LocalScale.Equals(Vector3.one))
				        {
				            // Fallback size when no width or height is known: 320 x 240 for
				            // NoneStyle, or modelScaleBase * 320 for a styled model.
				            vVideoSize = new Vector2(320, 240);

				            VideoStyle vs = VideoStyleData.Instance.getStyleByID(videoStyleID);
				            Vector3 modelScale = new Vector3(vVideoSize.x, vVideoSize.y, 1);
				            if (vs.videoStyleType != VideoStyleType.NoneStyle)
				            {
				                modelScale = vs.modelScaleBase*vVideoSize.x;
				            }
				            _itemVideoInst.Root.transform.localScale = modelScale;
				            _itemVideoInst.ItemVideoData.LocalScale = modelScale;
				        }
				    }
				}
			}
		}

		/// <summary>
		///  参数范围：0 - 1
		/// </summary>
		public void SetVideoTransparency(float alpha)
		{
			if(_mediaplayerview != null)
			{
				var EasyMovieProxy = _mediaplayerview.PlayerScreenProxy;
				if(EasyMovieProxy != null)
				{
					var matColor = EasyMovieProxy.material.color;
					matColor.a = alpha;
					EasyMovieProxy.material.color = matColor;
				}
			}
		}

		//视频高度，宽度
		public Vector2 GetVideoPixelSize()
		{
			Vector2 vVideoPixelSize = Vector2.zero;

			vVideoPixelSize.x = _newMediaPlayer.mediaInfo.videoWidth;
			vVideoPixelSize.y = _newMediaPlayer.mediaInfo.videoHeight;

			return vVideoPixelSize;
		}

		/// <summary>
		/// Converts a horizontal length in screen pixels into trans's local units. It takes two
		/// screen points length/2 left and right of trans's projected position, at the same depth,
		/// unprojects them to world space and measures their distance in trans's local space. It
		/// returns 0 when the camera or transform is null.
		/// </summary>
		public static float ScreenToWorldLength(Camera cam, Transform trans, float length)
		{
			if (cam == null || trans == null)
			{
				return 0.0f;
			}
			
			Vector3 originInCamera = cam.transform.InverseTransformPoint(trans.position);
			Vector3 originOnScreen = cam.WorldToScreenPoint(trans.position);
			Vector3 originOnScreenPosi = originOnScreen + Vector3.right*length/2;
			Vector3 originOnScreenNeg = originOnScreen - Vector3.right*length/2;
			Vector3 originInWorldNeg = cam.ScreenToWorldPoint(originOnScreenNeg);
			Vector3 originInWorldPosi = cam.ScreenToWorldPoint(originOnScreenPosi);
			
			Vector3 originInParentNeg = trans.InverseTransformPoint(originInWorldNeg);
			Vector3 originInParentPosi = trans.InverseTransformPoint(originInWorldPosi);
			
			return Vector3.Distance(originInParentNeg, originInParentPosi);   
		}

		/// <summary>
		/// 已经有视频的情况下，替换视频资源
		/// </summary>
		public void LoadVideoRes(string resPath)
		{
			if(!string.IsNullOrEmpty(resPath) && File.Exists(resPath))
			{
				if(_newMediaPlayer != null)
				{
					_newMediaPlayer.Load(resPath);
				}
			}
		}

		/// <summary>
		/// Unlike SetVideoSize, this always uses the decoded pixel size and writes
		/// ItemVideo.LocalScale whatever the current scale is. For example, 1280 x 720 gives
		/// VideoRatio 1.777... and, with NoneStyle, scale (1280, 720, 1).
		/// </summary>
		public void ReSetSize()
		{
			Vector2 vVideoSize = Vector2.zero;
			if(!_isValidVideo)
				return;
			if(!infoReady)
				return;
			if(_itemVideoInst == null || _itemVideoInst.Root == null)
				return;
			
			vVideoSize.x = _newMediaPlayer.mediaInfo.videoWidth;
			vVideoSize.y = _newMediaPlayer.mediaInfo.videoHeight;
			if (!vVideoSize.Equals(Vector2.zero))
			{
				this.MediaPlayerView.VideoRatio = vVideoSize.x / vVideoSize.y;
			}else
			{
				this.MediaPlayerView.VideoRatio = 1;
				if (_itemVideoInst.ItemVideoData.LocalScale.Equals(Vector3.one))
				{
					vVideoSize = new Vector2(320,240);
				}
			}
			VideoStyle vs = VideoStyleData.Instance.getStyleByID(videoStyleID);
			Vector3 modelScale = new Vector3(vVideoSize.x, vVideoSize.y, 1);
			if(vs.videoStyleType != VideoStyleType.NoneStyle)
			{
				modelScale = vs.modelScaleBase*vVideoSize.x;
			}
			_itemVideoInst.LocalScale = modelScale;
		}

		/// <summary>
		/// Copies the item's saved settings into _mediaCtrlInfo, then pushes control visibility,
		/// loop, end-of-playback behaviour, volume and style to the view and player;
		/// CheckVideoStyle(true) also plays the style's start animation.
		/// </summary>
		private void SetPlayerFromData()
		{
			if (_itemData != null) {
				_mediaCtrlInfo.SetDataFromItem(_itemData);

				_mediaplayerview.EnableCtrls(!_mediaCtrlInfo.bCtrlsHide, false);
				CheckLoop();
				_newMediaPlayer.stayInCurrentFrameWhenPlayBackEnds = !_mediaCtrlInfo.bRewindAfterEnding;
				_newMediaPlayer.Volume = _mediaCtrlInfo.volumn;
				CheckVideoStyle(true);
			} else {
				Debug.Log ("## Unity Output ## cls:MediaPlayerController func:SetPlayerFromData info: _itemData  is null");
			}
		}

		/// <summary>
		/// 加载视频文件 
		/// </summary>
		private void LoadVideoFile(ItemDataVideo data)
		{
			if (data != null && _newMediaPlayer != null) {
				if (!string.IsNullOrEmpty (data.AbsolutePath) && File.Exists (data.AbsolutePath)) {
					_newMediaPlayer.Load (data.AbsolutePath);
				} else if (!string.IsNullOrEmpty (data.AbsolutePath)) {
					string filePath = data.AbsolutePath;
					if(File.Exists(filePath)) {
						_newMediaPlayer.Load(filePath);
					} else {
						Debug.Log ("## Unity Output ## cls:MediaPlayerController func:LoadVideoFile info: filePath Component is not exist" + filePath);
					}
				}
			}
		
		}

        //通过配置文件，创建UGUI  传过来影像数据，设置尺寸输出的时候，都要默认
        private Transform CreateMediaPlayerView(float pgwidth, float pgheight, Transform parent)
        {
			GameObject mPlayerObjPreb = MediaResources.MEDIACONTROLUI;

            try
            {
                if (mPlayerObjPreb != null)
                {
                    transPlayerRoot = GameObject.Instantiate(mPlayerObjPreb).transform;
                }
                else
                {
                    Debug.LogError("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayer info:mPlayerObjPreb is null");
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayer info:"+ex);
            }


            GameObject mPlayerUIPanel = null;
            if (transPlayerRoot != null)
            {
                mPlayerUIPanel = transPlayerRoot.Find("MediaPlayer_UI").gameObject;		//获得播放界面UI
                transPlayerRoot.SetParent(parent);
            }
            else{
                Debug.Log("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayer info: mediaplayer view prefab loading failed");
            }

			if(mPlayerUIPanel != null)
			{
				_mediaplayerview = mPlayerUIPanel.GetComponent<MediaPlayerView>();
				if(_mediaplayerview != null)
				{
					_mediaplayerview.Init();

					// While editing, the panel's fullscreen switch is turned off.
					if (MediaModule.Instance.CurPPTState == PPT_MODE.EDIT_MODE) {
						_mediaplayerview.PlayerPanel.SetCanFullScreen(false);
					}

					if (_isValidVideo)
					{
                        _mediaplayerview.AddPlayBtnClickEvent(OnListenPlayBtnClick);
                        _mediaplayerview.AddPlayBtnPlaymodeClickEvent(OnListenPlayBtnClick);
						_mediaplayerview.AddPauseBtnClickEvent(OnListenPauseBtnClick);
                        _mediaplayerview.AddSliderValChangedEvent(OnListenerSliderValChanged);

                        _mediaplayerview.AddVolSliderValManualChangedEvent(OnListenVolManualChanged);
                        _mediaplayerview.AddVolSliderValChangedEvent(OnListenVolChanged);

					} else
					{
						_mediaplayerview.EnterInvalidMode();
					}

					//放在这里调用都是不能被反复调用的
					_mediaplayerview.AddVolSilderValChangeStart(OnStartChangeVol);
					_mediaplayerview.AddVolSilderValChangeEnd(OnEndChangeVol);

					_mediaplayerview.AddFullScreenBtnClickEvent(OnListenFullScreenBtnClick);
					_mediaplayerview.AddWindowBtnClickEvent(OnListenWindowBtnClick);

					// These are assigned, not added, so each view reports enable and disable to
					// this controller only.
					_mediaplayerview.OnMediaPlayerDisableCallback = new MediaPlayerView.OnMediaPlayerDisable(OnMediaPlayerDisable);
					_mediaplayerview.OnMediaPlayerEnableCallback = new MediaPlayerView.OnMediaPlayerEnable(OnMediaPlayerEnable);

					_mediaplayerview.SetRawParent(transPlayerRoot);
					//处理进度条拖拽相关东西

					_mediaplayerview.onPointEnter += OnMouseEnter;
					_mediaplayerview.onPointerExit += OnMouseExit;
                    _mediaplayerview.OnSwitchWindow += OnSwitchWindow;
                    _mediaplayerview.OnSwitchFullScreen += OnSwitchFullScreen;
					_mediaplayerview.OnSwitchWindowComplete += this.OnSwitchWindowComplete;
					_mediaplayerview.onBeginDrag += this.onBeginDragVideo;
					_mediaplayerview.onEndDrag += this.onEndDragVideo;
					
					AddButtonComponentInPlayerArea(mPlayerUIPanel);
					
					// Global mouse listener; Release removes it together with the other
					// MediaModuleEvent listeners.
					MediaModuleEvent.OnMouseEvent.AddListener(OnMouseClickEvent);
				}else
				{
					Debug.Log("## Unity Output  ## cls:MediaPlayerController func:CreateMediaPlayer info: mediaplayer view get failed");
				}
			}else
			{
				Debug.Log("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayer info: mediaplayer view init failed");
			}

			return transPlayerRoot;
		}

		/// <summary>
		/// Moves the player object out of the view into a scene-wide "VideoPlayerList" object,
		/// creating it when absent. Because it is no longer a child of the view, destroying the
		/// view leaves it alive, and ReleaseMediaPlayer destroys it separately. The controller is
		/// then added to the static registry.
		/// </summary>
		public void CreateMediaPlayerCtrl(Transform view)
		{
            GameObject parentObj = GameObject.Find("VideoPlayerList");
            if (parentObj == null)
            {
                parentObj = new GameObject();
                parentObj.name = "VideoPlayerList";
            }

			if(view != null)
			{
			    Transform newPlayer = view.FindChild("MediaPlayer_UI/QUASABEXMediaPlayer");
				if (newPlayer == null)
				{
									
				Debug.Log ("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayerCtrl info: QUASABEXMediaPlayer is null");									
				} else {
					int playerId = 0;
					// The suffix is the container's child count plus one, taken before
					// reparenting; with two players already present the new one becomes
					// VideoPlayer_0_3.
					newPlayer.name = string.Format("VideoPlayer_{0}_{1}", playerId, parentObj.transform.childCount+1);
					newPlayer.SetParent(parentObj.transform);

					_newMediaPlayer = newPlayer.GetComponent<PPTMediaPlayer>();

					SmashVideoPlayer videoPlayer = newPlayer.GetComponent<SmashVideoPlayer>();
					if (videoPlayer != null)
					{
						// Registers the view's screen proxy as the surface the video renders into.
						videoPlayer.renderTargets.Add(_mediaplayerview.PlayerScreenProxy.gameObject);
						videoPlayer.renderUGUIs.Add(_mediaplayerview.PlayerScreenProxy);
					} else
					{
						Debug.Log ("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayerCtrl info: SmashVideoPlayer component  load fail");
					}

					AddPlayer(this);
				}
			}else
			{
				Debug.Log ("## Unity Output ## cls:MediaPlayerController func:CreateMediaPlayerCtrl info: view is null");
			}
		}

		public void Reset()
		{
			DoMediaControl(MediaPlayStates.mpsNone);
		}

		/// <summary>
		/// 释放资源 
		/// </summary>
		public void Release()
		{
			if (_mediaplayerview != null)
			{
				_mediaplayerview.onPointEnter -= OnMouseEnter;
				_mediaplayerview.onPointerExit -= OnMouseExit;
                _mediaplayerview.OnSwitchWindow -= OnSwitchWindow;
                _mediaplayerview.OnSwitchWindowComplete -= this.OnSwitchWindowComplete;
                _mediaplayerview.OnSwitchFullScreen -= this.OnSwitchFullScreen;
				_mediaplayerview.onBeginDrag -= this.onBeginDragVideo;
				_mediaplayerview.onEndDrag -= this.onEndDragVideo;
			}
			MediaModuleEvent.OnCustomGizmoOprateStartEvent.RemoveListener(OnGizmoOprateStart);
			MediaModuleEvent.OnCustomGizmoOprateEndEvent.RemoveListener(OnGizmoOprateEnd);
            MediaModuleEvent.OnKeyBoardEvent.RemoveListener(OnVideoShortCut);
			MediaModuleEvent.OnMouseEvent.RemoveListener(OnMouseClickEvent);

			if (_mediaplayerview != null && _mediaplayerview.gameObject != null)
				GameObject.Destroy(_mediaplayerview.gameObject);

			_curVideoGUID = string.Empty;
			ReleaseMediaPlayer();
			_mediaplayerview = null;
		}

		/// <summary>
		/// Ignored for invalid media. A request for the state the player is already in returns
		/// early, except mpsNone, which always runs OnStop so the UI resets. Play raises
		/// OnItemPlayEvent before playing and OnPlayOrPauseVideoActionEx(true) after; pause raises
		/// OnPlayOrPauseVideoActionEx(false); stop raises no event, and any other state does
		/// nothing.
		/// </summary>
		public void DoMediaControl(MediaPlayStates s)
		{
			if (_isValidVideo)
			{
				if (s == _newMediaPlayer.CurrentStates && s != MediaPlayStates.mpsNone)
					return;
				switch (s)
				{
					case MediaPlayStates.mpsPlay:
				        if (MediaModuleEvent.OnItemPlayEvent!=null)
				        {
				            MediaModuleEvent.OnItemPlayEvent.Invoke(_itemVideoInst);
				        }
					OnPlay();

					if (MediaModuleEvent.OnPlayOrPauseVideoActionEx != null)
					{
						MediaModuleEvent.OnPlayOrPauseVideoActionEx(_itemVideoInst, true);
					}
                        break;
					case MediaPlayStates.mpsPause:
					OnPause();

					if (MediaModuleEvent.OnPlayOrPauseVideoActionEx != null)
					{
						MediaModuleEvent.OnPlayOrPauseVideoActionEx(_itemVideoInst, false);
					}
					break;
					case MediaPlayStates.mpsNone:
					OnStop();
					break;
				}
			}
		}

        /// <summary>
        /// 初始化播放器
        /// </summary>
        void SetEasyMoviePlayer(ItemVideo item, Transform transPlayerView)
		{
			ItemDataVideo videoData = item.ItemVideoData;

			if (_newMediaPlayer == null) {
				Debug.Log ("## Unity Output ## cls:MediaPlayerController func:SetEasyMoviePlayer info: _newMediaPlayer Component is null");
			} else {
				_newMediaPlayer.OnMovieReady.AddListener (OnMovieInfoReady);
				_newMediaPlayer.OnMovieEnd.AddListener (OnMovieEnd);
				_newMediaPlayer.OnProgressChanged.AddListener (OnProgressChanged);		//要做播放进度处理
				_newMediaPlayer.OnMovieErrorOccurred.AddListener (item.OnVideoError);

				LoadVideoFile(videoData);
			}
		}

		/// <summary>
		/// 播放器控件要删除时，将相关事件解除绑定，删除退出播放器
		/// </summary>
		private void ReleaseMediaPlayer()
		{
			if (_newMediaPlayer == null) {
				return;
			}
			RemovePlayer (this);

			_newMediaPlayer.OnMovieReady.RemoveListener (OnMovieInfoReady);
			_newMediaPlayer.OnMovieEnd.RemoveListener (OnMovieEnd);
			_newMediaPlayer.OnProgressChanged.RemoveListener (OnProgressChanged);


            // The cast to the concrete component is needed to reach its GameObject, which lives
            // under VideoPlayerList and would not be destroyed with the view.
            if (_newMediaPlayer as QUASABEX.MediaPlayer.PPTMediaPlayer != null && (_newMediaPlayer as QUASABEX.MediaPlayer.PPTMediaPlayer).gameObject != null)
                GameObject.Destroy((_newMediaPlayer as QUASABEX.MediaPlayer.PPTMediaPlayer).gameObject);


            _newMediaPlayer = null;
		}
		#region 对视频播放相关函数的处理

		//视频加载完成后调用这个函数
		private void OnMovieInfoReady ()
		{
			if (OnLoadMovieCompletedEvent != null) {
				OnLoadMovieCompletedEvent.Invoke();
			}

			if (infoReady) {
				return;
			}
			_mediaplayerview?.SetBtnCanvasVisible(true);
			_mediaplayerview?.EnableDisplay(true);
			string ErrorMsg = string.Empty;
			// Media counts as valid when the player reports no error and the file has a video or
			// an audio stream, so an audio-only file is valid.
			_isValidVideo = !_newMediaPlayer.IsError(ref ErrorMsg) && ( _newMediaPlayer.mediaInfo.hasVideo ||  _newMediaPlayer.mediaInfo.hasAudio );
			if (!_isValidVideo) {
				_mediaplayerview?.PlayerPanel.SetVisible(true);
			}  else
			{
				_mediaplayerview.SetPlayerBgBorderShowState(false);
			}


			// Runs before SetDuration and the seek below, which both read the corrected cut
			// values.
			UpdateCutData();

			// Must be set before SetVideoSize, which returns early while it is false.
			infoReady = true;

			SetVideoSize();


			//适应场景
			_mediaplayerview?.UpdataSize();

			// Entering play mode resets the timer and progress and stops playback, so the item
			// starts from its idle state.
			if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE) {
				LeaveEditMode();											//已经进入播放模式下，开放视频的操作控制，

			}

			SetDuration();
			if (_mediaCtrlInfo.bCutMedia)
			{
				// Puts a trimmed clip on its first included frame instead of at the file start.
				_newMediaPlayer.SeekTimeMs = _mediaCtrlInfo.startLocation;
			}

			SetVideoCover(this._itemVideoInst.ItemVideoData.coverImagePath);

			// Snapshot after 0.3 seconds; DoSnapShot does nothing in play mode.
			DoSnapShot(2);

			_movieInfoReadyCallback?.Invoke(_itemVideoInst);

            if (MediaModuleEvent.VideoSizeChangedCompletedEvent!=null)
            {
                MediaModuleEvent.VideoSizeChangedCompletedEvent.Invoke(_itemVideoInst);
            }

            // The item's root is activated only here, after it has been sized and styled.
            _itemVideoInst.Root.SetActive(true);
        }

		//设置视频封面
		private void SetVideoCover(string imageFilePath)
		{
			if(string.IsNullOrEmpty(imageFilePath) || imageFilePath == string.Empty)
				return;
			if(!File.Exists(imageFilePath))
			{
				return;
			}

			if(_mediaplayerview != null)
			{
				var videoSprite = ImageLoader.Instance.LoadTexture2D(imageFilePath, false, TextureFormat.RGBA32, true);
				if(videoSprite != null)
				{
					var coverImg = _mediaplayerview.PlayerScreenProxy;
					if(coverImg != null)
					{
						_mediaCoverImage = new GameObject("VideoCover" ,typeof(RectTransform));
						_mediaCoverImage.transform.SetParent(coverImg.transform.parent, false);
						(_mediaCoverImage.transform as RectTransform).anchoredPosition3D = new Vector3(coverImg.transform.localPosition.x, coverImg.transform.localPosition.y, coverImg.transform.localPosition.z - 0.3f);
						_mediaCoverImage.transform.rotation = coverImg.transform.rotation;

						RectTransform  coverScreenRectTranform =  coverImg.transform.parent.GetComponent<RectTransform>();
						float screenWidth = coverScreenRectTranform.rect.width;
						float screenHeight = coverScreenRectTranform.rect.height;

						GameObject playBtnCanvas = transPlayerRoot.Find("MediaPlayer_UI/MediaPlayerPlayBtn").gameObject;
						if (playBtnCanvas != null)
						{
							int playerBtnIndex = playBtnCanvas.transform.GetSiblingIndex();
							_mediaCoverImage.transform.SetSiblingIndex( playerBtnIndex);
						}

						RectTransform rTransform = _mediaCoverImage.transform as RectTransform;
						if(rTransform != null)
						{
							rTransform.anchorMax = Vector2.one;
							rTransform.anchorMin = Vector2.zero;
							rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenWidth);
							rTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, screenHeight );
						}
						RawImage rImage = _mediaCoverImage.AddComponent<RawImage>();
						rImage.texture = videoSprite;
						rImage.raycastTarget = false;
					}
				}
			}
		}

		//一些必要数据的处理
		private void UpdateCutData()
		{
			if(!CheckMediaCutDataAvail())
			{
				_mediaCtrlInfo.bCutMedia = false;
				_mediaCtrlInfo.startLocation = 0;
				_mediaCtrlInfo.endLocation = 0;
				_mediaCtrlInfo.videoDuration = _newMediaPlayer.mediaInfo.duration;
			}else
			{
				_mediaCtrlInfo.videoDuration = _newMediaPlayer.mediaInfo.duration - _mediaCtrlInfo.startLocation - _mediaCtrlInfo.endLocation;

				if(_mediaCtrlInfo.videoDuration < 0)
				{
					_mediaCtrlInfo.bCutMedia = false;
					_mediaCtrlInfo.startLocation = 0;
					_mediaCtrlInfo.endLocation = 0;
					_mediaCtrlInfo.videoDuration = _newMediaPlayer.mediaInfo.duration;
				}
			}

		}

		//判断视频剪切数据是否正确
		private bool CheckMediaCutDataAvail()
		{
			bool avail = true;

			if (!_mediaCtrlInfo.bCutMedia)
			{
				return true;
			}

			if ((_mediaCtrlInfo.startLocation > _newMediaPlayer.mediaInfo.duration) ||
			(_mediaCtrlInfo.videoDuration > _newMediaPlayer.mediaInfo.duration) ||
			(_mediaCtrlInfo.startLocation + _mediaCtrlInfo.videoDuration > _newMediaPlayer.mediaInfo.duration))
			{
				avail = false;
			}

			if((_mediaCtrlInfo.startLocation < 0) ||
			(_mediaCtrlInfo.videoDuration < 0) ||
			(_mediaCtrlInfo.startLocation + _mediaCtrlInfo.videoDuration < 0))
			{
				avail = false;
			}
			return avail;
		}

		/// <summary>
		/// Plays one frame later, after OnProgressChanged has sought back to the cut start for
		/// looping.
		/// </summary>
		private IEnumerator WaitForPlayVideoOneFrame()
		{
			yield return null;
			DoMediaControl( MediaPlayStates.mpsPlay );
		}
		#endregion
		/// <summary>
		/// Callbacks are only appended; a callback added after the first ready event is not invoked
		/// by later loads.
		/// </summary>
		public void SetMovieInfoReadyCallback(System.Action <ItemVideo> callback)
		{
			_movieInfoReadyCallback += callback;
		}

		/// <summary>
		/// Called by the player at the natural end and by OnProgressChanged when a cut end is
		/// reached. Without loop the view shows its paused state, and with bHideWithoutPlaying an
		/// auto-play item hides its panel. With loop and bHideWithoutPlaying, playerTimes counts
		/// finished passes, which OnPause and the pause button check for 1.
		/// OnPlayMovieCompletedEvent is raised even when the item is null, after logging an error.
		/// </summary>
		private void OnMovieEnd()
		{
			Debug.Log ("## Uni Output ## cls:MediaPlayerController func:OnMovieEnd info: Movie Play End !! ");
			//非循环播放视频的话，在播放结束后，取消闪烁，显示播放按钮
			if(_mediaplayerview != null)
			{
				if(!_mediaCtrlInfo.bLoop)
				{
					_mediaplayerview.OnPause(MediaModule.Instance.CurPPTState);
					if (_itemVideoInst.ItemVideoData.bHideWithoutPlaying)
					{
						_mediaplayerview.IsClickPlayerButton = false;
						if (StartSetting == PLAYING_SETTING.AUTO_PLAY)
						{
							_mediaplayerview.IsAutoPlayHide = true;
							_mediaplayerview.SetPlayerPanelVisible(false, _mediaplayerview.IsAutoPlay, _itemVideoInst.ItemVideoData.bHideWithoutPlaying);
						}
					}
				}
				else
				{
					if (_itemVideoInst.ItemVideoData.bHideWithoutPlaying)
					{
						_mediaplayerview.playerTimes++;
					}
				}
			}

			//启用回调
			if (MediaModuleEvent.OnPlayMovieCompletedEvent != null)
			{
				if (_itemVideoInst == null)
				{
					Debug.LogError(" ## Uni Output ## cls:MediaPlayerComponent func:OnMovieEnd info: item video is null ");
				}
				else
				{
					Debug.Log(string.Format(" ## Uni Output ## cls:MediaPlayerComponent func:OnMovieEnd info: item video {0} play end ! ", _itemVideoInst.Data.Id));
				}
				MediaModuleEvent.OnPlayMovieCompletedEvent(_itemVideoInst);
			}
			_videoPlayEnd = true;
		}

		/// <summary>
		/// Attaches directly to the player's end event, so it fires only at the natural end of the
		/// file; a cut end calls OnMovieEnd without raising the player's event.
		/// </summary>
		internal void AddMoviePlayEndEvent(UnityAction onMoviePlayEnd)
		{
			if(_newMediaPlayer != null)
			{
				_newMediaPlayer.OnMovieEnd.AddListener(onMoviePlayEnd);
			}
		}

		/// <summary>
		/// val is normalised over the whole file. For cut media the end test converts the cut end
		/// to that scale; at the end it either stops or, with loop, seeks to the cut start and
		/// plays again one frame later, and both paths run OnMovieEnd. The timer, duration and
		/// progress bar are refreshed on every call.
		/// </summary>
		private void OnProgressChanged(float val)
		{
			fProgressValue = val;

			if(_mediaplayerview.PlayerPanel != null)
			{

				//当进度条的值 大于设置endposition指定的end的range时
				if (_mediaCtrlInfo.bCutMedia)
				{
					// Cut end on the whole-file timeline: the cut start plus the playable length.
					float endProgress =  _mediaCtrlInfo.startLocation + _mediaCtrlInfo.videoDuration;
					float temp = endProgress/_newMediaPlayer.mediaInfo.duration;

					// The cut end is detected once normalised progress reaches the end, less a
					// tolerance of 0.0005. For example, a 100000 ms clip with startLocation 10000
					// and videoDuration 50000 gives 60000 / 100000 = 0.6, so any progress from
					// 0.5995 upward triggers the end.
					if (val >= temp - 5.0e-4)
					{
						//对播放到剪切媒体时截止来说，是循环播放或停止，停止就暂停啦
						if (!_mediaCtrlInfo.bLoop)
						{
							OnStop();
						}
						else
						{
							_newMediaPlayer.SeekTimeMs = _mediaCtrlInfo.startLocation;

							Task.CreateTask(WaitForPlayVideoOneFrame(), true);
						}
                        OnMovieEnd();
						_videoPlayEnd = true;
					}
				}


				SetTimer();
				SetDuration();
				SetPlayingProgress();

			}
		}

		/// <summary>
		/// Shows elapsed time relative to the cut start, clamped at zero: seek 12000 with
		/// startLocation 10000 displays 2000.
		/// </summary>
		public void SetTimer()
		{
			if (_newMediaPlayer != null && _mediaplayerview != null)
			{
				float vPlayerSeekTime = _newMediaPlayer.SeekTimeMs - _mediaCtrlInfo.startLocation;
				vPlayerSeekTime = vPlayerSeekTime < 0 ? 0 : vPlayerSeekTime;

				_mediaplayerview.SetTimer(vPlayerSeekTime);
			}
		}

		public void ResetTimer()
		{
			if (_newMediaPlayer != null && _mediaplayerview != null)
			{
				_mediaplayerview.SetTimer( 0 );
			}
		}

		/// <summary>
		/// Shows the cut length for trimmed media and the full file duration otherwise.
		/// </summary>
		public void SetDuration()
		{
			if (_newMediaPlayer != null && _mediaplayerview != null)
			{
				if (_mediaCtrlInfo.bCutMedia)
				{
					_mediaplayerview.SetDuration(_mediaCtrlInfo.videoDuration);
				} else
				{
					_mediaplayerview.SetDuration(_newMediaPlayer.mediaInfo.duration);
				}
			}
		}

		/// <summary>
		/// Formats whole seconds: 59 gives "00:59", 125 gives "02:05" and 3725 gives "01:02:05";
		/// hours appear only from 3600 seconds on.
		/// </summary>
		public string ParseVideoTime(int time)
		{
			if(time.Equals(0))
				return "00:00";
			
			int sec = time % 60;
			if (time < 60)
				return "00:" + sec.ToString("00");

			int min = time / 60 % 60;
			if (time < 60 * 60)
			{
				return min.ToString("00") + ":" + sec.ToString("00");
			}

			int h = time / 3600;
			return h.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");  
		}
        
		//设置播放进度
		public void SetPlayingProgress()
		{
			if (!_isValidVideo)
				return;
			if (_newMediaPlayer != null && _mediaplayerview != null)
			{
				float curSeekTimeMS = _newMediaPlayer.SeekTimeMs - _mediaCtrlInfo.startLocation;
			
				curSeekTimeMS = curSeekTimeMS<0? 0:curSeekTimeMS;
				float duration;

				if (_mediaCtrlInfo.bCutMedia)
					duration = _mediaCtrlInfo.videoDuration;
				else
					duration = _newMediaPlayer.mediaInfo.duration;

				if(duration == 0f)
					return;

				_mediaplayerview.SetProgress (curSeekTimeMS / duration , false);
			}
		}

		public void ResetPlayingProgress()
		{
			if (_newMediaPlayer != null && _mediaplayerview != null)
			{
				_mediaplayerview.SetProgress(0 ,false);
			}
		}

		//获取到视频播放的进度
		private float GetTimeByProgress(float progress)
		{
			if (_newMediaPlayer == null)
				return 0;
			
			float _time = progress * _newMediaPlayer.mediaInfo.duration;
			if (_mediaCtrlInfo.bCutMedia)
			{
				_time = progress * _mediaCtrlInfo.videoDuration;
				_time += _mediaCtrlInfo.startLocation;
			}
			return _time;
		}


		//官方的办法暂时还不支持
		//获取当前帧的图像
		//图像存入项目目录的临时目录
		//当索引文件找不到图片的时候，读临时目录的图
		private Texture GetFrameTex(MediaPlayer mp, string strGUID)
		{
			if (mp == null)
			{
				return null;
			}
			
			Texture tex = mp.TextureProducer.GetTexture();
			if (tex == null)
			{
				return null;
			}
			
			string projectTempFolder = EnvironmentConfig.TempDirectoryPath;
			
			string frameName = FileUtil.SaveTextureToFolder(tex, projectTempFolder, strGUID, "frame.dat", mp.TextureProducer.RequiresVerticalFlip());
			
			Texture2D result = FileUtil.LoadTexFromFolder(frameName, tex.width, tex.height, mp.TextureProducer.RequiresVerticalFlip());
			
			return result;
		}

		/// <summary>
		/// Despite the name, true shows the control panel and false hides it.
		/// </summary>
		public void SetUIPanelUnable(bool isActive)
		{
			_mediaplayerview.PlayerPanel.SetVisible (isActive);
		}

		public void SetCoverImageVisible(bool isVisible)
		{
			if(_mediaCoverImage != null)
			{
				_mediaCoverImage.gameObject.SetActive(isVisible);
			}
		}

		/// <summary>
		/// Hides the control panel while a gizmo operation includes this item's root, matched by
		/// reference; OnGizmoOprateEnd shows it again for the same match.
		/// </summary>
		private void OnGizmoOprateStart(IEnumerable<GameObject> golst)
		{
			if (_itemVideoInst.Root != null)
			{
				GameObject root = _itemVideoInst.Root;
				foreach(GameObject opg in golst)
				{
					if (root == opg)
					{
						_mediaplayerview.PlayerPanel.SetVisible(false);
						break;
					}
				}
			}
		}
		private void OnGizmoOprateEnd(IEnumerable<GameObject> golst)
		{
			if (_itemVideoInst.Root != null)
			{
				GameObject root = _itemVideoInst.Root;
				foreach(GameObject opg in golst)
				{
					if (root == opg)
					{
						_mediaplayerview.PlayerPanel.SetVisible(true);
						break;
					}
				}
			}
        }
        /// <summary>
        ///  被PPT主体禁用时，回调的代理
        /// </summary>
        private void OnMediaPlayerDisable()
        {
        }

        private void OnMediaPlayerEnable()
        {
        }
        #region Player 界面  播放按钮处理
        /// <summary>
        /// Replaces any Button on the UI root with a new one whose only listener is
        /// OnPlayImageClick. DestroyImmediate is needed so the GetComponent after AddComponent
        /// finds the new button, not the old one still waiting for end-of-frame destruction.
        /// Navigation is set to None so keyboard or gamepad navigation does not select it.
        /// </summary>
        private void AddButtonComponentInPlayerArea(GameObject playerUIRoot)
        {
            _mediaplayerview.playerAreaButton = playerUIRoot.transform.GetComponent<Button>();
            if (playerUIRoot.transform.GetComponent<Button>() != null)
            {
                GameObject.DestroyImmediate(_mediaplayerview.playerAreaButton);
            }

            playerUIRoot.AddComponent<Button>();

            _mediaplayerview.playerAreaButton = playerUIRoot.transform.GetComponent<Button>();
            Navigation navigation = _mediaplayerview.playerAreaButton.navigation;
            navigation.mode = Navigation.Mode.None;
            _mediaplayerview.playerAreaButton.navigation = navigation; 

            _mediaplayerview.playerAreaButton.onClick.AddListener(OnPlayImageClick);

        }

        /// <summary>
        /// Clicking the video area toggles play and pause, but only in play mode and not at the end
        /// of a drag.
        /// </summary>
        public void OnPlayImageClick()
        {
            if (MediaModule.Instance.CurPPTState != PPT_MODE.PLAY_MODE || dragVideoMark)
                return;

            if (_newMediaPlayer.CurrentStates == MediaPlayStates.mpsPlay){
                OnListenPauseBtnClick();
            }
            else{
                OnListenPlayBtnClick();
            }
        }
        #endregion

        #region Controller 播放按钮处理 点击
        private void OnListenPlayBtnClick()
        {
            // In play mode an AUTO_PLAY item with END_STOP ignores manual play and pause clicks.
            if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE && _mediaCtrlInfo.StartSetting == PLAYING_SETTING.AUTO_PLAY && _endsetting == PLAYING_SETTING.END_STOP)
                return;

            _mediaplayerview.IsClickPlayerButton = true;
            DoMediaControl(MediaPlayStates.mpsPlay);
            if (MediaModuleEvent.OnPlayOrPauseVideoAction != null)
            {
                MediaModuleEvent.OnPlayOrPauseVideoAction(this._itemVideoInst, true);
            }
        }

        private void OnListenPauseBtnClick()
        {
            if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE && _mediaCtrlInfo.StartSetting == PLAYING_SETTING.AUTO_PLAY && _endsetting == PLAYING_SETTING.END_STOP)
                return;

            _mediaplayerview.IsClickPlayerButton = false;
            // playerTimes == 1 means one looped pass has finished with bHideWithoutPlaying, so
            // pausing hides the panel.
            if (_mediaplayerview.playerTimes == 1)
            {
                _mediaplayerview.IsAutoLoopPlayHide = true;
                _mediaplayerview.SetPlayerPanelVisible(false, _mediaplayerview.IsAutoPlay, _itemVideoInst.ItemVideoData.bHideWithoutPlaying);
            }
            DoMediaControl(MediaPlayStates.mpsPause);
            if (MediaModuleEvent.OnPlayOrPauseVideoAction != null)
            {
                MediaModuleEvent.OnPlayOrPauseVideoAction(this._itemVideoInst, false);
            }
        }
        #endregion

        #region Controller 播放进度条 改变值时
        /// <summary>
        /// Maps the slider's normalised value to a position through GetTimeByProgress, so on a cut
        /// clip the slider covers only the cut range; the drag-end event is raised on every change.
        /// </summary>
        private void OnListenerSliderValChanged(float val, bool userdraging)
        {
            _newMediaPlayer.SeekTimeMs = GetTimeByProgress(val);
            if (MediaModuleEvent.OnVideoSliderDragEndAction != null)
            {
                MediaModuleEvent.OnVideoSliderDragEndAction(this._itemVideoInst, val);
            }
        }
        #endregion

		#region Controller 音量调节 改变值时
		/// <summary>
		/// 拖动条调节音量
		/// </summary>
		private void OnListenVolManualChanged(float oldValue, float newValue )
		{
			if (MediaModuleEvent.VideoVolumeManualChanged != null)
            {
				MediaModuleEvent.VideoVolumeManualChanged.Invoke(this._itemVideoInst, oldValue, newValue);
            }
		}

		/// <summary>
		/// 点击静音调节音量
		/// </summary>
		private void OnListenVolChanged(float val)
		{
			_newMediaPlayer.Volume = val;
			Volumn = val;
		}
		#endregion

		#region 播放器控件的枚举事件 到播放器拖拽、拉出、设置音量
		public void OnStartChangeVol( float value )
		{
		}
		public void OnEndChangeVol( float value )
		{
		}
		#endregion


		/// <summary>
		/// Updates only the view's volume control; the player's Volume and the saved Volumn are not
		/// set here.
		/// </summary>
		public void SetVolWithoutEvent(float vol, bool showVolumePanel = false)
		{
			_mediaplayerview.SetVol( vol, showVolumePanel);
		}

		#region 全屏和半屏切换
		public void OnListenFullScreenBtnClick()
		{

			_mediaplayerview.SwitchFullScreen(_mediaplayerview.gameObject);
		}

		public void OnListenWindowBtnClick()
		{
			_mediaplayerview.SwitchWindow(_mediaplayerview.gameObject);
		}
		#endregion
		/// <summary>
		/// Esc alone leaves fullscreen in play mode; Alt plus U toggles mute and Alt plus P toggles
		/// playback, each needing exactly two keys pressed. Every live controller is subscribed,
		/// and SelectMeOnly returns true, so each of them reacts.
		/// </summary>
		private void OnVideoShortCut(KeyBoardResonseInfo eventinfo)
		{
			if (eventinfo.keys.Count == 1)
			{
				KeyCode key = eventinfo.keys[0];

				if (key == KeyCode.Escape)
				{
					if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE && _mediaplayerview.isFullScreen)
					{
						_mediaplayerview.SwitchWindow(_mediaplayerview.gameObject);
					}
				}
			}

			if (eventinfo.keys.Count == 2)
			{
				if (eventinfo.keys.Contains(KeyCode.LeftAlt) || eventinfo.keys.Contains(KeyCode.RightAlt))
				{
					if (eventinfo.keys.Contains(KeyCode.U))
					{
						HandleShortCut_U();
					}
					if (eventinfo.keys.Contains(KeyCode.P))
					{
						HandleShortCut_P();
					}
				}
			}
		}

		private bool SelectMeOnly()
		{
			return true;
        }
        private void HandleShortCut_U()
        {
            if (!SelectMeOnly())
                return;

            // A volume above zero is muted; otherwise the view restores its previous volume.
            if (_mediaplayerview.PlayerPanel.GetVol() > 0)
            {
                _mediaplayerview.SetVol(0, false);
            }
            else{
                _mediaplayerview.OnRecoverVol();
            }
        }

        /// <summary>
        /// Goes straight to DoMediaControl, so it bypasses the AUTO_PLAY and END_STOP guard of the
        /// play and pause buttons.
        /// </summary>
        private void HandleShortCut_P()
        {
            if (!SelectMeOnly())
                return;

            if (CurState == MediaPlayStates.mpsPlay)
            {
                DoMediaControl(MediaPlayStates.mpsPause);
            }
            else
            {
                DoMediaControl(MediaPlayStates.mpsPlay);
            }
        }

		/// <summary>
		/// In play mode, a click on the view or one of its direct children shows the control panel
		/// for valid media.
		/// </summary>
		public void OnMouseClickEvent(EMouseEvent mouseEvent, EMouseKey mouseKey, MouseResonseInfo eventinfo)
		{
			if (eventinfo.objTarget != null)
			{
				if (eventinfo.objTarget == _mediaplayerview.gameObject || eventinfo.objTarget.transform.parent == _mediaplayerview.gameObject.transform)
				{
					if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE && _isValidVideo)
					{
						_mediaplayerview.PlayerPanel.SetVisible(true);
					}
				}
			}
		}

		//选中的处理
		public void OnSelectedListChanged(List<GameObject> objList, bool isCtrlA)
		{
			if (MediaModule.Instance.CurPPTState != PPT_MODE.EDIT_MODE || !infoReady)
			{
                return;
			}
			bool bResult = false;

            if (objList != null && _itemVideoInst != null && _itemVideoInst.Root != null && objList.Contains(_itemVideoInst.Root) && objList.Count == 1)
			{
				bResult = true;
			}

			if(_mediaplayerview != null)
			{
				_mediaplayerview.PlayerPanel.SetVisible(bResult);
			}
		}

        /// <summary>
        /// Play-mode version: the panel is visible only when this item's root is the one and only
        /// selected object.
        /// </summary>
        public void OnSelectedListChanged_PlayMode(List<GameObject> objList)
        {
			if (MediaModule.Instance.CurPPTState != PPT_MODE.PLAY_MODE)
            {
                return;
            }
			bool bResult = false;
			if (objList != null && objList.Contains(_itemVideoInst.Root) && objList.Count == 1)
			{
				bResult = true;
			}
			
			if(_mediaplayerview != null)
			{
				_mediaplayerview.PlayerPanel.SetVisible(bResult);
			}
		}

		public void OnMouseEnter (PointerEventData eventData)
		{

		}

		public void onBeginDragVideo (PointerEventData eventData)
		{
			dragVideoMark = true;
		}

		public void onEndDragVideo (PointerEventData eventData)
		{
			dragVideoMark = false;
		}

		public void OnMouseExit (PointerEventData eventData)
		{
			if (eventData != null && eventData.pointerCurrentRaycast.gameObject != null)
			{
				if (AppUtility.IsParent(eventData.pointerCurrentRaycast.gameObject.transform, _mediaplayerview.transform) || 
				    AppUtility.IsParent(eventData.pointerCurrentRaycast.gameObject.transform, _mediaplayerview.PlayerPanel.transform))
					return;
			}


            if (MediaModule.Instance.CurrentSelectedObjList!=null  
				&& _itemVideoInst != null && _itemVideoInst.Root != null
				&& MediaModule.Instance.CurrentSelectedObjList.Contains(_itemVideoInst.Root))
			{
			}
        }

        #region 闪屏窗口切换时设置 视频的位置
        /// <summary>
        /// Restores the pose saved by OnSwitchFullScreen; if that never ran, position and rotation
        /// are still zero. The collider goes back to a centred unit cube, the style model reappears
        /// and the panel is hidden.
        /// </summary>
        public void OnSwitchWindow()
        {
			if (styleObjTransform != null)
			{
				styleObjTransform.gameObject.SetActive(true);
			}
            transPlayerRoot.position = position;
            transPlayerRoot.localEulerAngles = rotation;
            transPlayerRoot.GetComponent<BoxCollider>().center = Vector3.zero;
			transPlayerRoot.GetComponent<BoxCollider>().size = new Vector3(1, 1, 1);
            _mediaplayerview.PlayerPanel.SetVisible(false);
            _curWindowMode = Window_MODE.WINDOW;
			MediaModuleEvent.OnItemExitFullScreenPlayEvent.Invoke(_itemVideoInst);
        }
        /// <summary>
        ///  全屏切换回半屏完成
        /// </summary>
        public void OnSwitchWindowComplete()
        {
			MediaModuleEvent.OnItemExitFullScreenPlayCompleteEvent.Invoke(_itemVideoInst);
        }

        /// <summary>
        /// Saves the root's pose, turns it to zero rotation, moves it to the view's world position
        /// and enlarges its collider to 5000 x 5000; the style model is hidden for the duration.
        /// </summary>
        public void OnSwitchFullScreen()
        {
			_mediaplayerview.PlayerPanel.SetVisible(false);
			if (styleObjTransform != null)
			{
				styleObjTransform.gameObject.SetActive(false);
			}
			position = transPlayerRoot.position;
			rotation = transPlayerRoot.localEulerAngles;
            transPlayerRoot.localEulerAngles = Vector3.zero;
            transPlayerRoot.position = _mediaplayerview.transform.position;
            transPlayerRoot.GetComponent<BoxCollider>().size = new Vector3(5000f, 5000f, 1f);
            _curWindowMode = Window_MODE.FULLSCREEN;
			MediaModuleEvent.OnItemEnterFullScreenPlayEvent.Invoke(_itemVideoInst);
		}
        #endregion

        #region 外部调用功能的具体实现
        /// <summary>
        /// 初始化之前有些操作需要调用
        /// </summary>
        public void PrePlay()
        {
            if (_newMediaPlayer.CurrentStates != MediaPlayStates.mpsPlay)
            {
                CheckMediaMode();
            }
            CheckEndPlayMode();
            CheckSwitchEffect();
            CheckFullScreen();
            SetDuration();

			VideoStyle vs = VideoStyleData.Instance.getStyleByID(videoStyleID);

			if (vs.animationTime > 0 && _mediaCtrlInfo.FullScreenMode == 1)
			{
				PlayAnimation (vs, true);
			} else
			{
				CheckStartPlayMode ();
			}
		}

		public void ResetTransform()
		{
			if (_mediaplayerview != null)
			{
				_mediaplayerview.ResetTransform(_mediaplayerview.gameObject);
			}
		}

		/// <summary>
		/// 检查视频开始播放模式
		/// </summary>
		private void CheckStartPlayMode()
		{
			switch (_mediaCtrlInfo.StartSetting)
			{
				case PLAYING_SETTING.CLICK_TO_PLAY:
					break;
				case PLAYING_SETTING.AUTO_PLAY:
					DoMediaControl(MediaPlayStates.mpsPlay);
					break;
			}
		}

		/// <summary>
		/// 检查视频播放结束时的设置
		/// </summary>
		private void CheckEndPlayMode()
		{
			switch (_endsetting)
			{
				case PLAYING_SETTING.CLICK_TO_END:
					break;
				case PLAYING_SETTING.END_STOP:
					_newMediaPlayer.Isloop = false;
					break;
			}
		}

		/// <summary>
		/// 检查视频播放为全屏还是窗口
		/// </summary>
		public void CheckFullScreen()
		{
            _mediaplayerview.SetFullScreenMode(_mediaCtrlInfo.FullScreenMode == 0);
			switch (_mediaCtrlInfo.FullScreenMode)
			{
				case 0:
                    _mediaplayerview.SwitchFullScreen(_mediaplayerview.gameObject);
					break;
				case 1:
                    _mediaplayerview.PlayInWindow(_mediaplayerview.gameObject);
					break;
			}
		}

		private void CheckSwitchEffect()
		{
			_mediaplayerview.isSwitchEffect = _mediaCtrlInfo.IsSwitchEffect;
		}

		/// <summary>
		/// 检查视频是否循环
		/// </summary>
		private void CheckLoop()
		{
			_newMediaPlayer.Isloop = _mediaCtrlInfo.bLoop;
		}

		/// <summary>
		/// 检查视频风格
		/// </summary>
		private void CheckVideoStyle(bool playAnim = true)
		{
			if (styleObjTransform != null)
			{
				GameObject.Destroy(styleObjTransform.gameObject);
				styleObjTransform = null;
			}

			VideoStyle vs = VideoStyleData.Instance.getStyleByID(videoStyleID);

			if (vs.videoStyleType == VideoStyleType.NoneStyle)
			{
				transPlayerRoot.localScale = _mediaCtrlInfo.videoInitScale;
				transPlayerRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				_mediaplayerview.transform.localRotation = transPlayerRoot.localRotation;
				if (styleObjTransform != null)
				{
					styleObjTransform.localRotation = _mediaplayerview.transform.localRotation;
				}
				_mediaplayerview.transform.localPosition = new Vector3(0, 0, 0);
				_mediaplayerview.ScreenRatio = new Vector2(1, 1);
				_mediaplayerview.FreeRatio = true;
			}
			else
			{
				if (_mediaCtrlInfo.videoInitScale == Vector3.zero)
				{ 
					 _mediaCtrlInfo.videoInitScale = transPlayerRoot.localScale;
				}
				GameObject styleObj = MediaResources.GetVideoStyleObj(vs.abName);
				// The model is created as the root's sibling, so copying the root's local pose
				// aligns the two. SetParent then keeps that world pose, and since both have scale
				// modelScaleBase at that moment, the model ends with unit scale relative to the
				// root and follows the later rescale.
				styleObjTransform = GameObject.Instantiate(styleObj, transPlayerRoot.parent).transform;
				transPlayerRoot.localScale = vs.modelScaleBase;
				styleObjTransform.localScale = vs.modelScaleBase;
				styleObjTransform.localPosition = transPlayerRoot.localPosition;
				styleObjTransform.localRotation = transPlayerRoot.localRotation;
                styleObjTransform.SetParent(transPlayerRoot); 
				_mediaplayerview.transform.localRotation = Quaternion.Euler(vs.screenRotation);
				_mediaplayerview.transform.localPosition = vs.screenOffset;
				_mediaplayerview.ScreenRatio = vs.screenRatio;
				_mediaplayerview.FreeRatio = false;

				// Uniform rescale to the item's saved height: base (2, 1, 1) with a saved y of 540
				// gives 540 and a root scale of (1080, 540, 540), which is stored back on the
				// item.
				float diffScale = _itemVideoInst.ItemVideoData.LocalScale.y / transPlayerRoot.localScale.y ;
				transPlayerRoot.localScale = transPlayerRoot.localScale*diffScale;
				_itemVideoInst.ItemVideoData.LocalScale = transPlayerRoot.localScale;
				if (playAnim)
				{
					PlayAnimation (vs);
				}
			}
		}

		/// <summary>
		/// Shows a style without saving it: neither videoStyleID nor the item's LocalScale changes.
		/// For the current style it only replays the animation; CancelPreviewVideoStyle rebuilds
		/// the saved style, without animation, when the previewed one differed.
		/// </summary>
		public void PreviewVideoStyle(int value)
		{
			previewVideoStyleID = value;
			VideoStyle vs = VideoStyleData.Instance.getStyleByID(value);
			if (value == videoStyleID)
			{
				PlayAnimation (vs);
			} else
			{
				if (styleObjTransform != null)
				{
					GameObject.Destroy(styleObjTransform.gameObject);
					styleObjTransform = null;
				}
				if (vs.videoStyleType == VideoStyleType.NoneStyle)
				{
					transPlayerRoot.localScale = _mediaCtrlInfo.videoInitScale;
					transPlayerRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
					_mediaplayerview.transform.localRotation = transPlayerRoot.localRotation;
					if (styleObjTransform != null)
					{
						styleObjTransform.localRotation = _mediaplayerview.transform.localRotation;
					}
					_mediaplayerview.transform.localPosition = new Vector3(0, 0, 0);
					_mediaplayerview.ScreenRatio = new Vector2(1, 1);
					_mediaplayerview.FreeRatio = true;
				}
				else
				{
					if (_mediaCtrlInfo.videoInitScale == Vector3.zero)
					{ 
						_mediaCtrlInfo.videoInitScale = transPlayerRoot.localScale;
					}
					GameObject styleObj = MediaResources.GetVideoStyleObj(vs.abName);
					styleObjTransform = GameObject.Instantiate(styleObj, transPlayerRoot.parent).transform;
					transPlayerRoot.localScale =  vs.modelScaleBase;
					styleObjTransform.localScale = vs.modelScaleBase;
					styleObjTransform.localPosition = transPlayerRoot.localPosition;
					styleObjTransform.localRotation = transPlayerRoot.localRotation;
					styleObjTransform.SetParent(transPlayerRoot); 
					_mediaplayerview.transform.localRotation = Quaternion.Euler(vs.screenRotation);
					_mediaplayerview.transform.localPosition = vs.screenOffset;
					_mediaplayerview.ScreenRatio = vs.screenRatio;
					_mediaplayerview.FreeRatio = false;

					float diffScale = _itemVideoInst.ItemVideoData.LocalScale.y / transPlayerRoot.localScale.y ;
					transPlayerRoot.localScale = transPlayerRoot.localScale*diffScale;
					PlayAnimation (vs);
				}
			}
		}

		public void CancelPreviewVideoStyle()
		{
			if (previewVideoStyleID != videoStyleID)
			{
				CheckVideoStyle(false);
			}
		}

		/// <summary>
		/// Only styles with an animationTime above zero animate. The model's Animator plays "Start"
		/// while the view is hidden, and a tween lasting animationTime acts as a timer whose
		/// completion re-sizes and shows the view, and optionally applies the start setting. An
		/// earlier sequence is killed without completing, so its completion, including any pending
		/// auto play, is dropped.
		/// </summary>
		private void PlayAnimation(VideoStyle videoStyle, bool checkStartPlayMode = false)
		{
			if (videoStyle.animationTime > 0)
			{
				Animator _animator = styleObjTransform.GetComponentInChildren<Animator>();
				if (_animator != null)
				{
					_animator.Play("Start");
					_mediaplayerview.gameObject.SetActive(false);
				}
				if (hideViewSequence != null)
					hideViewSequence.Kill(false);
				hideViewSequence = DOTween.Sequence();
				hideViewSequence.Append(DOVirtual.Float(0f, 1f, videoStyle.animationTime, value => {
				})).OnComplete(() => {
					hideViewSequence = null;
					this.MediaPlayerView.UpdataSize();
					_mediaplayerview.gameObject.SetActive(true);
					if (checkStartPlayMode)
					{
						CheckStartPlayMode();
					}
				});
			}
		}


		/// <summary>
		/// 隐藏ui控制面板
		/// </summary>
		private void CheckCtrlsVisible(bool controlpanel = true)
		{
			_mediaplayerview.EnableCtrls(!_mediaCtrlInfo.bCtrlsHide, controlpanel);
		}

		/// <summary>
		/// ONLY_AUDIO blurs the screen and PLAY_WITHOUTAUDIO mutes the view; PLAY_ALL only clears
		/// the blur. In edit mode a thumbnail snapshot is taken, after 0.3 seconds for cut media or
		/// on the next frame otherwise.
		/// </summary>
		private void CheckMediaMode()
		{
			switch (_mediaCtrlInfo.mediaMode)
			{
				case MEDIA_MODE.PLAY_ALL:
					_mediaplayerview.SetBlurPlay(false);
					break;
				case MEDIA_MODE.PLAY_WITHOUTAUDIO:
					_mediaplayerview.SetBlurPlay(false);
					_mediaplayerview.SetVol(0, false);
					break;
				case MEDIA_MODE.ONLY_AUDIO:
					_mediaplayerview.SetBlurPlay(true);
					break;
			}

			if(MediaModule.Instance.CurPPTState == PPT_MODE.EDIT_MODE)
			{
				if(_mediaCtrlInfo.bCutMedia)
				{
					DoSnapShot(2);
				}else
				{
					DoSnapShot(1);
				}
			}
        }

        /// <summary>
        /// Does nothing in play mode. Flag 0 raises the snapshot event at once, 1 on the next frame
        /// and 2 after 0.3 seconds; other values do nothing.
        /// </summary>
        private void DoSnapShot(int flag = 0)
        {
            if (MediaModule.Instance.CurPPTState == PPT_MODE.PLAY_MODE)
                return;
            switch (flag)
            {
                case 0:
                    MediaModuleEvent.OnSnapShotEvent.Invoke(this._itemVideoInst);
                    break;
                case 1:
                    ND3DPPTCommon.Task.CreateTask(WaitForSnapShotOneFrame(), true);
                    break;
                case 2:
                    ND3DPPTCommon.Task.CreateTask(WaitForSnapShotOneSeconds(0.3f), true);
                    break;
            }
        }
        IEnumerator WaitForSnapShotOneFrame()
        {
            yield return null;
            MediaModuleEvent.OnSnapShotEvent.Invoke(this._itemVideoInst);
        }
        IEnumerator WaitForSnapShotOneSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            MediaModuleEvent.OnSnapShotEvent.Invoke(this._itemVideoInst);
        }
        /// <summary>
		/// 播放
		/// </summary>
		public void OnPlay ()
		{
			if(!_isValidVideo)
				return;

			if (_newMediaPlayer != null)
			{
				_newMediaPlayer.Play();
			}
			if (_mediaplayerview != null)
			{
				_mediaplayerview.SetBlurPlay(false);
				_mediaplayerview.OnPlay(MediaModule.Instance.CurPPTState);
			}

			SetCoverImageVisible(false);
			if(_mediaCtrlInfo.mediaMode == MEDIA_MODE.PLAY_WITHOUTAUDIO)
			{
				_mediaplayerview.PlayerScreenProxy.gameObject.SetActive(true);
				DoSnapShot(2);
			}

			_videoPlayEnd = false;

			_mediaplayerview.IsAutoPlay = _mediaCtrlInfo.StartSetting == PLAYING_SETTING.AUTO_PLAY ? true : false;
			_mediaplayerview.IsAutoLoopPlay =  _mediaCtrlInfo.bLoop;
			_mediaplayerview.IsAutoPlayHide = false;
			_mediaplayerview.IsAutoLoopPlayHide = false;
			_mediaplayerview.playerTimes = 0;
		}

		/// <summary>
		/// 暂停
		/// </summary>
		public void OnPause ()
		{
			if (_newMediaPlayer != null)
			{
				_newMediaPlayer.Pause();
			}
			if (_mediaplayerview != null)
			{
				_mediaplayerview.OnPause(MediaModule.Instance.CurPPTState);
			}
			if (_mediaplayerview.playerTimes == 1)
			{
				_mediaplayerview.SetPlayerButtonVisible(false);
			}
		}

		/// <summary>
		/// 视频回退
		/// </summary>
		public void OnRewind (bool pause)
		{
			if (_newMediaPlayer != null)
			{
				_newMediaPlayer.Rewind(pause);
			}
		}

		/// <summary>
		/// 停止视频播放
		/// </summary>
		public void OnStop ()
		{
			if (_newMediaPlayer != null)
			{
				if ((_newMediaPlayer.CurrentStates != MediaPlayStates.mpsNone) && (_newMediaPlayer.CurrentStates != MediaPlayStates.mpsNone))
				{
					if (infoReady)
					{
						_videoPlayEnd = true;

						//如果不放快进，使得视频停在暂停界面，_newMediaPlayer.Stop(); 暂停会使得界面被清空下来
						OnRewind(false);

						_newMediaPlayer.Stop();

						if(_mediaCtrlInfo.bCutMedia)
						{
							_newMediaPlayer.SeekTimeMs = _mediaCtrlInfo.startLocation;
						}
						SetCoverImageVisible(true);
					}
					CheckMediaMode();
				}
			}

			if (_mediaplayerview != null)
			{
				_mediaplayerview.OnStop(MediaModule.Instance.CurPPTState);
			}
		}


		/// <summary>
		/// 进入编辑模式
		/// </summary>
		public void EnterEditMode()
		{
			if (_isValidVideo)
			{
				DoMediaControl(MediaPlayStates.mpsNone);
			}

			if (_mediaplayerview != null)
			{
				CheckMediaMode();
				_mediaplayerview.EnterEditMode();
				_mediaplayerview.PPTShowState = true;
			}
		}

		/// <summary>
		/// 离开编辑模式
		/// </summary>
		public void LeaveEditMode()
		{
            if (_isValidVideo)
			{
				ResetTimer();
				ResetPlayingProgress();
				DoMediaControl(MediaPlayStates.mpsNone);
			}
			_mediaplayerview.LeaveEditMode(bCtrlsHide);//原来的逻辑中，没有考虑到修改了存储文件，那么播放器的界面控件显示的设置
			CheckMediaMode();
			_mediaplayerview.PPTShowState = false;

		}
		#endregion

		//监听进出播放模式,暂停播放 放到播放器内部
		//在外部存在播放器的管理列表，增加、删除播放器组件
		private static List<MediaPlayerController> mediaplayers;
		/// <summary>
		/// Players paused by a window drag; OnWinWindowEndDragHandler resumes them and clears the
		/// list.
		/// </summary>
		private static List<MediaPlayerController> replayMediaPlayers = new List<MediaPlayerController>();
		/// <summary>
		/// Ignores a player that is already registered, so the list holds no duplicates.
		/// </summary>
		private static void AddPlayer(MediaPlayerController player)
		{
			if (mediaplayers == null)
			{
				mediaplayers = new List<MediaPlayerController>();

				MediaModuleEvent.OnApplicationFreeze.AddListener(OnApplicationFreeze);
				MediaModuleEvent.OnWinWindowBeginDragHandler.AddListener(OnWinWindowBeginDragHandler);
				MediaModuleEvent.OnWinWindowEndDragHandler.AddListener(OnWinWindowEndDragHandler);
			}
			if (!mediaplayers.Contains(player))
				mediaplayers.Add(player);
		}

		private static void RemovePlayer(MediaPlayerController player)
		{
			if (mediaplayers.Contains(player))
			{
				mediaplayers.Remove(player);
			}
		}

		//暂停视频播放列表中正在播放的视频
		private static void OnApplicationFreeze()
		{
			try
			{
				for (int iPlayer = 0; iPlayer < mediaplayers.Count; iPlayer++)
				{
					MediaPlayerController player = mediaplayers[iPlayer];

					if (player != null && player._newMediaPlayer != null &&  player._newMediaPlayer.CurrentStates == MediaPlayStates.mpsPlay)
					{
						player.OnPause();
					}
				}
			}
			catch (System.Exception ex)
			{
				LogHelper.LogError(ex, "");
			}
		}
		/// <summary>
		/// Pauses the players that are playing when the window drag begins and remembers them for
		/// resuming.
		/// </summary>
		private static void OnWinWindowBeginDragHandler()
		{
			replayMediaPlayers.Clear();
			for (int iPlayer = 0; iPlayer < mediaplayers.Count; iPlayer++)
			{
				MediaPlayerController player = mediaplayers[iPlayer];

				if (player != null && player._newMediaPlayer != null && player._newMediaPlayer.CurrentStates == MediaPlayStates.mpsPlay)
				{
					player.OnPause();
					replayMediaPlayers.Add(player);
				}
			}
		}
		/// <summary>
		/// Resumes through OnPlay directly, so DoMediaControl's play events are not raised.
		/// </summary>
		private static void OnWinWindowEndDragHandler()
		{
			for (int i = 0; i < replayMediaPlayers.Count; i++)
			{
				replayMediaPlayers[i].OnPlay();
			}
			replayMediaPlayers.Clear();
		}


		/// <summary>
		/// Coroutine that waits one frame, then moves the item's root to the origin with zero
		/// rotation so that renderer bounds line up with its own axes. It averages the centres of
		/// renderers without a ParticleSystem as a starting point and encapsulates all their
		/// bounds. The first BoxCollider, or a new one when none exists, gets that size and centre,
		/// and then the original pose is restored.
		/// </summary>
		public IEnumerator CalcBoxCollider()
		{
			yield return 2;
			Transform transform = _itemVideoInst.Root.transform;
			Vector3 originPosition = transform.position;

			Quaternion originalQuaternion = transform.rotation;
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.Euler(Vector3.zero);
			List<Renderer> validChildren = new List<Renderer>();
			Vector3 center = Vector3.zero ;
			var renders = transform.GetComponentsInChildren<Renderer>();
            foreach(Renderer child in renders) {
                if (child.GetComponent<ParticleSystem>() == null) {
					center += child.bounds.center;
                    validChildren.Add(child);
                }
            }
			center = center / validChildren.Count;
			var bounds = new Bounds( center, Vector3.zero );
            foreach (Renderer child in validChildren)
            {
               bounds.Encapsulate(child.bounds);
            }
			var boxColliders = transform.GetComponents<BoxCollider>() ;
			BoxCollider boxCollider;
            if (boxColliders == null || boxColliders.Length == 0)
			{
				boxCollider = transform.gameObject.AddComponent<BoxCollider>();
			}
			else
			{
				boxCollider = boxColliders[0];
			}

			boxCollider.size = bounds.size;
			boxCollider.center = bounds.center;

			transform.position = originPosition;
			transform.rotation = originalQuaternion;
		}
	}
}
