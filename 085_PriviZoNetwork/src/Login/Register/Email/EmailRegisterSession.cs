/*
 * Registers an account by email in two steps. Register asks for a Register-type session keyed by
 * the device id. When the session arrives, the overridden success callback builds a new request
 * whose email and password are encrypted with that session's key, and posts it as JSON. A session
 * failure passes the base class's ErrorData to onRegisterFailed. An HTTP failure passes ErrorData
 * parsed from the response body to the same event. Success raises onRegisterSuccess with the
 * parsed response.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;

namespace PriviZo.Network.Login.Register.Email
{
    public class EmailRegisterSession : SessionRequest
    {
        public event Action<ErrorData> onRegisterFailed;
        public event Action<Data.EmailRegisterResponseData> onRegisterSuccess;


        /// <summary>
        /// en_us
        /// zh_cn
        /// zh_tw
        /// </summary>
        private string _languageCode;
        /// <summary>
        /// Formatted into the register path together with _languageCode, so neither value travels
        /// in the JSON body.
        /// </summary>
        private bool _autoLogin;
        private Data.EmailRegisterRequestData _requestData;

        public EmailRegisterSession(Data.EmailRegisterRequestData requestData, string languageCode = "zh_cn",
            bool autoLogin = false)
        {
            // A null request is rejected here because GetRequestData later reads its fields
            // without a check.
            _requestData = requestData ?? throw new ArgumentNullException(nameof(requestData));
            _languageCode = languageCode;
            _autoLogin = autoLogin;
        }

        public void Register()
        {
            GetSession(SessionType.Register, LoginModule.Device_id);
        }

        protected override void GetSessionSuccessCallback(SessionIDData sessionIDData)
        {
            base.GetSessionSuccessCallback(sessionIDData);
            // Builds a new object instead of changing _requestData, so the caller's plain email
            // and password stay as given and a later Register call encrypts them again with the
            // new session key.
            Data.EmailRegisterRequestData requestData = GetRequestData(_requestData, sessionIDData);
            EmailRegister(requestData);
        }

        protected override void GetSessionFailureCallback(ErrorData errorData)
        {
            base.GetSessionFailureCallback(errorData);
            onRegisterFailed?.Invoke(errorData);
        }

        private void EmailRegister(Data.EmailRegisterRequestData requestData)
        {
            string host = LoginModule.Instance.GetUCHost();
            string path = LoginModule.Instance.GetUCVersion();
            int versionType = LoginModule.Instance.GetUCHostVersionType();
            // The UC host version type picks the endpoint template, and both templates get
            // _autoLogin as {0} and _languageCode as {1}. Any value other than 0 or 1 leaves the
            // path as the bare version prefix.
            if (versionType == 0)
            {
                path += string.Format(UrlManager.GetUrl(UrlManager.UriType.EmailRegister0_93), _autoLogin, _languageCode);
            }
            else if (versionType == 1)
            {
                path += string.Format(UrlManager.GetUrl(UrlManager.UriType.EmailRegister1_0), _autoLogin, _languageCode);
            }
            NetworkRequest netwoRequest = new NetworkRequest(host, path, OnEmailRegisterSuccess, HTTPMethods.Post);
            LoginTool.AddHeaders(netwoRequest);
            netwoRequest.scheme = "https://";

            if (requestData != null)
            {
                netwoRequest.data = JsonConvert.ToJson(requestData);
            }

            netwoRequest.onRequestFinishedError += OnEmailRegisterFailed;
            netwoRequest.Connect(this);
        }

        private void OnEmailRegisterSuccess(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            Data.EmailRegisterResponseData data = JsonConvert.ToObject<Data.EmailRegisterResponseData>(responseData);
            onRegisterSuccess?.Invoke(data);
        }

        private void OnEmailRegisterFailed(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            ErrorData data = JsonConvert.ToObject<ErrorData>(responseData);
            onRegisterFailed?.Invoke(data);
        }

        private Data.EmailRegisterRequestData GetRequestData(Data.EmailRegisterRequestData sourceData, SessionIDData sessionIDData)
        {
            // Only the listed fields are copied. session_id comes from the new session, and email
            // and password are encrypted with its session_key.
            Data.EmailRegisterRequestData data = new Data.EmailRegisterRequestData();
            data.nick_name = sourceData.nick_name;
            data.session_id = sessionIDData.session_id;

            data.email = MathMethods.EncryptDES(sourceData.email, sessionIDData.session_key);
            string md5Password = sourceData.password;
            // The password goes through LoginTool.EncryptPassword first and then through DES keyed
            // by the session key, so the server receives the doubly transformed value.
            md5Password = LoginTool.EncryptPassword(md5Password);
            md5Password = MathMethods.EncryptDES(md5Password, sessionIDData.session_key);
            data.password = md5Password;
            data.org_name = sourceData.org_name;

            data.default_register_org_name = sourceData.default_register_org_name;
            data.app_name = sourceData.app_name;
            data.app_id = sourceData.app_id;
            data.node_id = sourceData.node_id;

            return data;
        }
    }
}
