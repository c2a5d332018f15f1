/*
 * Re-exposes the registration events of MobileRegister, EmailRegisterView and RegisterSmsSend as
 * static events, so callers can subscribe without referring to those types. Every add and remove
 * forwards straight to the underlying static event, so the handlers are stored there.
 */
using System;
using UnityEngine;

using PriviZo.Network.Login.Register.Data;
using PriviZo.Network;
using SelviBex;

namespace RallaTor
{
    /// <summary>
    /// 注册结果消息中心
    /// </summary>
    public class RegistResultMsgCenter
    {
        public static event Action<SmsRegisterResponseData> onMobileRegistSuccess
        {
            add { MobileRegister.onRegisterSuccess += value; }
            // Removal only works when the same delegate instance that was added is passed, as with
            // any C# event.
            remove { MobileRegister.onRegisterSuccess -= value; }
        }
        public static event Action<ErrorData> onMobileRegistFailed
        {
            add { MobileRegister.onRegisterFailed += value; }
            remove { MobileRegister.onRegisterFailed -= value; }
        }

        public static event Action<EmailRegisterResponseData> onEmailRegistSuccess
        {
            add { EmailRegisterView.onRegisterSuccess += value; }
            remove { EmailRegisterView.onRegisterSuccess -= value; }
        }
        public static event Action<ErrorData> onEmailRegistFailed
        {
            add { EmailRegisterView.onRegisterFailed += value; }
            remove { EmailRegisterView.onRegisterFailed -= value; }
        }

        public static event Action onSmsSendSuccess
        {
            add { RegisterSmsSend.onSendSmsSuccess += value; }
            remove { RegisterSmsSend.onSendSmsSuccess -= value; }
        }

        public static event Action<ErrorData> onSmsSendFailed
        {
            add { RegisterSmsSend.onSendSmsFailed += value; }
            remove { RegisterSmsSend.onSendSmsFailed -= value; }
        }



    }
}
