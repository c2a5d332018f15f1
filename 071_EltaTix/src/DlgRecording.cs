/*
 * Floating control panel shown while a screen recording runs. It pauses, resumes, restarts and
 * stops the recorder through RecorderUtility, toggles microphone capture, and can slide itself
 * aside. OnEnter wires up the buttons and subscribes to FileManager page switches; OnExit
 * unsubscribes and books the time spent on the current page. Update polls the recorder every
 * frame, keeping the microphone buttons in step with attached devices and refreshing the total and
 * per-page clocks. Per-page durations build up in NormalVideoRecorderUtility.PagePlayTimeDict,
 * keyed by page index, and _pageStartTime marks the recorder time at which the current page began.
 */
using DG.Tweening;
using GalroRo;
using SylaTec;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgrecording.ab")]
    class DlgRecording : DlgFocusable
    {
        [NonSerialized]
        public VideoRecording recording;

        private Text _title;
        private RectTransform _containerRT;
        private RectTransform _showNodeRT;
        private Button _btnPause;
        private Button _btnUnPause;
        private Button _btnMicrophone;
        private Button _btnForbidMicrophone;
        private Button _btnCallout;
        private Text _txtAllTime;
        private Text _txtCurTime;
        /// <summary>
        /// Distance the container shifts on pack-up and call-out, taken once in OnEnter as the
        /// container's anchored x plus its width; e.g. x 20 and width 300 give 320.
        /// </summary>
        private float _offsetWidth;

        /// <summary>
        /// Whether a microphone was present at the last check; Update compares it with
        /// Microphone.devices to notice devices being plugged in or removed while recording runs.
        /// </summary>
        private bool _hasMicrophone = false;

        private bool hasChangePage = false;
        private bool isPause = false;
        /// <summary>
        /// Recorder time, in seconds, at which the current page started; page time is the
        /// recorder's current time minus this value.
        /// </summary>
        private float _pageStartTime = 0f;
        /// <summary>
        /// Last whole-second values written to the two clocks. They start at -1 so the first
        /// running Update always writes text, and later frames rewrite only when the floored second
        /// changes.
        /// </summary>
        private int _tempCurrentIntTime = -1;
        private int _tempTotalIntTime = -1;

        protected override void OnEnter()
        {
            base.OnEnter();
            _containerRT = transform.Find("Container") as RectTransform;
            // Measured before any pack-up, so it reflects the container's initial layout.
            _offsetWidth = _containerRT.anchoredPosition.x + _containerRT.sizeDelta.x;
            _showNodeRT = _containerRT.Find("ShowNode") as RectTransform;
            _title = TransformHelper.FindComponent<Text>(_showNodeRT, "Name");

            _btnPause = _containerRT.Find("ShowNode/BtnPause").GetComponent<Button>();
            _btnPause.onClick.AddListener(OnPause);
            _btnUnPause = _containerRT.Find("ShowNode/BtnUnPause").GetComponent<Button>();
            _btnUnPause.onClick.AddListener(OnUnPause);
            Button btnRestart = _containerRT.Find("ShowNode/BtnRestart").GetComponent<Button>();
            btnRestart.onClick.AddListener(OnRestart);
            Button btnStop = _containerRT.Find("ShowNode/BtnStop").GetComponent<Button>();
            btnStop.onClick.AddListener(OnStop);

            _btnMicrophone = _containerRT.Find("ShowNode/BtnMicrophone").GetComponent<Button>();
            // The microphone button is clickable only when at least one capture device exists, and
            // _hasMicrophone starts from the same check.
            _btnMicrophone.interactable = _hasMicrophone = (Microphone.devices.Length != 0);
            _btnMicrophone.onClick.AddListener(OnMicrophone);
            LogHelper.Log("是否有麦克风：" + _btnMicrophone.interactable);
            _btnForbidMicrophone = _containerRT.Find("ShowNode/BtnForbidMicrophone").GetComponent<Button>();
            _btnForbidMicrophone.interactable = (Microphone.devices.Length != 0);
            _btnForbidMicrophone.onClick.AddListener(OnForbidMicrophone);
            // The forbid button starts hidden; the two microphone buttons are shown one at a time.
            _btnForbidMicrophone.gameObject.SetActive(false);

            _txtAllTime = _containerRT.Find("ShowNode/TimingTipsAll/TimeText").GetComponent<Text>();
            _txtCurTime = _containerRT.Find("ShowNode/TimingTipsCur/TimeText").GetComponent<Text>();

            var btnPackup = _containerRT.Find("ShowNode/BtnPackup").GetComponent<Button>();
            btnPackup.onClick.AddListener(OnPackup);
            _btnCallout = _containerRT.Find("BtnCallout").GetComponent<Button>();
            _btnCallout.onClick.AddListener(OnCallout);
            // Call-out is visible only while the panel is packed up.
            _btnCallout.gameObject.SetActive(false);

            MouseHoverTip.AddMouseHoverTip(_btnPause.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_PauseReord);
            MouseHoverTip.AddMouseHoverTip(_btnUnPause.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_ContineReord);
            MouseHoverTip.AddMouseHoverTip(_btnMicrophone.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_RecordAudio);
            MouseHoverTip.AddMouseHoverTip(_btnForbidMicrophone.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_BidRecordAudio);
            MouseHoverTip.AddMouseHoverTip(btnStop.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_StopReord);
            MouseHoverTip.AddMouseHoverTip(btnRestart.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_RestartReord);
            MouseHoverTip.AddMouseHoverTip(btnPackup.gameObject, MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_HideReord);

            // Page switches close off the time of the page being left; the handler is removed
            // again in OnExit.
            FileManager.Instance.OnSwitchPageStart += Instance_OnSwitchPageStart;

            // Sets the pause/unpause buttons and the title from the recorder's actual state, which
            // may already be paused.
            PauseInteractable();
        }

        protected override void OnExit()
        {
            base.OnExit();
            FileManager.Instance.OnSwitchPageStart -= Instance_OnSwitchPageStart;
            // Books the time of the page still open when the panel closes, because no page-switch
            // event covers it.
            var curTime = RecorderUtility.GetCurrentTime();
            var pageTime = curTime - _pageStartTime;
            int pageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
            RecordPagePlayTime(pageIndex, pageTime);
        }

        private void Update()
        {
            if (RecorderUtility.IsRecording())
            {
                // While paused, the microphone button is shown and made clickable only if a device
                // exists; the recorder's microphone setting is left alone.
                if (RecorderUtility.IsPause())
                {
                    if (Microphone.devices.Length == 0)
                    {
                        _btnMicrophone.interactable = false;
                        _btnMicrophone.gameObject.SetActive(true);
                        _btnForbidMicrophone.gameObject.SetActive(false);
                    }
                    else
                    {
                        _btnMicrophone.interactable = true;
                        _btnMicrophone.gameObject.SetActive(true);
                        _btnForbidMicrophone.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // While running, a change in device presence switches the microphone recorder:
                    // losing the last device turns capture off, gaining one turns it on, and both
                    // cases reset the button pair to the microphone button.
                    if (_hasMicrophone)
                    {
                        if (Microphone.devices.Length == 0)
                        {
                            RecorderUtility.EnableMicrophoneRecorder(false);
                            _hasMicrophone = false;
                            _btnMicrophone.interactable = _hasMicrophone;
                            _btnMicrophone.gameObject.SetActive(true);
                            _btnForbidMicrophone.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (Microphone.devices.Length != 0)
                        {
                            RecorderUtility.EnableMicrophoneRecorder(true);
                            _hasMicrophone = true;
                            _btnMicrophone.interactable = _hasMicrophone;
                            _btnMicrophone.gameObject.SetActive(true);
                            _btnForbidMicrophone.gameObject.SetActive(false);
                        }
                    }
                }
                // The clocks freeze while paused.
                if (!RecorderUtility.IsPause())
                {
                    float total = RecorderUtility.GetCurrentTime();
                    int realTotal = Mathf.FloorToInt(total);
                    // Text is reformatted only when the whole second changes, not every frame.
                    if (realTotal != _tempTotalIntTime)
                    {
                        _tempTotalIntTime = realTotal;
                        _txtAllTime.text = RecorderUtility.FormatTime(total);
                    }
                    // Page clock is recorder time minus page start; e.g. total 75.4 with a page
                    // start of 60.2 floors to 15.
                    int realCur = Mathf.FloorToInt(total - _pageStartTime);
                    if (realCur != _tempCurrentIntTime)
                    {
                        _tempCurrentIntTime = realCur;
                        _txtCurTime.text = RecorderUtility.FormatTime(realCur);
                    }
                }
            }
        }

        private void OnPause()
        {
            RecorderUtility.Pause();
            // Buttons are refreshed from the recorder's reported state rather than assuming the
            // pause took effect.
            PauseInteractable();
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Pause);
        }

        private void OnUnPause()
        {
            RecorderUtility.UnPause();
            PauseInteractable();
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Contine);
        }

        private void OnRestart()
        {
            // The current recording is ended and the canvas render mode restored before the
            // coroutine starts a fresh recording.
            RecorderUtility.EndRecorder();
            NormalVideoRecorderUtility.RestoreCanvasRenderMode();
            StartCoroutine(WaitStart());
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Restart);
        }

        private IEnumerator WaitStart()
        {
            // The new recording starts 0.3 s after the old one was ended.
            yield return new WaitForSeconds(0.3f);
            var setting = VideoRecorderManager.Instance.GetQualitySetting(VideoRecorderManager.Instance.CurrentQualityType);
            if (setting != null)
            {
                var cameras = NormalVideoRecorderUtility.SpeechCameras();
                // The new recording always requests microphone capture and uses the speech cameras
                // plus the resolution, bit rate and fps of the current quality setting.
                if (RecorderUtility.StartRecorder(new RecorderInfo()
                {
                    microphone = true,
                    cameras = cameras,
                    resolution = setting.GetResolutionVector2Int(),
                    bitRate = setting.BitRate,
                    fps = setting.Fps,
                }))
                {
                    // On success the per-page times are cleared so totals from the earlier
                    // recording don't carry into the new one, and the canvas and cameras are
                    // switched over for recording.
                    NormalVideoRecorderUtility.PagePlayTimeDict.Clear();
                    NormalVideoRecorderUtility.ChangeCanvasRenderMode();
                    NormalVideoRecorderUtility.DealRecorderCameras(cameras);
                }
                else
                {
                    LogHelper.LogError("不能开始录制视频");
                }
            }
            // Runs whether or not the start succeeded: the page timer restarts at 0 and the page
            // clock shows zero.
            _pageStartTime = 0;
            _txtCurTime.text = RecorderUtility.FormatTime(_pageStartTime);
            AssetUnloadHelper.UnloadUnusedAssets();
            hasChangePage = false;
        }

        private void OnStop()
        {
            // Shows the stop prompt; OnEndRecorder receives whether recording was actually ended.
            NormalVideoRecorderUtility.PlayStateStopRecordTip(OnEndRecorder);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Stop);
        }

        private void OnEndRecorder(bool endRecorder)
        {
            // If recording continues, the buttons are resynced with the recorder's pause state.
            if (!endRecorder)
            {
                PauseInteractable();
            }
        }

        /// <summary>
        /// Pressing the microphone button turns capture off and swaps in the forbid button;
        /// OnForbidMicrophone does the reverse.
        /// </summary>
        private void OnMicrophone()
        {
            _btnMicrophone.gameObject.SetActive(false);
            _btnForbidMicrophone.gameObject.SetActive(true);
            RecorderUtility.EnableMicrophoneRecorder(false);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Microphone_Disable);
        }

        private void OnForbidMicrophone()
        {
            _btnMicrophone.gameObject.SetActive(true);
            _btnForbidMicrophone.gameObject.SetActive(false);
            RecorderUtility.EnableMicrophoneRecorder(true);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_Microphone_Enable);
        }

        private void OnPackup()
        {
            // Slides the container left by _offsetWidth (e.g. x 20 becomes -300 with an offset of
            // 320). OnCallout adds the same amount back, so the two must alternate for the
            // container to return to its start.
            _containerRT.anchoredPosition -= new Vector2(_offsetWidth, 0);
            _btnCallout.gameObject.SetActive(true);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_HideDlg);
        }

        private void OnCallout()
        {
            _containerRT.anchoredPosition += new Vector2(_offsetWidth, 0);
            _btnCallout.gameObject.SetActive(false);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_RecordController_ShowDlg);
        }

        private void PauseInteractable()
        {
            // The unpause button shows only when a recording exists and is paused; in every other
            // case, including no recording, the pause button and default title are shown.
            if (RecorderUtility.IsRecording() && RecorderUtility.IsPause())
            {
                _btnPause.gameObject.SetActive(false);
                _btnUnPause.gameObject.SetActive(true);
                _title.text = MultiLanguageDef.VideoRecord_DlgRecording_MouseTips_PauseReord;
                isPause = true;
            }
            else
            {
                _btnPause.gameObject.SetActive(true);
                _btnUnPause.gameObject.SetActive(false);
                _title.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgRecording_Container_ShowNode_Name");
                isPause = false;
            }
        }

        /// <summary>
        /// Runs when a page switch starts. The elapsed time is charged to the page being left
        /// (e.LastIndex), and the current recorder time becomes the new page's start; e.g. start 30
        /// and a switch at 42 give that page 12 s and a new start of 42.
        /// </summary>
        private void Instance_OnSwitchPageStart(object sender, PageSwitchEventArgs e)
        {
            var curTime = RecorderUtility.GetCurrentTime();
            var pageTime = curTime - _pageStartTime;
            _pageStartTime = curTime;
            _txtCurTime.text = RecorderUtility.FormatTime(0f);
            RecordPagePlayTime(e.LastIndex, pageTime);
            hasChangePage = true;
        }

        /// <summary>
        /// Adds to any existing total so revisits to a page are summed; e.g. 10 s and then 5 s on
        /// page 2 give 15.
        /// </summary>
        private void RecordPagePlayTime(int pageNum, float time)
        {
            if (NormalVideoRecorderUtility.PagePlayTimeDict.ContainsKey(pageNum))
            {
                NormalVideoRecorderUtility.PagePlayTimeDict[pageNum] += time;
            }
            else
            {
                NormalVideoRecorderUtility.PagePlayTimeDict[pageNum] = time;
            }
        }
    }
}
