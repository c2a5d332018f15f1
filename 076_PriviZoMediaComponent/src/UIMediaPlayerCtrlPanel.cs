/*
 * Drives a media player's control bar: play and pause buttons, current and total time text, a
 * progress slider, a volume button with a pop-up slider, and fullscreen and window buttons, all
 * found by child name in Awake. Owners attach handlers through the Add methods, which wrap button
 * callbacks so that each press also refreshes the auto-hide timer. Update hides the bar once
 * SecondsHide seconds have passed since the last SetAlive. Progress set by the player goes through
 * SetProgress, which suppresses the slider's change callback so only user changes reach the owner.
 */
using DG.Tweening;
using ND3DPPTCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
    public class UIMediaPlayerCtrlPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region VARS

        /// <summary>
        /// Time.time of the last recorded activity; zero means none has been recorded yet, and
        /// Update then never hides the bar.
        /// </summary>
        private float _curTime = 0;
        private bool _enable = true;
        /// <summary>
        /// Minimum width and height the panel keeps when a stalker resizes it; see OnSizeLimit.
        /// </summary>
        private Vector2 _limitSize = new Vector2(330, 112);
        public bool AlwaysVisible = false; //总显示，无视时间
        private Button btnPlay;
        private Button btnPause;
        private Text txtTiming;
        private Text txtTotalTime;
        private Slider sliderProgress;
        private Button btnVolumn;
        private EventTrigger btnVolumnTrigger;
        private GameObject volumnPanel;
        private SliderEx sliderVolumn;

        /// <summary>
        /// While true, SetAlive leaves _curTime unchanged; SetProgress sets it for system-driven
        /// updates so they do not count as activity.
        /// </summary>
        private bool _aliveLock = false; //在进行操作的时候，想保持控制面板显示
        public float CurProgressVal = 0;
        public float SecondsHide
        {
            get { return _secondsHide; }
            set { _secondsHide = value; }
        }

        private float _secondsHide = 0;

        /// <summary>
        /// Volume from before the most recent real SetVol change, restored by RecoverVol; it is 5
        /// until SetVol first changes the value.
        /// </summary>
        private float _preVolValue = 5;

        private Button btnFullScreen;
        private Button btnWindowPlay;
        private Image _bgImage;
        private float _totalTime = 0; //totaltimeval

        #endregion

        #region DELEGTE

        /// <summary>
        /// 鼠标描述视频事件
        /// </summary>
        /// <param name="eventData"></param>
        public delegate void OnPointerEventVideo(PointerEventData eventData);

        public OnPointerEventVideo onPointEnter;

        public OnPointerEventVideo onPointerExit;

        public delegate void VideoVolumeEvent(float value);

        public event VideoVolumeEvent onChangeVolumeStart;

        public event VideoVolumeEvent onChangeVolumeEnd;

        public delegate void ProgressChangedEvent(float val, bool MouseDown);

        /// <summary>
        /// Holds a single handler: AddSliderProgressValChangedEvent replaces any earlier one
        /// instead of adding to it.
        /// </summary>
        private event ProgressChangedEvent OnProgressChanged;

        private UnityAction<float> onChangeVolume;
        private UnityAction<float, float> onChangeVolumeManual;

        #endregion

        /// <summary>
        /// The panel depends on children with these exact names; VolumnPanel is searched for under
        /// the volume button, not under the panel root.
        /// </summary>
        void Awake()
        {
            btnPlay = AppUtility.FindDeepChild(gameObject, "BtnPlay", true).GetComponent<Button>();
            btnPause = AppUtility.FindDeepChild(gameObject, "BtnPause", true).GetComponent<Button>();
            txtTiming = AppUtility.FindDeepChild(gameObject, "CurTime", true).GetComponent<Text>();
            txtTotalTime = AppUtility.FindDeepChild(gameObject, "TotalTime", true).GetComponent<Text>();

            sliderProgress = AppUtility.FindDeepChild(gameObject, "Progress", true).GetComponent<Slider>();
            btnVolumn = AppUtility.FindDeepChild(gameObject, "VolumnButton", true).GetComponent<Button>();
            btnVolumnTrigger = btnVolumn.GetComponent<EventTrigger>();
            volumnPanel = AppUtility.FindDeepChild(btnVolumn.gameObject, "VolumnPanel", true).gameObject;
            sliderVolumn = AppUtility.FindDeepChild(gameObject, "SliderVolumn", true).GetComponent<SliderEx>();

            btnFullScreen = AppUtility.FindDeepChild(gameObject, "BtnFullScreen", true).GetComponent<Button>();
            btnWindowPlay = AppUtility.FindDeepChild(gameObject, "BtnWindowPlay", true).GetComponent<Button>();
            _bgImage = GetComponent<Image>();
            InitBtnVolumnTrigger();

            btnVolumn.onClick.AddListener(OnVolBtnClicked);

            if (MediaModule.Instance.CustomFont != null)
            {
                txtTiming.font = MediaModule.Instance.CustomFont;
                txtTotalTime.font = MediaModule.Instance.CustomFont;

                var t = AppUtility.FindDeepChild(gameObject, "/", true);
                if (t)
                {
                    t.GetComponent<Text>().font = MediaModule.Instance.CustomFont;
                }
            }
        }


        /// <summary>
        /// Adds a pointer-exit entry to the volume button's EventTrigger so that leaving the button
        /// hides the volume panel; without an EventTrigger the panel closes only on OnDisable or
        /// ShowVolumePanel's timer.
        /// </summary>
        void InitBtnVolumnTrigger()
        {
            if (btnVolumnTrigger != null)
            {
                EventTrigger.Entry pointExit = new EventTrigger.Entry();
                pointExit.eventID = EventTriggerType.PointerExit;
                pointExit.callback.AddListener(OnPointerExitVolumn);
                btnVolumnTrigger.triggers.Add(pointExit);
            }
        }

        private void OnPointerExitVolumn(BaseEventData eventData)
        {
            if (volumnPanel != null)
            {
                volumnPanel.SetActive(false);
            }
        }

        /// <summary>
        /// 有时间差，所以用帧
        /// </summary>
        void Update()
        {
            // Skips before the first SetAlive, while disabled through SetEnable, or when
            // SecondsHide is below one, so values under one turn auto-hide off. Example: with
            // SecondsHide 3 and last activity at 10.0s, the bar hides on the first frame where
            // Time.time reaches 13.0.
            if ((_curTime == 0 || !_enable) || _secondsHide < 1) return; //不用计算 
            if (this.gameObject.activeSelf)
            {
                if (Time.time - _curTime >= _secondsHide)
                {
                    SetVisible(false);
                }
            }
        }



        private void OnDisable()
        {
            if (volumnPanel != null)
            {
                volumnPanel.SetActive(false);
            }
        }

        #region METHODS

        /// <summary>
        /// 显示控制
        /// </summary>
        /// <param name="PlayerState"></param>
        public void SetState(PlayerState ps)
        {
            // Play shows when paused or ended and pause only while playing; any other state hides
            // both.
            if (btnPlay != null)
                btnPlay.gameObject.SetActive(ps == PlayerState.psPause || ps == PlayerState.psEnd);
            if (btnPause != null)
                btnPause.gameObject.SetActive(ps == PlayerState.psPlaying);
        }

        /// <summary>
        /// 一般情况不建议用
        /// </summary>
        /// <param name="enable"></param>
        public void SetEnable(bool enable, bool controlpanel = true)
        {
            // With controlpanel false only the flag changes: the object stays as it is,
            // SetVisible(true) is refused and Update stops auto-hiding.
            _enable = enable;
            if (controlpanel)
            {
                this.gameObject.SetActive(enable);

                if (enable)
                {
                    //初始化一下时间，防止ctrl中途从隐藏变成show的时候一闪即没
                    SetAlive();
                }
            }

        }

        public void SetCtlPanelTag(string tag)
        {
            AppUtility.SetGameObjectAllChildTag(transform, tag);
        }

        public void SetCtlPanelLayer(int layer)
        {
            AppUtility.SetGameObjectAllChildLayer(transform, layer);
        }

        /// <summary>
        /// Showing is refused while SetEnable(false) is in effect; hiding always applies.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (visible)
            {
                if (!_enable)
                {
                    return;
                }
                else
                {
                    this.gameObject.SetActive(visible);

                    //初始化一下时间，防止ctrl中途从隐藏变成show的时候一闪即没
                    SetAlive();
                }
            }
            else
            {
                this.gameObject.SetActive(visible);
            }
        }

        private void SetAlive()
        {
            if (!_aliveLock)
            {
                _curTime = Time.time;
            }
        }

        //slider进度控制
        private bool _progressUpdating = false; //非手动所致，系统同步

        /// <summary>
        /// 设置进度时引发的 时间更新 slider更新 会导致时间值改变器触发
        /// byUser代表是系统更新的还是用户导致的刷新
        /// </summary>
        /// <param name="val"></param>
        /// <param name="byUser"></param>
        public void SetProgress(float val, bool byUser = false)
        {
            // For system updates (byUser false), SetAlive is locked for the duration of the call;
            // the lock is cleared afterwards whether or not the assignment threw.
            _aliveLock = !byUser;
            try
            {
                CurProgressVal = val;
                //system驱动要防止引发slider onchange事件
                _progressUpdating = true;
                // Assigning value raises onValueChanged synchronously, which is why
                // _progressUpdating is set around it; OnProgressValChanged sees the flag and
                // returns early.
                sliderProgress.value = val;
                _progressUpdating = false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            if (_aliveLock) _aliveLock = false;
        }

        public float GetProgress()
        {
            return sliderProgress.value;
        }

        public void SetProgressDisable()
        {
            sliderProgress.interactable = false;
        }

        /// <summary>
        /// True between pointer down and pointer up on the progress slider, and passed to the
        /// owner's handler as its MouseDown argument.
        /// </summary>
        private bool _dragingProgress = false; //此属性存在一种逻辑不正确的可能性：因为清空操作的时候无法保证MouseUp事件会被触发

        #region VOLUMN

        public float GetVol()
        {
            return sliderVolumn.value;
        }

        /// <summary>
        /// Only a real change updates _preVolValue, so calling with the current value keeps the
        /// remembered level; for example, at 0.8, SetVol(0) stores 0.8 and RecoverVol brings it
        /// back. The assignment also fires OnVolumeChanged, which refreshes the hide timer.
        /// </summary>
        public void SetVol(float val)
        {
            if (sliderVolumn.value != val)
            {
                _preVolValue = sliderVolumn.value;
                sliderVolumn.value = val;
            }
        }

        public void RecoverVol()
        {
            sliderVolumn.value = _preVolValue;
        }

        #endregion

        /// <summary>
        /// 设置时间 timer
        /// </summary>
        /// <param name="val"></param>
        public void SetTimer(float val)
        {
            if (txtTiming != null)
            {
                // val is in milliseconds; dividing by 1000 and truncating gives whole seconds, so
                // 75,900 becomes 75 and shows 01:15.
                txtTiming.text = ParseVideoTime((int)(val / 1000));
            }
        }

        public void SetTotalTime(float val)
        {
            _totalTime = val;
            if (txtTotalTime != null)
                txtTotalTime.text = ParseVideoTime((int)(val / 1000));
        }

        /// <summary>
        /// Takes whole seconds: under an hour it gives mm:ss and from an hour hh:mm:ss. For
        /// example, 3,725 gives 01:02:05. Hours are not wrapped, so 360,000 prints 100:00:00.
        /// </summary>
        public string ParseVideoTime(int time)
        {
            if (time.Equals(0))
            {
                return "00:00";
            }
            else
            {
                int second = time % 60;
                if (time < 60)
                {
                    return "00:" + second.ToString("00");
                }
                else
                {
                    int minute = time / 60 % 60;
                    if (time < 60 * 60)
                    {
                        return minute.ToString("00") + ":" + second.ToString("00");
                    }
                    else
                    {
                        int hour = time / (60 * 60);
                        return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");

                    }
                }

            }
        }

        /// <summary>
        /// 跟随某对象
        /// </summary>
        /// <param name="tf"></param>
        public void StalkTo(Transform tf)
        {
            // Hands the target to a UIStalkers on the same object. For a non-null target it also
            // registers this rect and OnSizeLimit so resizing keeps the minimum size; passing null
            // only clears the target.
            UIStalkers s = this.GetComponent<UIStalkers>();
            if (s != null)
            {
                s.tracked = tf;

                if (tf)
                {
                    s.stalkerRect = this.GetComponent<RectTransform>();
                    s.OnSetStalkerRectSizeDelta = OnSizeLimit;
                }
            }
        }

        /// <summary>
        /// Raises each dimension to at least _limitSize; for example, (200, 150) becomes (330,
        /// 150).
        /// </summary>
        public Vector2 OnSizeLimit(Vector2 sizeDelta)
        {
            Vector2 val = Vector2.zero;
            val.x = Mathf.Max(_limitSize.x, sizeDelta.x);
            val.y = Mathf.Max(_limitSize.y, sizeDelta.y);
            return val;
        }

        private bool _fullScreen;

        /// <summary>
        /// The mode is stored even when the buttons can't be used, so SetCanFullScreen can apply it
        /// again later. If they are usable, exactly one of window and fullscreen shows, and the
        /// background stops catching raycasts in fullscreen. Otherwise both buttons hide and the
        /// background catches raycasts.
        /// </summary>
        public void SetScreenMode(bool fullscreen)
        {
            _fullScreen = fullscreen;

            if (btnFullScreen.interactable)
            {
                if (fullscreen)
                {
                    btnWindowPlay.gameObject.SetActive(true);
                    btnFullScreen.gameObject.SetActive(false);

                    if (_bgImage)
                    {
                        _bgImage.raycastTarget = false;
                    }

                }
                else
                {
                    btnWindowPlay.gameObject.SetActive(false);
                    btnFullScreen.gameObject.SetActive(true);

                    if (_bgImage)
                    {
                        _bgImage.raycastTarget = true;
                    }

                }
            }
            else
            {
                btnWindowPlay.gameObject.SetActive(false);
                btnFullScreen.gameObject.SetActive(false);
                if (_bgImage)
                {
                    _bgImage.raycastTarget = true;
                }
            }
        }

        public void SetCanFullScreen(bool canfullscreen)
        {
            btnFullScreen.interactable = canfullscreen;
            btnWindowPlay.interactable = canfullscreen;

            // Reapplies the stored mode so the button visibility matches the new interactable
            // state right away.
            SetScreenMode(_fullScreen);
        }

        #region BTN EVENTS

        private ND3DPPTCommon.Task _hideVolumePanelTask;

        /// <summary>
        /// Each call adds another listener, so registering twice runs both handlers; SetAlive runs
        /// before the handler so a press keeps the bar visible.
        /// </summary>
        public void AddBtnPlayClickedEvent(UnityAction e)
        {
            btnPlay.onClick.AddListener(new UnityAction(delegate
            {
                SetAlive();
                e();
            }));
        }

        public void AddBtnPauseClickedEvent(UnityAction e)
        {
            btnPause.onClick.AddListener(new UnityAction(delegate
            {
                SetAlive();
                e();
            }));
        }

        public void AddBtnFullScreenClickedEvent(UnityAction e)
        {
            btnFullScreen.onClick.AddListener(new UnityAction(delegate
            {
                SetAlive();
                e();
            }));
        }

        public void AddBtnWindowPlayClickedEvent(UnityAction e)
        {
            btnWindowPlay.onClick.AddListener(new UnityAction(delegate
            {
                SetAlive();
                e();
            }));
        }

        /// <summary>
        /// The owner's handler replaces any earlier one. The UIEventListen down and up callbacks
        /// track whether the user is holding the slider, and that state is passed along with each
        /// value.
        /// </summary>
        public void AddSliderProgressValChangedEvent(ProgressChangedEvent e)
        {
            sliderProgress.onValueChanged.AddListener(OnProgressValChanged);
            OnProgressChanged = e;
            UIEventListen.Get(sliderProgress.gameObject).onDown = OnProgressChangeStart;
            UIEventListen.Get(sliderProgress.gameObject).onUp = OnProgressChangeEnd;
        }

        public void AddBtnVolumnClickedEvent(UnityAction e)
        {
            btnVolumn.onClick.AddListener(new UnityAction(delegate
            {
                SetAlive();
                e();
            }));
        }

        /// <summary>
        /// Reports a user gesture once with its before and after values through SliderEx, unlike
        /// the per-change callback, which also fires for SetVol and RecoverVol.
        /// </summary>
        public void AddSliderVolumnValManualChangedEvent(UnityAction<float, float> e)
        {
            onChangeVolumeManual = e;
            sliderVolumn.OnValueManualChanged.AddListener(OnVolumeManualChanged);
        }

        /// <summary>
        /// Besides the per-change forwarding, press and release on the volume slider raise
        /// onChangeVolumeStart and onChangeVolumeEnd with the slider value at those moments.
        /// </summary>
        public void AddSliderVolumnValChangedEvent(UnityAction<float> e)
        {
            sliderVolumn.onValueChanged.AddListener(OnVolumeChanged);
            onChangeVolume = e;
            UIEventListen.Get(sliderVolumn.gameObject).onDown = OnVolumeChangeStart;
            UIEventListen.Get(sliderVolumn.gameObject).onUp = OnVolumeChangeEnd;
        }

        public void OnProgressValChanged(float val)
        {
            //非手动所致
            if (_progressUpdating) return;

            // User changes count as activity, so the bar stays up while the user scrubs.
            SetAlive();

            if (OnProgressChanged != null) OnProgressChanged(val, _dragingProgress);
        }

        public void OnVolumeManualChanged(float oldValue, float newValue)
        {
            
            if (onChangeVolumeManual != null)
            {
                onChangeVolumeManual(oldValue, newValue);
            }
            
        }

        public void OnVolumeChanged(float val)
        {
            SetAlive();
            if (onChangeVolume != null)
            {
                onChangeVolume(val);
            }
        }

        public void OnVolBtnClicked()
        {
            if (volumnPanel != null)
            {
                volumnPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Restarts the hide countdown by calling Stop on any pending hide task before creating a
        /// new one, so repeated calls start from the latest delay and action.
        /// </summary>
        public void ShowVolumePanel(float seconds, UnityAction action)
        {
            if (volumnPanel != null)
            {
                volumnPanel.SetActive(true);
                if (_hideVolumePanelTask != null)
                    _hideVolumePanelTask.Stop();
                _hideVolumePanelTask = ND3DPPTCommon.Task.CreateTask(HideVolumePanel(seconds, action), true);
            }
        }

        IEnumerator HideVolumePanel(float seconds, UnityAction action)
        {
            yield return new WaitForSeconds(seconds);
            // The action runs only after the panel has been hidden.
            volumnPanel.SetActive(false);
            if (action != null)
                action();
        }

        private void OnProgressChangeStart(PointerEventData eventData)
        {
            _dragingProgress = true;
        }

        private void OnProgressChangeEnd(PointerEventData eventData)
        {
            _dragingProgress = false;
        }

        public void OnVolumeChangeStart(PointerEventData eventData)
        {
            if (onChangeVolumeStart != null)
            {
                onChangeVolumeStart(sliderVolumn.value);
            }
        }
        
        public void OnVolumeChangeEnd(PointerEventData eventData)
        {
            float val = sliderVolumn.value;
            if (onChangeVolumeEnd != null)
            {
                onChangeVolumeEnd(val);
            }
        }

        /// <summary>
        /// Clears every runtime listener on the volume slider's change event, including the
        /// OnVolumeChanged forwarding added by AddSliderVolumnValChangedEvent; the manual-change
        /// event is untouched.
        /// </summary>
        public void RemoveSliderVolumnValChangedEvent()
        {
            sliderVolumn.onValueChanged.RemoveAllListeners();
        }
        #endregion


        /// <summary>
        /// Pointer events over the panel are passed to the owner with their event data; unset
        /// delegates are skipped.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointEnter != null)
            {
                onPointEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(eventData);
            }
        }

        #endregion
    }
}
