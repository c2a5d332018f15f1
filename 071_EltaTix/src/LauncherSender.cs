/*
 * Serializes a launcher message to JSON with JsonUtility and sends it through UniSender to the
 * given window handle. A null message is ignored.
 */
using System;
using PriviZo.UniSender;
using UnityEngine;

namespace EltaTix
{
    public class LauncherSender : ILauncherSender
    {
        private UniSender _uniSender;

        public LauncherSender()
        {
            _uniSender = new UniSender();
        }

        public void Send(int hwnd, LauncherSendMessage message)
        {
            if (_uniSender != null && message != null)
            {
                string str = JsonUtility.ToJson(message);
                _uniSender.SendDataToHandle(new IntPtr(hwnd), str);
            }
        }
    }
}
