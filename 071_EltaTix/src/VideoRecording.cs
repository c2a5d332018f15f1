/*
 * Runs a recording session driven by PPT state changes. When the state goes from Play to Edit, it
 * waits for the end of the frame, starts a recorder with the microphone, the speech cameras and
 * the current quality setting, and opens DlgRecording inside a new overlay canvas. When the state
 * enters Play, it ends any running recording, restores the canvas render mode, destroys the
 * canvas, swaps DlgRecording for DlgExportMovie and destroys its own object. OnDestroy
 * unsubscribes and does the same teardown if a recording is still running.
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;


namespace EltaTix
{
    using SylaTec;

    internal class VideoRecording : MonoBehaviour
    {
        /// <summary>
        /// Root canvas for the recording dialog. It is created in WaitFrameRecordVideo and removed
        /// by DestroyCanvas.
        /// </summary>
        GameObject _recordingCanvasObj;

        void Awake()
        {
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
        }

        void OnDestroy()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            if (RecorderUtility.IsRecording())
            {
                RecorderUtility.EndRecorder();
                NormalVideoRecorderUtility.RestoreCanvasRenderMode();
                DestroyCanvas();
            }
        }

        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Exceptions are logged here, so a failure does not propagate back into the state
            // manager's event.
            try
            {
                if (e.CurState == FSMStateEnum.Play)
                {
                    if (RecorderUtility.IsRecording())
                    {
                        RecorderUtility.EndRecorder();
                        NormalVideoRecorderUtility.RestoreCanvasRenderMode();
                        DestroyCanvas();
                    }

                    UIManager.Instance.Close<DlgRecording>();
                    UIManager.Instance.Open<DlgExportMovie>();
                    // Destroying the object runs OnDestroy, which unsubscribes this handler.
                    Destroy(this.gameObject);
                }
                else if (e.PreState == FSMStateEnum.Play && e.CurState == FSMStateEnum.Edit)
                {
                    // Starts the coroutine through Task.CreateTask, so the recorder starts after
                    // the current frame ends.
                    Task.CreateTask(WaitFrameRecordVideo());
                }
            }
            catch (System.Exception e2)
            {
                LogHelper.LogError(e2);
            }
        }

        private void DestroyCanvas()
        {
            if (_recordingCanvasObj != null)
            {
                Object.Destroy(_recordingCanvasObj);
                _recordingCanvasObj = null;
            }
        }

        private IEnumerator WaitFrameRecordVideo()
        {
            yield return new WaitForEndOfFrame();

            var setting = VideoRecorderManager.Instance.GetQualitySetting(VideoRecorderManager.Instance.CurrentQualityType);
            // A null setting skips the recorder, but the dialog and canvas below are still
            // created.
            if (setting != null)
            {
                List<Camera> cameras = NormalVideoRecorderUtility.SpeechCameras();
                if (RecorderUtility.StartRecorder(new RecorderInfo()
                {
                    microphone = true,
                    cameras = cameras,
                    resolution = setting.GetResolutionVector2Int(),
                    bitRate = setting.BitRate,
                    fps = setting.Fps
                }))
                {
                    // The play-time dictionary is cleared, the render mode changed and the cameras
                    // prepared only after the recorder actually started.
                    NormalVideoRecorderUtility.PagePlayTimeDict.Clear();
                    NormalVideoRecorderUtility.ChangeCanvasRenderMode();
                    NormalVideoRecorderUtility.DealRecorderCameras(cameras);
                }
                else
                {
                    LogHelper.LogError("不能开始录制视频");
                }
            }

            var dlgRecording = UIManager.Instance.Open<DlgRecording>();
            // Gives the dialog a reference back to this component.
            dlgRecording.recording = this;
            _recordingCanvasObj = new GameObject("RecordCanvas",
                typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            // The dialog is moved under the new canvas, which is set to screen-space overlay.
            dlgRecording.transform.SetParent(_recordingCanvasObj.transform, false);
            var canvas = _recordingCanvasObj.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
    }
}
