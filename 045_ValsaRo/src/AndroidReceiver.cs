/*
 * Receives host messages by method name. A non-empty browser result is passed to the stored
 * callback. A startup file path is opened only when it ends in .pptx, ignoring case.
 */
using System;
using UnityEngine;

namespace ValsaRo
{
    internal class AndroidReceiver : MonoBehaviour
    {
        void Start()
        {
            // Kept across scene loads so host messages still find this receiver.
            DontDestroyOnLoad(this);
        }

        #region 接收响应函数
        //回调传递path路径
        void ResponseBrowser(string msg)
        {
            LogHelper.Log("AndroidReceiver.ResponseBrowser: " + msg);
            if (!string.IsNullOrEmpty(msg))
            {
                if (null != AndroidEvent.OnBrowserAction)
                    AndroidEvent.OnBrowserAction(msg);
            }
        }

        void ResponseStartupOpenFile(string filePath)
        {
            LogHelper.Log("AndroidReceiver.ResponseStartupOpenFile: " + filePath);
            if (!string.IsNullOrEmpty(filePath))
            {
                if(filePath.ToLower().EndsWith(".pptx"))
                    FileUtility.OpenPPTFile(filePath);
            }
        }

        #endregion
    }
}
