/*
 * Registers an account by mobile number. Register requests a Register-type session keyed by the
 * device id, and the session success callback builds a request with mobile and password encrypted
 * by the session key, then posts it. A non-empty vOrgId sends the request to the V host under a
 * fixed /v0.1 prefix without LoginTool headers. Otherwise the UC host, version prefix and version
 * type choose the endpoint, and the headers are added. Session and HTTP failures both reach
 * onRegisterFailed, and success raises onRegisterSuccess with the parsed response.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;

namespace PriviZo.Network.Login.Register.Sms
{
    public class MobileRegisterSession : SessionRequest
    {
        public event Action<Data.SmsRegisterResponseData> onRegisterSuccess;
        public event Action<ErrorData> onRegisterFailed;

        private Data.SmsRegisterRequestData _requestData;
        private bool _autoLogin;
        /// <summary>
        /// Null or empty selects the UC route; any other value is formatted into the V route as
        /// {0}.
        /// </summary>
        private string _vOrgId;

        public MobileRegisterSession(Data.SmsRegisterRequestData requestData, string vOrgId, bool autoLogin = false)
        {
            _requestData = requestData ??
                throw new ArgumentNullException(nameof(requestData));
            _vOrgId = vOrgId;
            _autoLogin = autoLogin;
        }

        public void Register()
        {
            GetSession(SessionType.Register, LoginModule.Device_id);
        }

        protected override void GetSessionSuccessCallback(SessionIDData sessionIDData)
        {
            base.GetSessionSuccessCallback(sessionIDData);
            // _requestData itself is left unchanged, so calling Register again re-encrypts the
            // original plain values with a fresh key.
            Data.SmsRegisterRequestData requestData = GetRequestData(_requestData, sessionIDData);
            MobileRegister(requestData);
        }

        protected override void GetSessionFailureCallback(ErrorData errorData)
        {
            base.GetSessionFailureCallback(errorData);
            onRegisterFailed?.Invoke(errorData);
        }

        private void MobileRegister(Data.SmsRegisterRequestData requestData)
        {
            string host, path;
            bool isVSignedRequire = !string.IsNullOrEmpty(_vOrgId);
            if (isVSignedRequire)
            {
                host = UrlManager.GetVHost(VLoginModule.Instance.VUCEnvironment);
                // Here _vOrgId is argument {0} and _autoLogin is {1}, and the version prefix is
                // fixed instead of coming from LoginModule.
                path = "/v0.1" + string.Format(UrlManager.GetUrl(UrlManager.UriType.VMobileRegister), _vOrgId, _autoLogin);
            }
            else
            {
                int versionType = LoginModule.Instance.GetUCHostVersionType();
                host = LoginModule.Instance.GetUCHost();
                path = LoginModule.Instance.GetUCVersion();
                // A version type other than 0 or 1 leaves path as the version prefix alone.
                if (versionType == 0)
                {
                    path += string.Format(UrlManager.GetUrl(UrlManager.UriType.SmsRegister0_93), _autoLogin);
                }
                else if (versionType == 1)
                {
                    path += string.Format(UrlManager.GetUrl(UrlManager.UriType.SmsRegister1_0), _autoLogin);
                }
            }
            NetworkRequest netWorkRequest = new NetworkRequest(host, path, OnMobileRegisterSuccess, HTTPMethods.Post);
            // LoginTool headers are added only on the UC route.
            if (!isVSignedRequire)
            {
                LoginTool.AddHeaders(netWorkRequest);
            }
            netWorkRequest.scheme = "https://";

            if (requestData != null)
            {
                netWorkRequest.data = JsonConvert.ToJson(requestData);
            }

            netWorkRequest.onRequestFinishedError += OnMobileRegisterFailed;
            netWorkRequest.Connect(this);
        }

        private void OnMobileRegisterSuccess(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            Data.SmsRegisterResponseData data = JsonConvert.ToObject<Data.SmsRegisterResponseData>(responseData);
            onRegisterSuccess?.Invoke(data);
        }

        private void OnMobileRegisterFailed(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            ErrorData data = JsonConvert.ToObject<ErrorData>(responseData);
            onRegisterFailed?.Invoke(data);
        }

        private Data.SmsRegisterRequestData GetRequestData(Data.SmsRegisterRequestData sourceData, SessionIDData sessionIDData)
        {
            Data.SmsRegisterRequestData data = new Data.SmsRegisterRequestData();
            // Only mobile and password are encrypted. mobile_code, nick_name, country_code and
            // org_name are copied unchanged, and session_id comes from the new session.
            data.mobile = MathMethods.EncryptDES(sourceData.mobile, sessionIDData.session_key);
            string md5Password = sourceData.password;
            md5Password = LoginTool.EncryptPassword(md5Password);
            md5Password = MathMethods.EncryptDES(md5Password, sessionIDData.session_key);
            data.password = md5Password;
            data.mobile_code = sourceData.mobile_code;
            data.nick_name = sourceData.nick_name;
            data.country_code = sourceData.country_code;
            data.org_name = sourceData.org_name;
            data.session_id = sessionIDData.session_id;
            return data;
        }
    }
}
