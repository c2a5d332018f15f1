/*
 * Static helpers for video recording. They gather the cameras to record, strip extra listeners and
 * borders from their VideoCamera children, and switch UI canvases between camera space and world
 * space. They also run the stop-recording dialog. PlayStateStopRecordTip pauses the recorder and
 * shows that dialog. Its three handlers either resume or end recording, then report to the
 * callback held in _onEndRecord and clear it. The canvases switched by the Change methods are put
 * back by RestoreCanvasRenderMode.
 */
using AIAssistant;
using Autofac;
using Common;
using HTTPClient;
using PriviZo.MediaComponent;
using PriviZo.TransitionEffect;
using System;
using System.Collections.Generic;
using UnityEngine;
using GalroRo;
using EltaTix.PostProcessing;
using SylaTec;

namespace EltaTix {
    class NormalVideoRecorderUtility {

        /// <summary>
        /// Here it is only cleared, when the user discards the recording.
        /// </summary>
        public static Dictionary<int, float> PagePlayTimeDict = new Dictionary<int, float>();
        private static UnityEngine.Canvas _uiCanvas;
        /// <summary>
        /// Callback from PlayStateStopRecordTip, kept until a dialog handler fires: true means
        /// recording ended, false means it goes on.
        /// </summary>
        private static Action<bool> _onEndRecord;

        /// <summary>
        /// Finds the canvas tagged MainCanvas on first use and caches it; if none exists yet it
        /// returns null and searches again next time.
        /// </summary>
        public static UnityEngine.Canvas UICanvas {
            get {
                if (_uiCanvas == null) {
                    var canvasObj = UnityEngine.GameObject.FindGameObjectWithTag("MainCanvas");
                    if (canvasObj != null) {
                        _uiCanvas = canvasObj.GetComponent<Canvas>();
                    }
                }
                return _uiCanvas;
            }
        }

        /// <summary>
        /// Entries may be null where a manager has no camera; DealRecorderCameras skips nulls and
        /// the main camera.
        /// </summary>
        public static List<Camera> SpeechCameras() {
            List<Camera> cameras = new List<Camera>{
                CameraManager.MainCamera,
                CameraManager.UICamera,
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl01,
                TransitionEffectComponent.Instance.EffectMgr.EffectCamCompl00,
                AIManager.Instance.RoleCamera,
                MediaResources.MediaCamera,
                PostProcessingController.Instance.SceneCam,
                DependencyInjection.Container.Resolve<ForegroundControl>().ForegroundCamera
                };

            return cameras;
        }

