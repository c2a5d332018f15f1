/*
 * Fetches an image identify code for an existing session with a GET on the session identify-code
 * path. It hands the image and the session used to onIdentifyCodeGetSuccess. If the server reports
 * SESSION_EXPIRED, it requests a new Register session, stores it when it arrives, and repeats the
 * fetch with the new session id. Other errors go to onIdentifyCodeGetFailed.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;
using PriviZo.Network.Login.Register.Constant;

namespace PriviZo.Network.Login.Register.Sms
{
    public class IdentifyCodeSession : SessionRequest
    {
        /// <summary>
        /// 图形验证码
        /// </summary>
        public event Action<UnityEngine.Texture2D, SessionIDData> onIdentifyCodeGetSuccess;
        public event Action<ErrorData> onIdentifyCodeGetFailed;
        private SessionIDData _sessionIDData;

        public IdentifyCodeSession(SessionIDData sessionIDData)
        {
            _sessionIDData = sessionIDData ??
                throw new ArgumentNullException(nameof(sessionIDData));
        }

        public void GetIdentifyCode()
        {
            GetIdentifyCode(_sessionIDData);
        }

        private void GetIdentifyCode(SessionIDData sessionIDData)
        {
            string host = LoginModule.Instance.GetUCHost();
            // session_id is the only value formatted into the path; no body is sent.
            string path = LoginModule.Instance.GetUCVersion() + string.Format(UrlManager.GetUrl(UrlManager.UriType.SessionIdentifyCode), sessionIDData.session_id);
            NetworkRequest netwoRequest = new NetworkRequest(host, path, OnGetIdentifyCodeSuccess, HTTPMethods.Get)
            {
                scheme = "https://"
            };
            netwoRequest.onRequestFinishedError += OnGetIdentifyCodeFailed;
            LoginTool.AddHeaders(netwoRequest);
            netwoRequest.Connect();
        }

        private void OnGetIdentifyCodeSuccess(HTTPRequest request, params object[] args)
        {
            UnityEngine.Texture2D tex = request.Response.DataAsTexture2D;
            // The session is passed along so the caller can pair the image with its session id.
            // After a renewal this is the new session, not the one given to the constructor.
            onIdentifyCodeGetSuccess?.Invoke(tex, _sessionIDData);
        }

        private void OnGetIdentifyCodeFailed(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            ErrorData errorData = JsonConvert.ToObject<ErrorData>(responseData);
            // Only SESSION_EXPIRED triggers renewal, and the replacement is always requested as a
            // Register session whatever the original session was for.
            if (errorData.code == RegisterErrConstant.SESSION_EXPIRED)
            {
                GetSession(SessionType.Register, LoginModule.Device_id);
            }
            else
            {
                onIdentifyCodeGetFailed?.Invoke(errorData);
            }
        }

        protected override void GetSessionSuccessCallback(SessionIDData data)
        {
            base.GetSessionSuccessCallback(data);
            _sessionIDData = data;
            GetIdentifyCode();
        }

        protected override void GetSessionFailureCallback(ErrorData errorData)
        {
            base.GetSessionFailureCallback(errorData);
            onIdentifyCodeGetFailed?.Invoke(errorData);
        }
    }
}
