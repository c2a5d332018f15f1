/*
 * Opens a web address with the system's default handler after first checking that the address can
 * be fetched. HyperlinkInvoke normalizes the address and runs CheckURL as a coroutine through
 * ND3DPPTCommon.Task. The browser process is started, and OnHyperlinkSuccess or OnHyperlinkFail
 * raised, only inside that coroutine's callback, not directly in HyperlinkInvoke.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace PriviZo.Hyperlink
{
    public class HyperlinkOpenURLController : IHyperlinkController
    {
        private IHyperlinkOpenURLData _hyperlinkOpenURLData;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetFocus(IntPtr hWnd);

        public IHyperlinkData HyperlinkData { get; set; }

        public Action OnHyperlinkStart { get; set; }

        public Action OnHyperlinkFail { get; set; }

        public Action OnHyperlinkSuccess { get; set; }

        public HyperlinkOpenURLController(IHyperlinkData hyperlinkData)
        {
            HyperlinkData = hyperlinkData;
            _hyperlinkOpenURLData = hyperlinkData as IHyperlinkOpenURLData;
        }

        public void HyperlinkInvoke()
        {
            if (OnHyperlinkStart != null)
            {
                OnHyperlinkStart();
            }
            if (IsValidity())
            {
                // The address is completed twice, once for the check and once for Process.Start,
                // so both use the same normalized string.
                ND3DPPTCommon.Task.CreateTask(CheckURL(CompleteURL(_hyperlinkOpenURLData.Url), (isSuccess)=> {
                    if (isSuccess)
                    {
                        // Passing a URL to Process.Start hands it to the system's default handler.
                        var process = System.Diagnostics.Process.Start(CompleteURL(_hyperlinkOpenURLData.Url));
                        if (process != null)
                        {
                            SetFocus(process.MainWindowHandle);
                        }
                        if (OnHyperlinkSuccess != null)
                        {
                            OnHyperlinkSuccess();
                        }
                    }
                    else
                    {
                        if (OnHyperlinkFail != null)
                        {
                            OnHyperlinkFail();
                        }
                    }
                }), true);
            }
            else
            {
                if (OnHyperlinkFail != null)
                {
                    OnHyperlinkFail();
                }
            }
        }

        public bool IsValidity()
        {
            return _hyperlinkOpenURLData != null && !string.IsNullOrEmpty(_hyperlinkOpenURLData.Url);
        }

        private string CompleteURL(string strURL)
        {
            var url = strURL;
            if (!url.Contains("http://") && !url.Contains("https://"))
            {
                url = "http://" + url;
            }
            else if (url.Substring(0, 5) == "https")
            {
                url = strURL;
            }
            return url;
        }

        /// <summary>
        /// Makes a full WWW request to the address. Any error text counts as unreachable and is
        /// logged.
        /// </summary>
        private IEnumerator CheckURL(string strURL, Action<bool> callback)
        {
            var canConnectURL = false;
            var www = new WWW(strURL);
            // Yielding the WWW object suspends the coroutine until the request finishes. The
            // callback runs only if the request then reports done.
            yield return www;
            if (www.isDone)
            {
                if (www.error == null)
                {
                    canConnectURL = true;
                }
                else
                {
                    canConnectURL = false;
                    Debug.LogError(www.error);
                }
                callback(canConnectURL);
            }
        }
    }
}
