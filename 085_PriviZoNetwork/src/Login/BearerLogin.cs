/*
 * Logs in with a fixed login name and password against the UC host's bearer-token endpoint and
 * turns the JSON reply into a LoginData. Init hands the two constants to BearerTokenLogin, which
 * POSTs them over HTTPS and passes the caller's callback as the request argument.
 * OnLoginBearerCall later reads that callback back out of the args array at index 0 and gives it
 * the filled LoginData.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using BestHTTP;
using PriviZo.Network.Json;

namespace PriviZo.Network.Login
{
    internal class BearerLogin
    {
        private const string BearerTokenName = "YOUR_BEARER_LOGIN_NAME";
        private const string BearerTokenPassword = "YOUR_BEARER_PASSWORD";

        public void Init(UnityAction<LoginData> callback=null)
        {
            BearerTokenLogin(BearerTokenName, BearerTokenPassword, callback);
        }


        public void BearerTokenLogin(string loginName, string password,UnityAction<LoginData> callback=null)
        {
            NetworkRequest request = new NetworkRequest(LoginModule.Instance.GetUCHost(), UrlManager.GetUrl(UrlManager.UriType.BearToken), OnLoginBearerCall, HTTPMethods.Post);
            request.data = "{\"login_name\":\"" + loginName + "\",\"password\":\"" + password + "\"}";
            request.scheme = "https://";
            // The callback passed here travels as args[0] and is the one OnLoginBearerCall
            // retrieves with LoginTool.GetArg.
            request.Connect(callback);
        }

        private void OnLoginBearerCall(HTTPRequest request,params object[] args)
        {
            // With no response nothing happens, and the callback is never called.
            if (null != request.Response)
            {
                LoginData loginData = new LoginData("", "");
                string jsonData = request.Response.DataAsText;
                try
                {
                    LoginResponseData responseData = JsonConvert.ToObject<LoginResponseData>(jsonData);
                    // The version is always 0 and the environment is copied from LoginModule
                    // before ParseLoginInfo fills the remaining fields from the reply.
                    loginData.ucHostVersion = 0;
                    loginData.ucHostEnvironment = LoginModule.Instance.GetUCEnvironmentType();

                    LoginTool.ParseLoginInfo(responseData, loginData);

                    var callback= LoginTool.GetArg<UnityAction<LoginData>>(args, 0);
                    if (callback == null)
                    {
                        return;
                    }

                    callback(loginData);
                }
                catch (Exception)
                {

                    // Parse and callback exceptions are rethrown unchanged to the caller of this
                    // handler.
                    throw;
                }
            }
        }
    }
}