        /// <summary>
        /// A null list does nothing, and a camera changes only if it has a child named VideoCamera.
        /// </summary>
        internal static void DealRecorderCameras(List<Camera> cameras) {
            if (cameras != null) {
                Camera foregroundCamera = DependencyInjection.Container.Resolve<ForegroundControl>().ForegroundCamera;
                for (int i = 0; i < cameras.Count; i++) {
                    if (cameras[i] != null && cameras[i] != CameraManager.MainCamera) {
                        Transform VideoCamTf = cameras[i].transform.Find("VideoCamera");
                        
                        if (VideoCamTf != null) {
                            AudioListener listener = VideoCamTf.GetComponent<AudioListener>();

                            //VideoCamera 所挂载的需要销毁，否则会多个AudioListener干扰 防止麦克风录制声音时，和摄像机录音干扰      
                            if (listener != null) {
                                UnityEngine.Object.Destroy(listener);
                            }

                            //去掉前景摄像机上录屏的边框，修改摄像机clear flags
                            //ForegroundCamera
                            if (cameras[i] == foregroundCamera) {
                                Camera cam = VideoCamTf.GetComponent<Camera>();
                                if (cam != null) {
                                    // Depth clear keeps what earlier cameras drew instead of
                                    // filling the background over it.
                                    cam.clearFlags = CameraClearFlags.Depth;
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Only canvases in ScreenSpaceCamera are switched; the fullscreen media canvas is handled
        /// by ChangeMediaCanvasRenderMode.
        /// </summary>
        internal static void ChangeCanvasRenderMode() {
            Canvas uiCanvas = UICanvas;
            if (uiCanvas != null && uiCanvas.renderMode == RenderMode.ScreenSpaceCamera) {
                uiCanvas.renderMode = RenderMode.WorldSpace;
            }

            if (MediaResources.UIFollow != null) {
                Canvas canvas = MediaResources.UIFollow.GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera) {
                    canvas.renderMode = RenderMode.WorldSpace;
                }
            }
        }

        /// <summary>
        /// Any of these canvases found in WorldSpace becomes ScreenSpaceCamera, whether or not a
        /// Change method switched it, and the media canvas is restored too.
        /// </summary>
        internal static void RestoreCanvasRenderMode() {
            Canvas uiCanvas = UICanvas;
            if (uiCanvas != null && uiCanvas.renderMode == RenderMode.WorldSpace) {
                uiCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            }

            if (MediaResources.UIFollow != null) {
                Canvas canvas = MediaResources.UIFollow.GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.WorldSpace) {
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }
            }

            ResotreMediaCanvasRenderMode();
        }

        /// <summary>
        /// Like ChangeCanvasRenderMode it only switches from ScreenSpaceCamera, and does nothing
        /// without a fullscreen canvas.
        /// </summary>
        internal static void ChangeMediaCanvasRenderMode() {
            //处理视频、音频、网页视频缩小全屏时不录制上
            var mdMode = MediaResources.FullScreenCanvas;
            if (mdMode != null) {
                Canvas canvas = mdMode.GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceCamera) {
                    canvas.renderMode = RenderMode.WorldSpace;
                }
            }
        }

        internal static void ResotreMediaCanvasRenderMode() {
            var mdMode = MediaResources.FullScreenCanvas;
            if (mdMode != null) {
                Canvas canvas = mdMode.GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.WorldSpace) {
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }
            }
        }

        /// <summary>
        /// When not recording, or if building the dialog throws, endRecord gets true at once and no
        /// dialog shows; otherwise the result comes later from a dialog handler.
        /// </summary>
        internal static void PlayStateStopRecordTip(Action<bool> endRecord) {
            if (RecorderUtility.IsRecording()) {
                try {
                    // Stored first because the button handlers take no arguments and read it from
                    // here.
                    _onEndRecord = endRecord;
                    //暂停录制
                    RecorderUtility.Pause();
                    var dialogParam = new DlgAlertBox.CustomParam();
                    dialogParam.buttonArr = new DlgAlertBox.ButtonType[]{
                        DlgAlertBox.ButtonType.Left,
                        DlgAlertBox.ButtonType.Right,
                    };
                    dialogParam.buttonTextArr = new string[]{
                        MultiLanguageDef.VideoRecord_NormalVideoRecorderUtility_Alert_Save,
                        MultiLanguageDef.VideoRecord_NormalVideoRecorderUtility_Alert_NoSave
                    };
                    // Order matches buttonTextArr: left saves, right discards.
                    dialogParam.buttonClickActionArr = new Action[]{
                        OnSaveVideo,
                        OnCancelSaveVideo
                    };
                    dialogParam.buttonSpacing = 28f;
                    dialogParam.centerText = string.Format(MultiLanguageDef.VideoRecord_NormalVideoRecorderUtility_StopRecordTip, RecorderUtility.GetCurrentFormatTime());
                    dialogParam.OnCloseButtonClickAction = OnCloseSaveVideo;
                    DlgAlertBox.CustomShow(dialogParam);
                } catch (Exception) {
                    if (endRecord != null) {
                        endRecord(true);
                    }
                }
            } else {
                if (endRecord != null) {
                    endRecord(true);
                }
            }
        }

        /// <summary>
        /// Keeps the cached video file, unlike OnCancelSaveVideo, and reports true.
        /// </summary>
        private static void OnSaveVideo() {
            LogHelper.Log("录制视频结束--需要保存视频");
            RecorderUtility.EndRecorder();
            RestoreCanvasRenderMode();
            SylaTec.PPTStateManager.Instance.Transite(SylaTec.FSMStateEnum.Edit);
            if (_onEndRecord != null) {
                _onEndRecord(true);
            }
            _onEndRecord = null;

            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_StopRecordDlg_SaveAndExit);
        }

        /// <summary>
        /// Ends recording, clears the video name, deletes the cache file and the per-page play
        /// times, so nothing of this recording is kept.
        /// </summary>
        private static void OnCancelSaveVideo() {
            LogHelper.Log("录制视频结束--取消保存视频");
            RecorderUtility.EndRecorder();
            RecorderUtility.SetCurrentVideoNameEmpty();
            RestoreCanvasRenderMode();
            RecorderUtility.DeleteCacheVideoFile();
            PagePlayTimeDict.Clear();
            SylaTec.PPTStateManager.Instance.Transite(SylaTec.FSMStateEnum.Edit);
            if (_onEndRecord != null) {
                _onEndRecord(true);
            }
            _onEndRecord = null;

            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_StopRecordDlg_NoSaveAndExit);
        }

        /// <summary>
        /// Closing without a choice resumes the paused recording and reports false.
        /// </summary>
        private static void OnCloseSaveVideo() {
            RecorderUtility.UnPause();
            if (_onEndRecord != null) {
                _onEndRecord(false);
            }
            _onEndRecord = null;

            StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_StopRecordDlg_Close);
        }
    }
}
