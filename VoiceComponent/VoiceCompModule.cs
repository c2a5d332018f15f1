using System;
using System.Diagnostics;

namespace VoiceComponent
{
    /// <summary>
    /// The voice component: starts the speech recognition tool (NatureLanProcess, a Windows program that the
    /// caller checks is shipped), switches listening on and off, and ends it. The tool reports what it heard
    /// by Windows window messages, a Windows service that is not rebuilt: off Windows no message arrives.
    /// </summary>
    public class VoiceCompModule
    {
        private static readonly VoiceCompModule instance = new VoiceCompModule();

        public static VoiceCompModule Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Where a recognised question goes (the AI assistant sets it).
        /// </summary>
        public Action<string> onRecieveQuestionAction;

        private Action<string> _messageListeners;
        private Process _process;
        private VoiceSetting _setting;

        public bool IsEnable { get; private set; }

        private VoiceCompModule()
        {
        }

        /// <summary>
        /// Starts the tool at exePath with its settings; the owner window is handed to it on its command line.
        /// </summary>
        public void Initialize(string exePath, VoiceSetting setting, Action<string> onMessage, bool hideWindow, IntPtr ownerWindow)
        {
            _setting = setting;
            if (onMessage != null)
            {
                _messageListeners += onMessage;
            }
            if (_process != null && !_process.HasExited)
            {
                return;
            }
            try
            {
                var info = new ProcessStartInfo(exePath, ownerWindow.ToInt64().ToString())
                {
                    UseShellExecute = false,
                    CreateNoWindow = hideWindow
                };
                _process = Process.Start(info);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        public void RegisterMessageListener(Action<string> listener)
        {
            _messageListeners += listener;
        }

        public void SetVoiceModuleEnable(bool enable)
        {
            IsEnable = enable;
        }

        public void Quit()
        {
            IsEnable = false;
            _messageListeners = null;
            if (_process != null)
            {
                try
                {
                    if (!_process.HasExited)
                    {
                        _process.Kill();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
                _process = null;
            }
        }
    }
}
