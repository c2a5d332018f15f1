using System;

namespace PriviZo.UniSender
{
    /// <summary>
    /// Sends text to another program's window (the launcher's) as a Windows WM_COPYDATA message. Window
    /// messages are a Windows service that is not rebuilt: this stand-in sends nothing and answers "not sent".
    /// </summary>
    public class UniSender
    {
        public bool SendDataToHandle(IntPtr hwnd, string data)
        {
            LogHelper.Log(string.Format("UniSender: not sent to window {0}: {1}", hwnd, data));
            return false;
        }
    }
}
