using System;

namespace VoiceComponent
{
    /// <summary>
    /// The speech tool's process as a window: the window handle it reports ("Hwnd" message), kept so that
    /// messages can be sent back to it.
    /// </summary>
    public class ExternalExeModule
    {
        private static readonly ExternalExeModule instance = new ExternalExeModule();

        public static ExternalExeModule Instance
        {
            get { return instance; }
        }

        public IntPtr SpeechToolHWND { get; private set; }

        private ExternalExeModule()
        {
        }

        public void SetSpeechToolHWND(IntPtr hwnd)
        {
            SpeechToolHWND = hwnd;
        }
    }
}
