/*
 * Controls one screen recording through static state. StartRecorder clears the cached mp4 files,
 * names a new timestamped file and starts VideoRecorder with an optional microphone recorder.
 * Pause and UnPause freeze and resume both recorders, and EndRecorder stops them. Elapsed time is
 * kept as the seconds from closed segments in _recordTime plus the running segment since
 * _recordStartTime. GetCurrentTime and the microphone start offset are both computed from these
 * two values. The cache folder is created on demand each time a path is requested.
 */
using System;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    public class RecorderUtility
    {
        /// <summary>
        /// Shared by every caller; only one recording can be active at a time.
        /// </summary>
        static bool _isRecording = false;
        static bool _isPause = false;
        static bool _isMicrophone = false;
        /// <summary>
        /// Seconds recorded in finished segments; the value is kept after EndRecorder so the final
        /// length can still be read.
        /// </summary>
        static float _recordTime = 0;
        /// <summary>
        /// Realtime at the start of the current unpaused segment.
        /// </summary>
        static float _recordStartTime = 0;
        private static MicrophoneRecorder _mpRecorder;
        private static string _currentVideoName = string.Empty;
        public static MicrophoneRecorder mpRecorder { get { return _mpRecorder; } }
        public static string currentVideoName { get { return _currentVideoName; } }

        /// <summary>
        /// 开始录制视频
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool StartRecorder(RecorderInfo info)
        {
            // 如果正在录制 先结束上一个录制
            if (_isRecording)
            {
                // Ending the previous recording stops its recorders and restores the listener
                // before the state is reset below.
                EndRecorder();
            }
            // Second-precision name, so two starts within the same second give the same file name.
            _currentVideoName = "temp_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            var videoFilePath = GetCacheVideoFilePath(_currentVideoName);
			// 录制前清空缓存
		    DeleteCacheVideoFile();
            _isRecording = true;
            _isPause = false;
            _isMicrophone = info.microphone;
            // A fresh MicrophoneRecorder is created on the next enable, so no previous session's
            // recorder is reused.
            _mpRecorder = null;
            _recordTime = 0;
            // 录制时主相机的渲染Audio时需要先关闭AudioListener,否则会影响VideoRecorder开启新的Audio捕捉
            AudioListenerEnable(CameraManager.MainCamera, false);
            // 先记录开始时间 保证视频时间正确
            _recordStartTime = Time.realtimeSinceStartup;
            EnableMicrophoneRecorder(true);
            global::VideoRecorder.useLinearColorSpace = true;
            global::VideoRecorder.StartRecord(videoFilePath, info.cameras, info.resolution, info.fps, (long)info.bitRate);
            // 检查相机比例
            CheckRecordCameraAspect(info.cameras);
            LogHelper.Log($"开始录制视频，视频保存路径为：{videoFilePath}");
            return true;
        }

        /// <summary>
        /// 检查截图相机比例
        /// </summary>
        /// <param name="cameras"></param>
        private static void CheckRecordCameraAspect(System.Collections.Generic.List<Camera> cameras)
        {
            // A null list is skipped; each camera's child Camera found under "VideoCamera" gets
            // the parent's aspect.
            cameras?.ForEach(camera =>
            {
                var videoCamera = camera.transform.FindComponent<Camera>("VideoCamera");
                if(videoCamera != null)
                {
                    videoCamera.aspect = camera.aspect;
                }
            });
        }

        public static void EndRecorder()
        {
            if (_isRecording)
            {
                // The running segment is added only when unpaused; for example, 30 s before a
                // pause plus 10 s after resuming gives 40.
                if (!IsPause())
                {
                    // 暂停的话肯定之前已经计算好时间了 
                    _recordTime += Time.realtimeSinceStartup - _recordStartTime;
                } 
                // The listener is enabled again and the microphone stopped before VideoRecorder
                // stops.
                _isRecording = false;
                _isPause = false;
                AudioListenerEnable(CameraManager.MainCamera, true);
                EnableMicrophoneRecorder(false);
                global::VideoRecorder.StopRecord();
                LogHelper.Log("结束录制视频");
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public static void Pause()
        {
            if (IsRecording() && !IsPause())
            {
                _isPause = true;
                // The segment is closed before the microphone stops, so the next start offset
                // includes it.
                _recordTime += Time.realtimeSinceStartup - _recordStartTime;
                global::VideoRecorder.Pause();
                EnableMicrophoneRecorder(false);
                LogHelper.Log("暂停录制视频");
            }
        }

        /// <summary>
        /// 继续录制
        /// </summary>
        public static void UnPause()
        {
            if (IsRecording() && IsPause())
            {
                _isPause = false;
                // Restarting the segment clock makes the microphone offset in
                // EnableMicrophoneRecorder equal _recordTime, which is the total already recorded.
                _recordStartTime = Time.realtimeSinceStartup;
                global::VideoRecorder.Continue();
                EnableMicrophoneRecorder(true);
                LogHelper.Log("继续录制视频");
            }
        }

        /// <summary>
        /// 获取是否录制中
        /// </summary>
        public static bool IsRecording()
        {
            return _isRecording;
        }

        public static bool IsPause()
        {
            return _isPause;
        }

        public static void EnableMicrophoneRecorder(bool enable)
        {
            // Does nothing unless the current recording was started with the microphone option.
            if (_isMicrophone)
            {
                if (enable)
                {
                    if (_mpRecorder == null)
                    {
                        _mpRecorder = new MicrophoneRecorder();
                    }
                    // The offset is the recording time when the call is made: zero at start, and
                    // the accumulated time after a resume.
                    _mpRecorder.StartRecord(_recordTime + Time.realtimeSinceStartup - _recordStartTime);
                }
                else
                {
                    if (_mpRecorder != null)
                    {
                        _mpRecorder.EndRecord();
                    }
                }
            }
        }

		public static bool DeleteCacheVideoFile()
		{
            // Each file is attempted even if an earlier delete failed; one failure makes the
            // result false.
            bool flag = true;
            string[] cacheVideoFiles = GetCacheVideoFiles();
            for (int i = 0; i < cacheVideoFiles.Length; i++)
            {
                try
                {
                    if (System.IO.File.Exists(cacheVideoFiles[i])) System.IO.File.Delete(cacheVideoFiles[i]);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                    flag = false;
                }
            }
            return flag;
		}

        public static void SetCurrentVideoNameEmpty()
        {
            _currentVideoName = string.Empty;
        }

        /// <summary>
        /// 获取当前录制时间
        /// </summary>
        /// <returns></returns>
        public static float GetCurrentTime()
        {
            if (IsRecording())
            {
                if (IsPause())
                {
                    return _recordTime;
                }
                // Closed segments plus the live one; while paused or after the end, only closed
                // segments are counted.
                return _recordTime + Time.realtimeSinceStartup - _recordStartTime;
            }
            return _recordTime;
        }

        /// <summary>
        /// 获取当前录制时间格式化时间  00:00:00
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentFormatTime()
        {
            float time = GetCurrentTime();
            return FormatTime(time);
        }

        public static string FormatTime(float time)
        {
            // Negative input is clamped to zero, and hours are not padded; for example, 3725.7 s
            // gives hour 1, then 125.7 gives minute 2, then 5.7 gives second 5, shown as
            // "1:02:05".
            if (time < 0) time = 0;
            int hour = Mathf.FloorToInt(time / 3600);
            time -= hour * 3600;
            int minute = Mathf.FloorToInt(time / 60);
            time -= minute * 60;
            int second = Mathf.FloorToInt(time);

            return string.Format("{0}:{1:D2}:{2:D2}", hour, minute, second);
        }

		public static string GetCacheVideoFilePath()
		{
			return GetCacheVideoFilePath(_currentVideoName);
		}
		
		private static string GetCacheVideoFilePath(string videoName)
		{
            string videoSaveFolder = GetCahceVideoFolder();
            return System.IO.Path.Combine(videoSaveFolder, $"{videoName}.mp4");
        }

        public static string GetCahceVideoFolder()
        {
            // The folder is created if it is missing, so every path and file lookup can assume it
            // exists.
            string videoSaveFolder = System.IO.Path.Combine(SelvaNor.Instance.TempDirectory, "VideoRecorder");
            if (!System.IO.Directory.Exists(videoSaveFolder))
            {
                System.IO.Directory.CreateDirectory(videoSaveFolder);
            }
            return videoSaveFolder;
        }

        private static string[] GetCacheVideoFiles()
        {
            return System.IO.Directory.GetFiles(GetCahceVideoFolder(), "*.mp4", System.IO.SearchOption.TopDirectoryOnly);
        }

        private static void AudioListenerEnable(Camera camera, bool enable)
        {
            if(camera != null)
            {
                // A null camera or a camera without an AudioListener is left unchanged.
                var audioListener = camera.GetComponent<AudioListener>();
                if(audioListener !=null)
                {
                    audioListener.enabled = enable;
                }
            }
        }
    }
}
