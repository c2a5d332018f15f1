/*
 * Handles WM_COPYDATA messages from the launcher process. Handle copies the payload, decodes it as
 * UTF-8 JSON into LauncherMsg, and applies it. That means setting the Web edit flag, storing the
 * launcher window handle, updating and counting play mode, and raising OnReceiveLauncherEvent with
 * the file path. It then branches on event_type. A File message starts a coroutine task that
 * acknowledges the launcher and opens the file, and any other type resets the stored message. The
 * sender passed to the constructor is used only for that acknowledgement.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

using ND3DPPTCommon;
using GalroRo;
using PriviZo.Statistic;

using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// SerializeField makes JsonUtility write the protected event_type for every subclass sent
    /// through LauncherSender.
    /// </summary>
    public class LauncherSendMessage
    {
        [SerializeField]
        protected int event_type;
    }

    // 打开方式
    public class LauncherDataHandler
    {
        public class LauncherBackMsg : LauncherSendMessage
        {
            public bool success;

            public LauncherBackMsg()
            {
                event_type = (int)LauncherMsgType.Todo;
            }
        }

        public enum LauncherMsgType
        {
            UnKnow = 100,
            File = 101,  // 打开ppt文件
            Todo = 102,  // 回传消息
        }

        /// <summary>
        /// JsonUtility maps JSON keys to these field names exactly, so the launcher must use the
        /// same spelling.
        /// </summary>
        public struct LauncherMsg
        {
            public int event_type;
            public string filepath;
            public int hwnd;
            public bool autoplay;            // 自动播放
        }

        public delegate void OnReceiveLauncherDelegate(string msg);

        private ILauncherSender _sender;

        public LauncherMsg launcherMsg;
        public OnReceiveLauncherDelegate OnReceiveLauncherEvent;

        private bool _isOpenWithPlayMode = false;
        public bool IsOpenWithPlayMode
        {
            get { return _isOpenWithPlayMode; }
            set { _isOpenWithPlayMode = value; }
        }

        public LauncherDataHandler(ILauncherSender sender)
        {
            _sender = sender;
        }


        /// <summary>
        /// An empty payload (cbData of 0 or less) is ignored. Bad JSON or any other failure is
        /// logged and the message is dropped.
        /// </summary>
        public void Handle(COPYDATASTRUCT cdata)
        {
            try
            {
                int cbdataLen = cdata.cbData;
                if (cbdataLen > 0)
                {
                    // 注意和CPP通信时字符串编码要一致
                    byte[] bytes = new byte[cbdataLen];
                    // The bytes are copied out of the message buffer straight away, because
                    // WM_COPYDATA data is valid only while the message is being handled.
                    Marshal.Copy(cdata.lpData, bytes, 0, cbdataLen);
                    string str = System.Text.Encoding.UTF8.GetString(bytes);
                    LogHelper.Log(string.Format("LauncherDataHander Handle  msg:{0}", str));
                    if (!string.IsNullOrEmpty(str))
                    {
                        launcherMsg = JsonUtility.FromJson<LauncherMsg>(str);
                        if (RunEnvironment.Instance.PlayModeType == PlayModeType.Web)
                        {
                            if (launcherMsg.filepath == string.Empty)
                            {
                                EditControl.Instance.isEnterEdit = true;
                            }
                            else
                            {
                                EditControl.Instance.isEnterEdit = false;
                            }
                        }
                        // Stored for later use elsewhere, whatever the message type.
                        AppManager.Instance.SetLanucherHwnd((IntPtr)launcherMsg.hwnd);
                        _isOpenWithPlayMode = launcherMsg.autoplay;
                        if (_isOpenWithPlayMode)
                        {
                            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RightKey_PlayPPT]);
                        }

                        // Subscribers receive the path before HandleLauncherMsg decides whether to
                        // open it.
                        OnReceiveLauncherEvent?.Invoke(launcherMsg.filepath);

                        LogHelper.Log(string.Format("LaucherDataHander Parse isEnterEdit:{0}, bOpenWithPlayMode:{1} ", EditControl.Instance.isEnterEdit, _isOpenWithPlayMode));
                        HandleLauncherMsg(launcherMsg);

                    }

                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "## Uni Error ## Cls:LauncherReceiver Func:OnCopyDataListener");
            }
        }

        private void HandleLauncherMsg(LauncherMsg message)
        {
            // Any value other than 101, including unknown ones, falls to the reset branch.
            LauncherMsgType type = (LauncherMsgType)message.event_type;
            if (type == LauncherMsgType.File)
            {
                Task.CreateTask(HandleFileMsg(message), true);
            }
            else
            {
                SetLauncherDefaultData();
            }

        }

        /// <summary>
        /// Waits one frame, then replies success to the sending window before the open is
        /// attempted, so the reply does not reflect whether opening worked. launcherMsg is reset
        /// when the path is empty or Open returns true, and is kept when Open returns false.
        /// </summary>
        private IEnumerator HandleFileMsg(LauncherMsg message)
        {
            yield return null;
            if (_sender != null)
            {
                LauncherBackMsg msg = new LauncherBackMsg()
                {
                    success = true,
                };
                _sender.Send(message.hwnd, msg);
            }
            _isOpenWithPlayMode = message.autoplay;
            if (string.IsNullOrEmpty(message.filepath))
            {
                SetLauncherDefaultData();
            }
            else
            {
                if(OpenFile.Open(message.filepath, OnBeforeOpenFile))
                {
                    SetLauncherDefaultData();
                }
            }
            
        }

        public void SetLauncherDefaultData()
        {
            launcherMsg = new LauncherMsg();
        }

        /// <summary>
        /// In Web play mode only one file stays open, so the current one is closed before another
        /// loads.
        /// </summary>
        private void OnBeforeOpenFile()
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Web)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(FileManager.Instance.CurrentFile);
                }
            }
        }

        /// <summary>
        /// Case-insensitive match on .3dpx, .pptx or .ppt. "Deck.PPTX" passes, and "deck.pptx.bak"
        /// and empty or null paths fail.
        /// </summary>
        private bool IsValidExtension(string filePath)
        {
            bool bExist = false;
            if (!string.IsNullOrEmpty(filePath))
            {
                string extension = System.IO.Path.GetExtension(filePath);      // 文件扩展名
                bool sExisit = ".3dpx".Equals(extension, StringComparison.OrdinalIgnoreCase);
                bool extExisit = ".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase);
                bool ppExisit = ".ppt".Equals(extension, StringComparison.OrdinalIgnoreCase);
                bExist = sExisit || extExisit || ppExisit;
            }
            return bExist;
        }
    }
}
