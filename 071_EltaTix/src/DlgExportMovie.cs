/*
 * Drives a modal dialog that turns the open presentation into an MP4, either by an automatic
 * recording pass (dropdown value 0) or from a cached video left by a manual recording pass (value
 * 1). OnEnter finds the UI parts, subscribes to presentation-state and record-completed events and
 * lists one entry per page, and RefreshButtonState then enables the per-page time controls only in
 * automatic mode. Every export ends in ExportMovie(string), which copies the cached video on a
 * worker thread when no audio was recorded, or has FFmpeg mix saved WAV clips into it otherwise.
 * DlgOutputProgress and DlgOutputResult show progress and the outcome, and CleanCache deletes
 * cached files only in automatic mode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalroRo;
using EltaTix.FFmpeg;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;


namespace EltaTix
{
    /// <summary>
    /// As an IModal the dialog registers itself with ModalProxy in OnEnter and unregisters in
    /// OnExit, so the registration lasts exactly as long as the dialog is entered.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgexportmovie.ab")]
    public class DlgExportMovie : DlgModelBase, IModal
    {
        /// <summary>
        /// Caps the picked time at 3600; the handler's Time is treated as whole seconds, since
        /// RefreshTimeTip floors recorded seconds into it.
        /// </summary>
        private readonly TimePickerHandler _timePickerHandler = new TimePickerHandler(new TimeData(){MaxTime  = 3600});
        private ExportMoviePageList _exportMoviePageList;      
        private ExportMovieItemList _exportMovieItemList;       
        private RawImage _review;
        private Button recording;
        private Button restartRecording;
        private Button qualitySetting;
        private Button exportMovie;
        private Button quit;

        /// <summary>
        /// Non-null only from the start of an FFmpeg merge until OnOutputFinish; OnCancelOutput
        /// relies on this to choose between ending a recording and aborting FFmpeg.
        /// </summary>
        private FFmpeg.SoundPosition _soundPosition;

        //输出视频提示
        private Transform _outputVideoTip;
        private Dropdown dropdown;
        private Toggle _applyAll;

        private Button _choiceTime;
        private Button _choiceTimeConfirm;
        /// <summary>
        /// Popup holding the hour, minute and second pickers plus Confirm and Cancel; it is hidden
        /// except while a page time is being chosen.
        /// </summary>
        private GameObject _timeData;
        private Text _qualityTips;
        /// <summary>
        /// The open progress dialog, or null when none is shown; progress callbacks check it
        /// because they can arrive after HideOutputTip.
        /// </summary>
        private DlgOutputProgress _dlgOutputProgress;
        /// <summary>
        /// Kept so the result dialog can show the target file and OnReOutput can retry with the
        /// same path.
        /// </summary>
        private string _outputPath;
        /// <summary>
        /// Apply-all state saved on leaving automatic mode, where the toggle is forced off, and
        /// restored on returning.
        /// </summary>
        private bool _recordApplyAllIsOn;
        /// <summary>
        /// The popup's layout position, used as the base when OnChoiceTime places the popup below
        /// or above its button.
        /// </summary>
        private Vector2 _originTimeDataAnchorPos;
        private GameObject _blockGO;
        /// <summary>
        /// Set by the FFmpeg failure callback so OnOutputFinish keeps the recorder and cached files
        /// for a retry.
        /// </summary>
        private bool _outputFailed;
        protected override void OnEnter()
        {
            base.OnEnter();
            Transform bg = this.transform.Find("BG");
            bg.AddComponent<UIMiddleCenterAdapter>();
            recording = bg.FindComponent<Button>("Bottom/Top/Recording", Recording);
            restartRecording = bg.FindComponent<Button>("Bottom/Top/RestartRecording", RestartRecording);
            qualitySetting = bg.FindComponent<Button>("Bottom/QualitySetting", SetQuality);
            exportMovie = bg.FindComponent<Button>("Bottom/Export", OnExportMovie);
            quit = bg.FindComponent<Button>("Top/Quit", CloseEvent);
            dropdown = bg.Find("Bottom/Top/Dropdown").GetComponent<Dropdown>();
            // With a cached recording present the dialog opens in manual mode, ready to export
            // without recording again.
            bool hasVideoFile = System.IO.File.Exists(RecorderUtility.GetCacheVideoFilePath());
            if (hasVideoFile)
            {
                // Set before the listener is added at 66, so this does not run OnValueChanged and
                // does not start a recording.
                dropdown.value = 1;
            }

            // Option order matches the mode numbers checked throughout: 0 is automatic, 1 is
            // manual.
            dropdown.options = new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData(MultiLanguageDef.VideoRecord_DlgExportMovie_RecordType_NoRecording),
                new Dropdown.OptionData(MultiLanguageDef.VideoRecord_DlgExportMovie_RecordType_Recording),
            };
            dropdown.onValueChanged.AddListener(OnValueChanged);
            _applyAll = bg.FindComponent<Toggle>("Bottom/Top/ApplyAll", OnApplyAllValueChanged);
            _choiceTime = bg.FindComponent<Button>("Bottom/Top/ChoiceTime/Button", OnChoiceTime);
            _timeData = bg.Find("Bottom/Top/ChoiceTime/TimeData").gameObject;
            // The popup is shown only while its anchored position is read and the pickers are
            // attached, then hidden again at 80.
            _timeData.SetActive(true);
            _originTimeDataAnchorPos = _timeData.GetComponent<RectTransform>().anchoredPosition;
            _choiceTimeConfirm = bg.FindComponent<Button>("Bottom/Top/ChoiceTime/TimeData/Bottom/Confirm", OnChoiceTimeConfirm);
            bg.FindComponent<Button>("Bottom/Top/ChoiceTime/TimeData/Bottom/Cancel", OnChoiceTimeCancel);
            TimePicker timePicker = bg.Find("Bottom/Top/ChoiceTime/TimeData/Time/Hour_Picker").AddComponent<TimePicker>();
            _timePickerHandler.AddTimePicker(DateType.Hour, timePicker);
            timePicker = bg.Find("Bottom/Top/ChoiceTime/TimeData/Time/Minute_Picker").AddComponent<TimePicker>();
            _timePickerHandler.AddTimePicker(DateType.Minute, timePicker);
            timePicker = bg.Find("Bottom/Top/ChoiceTime/TimeData/Time/Second_Picker").AddComponent<TimePicker>();
            _timePickerHandler.AddTimePicker(DateType.Second, timePicker);
            _timeData.SetActive(false);

            _exportMoviePageList = bg.Find("Middle/LeftList/Scroll View").AddComponent<ExportMoviePageList>();
            _exportMoviePageList.OnSelectedChangedAction += OnSelectedChangedAction;
            // The item list lives on "PageItems", a sibling of BG under the dialog root, not
            // inside BG.
            _exportMovieItemList = bg.parent.Find("PageItems").AddComponent<ExportMovieItemList>();            
            _review = bg.Find("Middle/RightPreview").GetComponent<RawImage>();
            _qualityTips = bg.parent.Find("BG/Bottom/QualitySettingText").GetComponent<Text>();
            // Both subscriptions are removed in OnExit.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
            VideoRecorderController.Instance.OnRecordCompleted += Instance_OnRecordCompleted;
            RegisterModal();
            // Runs last because it needs the dropdown, toggle, pickers and page list found above.
            InitState();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // OnEnable runs every time the dialog becomes active, so the text follows any quality
            // change made in DlgQualitySetting.
            RefreshQualityTips();
        }

        private void RefreshQualityTips()
        {
            VideoRecorderQualityType type = VideoRecorderManager.Instance.CurrentQualityType;
            VideoRecorderQualitySetting qualitySetting = VideoRecorderManager.Instance.GetQualitySetting(type);
            string qualityName = GetQualityName(type);
            // Format slots are {0} name, {1} resolution, {2} bit rate, {3} fps; literal
            // backslash-n sequences in the localized text become real line breaks.
            _qualityTips.text = string.Format(MultiLanguageDef.VideoRecord_DlgExportMovie_Quality_Tips, qualityName,
                qualitySetting.Resolution, qualitySetting.BitRate, qualitySetting.Fps).Replace("\\n", "\n");
        }

        /// <summary>
        /// Any type without a case returns the empty string.
        /// </summary>
        private string GetQualityName(VideoRecorderQualityType type)
        {
            string qualityName = "";
            switch (type)
            {
                case VideoRecorderQualityType.Fluency:
                    qualityName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_Background_Down_PlansList_DownPlans_Fluency_Type_Text");
                    break;
                case VideoRecorderQualityType.Clearly:
                    qualityName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_Background_Down_PlansList_DownPlans_Clearly_Type_Text");
                    break;
                case VideoRecorderQualityType.HighQuality:
                    qualityName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_Background_Down_PlansList_DownPlans_HighQuality_Type_Text");
                    break;
                case VideoRecorderQualityType.UserDefined:
                    qualityName = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgQualitySetting_Background_Down_PlansList_DownPlans_UserDefined_Type_Text");
                    break;
            }
            return qualityName;
        }

        private void CloseEvent()
        {
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_Close);
            CloseSelf();
        }

        private void InitState()
        {
            // Automatic mode (0) enables the time controls; manual mode disables them.
            RefreshButtonState(dropdown.value == 0);
            var datas = new List<ExprotMoviePageData>();
            int pageCount = GalroRo.FileManager.Instance.CurrentFile.PageCount;
            for (int index = 0; index < pageCount; index++)
            {
                // One entry per page index, with only page 0 selected at first.
                datas.Add(new ExprotMoviePageData() {Index = index, Selected = index == 0});
            }
            _exportMoviePageList.SetDataList(datas);
            // Subscribed once here; the handler stays subscribed for the dialog's lifetime.
            _timePickerHandler.OnTimeUpdate += _timePickerHandler_OnTimeUpdate;
        }

        private void _timePickerHandler_OnTimeUpdate(int time)
        {
            // Confirm is disabled while the picked time is 0, so the picker cannot give a page a
            // zero play time.
            _choiceTimeConfirm.interactable = time != 0;
            _choiceTimeConfirm.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
        }

        /// <summary>
        /// 录制完成
        /// </summary>
        private void Instance_OnRecordCompleted()
        {
            // The progress dialog closes and the recorder ends before ExportMovie, which reads the
            // cached video file and opens the save picker.
            HideOutputTip();
            RecorderUtility.EndRecorder();
            ExportMovie();
        }

        private void OnSelectedChangedAction(ExprotMoviePageData data)
        {
            if (data != null)
            {
                _exportMovieItemList.SetPageIndex(data.Index);
                // Snapshots arrive asynchronously; the index check drops a late texture, so
                // selecting page 2 and then page 5 never leaves page 2's picture in the preview.
                _exportMoviePageList.GetSnapshotPageTexture(data.Index, (i, texture) =>
                {
                    if (_exportMoviePageList.SelectedData.Index == i)
                    {
                        _review.texture = texture;
                    }
                });
                RefreshTimeTip();
            }
        }
        
        private void OnApplyAllValueChanged(bool ison)
        {
            // Turning the toggle on copies the current picker time to every page; turning it off
            // leaves the page times as they are.
            if (ison)
            {
                ApplyAllTime();
            }
            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_NormalVideo_Time_ApplyAll, new Dictionary<string, string>
            {
                {"ison", ison.ToString()}
            });
        }

        private void ApplyAllTime()
        {
            // Without an open file nothing is set; otherwise every page gets the same
            // _timePickerHandler.Time.
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                var pageCount = GalroRo.FileManager.Instance.CurrentFile.PageCount;
                for (int i = 0; i < pageCount; i++)
                {
                    string pageID = GalroRo.FileManager.Instance.CurrentFile.GetPage(i)?.PageID;
                    VideoRecorderController.Instance.SetPagePlayTime(pageID, _timePickerHandler.Time);
                }
            }
        }

        /// <summary>
        /// 点击修改时间
        /// </summary>
        private void OnChoiceTime()
        {
            // Loads and places the popup only when it is closed; a second click while it is open
            // just re-runs ShowBlock, which keeps a single blocker.
            if (!_timeData.gameObject.activeSelf)
            {
                _timeData.gameObject.SetActive(true);
                _timePickerHandler.Time = GetSelectPagePlayTime();
                
                RectTransform rectTransform = _timeData.GetComponent<RectTransform>();
                RectTransform bottom = _timeData.transform.Find("Bottom").GetComponent<RectTransform>();
                // Total space the popup needs: its own rect plus its Bottom bar.
                float height = rectTransform.rect.height + bottom.rect.height;
                var screenPos = CameraManager.UICamera.WorldToScreenPoint(_timeData.transform.position);
                // Screen y starts at the bottom, so a positive remainder means the popup fits
                // below its button and keeps its layout position.
                if (screenPos.y - height > 0)
                {
                    rectTransform.anchoredPosition = _originTimeDataAnchorPos;
                }
                else
                {
                    var timeBtnHeight = _choiceTime.GetComponent<RectTransform>().rect.height;
                    var offsetY = Math.Abs(_originTimeDataAnchorPos.y);
                    // Otherwise it moves up past the button: with original y -20, height 300 and
                    // button height 40, it shifts by 300 + 40 + 2*20 = 380, to y 360.
                    rectTransform.anchoredPosition = _originTimeDataAnchorPos + new Vector2(0, height + timeBtnHeight + offsetY * 2);
                }
            }
            ShowBlock(true);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_Time_Choice);
        }

        /// <summary>
        /// 获取页时长
        /// </summary>
        /// <returns></returns>
        private int GetSelectPagePlayTime()
        {
            // Falls back to page 0 when nothing is selected; with no open file the page id is null
            // and is still passed on.
            int index = _exportMoviePageList.SelectedData?.Index ?? 0;
            string pageId = GalroRo.FileManager.Instance.CurrentFile?.GetPage(index)?.PageID;
            var time = VideoRecorderController.Instance.GetPageAutoPlayTime(pageId);
            return time;
        }

        /// <summary>
        /// 时间确认
        /// </summary>
        private void OnChoiceTimeConfirm()
        {
            // Closing goes through OnChoiceTimeCancel, so a confirm also hides the blocker and
            // sends the cancel statistic before the confirm statistic.
            OnChoiceTimeCancel();
            if (_applyAll.isOn)
            {
                ApplyAllTime();
            }
            else
            {
                // Without apply-all only the selected page gets the time, and with no selection
                // nothing is stored.
                if (_exportMoviePageList.SelectedData != null)
                {
                    string pageId = GalroRo.FileManager.Instance.CurrentFile?.GetPage(_exportMoviePageList.SelectedData.Index)?.PageID;
                    VideoRecorderController.Instance.SetPagePlayTime(pageId, _timePickerHandler.Time);
                }
            }
            RefreshTimeTip();
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_Time_Choice_Confirm);
        }

        private void OnChoiceTimeCancel()
        {
            _timeData.gameObject.SetActive(false);
            ShowBlock(false);
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_Time_Choice_Cancel);
        }

        /// <summary>
        /// 时间设置动态弹框时加个Block阻止其他界面响应
        /// </summary>
        /// <param name="flag"></param>
        private void ShowBlock(bool flag)
        {
            // The blocker is created under the popup's transform and exists at most once; hiding
            // destroys it and clears the field so the next show makes a new one.
            if (flag)
            {
                if (_blockGO == null)
                {
                    _blockGO = UIHelper.CreateBlocker(_timeData.transform);
                }
            }
            else
            {
                if (_blockGO != null)
                {
                    GameObject.Destroy(_blockGO);
                    _blockGO = null;
                }
            }
        }

        /// <summary>
        /// 刷新时间显示
        /// </summary>
        private void RefreshTimeTip()
        {
            int second = 0;
            // Automatic mode shows the configured auto-play time of the selected page.
            if (dropdown.value == 0)
            {
                second = GetSelectPagePlayTime();
            }
            else
            {
                // Manual mode shows the time each page took during the last recording, keyed by
                // page index and floored (12.7 becomes 12); a page without an entry shows 0.
                int index = _exportMoviePageList.SelectedData.Index;
                if (NormalVideoRecorderUtility.PagePlayTimeDict.ContainsKey(index))
                {
                    second = Mathf.FloorToInt(NormalVideoRecorderUtility.PagePlayTimeDict[index]);
                }
            }
            // Setting Time before GetTimeStr makes the button label match the value just chosen.
            _timePickerHandler.Time = second;
            _choiceTime.GetComponentInChildren<Text>().text = _timePickerHandler.GetTimeStr();
        }

        protected override void OnExit()
        {
            base.OnExit();
            
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            VideoRecorderController.Instance.OnRecordCompleted -= Instance_OnRecordCompleted;
            // Closes any progress dialog still open so it does not outlive this one.
            HideOutputTip();
            UnregisterModal();
        }

        /// <summary>
        /// 演示状态发生变化
        /// </summary>
        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Any state other than Play closes the dialog.
            if (e.CurState != FSMStateEnum.Play)
            {
                CloseSelf();
            }
        }

        private void Recording()
        {
            // Creates a GameObject carrying a VideoRecording component; playback restarts from the
            // first page only when the open file has pages, and the dialog closes either way.
            new GameObject("VideoRecording", typeof(VideoRecording));
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0)
            {
                PlaySwitch.Instance.PlayFromStartPage();
            }
            CloseSelf();
        }

        private void RestartRecording()
        {
            // Same path as the first recording.
            Recording();
        }

        /// <summary>
        /// 导出视频
        /// </summary>
        private void OnExportMovie()
        {
            if (dropdown.value == 0)        //单一选项
            {
                // Sum of all pages' auto-play times; 0 means nothing would be recorded, so a toast
                // is shown instead.
                var allTime = VideoRecorderController.Instance.GetAllAutoPlayTime();
                if (allTime > 0)
                {
                    float transitionTime = VideoRecorderHelper.CalculateTransitionTime(2.5f, 5f);
                    float delayTime = 0.3f;
                    // Expected duration handed to the progress dialog: play time plus the
                    // transition estimate.
                    float showOutTipTime = allTime + transitionTime;
                    VideoRecorderQualitySetting setting = VideoRecorderManager.Instance.GetQualitySetting(VideoRecorderManager.Instance.CurrentQualityType);
                    if (setting != null)
                    {
                        List<Camera> cameras = NormalVideoRecorderUtility.SpeechCameras();
                        // The UI camera is removed so the dialog and other UI are not captured in
                        // the video.
                        cameras.Remove(CameraManager.UICamera);     //删除UI Camera
                        // The recorder starts 0.3 seconds later, using a camera list already
                        // copied from NormalVideoRecorderUtility.SpeechCameras.
                        new TaskTimer().Start(delayTime, () =>
                        {
                            //开启视频录制器
                            bool res = RecorderUtility.StartRecorder(new RecorderInfo()
                            {
                                microphone = false,
                                cameras = cameras,
                                resolution = setting.GetResolutionVector2Int(),
                                bitRate = setting.BitRate,
                                fps = setting.Fps
                            });
                            // Only after the recorder starts are the progress dialog, the playback
                            // and the per-page time clearing begun; completion then arrives
                            // through Instance_OnRecordCompleted.
                            if (res)
                            {
                                ShowOutputTip(showOutTipTime, OnCancelOutput);
                                VideoRecorderController.Instance.StartRecord();
                                NormalVideoRecorderUtility.PagePlayTimeDict.Clear();
                                NormalVideoRecorderUtility.ChangeCanvasRenderMode();
                                NormalVideoRecorderUtility.DealRecorderCameras(cameras);
                            }
                            else
                            {
                                LogHelper.LogError("不能开始录制视频");
                            }
                        });
                    }
                }
                else{
                    CommandQueueManager.Instance.CreateShowToastWork(SylaTec.MultiLanguageDef.VideoRecord_DlgExportMovie_Toast_Tips);
                }
            }
            else
            {
                // Manual mode already has a cached video, so it goes straight to the save picker.
                ExportMovie();
            }
            // Sent on every click, whether or not a recording starts.
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_Export);
        }

        /// <summary>
        /// 导出视频
        /// </summary>
        private void ExportMovie()
        {
            string filter = "Video File(*.mp4)\0*.mp4\0";
            // Default name is the open file's name plus ".mp4", or a fixed name when no file is
            // open.
            string fileName = FileManager.Instance.CurrentFile == null ? "新建 PPT 演示文稿.mp4" : FileManager.Instance.CurrentFile.FileName + ".mp4";
            string filePath = FilePickerUtility.SaveFilePicker( filter, fileName, ".mp4", "", "保存文件");
            if (!string.IsNullOrEmpty(filePath))
            {
                ExportMovie(filePath);
            }
            else
            {
                // A cancelled picker returns an empty path; CleanCache then drops the automatic
                // recording, while a manual recording stays cached.
                CleanCache();
            }
        }

        private void ExportMovie(string filePath)
        {
            LogHelper.Log("开始导出视频");
            _outputPath = filePath;
            string sourcePath = RecorderUtility.GetCacheVideoFilePath();
            // No cached video means there is nothing to export, so the failure dialog opens with
            // its retry option.
            if (System.IO.File.Exists(sourcePath))
            {
                try
                {
                    // With no recorder, no audio list or an empty one, the cached file is just
                    // copied, and the cache is cleaned only after a successful copy.
                    if (RecorderUtility.mpRecorder == null || RecorderUtility.mpRecorder.RecordAudio == null || RecorderUtility.mpRecorder.RecordAudio.Count == 0)
                    {
                        CopyFile(sourcePath, filePath, (success) => {
                            if (success)
                            {
                                CleanCache();
                            }
                        });
                    }else
                    {
                        // Any existing file at the target is deleted before FFmpeg writes the
                        // mixed output there.
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                        _soundPosition = new FFmpeg.SoundPosition();
                        _soundPosition.inputPath = sourcePath;
                        _soundPosition.outputPath = filePath;
                        _soundPosition.inserts = new InsertInfo[RecorderUtility.mpRecorder.RecordAudio.Count];
                        var saveWav = new SaveWav();
                        for (int i = 0; i < RecorderUtility.mpRecorder.RecordAudio.Count; i++)
                        {
                            // Each clip is written as "<index>.wav" in the cache folder and
                            // removed again in OnOutputFinish.
                            string savePath = System.IO.Path.Combine(RecorderUtility.GetCahceVideoFolder(), i + ".wav");
                            saveWav.Save(savePath, RecorderUtility.mpRecorder.RecordAudio[i].clip);
                            _soundPosition.inserts[i] = new InsertInfo()
                            {
                                insertTime = Mathf.FloorToInt(RecorderUtility.mpRecorder.RecordAudio[i].startTime * 1000),
                                path = savePath
                            };
                        }
                        // Cleared before each attempt so a failure from an earlier run does not
                        // block cleanup of this one.
                        _outputFailed = false;
                        // Passes -1 as the total time, unlike the expected duration used for
                        // recording.
                        ShowOutputTip(-1, OnCancelOutput);
                        FFmpegUtility.Init();
                        FFmpegHandler handler = FFmpegParser.Handler as FFmpegHandler;
                        // Handlers are added for each merge and removed in OnOutputFinish, so
                        // repeated exports do not stack them.
                        handler.onFailure += OnOutputVideoFailure;
                        handler.onSuccess += OnOutputVideoSuccess;
                        handler.onProgress += OnOutputVideoProgress;
                        handler.onFinish += OnOutputFinish;
                        FFmpegCommands.InsertSound(_soundPosition);
                    }
                }
                catch(Exception exception)
                {
                    // A failure while preparing the merge closes the progress dialog and opens the
                    // failure dialog with retry.
                    LogHelper.LogError(exception);
                    HideOutputTip();
                    ShowOutputFailTip();
                }
            }
            else
            {
                ShowOutputFailTip();
            }
        }

        private void CopyFile(string fromPath, string toPath, Action<bool> callback)
        {
            Thread thread = null;
            // The cancel action reads the thread variable when it is invoked, so it sees the
            // thread created below; the null check covers a cancel before that.
            ShowOutputTip(-1, () =>
            {
                if (thread != null)
                {
                    thread.Abort();
                }
            });
            // Progress and the result come from the worker thread and are queued onto Unity's main
            // thread, where the dialogs may be touched.
            thread = new Thread(() => Tools.CopyFile(fromPath, toPath, 524288, (progress) =>
            {
                ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                {
                    OnOutputVideoProgress(progress);
                });
            }, (result) =>
            {
                ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                {
                    HideOutputTip();
                    if (result)
                    {
                        ShowOutputSuccessTip();
                    }
                    else
                    {
                        ShowOutputFailTip();
                    }
                    // The caller's callback runs after the result dialog opens; ExportMovie uses
                    // it to clean the cache on success.
                    callback?.Invoke(result);
                });
            }));
            thread.Start();
        }

        private void OnOutputVideoFailure(string msg)
        {
            // Marks the run as failed so OnOutputFinish keeps the recorder and cached files for
            // OnReOutput.
            _outputFailed = true;
            ShowOutputFailTip();
        }

        private void OnOutputVideoSuccess(string msg)
        {
            if (_dlgOutputProgress != null)
            {
                // Fills the bar before the success dialog opens.
                _dlgOutputProgress.SetProgress(1f);
            }
            ShowOutputSuccessTip();
        }

        private void OnOutputVideoProgress(string msg, float currentTime, float totalTime)
        {
            LogHelper.Log(string.Format("导出视频中，视频总时长：{0}  当前进度：{1}", totalTime, currentTime));
            if (_dlgOutputProgress != null)
            {
                // Avoids dividing by zero; otherwise 30 of 120 seconds shows 0.25.
                if (totalTime == 0)
                {
                    _dlgOutputProgress.SetProgress(0);
                }
                else
                {
                    _dlgOutputProgress.SetProgress(currentTime / totalTime);
                }
            }
        }

        /// <summary>
        /// Progress from the plain file copy, already a fraction.
        /// </summary>
        private void OnOutputVideoProgress(float progress)
        {
            if (_dlgOutputProgress != null)
            {
                _dlgOutputProgress.SetProgress(progress);
            }
        }

        private void OnOutputFinish()
        {
            // Runs after FFmpeg stops, whether the merge succeeded or failed.
            HideOutputTip();
            FFmpegHandler handler = FFmpegParser.Handler as FFmpegHandler;
            if (handler != null)
            {
                handler.onFailure -= OnOutputVideoFailure;
                handler.onSuccess -= OnOutputVideoSuccess;
                handler.onProgress -= OnOutputVideoProgress;
                handler.onFinish -= OnOutputFinish;
            }
            // Temporary WAV files are deleted one by one, and a file that cannot be deleted is
            // skipped.
            if (_soundPosition != null && _soundPosition.inserts != null)
            {
                for (int i = 0; i < _soundPosition.inserts.Length; i++)
                {
                    try
                    {
                        if (System.IO.File.Exists(_soundPosition.inserts[i].path))
                        {
                            System.IO.File.Delete(_soundPosition.inserts[i].path);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            // Clearing this makes a later cancel in automatic mode end a recording instead of
            // aborting FFmpeg.
            _soundPosition = null;
            
            // Only a successful merge releases the recorder's audio and clears the cache; after a
            // failure both stay for a retry.
            if (!_outputFailed)
            {
                RecorderUtility.mpRecorder.Release();
                CleanCache();
            }
        }

        private void OnCancelOutput()
        {
            LogHelper.Log("取消导出视频");
            // Cancelling in auto mode stops the recording itself unless a merge is running;
            // otherwise it aborts the FFmpeg merge.
            if (dropdown.value == 0 && _soundPosition == null)
            {
                VideoRecorderController.Instance.EndRecord();
            }
            else
            {
                FFmpeg.FFmpegCommands.Abort();
            }
        }

        /// <summary>
        /// 清除缓存文件
        /// </summary>
        private void CleanCache()
        {
            // Manual mode keeps its cached video so it can be exported again; with no dropdown
            // nothing is cleared.
            if (dropdown != null && dropdown.value == 0)
            {
                NormalVideoRecorderUtility.PagePlayTimeDict.Clear();
                //截图会截录制视频设置的相机，延迟处理，清除视频文件夹下的文件
                new TaskTimer().Start(0.3f, () =>
                {
                    RecorderUtility.DeleteCacheVideoFile();
                });
            }
        }

        private void ShowOutputTip(float allTime, Action onCancel)
        {
            // Each call opens a new progress dialog and replaces the stored reference; allTime and
            // the cancel action pass straight to Init.
            _dlgOutputProgress = UIManager.Instance.Open<DlgOutputProgress>();
            _dlgOutputProgress.PreDialog = GetType();
            _dlgOutputProgress.Init(allTime, onCancel);
        }

        private void HideOutputTip()
        {
            if (_dlgOutputProgress != null)
            {
                UIManager.Instance.Close(_dlgOutputProgress);
            }
            // Cleared even when nothing was open, so later progress callbacks find null and do
            // nothing.
            _dlgOutputProgress = null;
        }

        private void ShowOutputSuccessTip()
        {
            LogHelper.Log("导出视频成功");
            DlgOutputResult dlgOutputResult = UIManager.Instance.Open<DlgOutputResult>();
            dlgOutputResult.PreDialog = GetType();
            dlgOutputResult.Init(true, _outputPath, null);
        }

        private void ShowOutputFailTip()
        {
            LogHelper.LogError("导出视频失败");
            DlgOutputResult dlgOutputResult = UIManager.Instance.Open<DlgOutputResult>();
            dlgOutputResult.PreDialog = GetType();
            // Only the failure dialog gets a retry action; the success dialog gets null.
            dlgOutputResult.Init(false, _outputPath, OnReOutput);
        }

        private void OnReOutput()
        {
            LogHelper.Log("重新导出视频");
            // Retries with the last chosen path, reading the cached video that a failed run leaves
            // in place.
            ExportMovie(_outputPath);
        }

        /// <summary>
        /// 导出设置
        /// </summary>
        private void SetQuality()
        {
            var dlgQualitySetting = UIManager.Instance.Open<DlgQualitySetting>();
            dlgQualitySetting.PreDialog = this.GetType();
            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_QualitySetting);
            // The quality dialog opens with this dialog as its previous one, and this dialog is
            // hidden meanwhile.
            UIManager.Instance.ShowDlg(this, false);
        }

        /// <summary>
        /// 导出模式改变
        /// </summary>
        /// <param name="value"></param>
        private void OnValueChanged(int value)
        {         
            switch (value)
            {
                case 0:
                    RefreshButtonState(true);
                    StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_RecordType_Auto);
                    break;
                case 1:
                    RefreshButtonState(false);
                    StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_NormalVideo_RecordType_Manual);
                    // Switching to manual mode without a cached video starts a recording at once,
                    // which also closes this dialog.
                    if (!System.IO.File.Exists(RecorderUtility.GetCacheVideoFilePath()))
                    {
                        Recording();
                    }
                    break;
            }
            // The time label then follows the newly chosen mode.
            RefreshTimeTip();
        }

        private void RefreshButtonState(bool value)
        {
            if (value)
            {
                // Returning to automatic mode: if apply-all was on, the picker is loaded with the
                // selected page's time first, because turning the toggle back on applies that time
                // to every page.
                if (_recordApplyAllIsOn)
                {
                    _timePickerHandler.Time = GetSelectPagePlayTime();
                    _applyAll.isOn = _recordApplyAllIsOn;
                }
            }
            else
            {
                // Leaving automatic mode saves the toggle state and switches it off; setting isOn
                // raises the toggle's change event, so its handler runs as well.
                _recordApplyAllIsOn = _applyAll.isOn;
                if (_applyAll.isOn)
                {
                    _applyAll.isOn = !_applyAll.isOn;
                }
            }
            _applyAll.interactable = value;
            _choiceTime.interactable = value;
            _applyAll.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            _choiceTime.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            // Restart is usable only in manual mode and only when a cached video exists.
            restartRecording.interactable = !value && System.IO.File.Exists(RecorderUtility.GetCacheVideoFilePath());
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
