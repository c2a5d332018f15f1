/*
 * Drives the on-screen controls for one ItemAudio. Awake finds the child widgets by name and
 * subscribes to module-wide events. Init binds the audio item, hooks up the buttons and volume
 * slider, and starts InitSuccess, which sets _hasInit a frame later so Update can begin polling.
 * Each frame Update reads the item's play state to swap the play and pause buttons, moves the
 * progress slider and time labels, and keeps a BoxCollider sized to the RectTransform. While the
 * user seeks, the isDraging and isClickProgress flags stop polling from overwriting the slider; on
 * release the slider fraction is turned back into a position. Init must follow Awake, because it
 * uses the widgets Awake found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using ND3DPPTCommon;
using Common;

namespace PriviZo.MediaComponent
{
    public class AudioPlayerView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region  property
        private Button btnPlay;
        private Button btnPause;
        private Slider progressSlider;
        private Text CurrentTimeText;
        private Text TotalTimeText;
        private Button btnVolumn;
        private EventTrigger btnVolumnTrigger;
        private GameObject volumnPanel;
        private SliderEx volumeSlider;

        private GameObject ControlPanel;
        private Text _textTitle;
        private ItemAudio currentItemAudio;
        /// <summary>
        /// Cached play state, refreshed by UpdateState every frame; UpdateProgressBar and the
        /// freeze and window-drag handlers read this copy, not the item.
        /// </summary>
        private ItemAudio.AudioPlayBackState currentState;
        /// <summary>
        /// Divisor that turns a position into a slider fraction; zero means the length is unknown,
        /// and UpdateProgressBar asks the item for it again.
        /// </summary>
        private float TotalLength;
        private float currentPosition;
        private bool isMute;
        /// <summary>
        /// Set by ClickDownProgress and cleared by ClickUpProgress; while set, polling leaves the
        /// slider and time label to the user.
        /// </summary>
        private bool isClickProgress;
        /// <summary>
        /// Set by BenginDrag and cleared by EndDrag, with the same effect on polling as
        /// isClickProgress.
        /// </summary>
        private bool isDraging = false;
        private float rawDistance = 1;
        float controlPanelHeight;
        float itemwidth;
        float itemheight;
        private int _lastVolume;
        private RectTransform _rect;

        /// <summary>
        /// onChangeVolumeStart receives the volume from before the press (_oldVolume);
        /// onChangeVolumeEnd receives the slider value at release.
        /// </summary>
        public delegate void AudioVolumeEvent(float value);
        public event AudioVolumeEvent onChangeVolumeStart;
        public event AudioVolumeEvent onChangeVolumeEnd;

         /// <summary>
         /// Updated by OnPointerEnter and OnPointerExit; WaitForHidePanel keeps the panel up while
         /// it is true.
         /// </summary>
         private bool _isMouseEnter = false;
         private bool _isPanelShow = false;
        /// <summary>
        /// Forwards to the bound item's volume; with no item bound, reads give 0 and writes are
        /// dropped, so it only means something after Init.
        /// </summary>
        float Volume
        {
            get
            {
                if (currentItemAudio != null)
                    return currentItemAudio.Volume;
                else
                    return 0;
            }

            set
            {
                if (currentItemAudio != null)
                {
                    currentItemAudio.Volume = value;
                }                
            }
        }



        #endregion

        #region 方法


        // Use this for initialization
        public void Awake()
        {
            _rect = this.gameObject.GetComponent<RectTransform>();
            lastDeltaSize = _rect.sizeDelta;
            #region 初始化控件
            // Each lookup is chained straight into GetComponent, so the prefab needs every named
            // child; the volume panel and volume slider are searched under the volume button, not
            // the whole view.
            btnPlay = AppUtility.FindDeepChild(this.gameObject, "BtnPlayAudio",  true).GetComponent<Button>();
            btnPause = AppUtility.FindDeepChild(this.gameObject, "BtnPauseAudio",  true).GetComponent<Button>();
            
            progressSlider = AppUtility.FindDeepChild(this.gameObject, "ProgressSlider", true).GetComponent<Slider>();
            CurrentTimeText = AppUtility.FindDeepChild(this.gameObject, "AudioPlayerTimer",true).GetComponent<Text>();
            TotalTimeText = AppUtility.FindDeepChild(this.gameObject, "AudioLength", true).GetComponent<Text>();

            btnVolumn = AppUtility.FindDeepChild(this.gameObject, "VolumnButton", true).GetComponent<Button>();
            btnVolumnTrigger = btnVolumn.GetComponent<EventTrigger>();
            volumnPanel = AppUtility.FindDeepChild(btnVolumn.gameObject, "VolumnPanel", true).gameObject;
            // The panel opens through the click listener below and closes when the pointer leaves
            // the volume button.
            InitBtnVolumnTrigger();
            btnVolumn.onClick.AddListener(OnVolBtnClicked);


            volumeSlider = AppUtility.FindDeepChild(btnVolumn.gameObject, "SliderVolumn", true).GetComponent<SliderEx>();
            ControlPanel = this.gameObject;
            _textTitle = AppUtility.FindDeepChild(this.gameObject, "Title", true).GetComponent<Text>();
            // ControlPanel is this same object, so the height comes from the view's own rect.
            controlPanelHeight = ControlPanel.GetComponent<RectTransform>().sizeDelta.y;
            #endregion

            #region 初始化事件
            // Subscriptions are made in Awake and removed in OnDestroy, so they last for the
            // object's lifetime, across enable and disable.
            InitListener();
            #endregion

            if (MediaModule.Instance.CustomFont != null)
            {
                CurrentTimeText.font = MediaModule.Instance.CustomFont;
                TotalTimeText.font = MediaModule.Instance.CustomFont;
                var titleTransform= AppUtility.FindDeepChild(this.gameObject, "/", true);
                if (titleTransform) {
                    titleTransform.GetComponent<Text>().font = MediaModule.Instance.CustomFont;
                }
            }

        }

        void Update()
        {
            // Nothing runs until InitSuccess sets _hasInit. UpdateState runs first so the progress
            // bar sees this frame's state.
            if (!_hasInit) return;
            UpdateState();
            UpdateProgressBar();
            UpdateTimer();
            UpdateWhenDrag();

            UpdateSize();
            UpdateBoxCollider();
        }

        void OnEnable()
        {
            // A forced refresh shows the current position at once, even when paused, because
            // normal polling only moves these while playing. Before Init both calls return without
            // work.
            UpdateProgressBar(true);
            UpdateTimer(true);
        }

        private void OnDisable()
        {
            // Closes the volume popup so it is not still open when the view shows again.
            if(volumnPanel!=null)
            {
                volumnPanel.SetActive(false);
            }
        }

        Vector2 lastDeltaSize;
        void UpdateSize()
        {
            // Once initialised, keeps lastDeltaSize equal to the rect's current size; InitSuccess
            // also re-seeds it.
            if (lastDeltaSize != _rect.sizeDelta && _hasInit)//组件发生缩放
            {
                lastDeltaSize = _rect.sizeDelta;
            }
        }

        void InitBtnVolumnTrigger()
        {
            // Appends a PointerExit entry to the button's EventTrigger, keeping any entries it
            // already has.
            if (btnVolumnTrigger != null)
            {
                EventTrigger.Entry onPointExitEntry = new EventTrigger.Entry();
                onPointExitEntry.eventID = EventTriggerType.PointerExit;
                onPointExitEntry.callback.AddListener(OnPointerExitVolumn);
                btnVolumnTrigger.triggers.Add(onPointExitEntry);
            }
        }

        public void OnVolBtnClicked()
        {
            if(volumnPanel!=null)
            {
                volumnPanel.SetActive(true);
            }
        }

        void OnPointerExitVolumn(BaseEventData eventData)
        {
            if(volumnPanel!=null)
            {
                volumnPanel.SetActive(false);
            }
        }
        /// <summary>
        /// 播放器控制面板的隐藏与显示
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowControlPanel(bool isShow)
        {
            if (ControlPanel != null)
            {
                ControlPanel.SetActive(isShow);
            }
            _isPanelShow = isShow;
            if (ControlPanel != null)
            {
                if (isShow)
                {
                    ControlPanel.SetActive(true);
                }
                else
                {
                    // StartCoroutine needs an active object, so only an active view defers hiding
                    // to WaitForHidePanel; otherwise the panel is hidden directly.
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine(WaitForHidePanel());
                    }
                    else
                    {
                        ControlPanel.SetActive(false);
                    }
                }
            }
        }
  
        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            // A null or empty title leaves the previous text in place.
            if (_textTitle != null && !string.IsNullOrEmpty(title))
            {
                _textTitle.text = title;
            }
        }

        IEnumerator WaitForHidePanel()
        {
            // Waits until the end of the frame, then hides only if _isMouseEnter says the pointer
            // is not over the view.
            yield return new WaitForEndOfFrame();
            if (!_isMouseEnter && ControlPanel != null)
            {
                ControlPanel.SetActive(false);
            }
        }

        #endregion

        #region 初始化
        bool _hasInit = false;
        /// <summary>
        /// Listeners are added here, not in Awake, so each Init call registers the handlers again.
        /// </summary>
        public void Init(ItemAudio itemAudio)
        {
            currentItemAudio = itemAudio;
            
            TotalLength = itemAudio.GetAudioLength();
            currentState = ItemAudio.AudioPlayBackState.stoped;
            // The slider is set before OnVolumeChanged is attached below, so on the first Init
            // this does not write back into the item.
            SetVolumeSlider(itemAudio.Volume);
            Volume = itemAudio.Volume;
            // Baseline that onChangeVolumeStart reports on the next press of the volume slider.
            _oldVolume = Volume;
            _lastVolume = 0;
            SetProgressSilder(0);
            isMute = false;
            isClickProgress = false;
            SetTitle(currentItemAudio.FileTitle);
            currentItemAudio.SetMediaVolume(Volume);

            if(btnPlay!=null)
            {
                btnPlay.onClick.AddListener(OnBtnPlayClick); 
            }
            if (btnPause != null)
            {
                btnPause.onClick.AddListener(OnBtnPauseClick);
            }
            if(volumeSlider!=null)
            {
                volumeSlider.OnValueManualChanged.AddListener(OnValueManualChanged);
                volumeSlider.onValueChanged.AddListener(OnVolumeChanged);
                // Pointer down and up on the volume slider mark the start and end of a volume
                // change for the onChangeVolume events.
                UIEventListen.Get(volumeSlider.gameObject).onDown = OnVolumeChangeStart;
                UIEventListen.Get(volumeSlider.gameObject).onUp = OnVolumeChangeEnd;
            }

            // InitSuccess runs through a Task and sets _hasInit one frame later, which is what
            // lets Update start.
            var initTask = new Task(InitSuccess(), true);
        }
        Vector2 _lastPanelSize;
        void UpdateBoxCollider()
        {
            if(_rect!=null)
            {
                // Only acts when the size has changed, so GetComponent runs only on a resize. The
                // implicit Vector2 to Vector3 conversion gives the collider zero depth.
                if(_rect.sizeDelta!=_lastPanelSize)
                {
                    _lastPanelSize = _rect.sizeDelta;
                    BoxCollider c = GetComponent<BoxCollider>();
                    if (c!=null)
                    {
                        c.size = _rect.sizeDelta;
                    }
                }
            }
        }

        private IEnumerator InitSuccess()
        {
            // Yields one frame before recording the size and flagging initialisation.
            yield return null;
            if (_rect != null)
            {
                lastDeltaSize = _rect.sizeDelta;
            }
            _hasInit = true;
        }

        #endregion

        #region 更新播放器

        /// <summary>
        /// 跳转时实时更新时间
        /// </summary>
        void UpdateTimer(bool isForceUpdate = false)
        {
            // During a seek, UpdateWhenDrag owns the current-time label.
            if (isDraging || isClickProgress) return;
            if (currentItemAudio != null)
            {
                TotalTimeText.text = currentItemAudio.GetTotalTimeString();
                // The current time is only refreshed while playing, or when forced from OnEnable.
                if (currentItemAudio.GetPlayState() == ItemAudio.AudioPlayBackState.playing || isForceUpdate)
                {
                    CurrentTimeText.text = currentItemAudio.GetCurrentTimeString();
                }
            }
        }


        /// <summary>
        /// 更新滑动条
        /// </summary>
        void UpdateProgressBar(bool isForceUpdate = false)
        {
            bool isCanUpdate = false;
            // Polls only while playing and not seeking; isForceUpdate bypasses the state check.
            if (currentState == ItemAudio.AudioPlayBackState.playing && !isForceUpdate && !isDraging && !isClickProgress)
            {
                isCanUpdate = true;
            }
            if ( isCanUpdate || isForceUpdate)
            {
                if (currentItemAudio != null)
                {
                    currentPosition = currentItemAudio.GetAudioPosition();

                    // Cut audio is shown relative to its section. With startLocation 10 and
                    // audioDuration 20, endTime is 30: position 25 shows as 15, and position 31
                    // calls OnAudioEnd and resets to 0.
                    if (currentItemAudio.ItemDataAudio.bCutAudio) //如果设置了播放区间
                    {
                        float endTime = currentItemAudio.ItemDataAudio.startLocation + currentItemAudio.ItemDataAudio.audioDuration;

                        if (currentPosition > endTime)
                        {
                            currentItemAudio.OnAudioEnd();
                            currentPosition = 0;
                        }
                        else
                        {
                            currentPosition -= currentItemAudio.ItemDataAudio.startLocation;
                        }
                    }

                    // If the length is still unknown, it is fetched again and the slider stays put
                    // this frame, so there is no division by zero. Otherwise, for example, 15 / 60
                    // gives 0.25.
                    if (TotalLength == 0)
                    {
                        TotalLength = currentItemAudio.GetAudioLength();
                    }
                    else
                    {
                        float progressValue = currentPosition / TotalLength;
                        SetProgressSilder(progressValue);
                    }
                }

            }          
        }

        /// <summary>
        /// 刷新播放器状态
        /// </summary>
        void UpdateState()
        {
            if (currentItemAudio == null) return;
            currentState = currentItemAudio.GetPlayState();
            // Stopped and paused both show the play button.
            if (currentState == ItemAudio.AudioPlayBackState.stoped)
            {
                SetPlayBtn(true);
                SetPauseBtn(false);
            }
            if (currentState == ItemAudio.AudioPlayBackState.playing)
            {
                SetPlayBtn(false);
                SetPauseBtn(true);
            }
            else if (currentState == ItemAudio.AudioPlayBackState.paused)
            {
                SetPlayBtn(true);
                SetPauseBtn(false);
            }
        }

        /// <summary>
        /// Resets only the widgets; playback is untouched. Needs a bound item for the time string.
        /// </summary>
        public void ResetUIState() {
            SetPlayBtn(true);
            SetPauseBtn(false);
            CurrentTimeText.text = currentItemAudio.GetTimeString(0);
            SetProgressSilder(0);
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void OnBtnPlayClick()
        {
            if (currentItemAudio != null)
            {
                // The buttons swap at once instead of waiting for UpdateState next frame; module
                // listeners are then told, with true meaning play.
                SetPlayBtn(false);
                SetPauseBtn(true);
                currentItemAudio.Play();
                if (MediaModuleEvent.OnPlayOrPauseAudioAction != null)
                {
                    MediaModuleEvent.OnPlayOrPauseAudioAction(currentItemAudio,true);
                }
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void OnBtnPauseClick()
        {
            if (currentItemAudio != null)
            {
                // Same pattern as play, with false sent to module listeners.
                SetPlayBtn(true);
                SetPauseBtn(false);
                currentItemAudio.Pause();
                if (MediaModuleEvent.OnPlayOrPauseAudioAction != null)
                {
                    MediaModuleEvent.OnPlayOrPauseAudioAction(currentItemAudio,false);
                }
            }
        }
        void SetPlayBtn(bool isShow)
        {
            // No null check, unlike GetPlayButtonActive; relies on Awake having found the button.
            btnPlay.gameObject.SetActive(isShow);
        }

        void SetPauseBtn(bool isShow)
        {
            btnPause.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// 静音
        /// </summary>
        void OnBtnVolumeClick()
        {
            if (!isMute)
            {
                isMute = true;
                currentItemAudio.SetMediaVolume(0);
                volumeSlider.value = 0;
            }
            else
            {
                isMute = false;
                currentItemAudio.SetMediaVolume(Volume);
                volumeSlider.value = Volume;
            }
        }

        /// <summary>
        /// 调节声音
        /// </summary>
        void OnValueManualChanged(float oldValue, float newValue)
        {
            // Forwards the slider's old and new values, with the item, to the module-wide event.
            MediaModuleEvent.AudioVolumeManualChanged.Invoke(currentItemAudio, oldValue, newValue);
        }
        void OnVolumeChanged(float value)
        {
            // Runs on every slider change, including programmatic ones from SetVolumeSlider, and
            // updates both the stored volume and the live playback volume.
            Volume = value;
            currentItemAudio.SetMediaVolume(value);
            
        }

        public void SetVolumeSlider(float value)
        {
            volumeSlider.value = value;
        }

         public void SetVolumeSliderWithoutListener(float value)
        {
            // OnVolumeChanged is detached during the assignment, so SetMediaVolume is not called;
            // Volume and _oldVolume are set by hand so the next press reports this value.
            volumeSlider.onValueChanged.RemoveListener(OnVolumeChanged);
            volumeSlider.value = value;
            Volume = value;
            _oldVolume = value;
            volumeSlider.onValueChanged.AddListener(OnVolumeChanged);
        }

        public void OnVolumeChangeStart(PointerEventData eventData)
        {
            // Example: the slider sits at 0.4 and is dragged to 0.7. The start event reports 0.4,
            // the end event 0.7, and the next press reports 0.7.
            if(onChangeVolumeStart!=null)
            {
                onChangeVolumeStart(_oldVolume);
            }
        }
        float _oldVolume;
        public void OnVolumeChangeEnd(PointerEventData eventData)
        {
            float value = volumeSlider.value;
            _oldVolume = value;
            if (onChangeVolumeEnd != null)
            {
                onChangeVolumeEnd(value);
            }
        }

        /// <summary>
        /// 设置进度条
        /// </summary>
        /// <param name="value"></param>
        void SetProgressSilder(float value)
        {
            progressSlider.value = value;
        }

        /// <summary>
        /// 点击进度条（事件：进入）
        /// </summary>
        public void ClickDownProgress()
        {
            // Stops polling from moving the slider until ClickUpProgress seeks.
            isClickProgress = true;
        }

        /// <summary>
        /// 点击进度条（事件：离开）
        /// </summary>
        public void ClickUpProgress()
        {
            if (currentItemAudio.ItemDataAudio.bCutAudio)
            {
                // Turns the slider fraction into an absolute position, adding the section start
                // for cut audio. With value 0.5, length 41 and start 10, 30.5 is truncated to 30
                // by the cast to long.
                currentPosition = (long)(progressSlider.value * currentItemAudio.GetAudioLength() + currentItemAudio.ItemDataAudio.startLocation);
            }
            else
            {
                currentPosition = (long)(progressSlider.value * TotalLength);
            }
            currentItemAudio.SetAudioPosition(currentPosition);
            // Cleared after the seek, so the next poll reads the new position.
            isClickProgress = false;
        }

        /// <summary>
        /// 进度条开始拖拽
        /// </summary>
        public void BenginDrag()
        {
            isDraging = true;
        }
        /// <summary>
        /// 进度条拖拽的时候显示调度条的时间
        /// </summary>
        void UpdateWhenDrag()
        {
            if (isDraging || isClickProgress)
            {
                // Previews the time for the slider position. With value 0.25 and length 120000, 30
                // is passed to GetTimeString.
                var time = progressSlider.value * (currentItemAudio.GetAudioLength() / 1000f);
                string TimeString = currentItemAudio.GetTimeString(time);
                CurrentTimeText.text = TimeString;
            }
        }

        /// <summary>
        /// 进度条拖拽结束
        /// </summary>
        public void EndDrag()
        {
            // Same conversion as ClickUpProgress, but scaled by the cached TotalLength.
            if (currentItemAudio.ItemDataAudio.bCutAudio)
            {
                currentPosition = (long)(progressSlider.value * TotalLength + currentItemAudio.ItemDataAudio.startLocation);
            }
            else
            {
                currentPosition = (long)(progressSlider.value * TotalLength);
            }
            currentItemAudio.SetAudioPosition(currentPosition);
            isDraging = false;
        }

        public void onPlayingFinished()
        {
            // Puts the widgets back in their start-of-track state when playback ends.
            SetProgressSilder(0);
            CurrentTimeText.text = currentItemAudio.GetTimeString(0);
            SetPlayBtn(true);
            SetPauseBtn(false);
        }

        
        /// <summary>
        /// False when no play button was found; otherwise true while stopped or paused, as set by
        /// UpdateState and the button handlers.
        /// </summary>
        public bool  GetPlayButtonActive() {
            if (btnPlay != null)
            {
                return btnPlay.gameObject.activeSelf;
            }
            else  return false;
           
        }
        #endregion

        #region 快捷按钮跟随被选中的File-----依靠UIStalkers
        public void StalkTo(RectTransform rtf)
        {
            // Does nothing without a UIStalkers component. A null target clears tracking and
            // leaves the stalker rect and size callback as they were.
            UIStalkers res = this.GetComponent<UIStalkers>();
            if (res != null)
            {
                res.tracked = rtf;
                if (rtf)
                {
                    res.stalkerRect = this.GetComponent<RectTransform>();
                    res.OnSetStalkerRectSizeDelta = OnSizeLimit;
                }
            }
        }

        /// <summary>
        /// Smallest size the following view is allowed to take.
        /// </summary>
        private Vector2 _limitSize = new Vector2(330,112);

        /// <summary>
        /// Takes the larger value on each axis separately: a request of (300,150) becomes
        /// (330,150).
        /// </summary>
        public Vector2 OnSizeLimit(Vector2 sizeDelta)
        {
            var newSize = Vector2.zero;
            newSize.x = Mathf.Max(_limitSize.x, sizeDelta.x);
            newSize.y = Mathf.Max(_limitSize.y, sizeDelta.y);
            return newSize;
        }

  
        #endregion

        #region  事件监听
        void InitListener()
        {
            // Page switches hide the panel; an application freeze pauses playback; window drags
            // pause and then resume.
            MediaModuleEvent.OnFileSwitchCurrentPage.AddListener(HideControlPanel);
            MediaModuleEvent.OnPlayModelChangePage.AddListener(HideControlPanel);
            MediaModuleEvent.OnApplicationFreeze.AddListener(OnApplicationFreeze);
            MediaModuleEvent.OnWinWindowBeginDragHandler.AddListener(OnWinWindowBeginDragHandler);
            MediaModuleEvent.OnWinWindowEndDragHandler.AddListener(OnWinWindowEndDragHandler);
        }
        /// <summary>
        /// Set by OnWinWindowBeginDragHandler to remember whether playback should resume.
        /// </summary>
        bool _rePlay = false;
        void RemoveListener()
        {
            MediaModuleEvent.OnFileSwitchCurrentPage.RemoveListener(HideControlPanel);
            MediaModuleEvent.OnPlayModelChangePage.RemoveListener(HideControlPanel);
            MediaModuleEvent.OnApplicationFreeze.RemoveListener(OnApplicationFreeze);
            MediaModuleEvent.OnWinWindowBeginDragHandler.RemoveListener(OnWinWindowBeginDragHandler);
            MediaModuleEvent.OnWinWindowEndDragHandler.RemoveListener(OnWinWindowEndDragHandler);
        }

        void OnApplicationFreeze()
        {
            // Pauses only if the cached state is playing; unlike window drags, nothing marks the
            // audio to resume.
            if(currentState==ItemAudio.AudioPlayBackState.playing)
            {
                OnBtnPauseClick();
            }
        }

        /// <summary>
        /// If audio is playing when this handler runs, it is paused and marked so that
        /// OnWinWindowEndDragHandler resumes it.
        /// </summary>
        void OnWinWindowBeginDragHandler()
        {
            _rePlay = currentState == ItemAudio.AudioPlayBackState.playing;
            if(_rePlay)OnBtnPauseClick();
        }

        void OnWinWindowEndDragHandler()
        {
            // Resumes only if OnWinWindowBeginDragHandler paused it, then clears the mark so it
            // cannot resume twice.
            if(_rePlay)OnBtnPlayClick();
            _rePlay = false;
        }

        void HideControlPanel()
        {
            ShowControlPanel(false);
        }

        void Instance_OnFileSwitchCurrentPage()
        {
            ShowControlPanel(false);
        }

        void OnDestroy()
        {
            // Matches InitListener, so the module events stop calling a destroyed view.
            RemoveListener();
        }

        void OnPlayModelChangePage(int origin, int current)
        {
            ShowControlPanel(false);
        }

        #region 播放器悬浮

         public void OnPointerEnter(PointerEventData eventData)
        {
            _isMouseEnter = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Keeps the panel visible while the item's Root is among the module's selected
            // objects; otherwise hides it. Requires a bound item.
            _isMouseEnter = false;
            var selectedList = MediaModule.Instance.CurrentSelectedObjList;
            if (
                selectedList != null
                && selectedList.Count > 0
                && currentItemAudio.Root != null
                && selectedList.Contains(currentItemAudio.Root)
                )
            {
                return;
            }
            ShowControlPanel(false);
        }
        #endregion
        #endregion 
    }
}
