/*
 * Drives a video player widget: Awake looks up the video surface, the "Loading" text and the play
 * button by name, and Init creates a separate control-bar panel under a shared follow object.
 * Update then shows or hides that bar in full screen and keeps the view's size tied to its
 * parent's scale. Full screen saves the windowed pose, moves the item under a full-screen canvas
 * and tweens or snaps it to fill that canvas. Going back restores the saved pose and reparents to
 * the transform given to SetRawParent. Pointer and drag events are relayed to public delegates,
 * and most other calls are forwarded to the panel.
 */
using DG.Tweening;
using ND3DPPTCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PriviZo.MediaComponent
{
    public class MediaPlayerView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Video surface found by child name in Awake; EnableDisplay toggles it, and
        /// SetPlayerPanelVisible changes its colour alpha.
        /// </summary>
        EasyMovieUGUI PlayerScreen;

        /// <summary>
        /// Control bar created by Init. It is not a child of this object, so OnDisable hides it and
        /// OnDestroy destroys it by hand. Most forwarding methods below use it without a null
        /// check, so Init must have run first.
        /// </summary>
        [HideInInspector]
        public UIMediaPlayerCtrlPanel PlayerPanel;

        Text _txtInvalidHint;
        Text _txtLoading;
        Button _mediaPlayerPlayBtn_Playmode;
        /// <summary>
        /// Transform the view is reparented back to when it leaves full screen, and whose local
        /// position is restored there; SetRawParent must set it before SwitchWindowState runs.
        /// </summary>
        Transform _rawParent;

        public RectTransform mediaRightPanel;
        public RectTransform rectTransform;

        RectTransform _videoCanvas;
        EventSystem evtSystem;

        public GameObject styleObject = null;

        public Button playerAreaButton = null;

        Transform transMediaPlayerBgBorder = null;
        Canvas playBtnCanvas = null;

        
        /// <summary>
        /// Windowed pose captured by SetWindowProperties just before going full screen, and read by
        /// SwitchWindow, SwitchWindowState and ResetTransform. All of it stays zero until the first
        /// capture.
        /// </summary>
        Vector2 _windowSizeDelta = Vector2.zero;
        Vector3 _windowAnchorPos3D = Vector3.zero;
        Vector3 _windowRotation = Vector3.zero;
        Vector3 _windowPos = Vector3.zero;
        Vector3 _windowScale = Vector3.zero;
        Vector3 _playButtonLocalPos = Vector3.zero;
        Vector3 _windowParentLocalPos3D = Vector3.zero;

        /// <summary>
        /// Update manages bar visibility only in PLAY_MODE; EnterEditMode and LeaveEditMode switch
        /// it.
        /// </summary>
        PPT_MODE _pptMode = PPT_MODE.PLAY_MODE;

        /// <summary>
        /// Length in seconds of every DOTween tween used for the window switch and ResetTransform.
        /// </summary>
        float duration = 1f;
        /// <summary>
        /// containerObj/image sequence size
        /// </summary>
        public Vector2 ScreenRatio = Vector2.one;
        /// <summary>
        /// video ratio
        /// </summary>
        public float VideoRatio = 1f;
        /// <summary>
        /// While true, full-screen Update keeps the bar shown wherever the mouse is. SetVol sets
        /// it, and the volume popup's callback clears it.
        /// </summary>
        bool showPlayerPanel = false;
        /// <summary>
        /// Update calls UpdataSize each frame only while this is true. WaitSwitchFullScreen clears
        /// it so the full-screen layout is not overwritten, and SwitchWindowState sets it again.
        /// </summary>
        bool _updateSize = true;

        /// <summary>
        /// Set by OnPlay and cleared by OnPause/OnStop; SwitchWindowState shows the play button
        /// only when this is false.
        /// </summary>
        bool _isPlayVideo = false;

        /// <summary>
        /// Screen-space mouse height threshold in pixels from the bottom: in full screen, y = 120
        /// shows the bar and y = 400 hides it unless showPlayerPanel is set.
        /// </summary>
        float _playerPanelHeight = 170f;

        /// <summary>
        /// 是否正在唤醒
        /// </summary>
        bool _Awaking = false;

        public EasyMovieUGUI PlayerScreenProxy
        {
            get { return PlayerScreen; }
        }

        /// <summary>
        /// Free ratio only supports horizontal layout
        /// </summary>
        public bool FreeRatio = true;

        /// <summary>
        /// Read by SetPlayerPanelVisible: when true it forces the view visible, and without
        /// auto-play it also clears IsClickPlayerButton.
        /// </summary>
        public bool PPTShowState = false;

        public int playerTimes = 0;

        /// <summary>
        /// IsClickPlayerButton The control is automatically displayed when it is played
        /// </summary>
        public bool IsClickPlayerButton = false;
        public bool IsAutoPlay = false;
        public bool IsAutoLoopPlay = false;
        public bool IsAutoPlayHide = false;
        public bool IsAutoLoopPlayHide = false;

        private void Awake()
        {
            _Awaking = true;
            evtSystem = EventSystem.current;
            // The screen is made a raycast target so pointer enter, exit and drag events reach
            // this view through it.
            PlayerScreen = AppUtility.FindDeepChildComp<EasyMovieUGUI>(gameObject, "MediaPlayerBg_new");
            PlayerScreen.raycastTarget = true;
            _txtInvalidHint = AppUtility.FindDeepChildComp<Text>(PlayerScreen.gameObject, "InvalidHint");

            if (transMediaPlayerBgBorder == null)
            {
                transMediaPlayerBgBorder = transform.Find("MediaPlayerBgBorder");
            }

            // Transform.Find with a plain name searches only direct children, so "Loading" must
            // sit directly under the border object.
            _txtLoading = transMediaPlayerBgBorder.Find("Loading").GetComponent<Text>();

            _mediaPlayerPlayBtn_Playmode = AppUtility.FindDeepChildComp<Button>(gameObject, "MediaPlayerPlayBtn");
            // Disabling the button's own Canvas keeps it from rendering until
            // SetBtnCanvasVisible(true), independently of the button's active state.
            playBtnCanvas = _mediaPlayerPlayBtn_Playmode.GetComponent<Canvas>();
            playBtnCanvas.enabled = false;
            rectTransform = GetComponent<RectTransform>();

            // Starts with the video surface hidden and the Loading text shown.
            EnableDisplay(false);
        }

        public void Init()
        {
            //加载控制条ui模板
            GameObject obj = MediaResources.MEDIACONTROLPANELUI;
            // Each call instantiates one more panel and replaces the reference. If the prefab
            // resource is null, nothing happens and PlayerPanel stays null.
            if (obj != null)
            {
                GameObject panelObj = GameObject.Instantiate(obj);
                if (panelObj != null)
                {
                    //获取控制条界面
                    this.PlayerPanel = panelObj.GetComponent<UIMediaPlayerCtrlPanel>();
                }
                else
                {
                    UnityEngine.Debug.Log("## Unity Output ## cls:MediaPlayerView func:Init info: mediaplayer Ctrl prefab loading failed");
                }

                if (this.PlayerPanel != null)
                {
                    this.PlayerPanel.SetVisible(false);
                    // SetParent keeps the world transform, so the local scale is reset to one
                    // right after.
                    this.PlayerPanel.transform.SetParent(MediaResources.UIFollow.transform);
                    this.PlayerPanel.transform.localScale = Vector3.one;
                    // These subscriptions relay pointer events on the bar through this view's own
                    // onPointEnter/onPointerExit, so listeners see one hover region; OnDestroy
                    // removes them.
                    this.PlayerPanel.onPointEnter += OnPointerEnterPlayerPanel;
                    this.PlayerPanel.onPointerExit += OnPointerExitPlayerPanel;
                }
                else
                {
                    UnityEngine.Debug.Log("## Unity Output ## cls:MediaPlayerView func:Init info: PlayerPanel get fail!");
                }
            }
        }

        private void Start()
        {
            _Awaking = false;
            // Full-screen target canvas is cached here; SwitchFullScreen fetches it again if it is
            // still null.
            var obj = MediaResources.FullScreenCanvas;//全屏Canvas UIFollow
            _videoCanvas = obj.GetComponent<RectTransform>();
            // Uses PlayerPanel without a check, so Init must be called between Awake and Start.
            SetPlayerPanelStalk(true);

            if (_videoCanvas == null)
            {
                GameObject go = new GameObject();
            }
        }

        //播放器界面不再是mediacomponent的子级，需要每帧根据显示状态通知控制条
        private void Update()
        {
            // Nothing here runs until Init has created the panel.
            if (PlayerPanel == null)
                return;

            // An always-visible bar returns early, which also skips that frame's UpdataSize call.
            if (PlayerPanel.AlwaysVisible)
            {
                PlayerPanel.SetVisible(true);
                return;
            }

            // Only play-mode full screen is handled; in window or edit mode visibility is left as
            // other calls set it.
            if (_pptMode == PPT_MODE.PLAY_MODE)
            {
                if (isFullScreen)
                {
                    if (Input.mousePosition.y <= _playerPanelHeight || showPlayerPanel)
                    {
                        PlayerPanel.SetVisible(true);
                    }
                    else
                    {
                        PlayerPanel.SetVisible(false);
                    }
                }
            }

            // Keeps the windowed view matched to its parent's scale each frame; paused while in
            // full screen.
            if (_updateSize)
            {
                UpdataSize();
            }
        }

        private void OnDestroy()
        {
            // The panel lives under the shared follow object, so it would outlive this view
            // without this explicit unsubscribe and destroy.
            if (PlayerPanel != null)
            {
                this.PlayerPanel.onPointEnter -= OnPointerEnterPlayerPanel;
                this.PlayerPanel.onPointerExit -= OnPointerExitPlayerPanel;
                GameObject.Destroy(this.PlayerPanel.gameObject);
                PlayerPanel = null;
            }
        }

        /// <summary>
        /// Raised from OnDisable, after the bar has been hidden.
        /// </summary>
        public delegate void OnMediaPlayerDisable();
        public OnMediaPlayerDisable OnMediaPlayerDisableCallback;

        /// <summary>
        /// Raised from OnEnable.
        /// </summary>
        public delegate void OnMediaPlayerEnable();
        public OnMediaPlayerEnable OnMediaPlayerEnableCallback;

        /// <summary>
        /// onPointEnter fires for entering either the video view or its detached control bar.
        /// </summary>
        public delegate void OnPointerEventVideo(PointerEventData eventData);
        public OnPointerEventVideo onPointEnter;


        private void OnEnable()
        {
            if (this.OnMediaPlayerEnableCallback != null)
                this.OnMediaPlayerEnableCallback();
        }

        private void OnDisable()
        {
            // The bar is not in this hierarchy and would stay visible when this object
            // deactivates.
            if (this.PlayerPanel != null)
                this.PlayerPanel.SetVisible(false);

            if (this.OnMediaPlayerDisableCallback != null)
                this.OnMediaPlayerDisableCallback();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (evtSystem != null)
            {
                // Selects this view in the EventSystem on both enter and exit before relaying the
                // event.
                evtSystem.SetSelectedGameObject(gameObject);
            }
            if (onPointEnter != null)
            {
                onPointEnter(eventData);
            }
        }

        public OnPointerEventVideo onPointerExit;
        public void OnPointerExit(PointerEventData eventData)
        {
            if (evtSystem != null)
            {
                evtSystem.SetSelectedGameObject(gameObject);
            }
            if (onPointerExit != null)
            {
                onPointerExit(eventData);
            }
        }

        void OnPointerEnterPlayerPanel(PointerEventData eventData)
        {
            if (onPointEnter != null)
            {
                onPointEnter(eventData);
            }
        }

        void OnPointerExitPlayerPanel(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(eventData);
            }
        }

        /// <summary>
        /// Empty, but Unity delivers begin- and end-drag events only to objects that also implement
        /// IDragHandler, so it keeps the two handlers below working.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public OnPointerEventVideo onBeginDrag;
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                onBeginDrag(eventData);
            }
        }

        public OnPointerEventVideo onEndDrag;
        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(eventData);
            }
        }

        /// <summary>
        /// Listeners accumulate; nothing shown here removes them.
        /// </summary>
        public void AddPlayBtnPlaymodeClickEvent(UnityAction callback)
        {
            if (_mediaPlayerPlayBtn_Playmode != null)
            {
                _mediaPlayerPlayBtn_Playmode.onClick.AddListener(callback);
            }
        }

        public void SetParent(Transform parent)
        {
            transform.SetParent(parent);
        }

        public void SetChildrenTag(Transform trans, string tag)
        {
            if (trans.childCount > 0)
            {
                for (int i = 0; i < trans.childCount; i++)
                {
                    SetChildrenTag(trans.GetChild(i), tag);
                }
            }
        }

        /// <summary>
        /// true makes the bar follow this view's parent, false detaches it; UpdatePlayerPanelStalk
        /// picks the target from isFullScreen instead.
        /// </summary>
        public void SetPlayerPanelStalk(bool stalk)
        {
            if (stalk == true)
            {
                PlayerPanel.StalkTo(transform.parent);
            }
            else
            {
                PlayerPanel.StalkTo(null);
            }
        }

        private void UpdatePlayerPanelStalk()
        {
            if (isFullScreen)
            {
                // In full screen the bar follows this view's own RectTransform, which then fills
                // the canvas; in a window it follows the parent.
                PlayerPanel.StalkTo(GetComponent<RectTransform>());
            }
            else
            {
                PlayerPanel.StalkTo(transform.parent);
            }
        }

        public void EnableCtrls(bool benable, bool controlpanel = true)
        {
            if (PlayerPanel != null)
                PlayerPanel.SetEnable(benable, controlpanel);
        }

        /// <summary>
        /// 进入报错模式 不是关心的视频
        /// </summary>
        public void EnterInvalidMode()
        {
            // Shows the invalid-content hint and disables the progress slider.
            if (_txtInvalidHint)
            {
                _txtInvalidHint.gameObject.SetActive(true);
            }

            PlayerPanel.SetProgressDisable();
        }

        public void EnableDisplay(bool benable)
        {
            // The video surface and the Loading text are kept mutually exclusive.
            PlayerScreen.gameObject.SetActive(benable);
            if (_txtLoading != null)
            {
                _txtLoading.gameObject.SetActive(!benable);
            }
        }

        public void SetBlurPlay(bool value)
        {
            if (PlayerScreen)
            {
                PlayerScreen.BlurEffect = value;
            }
        }

        public void AddPlayBtnClickEvent(UnityAction callback)
        {
            // The Add*Event methods below register callbacks on the panel's controls; all require
            // PlayerPanel to exist.
            PlayerPanel.AddBtnPlayClickedEvent(callback);
        }

        public void AddPauseBtnClickEvent(UnityAction callback)
        {
            PlayerPanel.AddBtnPauseClickedEvent(callback);
        }

        public void AddSliderValChangedEvent(UIMediaPlayerCtrlPanel.ProgressChangedEvent callback)
        {
            PlayerPanel.AddSliderProgressValChangedEvent(callback);
        }

        public void AddVolBtnClickedEvent(UnityAction callback)
        {
            PlayerPanel.AddBtnVolumnClickedEvent(callback);
        }

        public void AddVolSliderValChangedEvent(UnityAction<float> callback)
        {
            PlayerPanel.AddSliderVolumnValChangedEvent(callback);
        }

        public void AddVolSliderValManualChangedEvent(UnityAction<float, float> callback)
        {
            PlayerPanel.AddSliderVolumnValManualChangedEvent(callback);
        }

        public void AddVolSilderValChangeStart(UIMediaPlayerCtrlPanel.VideoVolumeEvent e)
        {
            PlayerPanel.onChangeVolumeStart += e;
        }

        public void AddVolSilderValChangeEnd(UIMediaPlayerCtrlPanel.VideoVolumeEvent e)
        {
            PlayerPanel.onChangeVolumeEnd += e;
        }

        public void AddFullScreenBtnClickEvent(UnityAction callback)
        {
            PlayerPanel.AddBtnFullScreenClickedEvent(callback);
        }

        public void AddWindowBtnClickEvent(UnityAction callback)
        {
            PlayerPanel.AddBtnWindowPlayClickedEvent(callback);
        }

        public void SetPlayBtnPlayModeVisible(PPT_MODE mode, PlayerState ps)
        {
            if (_mediaPlayerPlayBtn_Playmode == null)
                return;

            // Visible only in play mode and only for the end or pause state; edit mode always
            // hides it.
            var vis = (mode == PPT_MODE.PLAY_MODE) ? ((ps == PlayerState.psEnd || ps == PlayerState.psPause)) : false;
            SetPlayerButtonVisible(vis);

            Vector2 parentSize = Vector2.zero;
            // Side length comes from the button's parent, or in full screen from the grandparent,
            // using RectTransform sizeDelta.
            if (this._mediaPlayerPlayBtn_Playmode.transform.parent != null)
            {
                if (isFullScreen)
                {
                    if (this._mediaPlayerPlayBtn_Playmode.transform.parent.parent != null)
                    {
                        parentSize = (this._mediaPlayerPlayBtn_Playmode.transform.parent.parent as RectTransform).sizeDelta;
                    }
                }
                else
                {
                    parentSize = (this._mediaPlayerPlayBtn_Playmode.transform.parent as RectTransform).sizeDelta;
                }
            }

            float minSize = Mathf.Min(parentSize.x, parentSize.y);

            // A near-zero size (under 5 on either axis) is taken as layout not yet done; the size
            // is measured again after one frame.
            if (minSize < 5f)
            {
                Task.CreateTask(_WaitFrame(() =>
                {
                    // Unity's null comparison also treats objects destroyed during the waited
                    // frame as null, so the deferred resize quietly does nothing then.
                    if (null != _mediaPlayerPlayBtn_Playmode)
                    {
                        if (null != _mediaPlayerPlayBtn_Playmode.transform.parent)
                        {
                            if (isFullScreen)
                            {
                                if (this._mediaPlayerPlayBtn_Playmode.transform.parent.parent != null)
                                {
                                    parentSize = (this._mediaPlayerPlayBtn_Playmode.transform.parent.parent as RectTransform).sizeDelta;
                                }
                            }
                            else
                            {
                                parentSize = (this._mediaPlayerPlayBtn_Playmode.transform.parent as RectTransform).sizeDelta;
                            }
                            minSize = Mathf.Min(parentSize.x, parentSize.y);

                            SetBtnSize(minSize);
                        }
                    }
                }), true);
            }
            else
            {
                SetBtnSize(minSize);
            }
        }

        public void SetBtnCanvasVisible(bool isShow)
        {
            playBtnCanvas.enabled = isShow;
        }

        /// <summary>
        /// Makes the button square with side min(width, height) capped at 100: a 640x360 parent
        /// gives 100x100, an 80x60 parent gives 60x60.
        /// </summary>
        private void SetBtnSize(float minSize)
        {
            Vector2 maxSize = Vector2.one * 100f;

            RectTransform btnRt = null;
            btnRt = this._mediaPlayerPlayBtn_Playmode?.transform as RectTransform;

            if (btnRt != null)
            {
                if (minSize >= maxSize.x)
                {
                    btnRt.sizeDelta = maxSize;
                }
                else
                {
                    btnRt.sizeDelta = Vector2.one * minSize;
                }
            }
        }

        System.Collections.IEnumerator _WaitFrame(Action callback)
        {
            // Yielding null suspends the coroutine until the next frame.
            yield return null;
            if (callback != null)
            {
                callback();
            }
        }

        public void OnPlay(PPT_MODE mode)
        {
            _isPlayVideo = true;
            PlayerPanel.SetState(PlayerState.psPlaying);
            SetPlayBtnPlayModeVisible(mode, PlayerState.psPlaying);
        }
        public void OnPause(PPT_MODE mode)
        {
            _isPlayVideo = false;
            PlayerPanel.SetState(PlayerState.psPause);
            SetPlayBtnPlayModeVisible(mode, PlayerState.psPause);
        }
        /// <summary>
        /// Resets time and progress to 0; the panel goes to its pause state while the overlay
        /// button is given the end state, which also shows it in play mode.
        /// </summary>
        public void OnStop(PPT_MODE mode)
        {
            SetTimer(0);
            SetProgress(0);

            _isPlayVideo = false;
            PlayerPanel.SetState(PlayerState.psPause);
            SetPlayBtnPlayModeVisible(mode, PlayerState.psEnd);
        }

        public void SetVol(float vol, bool showVolumePanel = false)
        {
            PlayerPanel.SetVol(vol);
            // Without showVolumePanel only the level changes; the bar's visibility is left alone.
            if (showVolumePanel)
            {
                if (isFullScreen)
                {
                    PlayerPanel.SetVisible(true);
               
                    // showPlayerPanel keeps the bar up in full screen until the volume popup's
                    // callback clears it. In window mode the same callback clears the flag.
                    showPlayerPanel = showVolumePanel;
                    PlayerPanel.ShowVolumePanel(1, delegate()
                    {
                        showPlayerPanel = false;
                    });
                }
                else
                {
                    PlayerPanel.SetVisible(true);

                    showPlayerPanel = showVolumePanel;
                    PlayerPanel.ShowVolumePanel(1, delegate()
                    {
                        showPlayerPanel = false;
                    });
                }
            }
        }

        public void RemoveVolEvent()
        {
            PlayerPanel.RemoveSliderVolumnValChangedEvent();
        }

        public void OnRecoverVol()
        {
            PlayerPanel.RecoverVol();
        }

        #region "Switch window"
        public void EnterEditMode()
        {
            SetChildrenTag(transform, "Untagged");
            PlayerPanel.SecondsHide = 0f;
            var mediaPlayeview = gameObject.GetComponent<RectTransform>();
            // Kills running tweens without completing them, so a half-done switch tween does not
            // keep writing over the pose that SwitchWindowState restores.
            mediaPlayeview.DOKill(false);
            // Edit mode always returns to window layout at once, with no tween.
            if (isFullScreen)
            {
                SwitchWindowState();
            }
            PlayerPanel.SetScreenMode(false);
            PlayerPanel.SetCanFullScreen(false);
            _pptMode = PPT_MODE.EDIT_MODE;
            // In edit mode this always hides the play button.
            SetPlayBtnPlayModeVisible(_pptMode, PlayerState.psPause);
        }

        public void LeaveEditMode(bool bctrlsvisiable)
        {
            if (PlayerPanel == null)
            {
                UnityEngine.Debug.Log("## Unity Output ## cls:MediaPlayerView func:LeaveEditMode info:PlayerPanel is Null");
                return;
            }

            // The bar is hidden on leaving edit mode; with the mode back to PLAY_MODE, the paused
            // state shows the play button.
            PlayerPanel.SetVisible(false);

            SetChildrenTag(transform, "TagVedio");
            PlayerPanel.SetCanFullScreen(true);
            _pptMode = PPT_MODE.PLAY_MODE;
            SetPlayBtnPlayModeVisible(_pptMode, PlayerState.psPause);
        }

        public void SetPlayerButtonVisible(bool isVisible)
        {
            if (_mediaPlayerPlayBtn_Playmode == null)
            {
                LogHelper.LogError("_mediaPlayerPlayBtn_Playmode Is Null");
               return;
            }
            _mediaPlayerPlayBtn_Playmode.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Changes the screen alpha, play button and border, not the control bar, and only when
        /// isHideWithoutPlaying is true. Example: isVisible false, no auto-play, PPTShowState
        /// false, IsClickPlayerButton true: the flag stays set and visibility is forced on, so
        /// alpha becomes 1, the border shows and the button hides. With PPTShowState true and no
        /// auto-play, the flag is cleared and the button shows.
        /// </summary>
        public void SetPlayerPanelVisible(bool isVisible,bool isAutoPlay,bool isHideWithoutPlaying)
        {
            if (!isHideWithoutPlaying)
                return;

            if (!isAutoPlay)
            {
                this.IsClickPlayerButton = (!this.PPTShowState && this.IsClickPlayerButton);
            }

            if (this.PPTShowState || this.IsClickPlayerButton)
            {
                isVisible = true;
            }
          
            if (this.PlayerScreen != null)
            {
                Color newColor = this.PlayerScreen.color;
                // Only alpha changes, so the surface stays active and raycastable while
                // transparent.
                newColor.a = isVisible ? 1 : 0;
                this.PlayerScreen.color = newColor;
            }

            if (this.IsClickPlayerButton)
            {
                this.SetPlayerButtonVisible(false);
            }
            else
            {
                this.SetPlayerButtonVisible(isVisible);
            }

            SetPlayerBgBorderShowState(isVisible);
        }

        public void SetPlayerBgBorderShowState(bool isShow)
        {
            if (this.transMediaPlayerBgBorder != null)
            {
                this.transMediaPlayerBgBorder.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// 设定是否全屏的模式
        /// </summary>
        /// <param name="isFullScreen"></param>
        public void SetFullScreenMode(bool isFullScreen)
        {
            // Sets the panel's mode only; the view is not moved or resized.
            PlayerPanel.SetScreenMode(isFullScreen);
        }

        public void SetTimer(float val)
        {
            PlayerPanel.SetTimer(val);
        }

        public void SetDuration(float val)
        {
            PlayerPanel.SetTotalTime(val);
        }

        public void SetProgress(float val, bool byUser = false)
        {
            PlayerPanel.SetProgress(val, byUser);
        }

        /// <summary>
        /// Must be set before any return from full screen; SwitchWindowState dereferences it.
        /// </summary>
        public void SetRawParent(Transform parent)
        {
            _rawParent = parent;
        }

        void SetWindowProperties()
        {
            var mediaPlayeview = gameObject.GetComponent<RectTransform>();
            // Abs keeps the saved size non-negative even if the rect has a negative extent.
            _windowSizeDelta = new Vector2(Math.Abs(mediaPlayeview.rect.width), Math.Abs(mediaPlayeview.rect.height));
            _windowRotation = new Vector3(mediaPlayeview.transform.localEulerAngles.x,
                mediaPlayeview.transform.localEulerAngles.y,
                mediaPlayeview.transform.localEulerAngles.z);
            _windowAnchorPos3D = new Vector3(mediaPlayeview.anchoredPosition3D.x,
                mediaPlayeview.anchoredPosition3D.y,
                mediaPlayeview.anchoredPosition3D.z);
            _windowScale = mediaPlayeview.transform.localScale;
            // Saved because WaitSwitchFullScreen shifts the button on z; SwitchWindow puts it
            // back.
            _playButtonLocalPos = _mediaPlayerPlayBtn_Playmode.transform.localPosition;
            if (mediaPlayeview.transform.parent != null)
            {
                _windowParentLocalPos3D = mediaPlayeview.transform.parent.localPosition;
            }
        }

        /// <summary>
        /// Tweens the given item back to the saved window size, anchored position, rotation and
        /// scale over duration; anchors are left as they are.
        /// </summary>
        public void ResetTransform(GameObject videoItem)
        {
            if (videoItem != null)
            {
                RectTransform rt = videoItem.GetComponent<RectTransform>();
                if (rt != null)
                {
                    // The saved pose is applied only once a window pose has been saved; the
                    // saved scale stays zero until then.
                    if (_windowScale != Vector3.zero)
                    {
                        rt.DOSizeDelta(_windowSizeDelta, duration);
                        rt.DOAnchorPos3D(_windowAnchorPos3D, duration);
                        rt.DOLocalRotate(_windowRotation, duration);
                        rt.DOScale(_windowScale, duration);
                    }
                }
            }
        }

        /// <summary>
        /// 设定为全屏的样式  
        /// </summary>
        public void SwitchFullScreen(GameObject videoItem)
        {
            // Repeated calls while already full screen do nothing.
            if (isFullScreen)
                return;
            if (_videoCanvas == null)
            {
                var obj = MediaResources.FullScreenCanvas;//全屏Canvas UIFollow
                _videoCanvas = obj.GetComponent<RectTransform>();
            }

            if (_videoCanvas != null)
            {
                var canvas = _videoCanvas.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // The canvas is in ScreenSpaceCamera only for the switch; WaitSwitchFullScreen
                    // sets it to WorldSpace once the item has been moved. The camera depth set
                    // below is reset to 0 in SwitchWindowState.
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }
            }

            // Reparenting runs a frame later, after the render-mode change has taken effect.
            Task.CreateTask(WaitSwitchFullScreen(videoItem), true);
            MediaResources.MediaCamera.depth = 5;
        }

        IEnumerator WaitSwitchFullScreen(GameObject videoItem)
        {
            yield return null;

            if (_videoCanvas != null)
            {
                if (videoItem != null)
                {
                    // Stops per-frame resizing so UpdataSize does not fight the stretched
                    // full-screen layout.
                    _updateSize = false;
                    RectTransform videoRect = videoItem.GetComponent<RectTransform>();
                    // Captured before SetParent, so the saved pose is relative to the windowed
                    // parent.
                    SetWindowProperties();
                    if (videoRect != null)
                    {
                        videoRect.transform.SetParent(_videoCanvas.transform);
                        float width = videoRect.rect.width;
                        float height = videoRect.rect.height;
                        // Stretch anchors plus SetSizeWithCurrentAnchors keep the current
                        // on-screen size, so there is no jump. An 800-wide item on a 1920-wide
                        // canvas gets sizeDelta.x = 800 - 1920 = -1120, and tweening sizeDelta to
                        // zero grows it to exactly 1920.
                        videoRect.anchorMax = Vector2.one;
                        videoRect.anchorMin = Vector2.zero;
                        videoRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                        videoRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        // Shifts the play button by -6 on local z for full screen; SwitchWindow
                        // restores the saved local position.
                        _mediaPlayerPlayBtn_Playmode.transform.localPosition += new Vector3(0, 0, -6);

                        if (isSwitchEffect)
                        {
                            videoRect.DOSizeDelta(Vector2.zero, duration);
                            videoRect.DOAnchorPos3D(Vector3.zero, duration);
                            videoRect.DOScale(Vector3.one, duration);
                            videoRect.DOLocalRotate(Vector3.zero, duration);
                        }
                        else
                        {
                            videoRect.sizeDelta = Vector2.zero;
                            videoRect.anchoredPosition3D = Vector3.zero;
                            videoRect.transform.localScale = Vector3.one;
                            videoRect.transform.localEulerAngles = Vector3.zero;
                        }
                    }

                    // Set only after the layout change, so UpdatePlayerPanelStalk attaches the bar
                    // to this view instead of its parent.
                    isFullScreen = true;
                    UpdatePlayerPanelStalk();

                    if (PlayerPanel != null)
                    {
                        PlayerPanel.SetScreenMode(true);
                        // The bar starts hidden; Update then shows it when the mouse is near the
                        // bottom.
                        PlayerPanel.SetVisible(false);
                    }

                    if (OnSwitchFullScreen != null)
                        OnSwitchFullScreen();


                    if (_videoCanvas != null)
                    {
                        var canvas = _videoCanvas.GetComponent<Canvas>();
                        if (canvas != null)
                        {
                            canvas.renderMode = RenderMode.WorldSpace;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses tweened or instant layout changes for both directions of the switch.
        /// </summary>
        public bool isSwitchEffect;

        /// <summary>
        /// Read each frame by Update and by the play-button sizing; set only when a switch
        /// completes.
        /// </summary>
        public bool isFullScreen;

        /// <summary>
        /// Marks window mode and reattaches the bar without moving the view or restoring any saved
        /// pose.
        /// </summary>
        public void PlayInWindow(GameObject videoItem)
        {
            if (isSwitchEffect)
            {
                RectTransform rt = videoItem.GetComponent<RectTransform>();
            }
            isFullScreen = false;
            UpdatePlayerPanelStalk();
            PlayerPanel.SetScreenMode(false);
        }

        /// <summary>
        /// 设置为窗口的样式
        /// </summary>
        public void SwitchWindow(GameObject videoItem)
        {
            // Does nothing unless currently full screen.
            if (!isFullScreen)
                return;
            RectTransform videoRect = videoItem.GetComponent<RectTransform>();
            float width = videoRect.rect.width;
            float height = videoRect.rect.height;
            // Centre anchors with SetSizeWithCurrentAnchors turn the stretched layout into an
            // explicit size, e.g. sizeDelta 1920x1080, which can then tween to the saved window
            // size.
            videoRect.anchorMax = Vector2.one * 0.5f;
            videoRect.anchorMin = Vector2.one * 0.5f;
            videoRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            videoRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            _mediaPlayerPlayBtn_Playmode.transform.localPosition = _playButtonLocalPos;
            if (isSwitchEffect)
            {                                                             
                videoRect.DOSizeDelta(_windowSizeDelta, duration);
                videoRect.DOAnchorPos3D(_windowAnchorPos3D, duration);
                videoRect.DOLocalRotate(_windowRotation, duration);
                // With the tween, window state is finalised only when the scale tween completes.
                videoRect.DOScale(_windowScale, duration).OnComplete( ()=> { SwitchWindowState(); } );
            }
            else
            {
                // Without the tween, pending tweens on this rect are forced to their end values
                // first, then the window state is applied at once.
                GetComponent<RectTransform>().DOComplete(false);
                SwitchWindowState();
            }
        }

        void SwitchWindowState()
        {
            // Raised before the pose is restored; OnSwitchWindowComplete is raised at the end.
            if (OnSwitchWindow != null)
                OnSwitchWindow();
            RectTransform rt = GetComponent<RectTransform>();

            rt.anchorMax = Vector2.one * 0.5f;
            rt.anchorMin = Vector2.one * 0.5f;
            rt.sizeDelta = _windowSizeDelta;
            rt.anchoredPosition3D = _windowAnchorPos3D;
            rt.localScale = _windowScale;
            rt.localEulerAngles = _windowRotation;
            PlayerPanel.SetScreenMode(false);
            PlayerPanel.SetVisible(true);
            _rawParent.localPosition = _windowParentLocalPos3D;
            // Reparents keeping local values. Local position and rotation are then zeroed, so the
            // view sits at the raw parent's origin with the saved size and scale.
            rt.SetParent(_rawParent, false);
            rt.localPosition = Vector3.zero;
            rt.localEulerAngles = Vector3.zero;
            // The play button reappears only if playback is not active.
            SetPlayerButtonVisible(!_isPlayVideo);
            _updateSize = true;
            isFullScreen = false;
            UpdatePlayerPanelStalk();
            // Runs the size update now rather than waiting for the next Update.
            UpdataSize();
            MediaResources.MediaCamera.depth = 0;
            if (OnSwitchWindowComplete != null)
                OnSwitchWindowComplete();
        }

        public UnityAction OnSwitchWindowComplete;
        //全屏
        public UnityAction OnSwitchFullScreen;
        public UnityAction OnSwitchWindow;

        /// <summary>
        /// 窗口跟随全屏的尺寸
        /// </summary>
        public void UpdataSize()
        {
            // Parent scale is used as an absolute value, so a mirrored parent still gives a
            // positive size.
            Vector2 scal = new Vector2(Math.Abs(transform.parent.localScale.x), Math.Abs(transform.parent.localScale.y));
            // The rect is laid out at parent scale and then counter-scaled below. With parent
            // scale 2 and ScreenRatio (400,300), sizeDelta becomes (800,600) and localScale 0.5,
            // so the size in the parent's space stays 400x300.
            Vector2 newSizeDelta = new Vector2(scal.x * ScreenRatio.x, scal.y * ScreenRatio.y);

            if (newSizeDelta != rectTransform.sizeDelta)
            {
                // Fits the size to VideoRatio. Example with VideoRatio 16/9 ≈ 1.778: 800x600
                // (1.333) shrinks height to 450, and 1000x400 (2.5) shrinks width to about 711.
                if (!FreeRatio)
                {
                    if (newSizeDelta.x / newSizeDelta.y > VideoRatio)
                    {
                        newSizeDelta.x = newSizeDelta.y * VideoRatio;
                    }
                    else if (newSizeDelta.x / newSizeDelta.y < VideoRatio)
                    {
                        newSizeDelta.y = newSizeDelta.x / VideoRatio;
                    }
                }

                rectTransform.sizeDelta = newSizeDelta;
            }

            // Inverse of the parent scale, so the parent's scale does not scale this rect a second
            // time.
            rectTransform.localScale = new Vector3(1f / scal.x, 1f / scal.y, 1f);
        }

        /// <summary>
        /// Scales sizeDelta by the fixed reference sizes and by the current resolution against
        /// 1920x1200: sizeDelta (791,445) at 1920x1200 gives (1,1), and at 960x600 gives (0.5,0.5).
        /// </summary>
        Vector3 GetVideoScale(Vector2 sizeDelta)
        {
            Vector3 scale = Vector3.one;
            Vector2 curScreenRes = MediaModule.Instance.CurScreenResolution;
            scale.x = sizeDelta.x / 791f;
            scale.y = sizeDelta.y / 445f;
            scale.x *= curScreenRes.x / 1920f;
            scale.y *= curScreenRes.y / 1200f;
            return scale;
        }
        #endregion
    }

}
