/*
 * Requests a password-reset email code in two steps: a session of type EmailFindPwd is fetched for
 * the device id, and once it arrives a copy of the caller's data is built with identifiers
 * encrypted under the session key. That copy is sent as a JSON PUT over https, and the outcome is
 * reported through the onSuccess or onFailed events. Session failures and request failures both go
 * to onFailed.
 */
using UnityEngine;
using UnityEngine.Events;
using BestHTTP;
using PriviZo.Network.Json;

using System;
using PriviZo.Network.Login.Data;
using PriviZo.Network.Login.Register;

namespace PriviZo.Network.Login
{
    public class EmailResetPwdSession : SessionRequest
    {

        private EmailSendReqPwdCodeDto _requestData;
        private string _languageCode;

        public event Action onSuccess;
        public event Action<ErrorData> onFailed;

        /// <summary>
        /// The language code fills the placeholder in the reset-code URL template when the request
        /// is sent.
        /// </summary>
        public EmailResetPwdSession(EmailSendReqPwdCodeDto reqData, string languageCode= "zh-cn") {
            _requestData = reqData;
            _languageCode = languageCode;
        }

        public void Start()
        {
            // Only the session is requested here, and the reset request follows from
            // GetSessionSuccessCallback, so handlers must be attached before Start is called.
            GetSession(SessionType.EmailFindPwd, LoginModule.Device_id, null);
        }

        protected override void GetSessionSuccessCallback(SessionIDData sessionIDData)
        {
            // The base handler runs first, then the request body is built with this session's id
            // and key.
            base.GetSessionSuccessCallback(sessionIDData);
            var requestData = GetRequestData(_requestData, sessionIDData);
            StartRequest(requestData);
        }

        protected override void GetSessionFailureCallback(ErrorData errorData)
        {
            base.GetSessionFailureCallback(errorData);
            onFailed?.Invoke(errorData);
        }

        private void StartRequest(EmailSendReqPwdCodeDto requestData)
        {
            string host = LoginModule.Instance.GetUCHost();
            string url = LoginModule.Instance.GetUCVersion();

            // The endpoint path is the version string with the formatted template appended.
            url += string.Format(UrlManager.GetUrl(UrlManager.UriType.EmailSendResetPwdCode), _languageCode);
            NetworkRequest request = new NetworkRequest(host, url, OnRequestSuccess, HTTPMethods.Put);
            LoginTool.AddHeaders(request);

            request.scheme = "https://";
            // With null request data, no body is set.
            if (requestData != null)
            {
				request.data = JsonConvert.ToJson (requestData);
            }
            request.onRequestFinishedError += OnRequestFailed;
            request.Connect(this);
        }

        private void OnRequestSuccess(HTTPRequest request, params object[] args)
        {
            onSuccess?.Invoke();
        }

        private void OnRequestFailed(HTTPRequest request, params object[] args)
        {
            // The error body is parsed as ErrorData and passed on unchanged.
            string jsonData = request.Response.DataAsText;
            var responseData = JsonConvert.ToObject<ErrorData>(jsonData);
            onFailed?.Invoke(responseData);
        }

        /// <summary>
        /// Builds a new object so the caller's data is left untouched. Null or empty identifiers
        /// stay null, non-empty ones go through EncryptDES with the session key, and the remaining
        /// fields are copied as they are.
        /// </summary>
        private EmailSendReqPwdCodeDto GetRequestData(EmailSendReqPwdCodeDto sourceData, SessionIDData sessionIDData)
        {
            EmailSendReqPwdCodeDto newData = new EmailSendReqPwdCodeDto();

            if (!string.IsNullOrEmpty(sourceData.email))
                newData.email = MathMethods.EncryptDES(sourceData.email, sessionIDData.session_key);

            if (!string.IsNullOrEmpty(sourceData.user_id))
                newData.user_id = MathMethods.EncryptDES(sourceData.user_id, sessionIDData.session_key);

            if (!string.IsNullOrEmpty(sourceData.auth_id))
                newData.auth_id = MathMethods.EncryptDES(sourceData.auth_id, sessionIDData.session_key);

            newData.session_id = sessionIDData.session_id;
            newData.org_name = sourceData.org_name;
            newData.cipher_strength = sourceData.cipher_strength;
            newData.reset_uri = sourceData.reset_uri;

            // A new instance already has this field null, so the request never carries an email
            // code.
            newData.email_code = null;

            return newData;
        }
    }


    public class EmailSendReqPwdCodeDto
    {
        public string email ;
        public string user_id;
        public string session_id;
        public string org_name;
        public int cipher_strength;
        public string reset_uri;
        public string email_code;

        public string auth_id;
    }
}
