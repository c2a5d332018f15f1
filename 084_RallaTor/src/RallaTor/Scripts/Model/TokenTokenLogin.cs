/*
 * Logs in with an existing token through the shared LoginModule singleton and reports the outcome
 * as a LoginSuccessEvent or a LoginFailedEvent. The constructor starts LoginModule initialisation
 * with the device id and subscribes to the module's token-login events once, since this class is
 * registered as a singleton. TokenLogin relies on those events for its result, while TokenClone
 * passes its own success and failure callbacks.
 */
using System;
using RallaTor.Scripts.Data;
using PriviZo.Network.Login;
using UnityEngine;
using UnityEngine.Events;

namespace RallaTor.Scripts.Model
{
    [Autofac.Register(Singleton = true)]
    public class TokenTokenLogin : ITokenLogin
    {
        public LoginSuccessEvent OnLoginSuccessEvent { get; set; } = new LoginSuccessEvent();
        public LoginFailedEvent OnLoginFailedEvent { get; set; } = new LoginFailedEvent();

        public TokenTokenLogin()
        {
            // Init runs inside the device-id callback, so it may happen after the constructor
            // returns.
            DeviceManager.GetDeviceId((deviceId) => { LoginModule.Instance.Init(null, deviceId); });

            LoginModule.Instance.onTokenValidLoginComplete += LoginSuccess;
            LoginModule.Instance.onTokenLoginValidFailed += LoginFailed;
        }

        public void TokenLogin(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new System.ArgumentNullException(token);
            }
            var result = LoginModule.Instance.GetTokenValidLogin(token, "GET");
            // A false return is reported at once as a format error message; a true return leaves
            // the outcome to the subscribed module events.
            if (!result)
            {
                OnLoginFailedEvent?.Invoke("Token格式非法，请确认");
            }
        }
		
		public void TokenClone(string token, string method)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new System.ArgumentNullException(token);
            }
            var result = LoginModule.Instance.GetTokenClone(token, method, (data) => { LoginSuccess(); }, LoginFailed);
            if (!result)
            {
                OnLoginFailedEvent?.Invoke("Token格式非法，请确认");
            }
        }

        public string GetUcHost()
        {
            return LoginModule.Instance.GetUCHost();
        }

        public void SetUCHost(LoginModule.UCHostVersion hostVer, LoginModule.UCHostEnvironment env)
        {
            var hostVersion = hostVer;
            var environment = env;
            LoginModule.Instance.SetUCHost(hostVersion, environment);
        }

        private void LoginSuccess()
        {
            // Builds the user info from LoginModule's stored login data and user name, marked as
            // neither visitor nor third-party.
            var data = LoginModule.Instance.GetLoginData();
            QUADARIO.UserInfo userInfo = new QUADARIO.UserInfo()
            {
                UserName = LoginModule.Instance.GetUserName(),
                LoginData = data,
                IsVisitor = false,
                IsThridParty = false
            };
            OnLoginSuccessEvent?.Invoke(userInfo);
        }
        
		private void LoginFailed(BestHTTP.HTTPRequest request, params object[] args)
        {
            // Without a response there is no server message to forward, so a fixed message is sent
            // instead.
            if (request.Response == null)
            {
                OnLoginFailedEvent?.Invoke("Token内容可能出现了错误，请确认");
            }
            else
            {
                OnLoginFailedEvent?.Invoke(request.Response.Message);
            }
        }
    }
}
