/*
 * Opens a local file or folder through the operating system shell and brings the started process's
 * window forward. HyperlinkInvoke raises OnHyperlinkStart, checks that the data carries a
 * non-empty path, confirms the path exists on disk, and then starts it with Process.Start. Every
 * failing step raises OnHyperlinkFail instead of OnHyperlinkSuccess. The window calls go through
 * user32.dll, so this path depends on Windows.
 */
using System;

using System.IO;
using UnityEngine;
using System.Runtime.InteropServices;

namespace PriviZo.Hyperlink
{
    public class HyperlinkOpenFileController : IHyperlinkController
    {
        private IHyperlinkOpenFileData _hyperlinkOpenFileData;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Win32 call used to raise the started process's main window above other windows.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public IHyperlinkData HyperlinkData { get; set; }

        public Action OnHyperlinkStart { get; set; }

        public Action OnHyperlinkFail { get; set; }

        public Action OnHyperlinkSuccess { get; set; }

        public HyperlinkOpenFileController(IHyperlinkData hyperlinkData)
        {
            HyperlinkData = hyperlinkData;
            // Null when the data does not implement IHyperlinkOpenFileData. In that case
            // IsValidity returns false before the field is dereferenced.
            _hyperlinkOpenFileData = hyperlinkData as IHyperlinkOpenFileData;
        }

        public void HyperlinkInvoke()
        {
            if (OnHyperlinkStart != null)
            {
                OnHyperlinkStart();
            }
            if (IsValidity())
            {
                if (CheckFilePath(_hyperlinkOpenFileData.FilePath)) {
                    System.Diagnostics.Process process;
                    try
                    {
                        // Process.Start reports failures to open the target as Win32Exception.
                        // Other exception types are not caught here and propagate to the caller.
                        process = System.Diagnostics.Process.Start(_hyperlinkOpenFileData.FilePath);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        if (OnHyperlinkFail != null)
                        {
                            OnHyperlinkFail();
                        }
                        return;
                    }
                    // Process.Start can return null when no new process is started, for example
                    // when the file is handed to a program that is already running. Success is
                    // still reported in that case.
                    if (process != null)
                    {
                        SetForegroundWindow(process.MainWindowHandle);
                        ShowWindow(process.MainWindowHandle, 9);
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
            return _hyperlinkOpenFileData != null && !string.IsNullOrEmpty(_hyperlinkOpenFileData.FilePath);
        }

        /// <summary>
        /// Accepts either an existing file or an existing directory, so a folder path is opened as
        /// well.
        /// </summary>
        private bool CheckFilePath(string filepath)
        {
           
            if (File.Exists(filepath) || Directory.Exists(filepath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
