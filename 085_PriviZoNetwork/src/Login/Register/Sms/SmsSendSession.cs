/*
 * Sends an SMS code request, first obtaining a session when one is needed. SendSms posts the
 * request directly if it already carries a session_id or no session is wanted; otherwise it asks
 * for a session whose type follows opType. When the session returns with is_normal false, the
 * session goes to onIdentifyCodeNeedSend so an image code can be checked first. A normal session
 * is copied into the request, which is then sent. A SESSION_ID_INVALID reply switches _needSession
 * on and fetches a new session, while other errors go to onSmsSendFailed.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;
using PriviZo.Network.Login.Register.Constant;

namespace PriviZo.Network.Login.Register.Sms
{
    public class SmsSendSession : SessionRequest
    {
        /// <summary>
        /// 发送成功
        /// </summary>
        public event Action onSmsSendSuccess;
        /// <summary>
        /// 发送失败
        /// </summary>
        public event Action<ErrorData> onSmsSendFailed;
        /// <summary>
        /// 需要发送SessionID
        /// </summary>
        public event Action<SessionIDData> onIdentifyCodeNeedSend;

        /// <summary>
        /// Set to true after a SESSION_ID_INVALID reply, so later SendSms calls with an empty
        /// session_id fetch a session.
        /// </summary>
        private bool _needSession = false;
        private Data.SmsesRequestData _requestData;
        private string _vOrgId;

        /// <summary>
        /// 发送短信
        /// </summary>
        public SmsSendSession(Data.SmsesRequestData sendData, bool needSession = false, string vOrgId = "")
        {
            _needSession = needSession;
            _requestData = sendData ?? throw new ArgumentNullException(nameof(sendData));
            _vOrgId = vOrgId;
        }

        public void SendSms()
        {
            // Both conditions must hold. With a session_id already set, or with needSession false,
            // the caller's data is posted unchanged, without GetRequestData.
            if (string.IsNullOrEmpty(_requestData.session_id) && _needSession)
            {
                SessionType sessionType = GetSessionType();
                GetSession(sessionType, LoginModule.Device_id);
            }
            else
            {
                SendMsg(_requestData);
            }
        }

        private SessionType GetSessionType()
        {
            // Only Register and ResetPassword are mapped. Every other opType keeps the Register
            // default; for example, SmsLogin also asks for a Register session.
            SessionType sessionType = SessionType.Register;
            switch (_requestData.opType)
            {
                case Register.Data.SmsSype.Register:
                    sessionType = SessionType.Register;
                    break;
                case Register.Data.SmsSype.ResetPassword:
                    sessionType = SessionType.PhoneFindPwd;
                    break;
                case Register.Data.SmsSype.UpdateMobile:
                    break;
                case Register.Data.SmsSype.SmsLogin:
                    break;
                case Register.Data.SmsSype.UpdateMobileValid:
                    break;
                case Register.Data.SmsSype.ResetQuestion:
                    break;
                case Register.Data.SmsSype.MobileUnbind:
                    break;
                case Register.Data.SmsSype.Logout:
                    break;
            }
            return sessionType;
        }

        protected override void GetSessionSuccessCallback(SessionIDData data)
        {
            base.GetSessionSuccessCallback(data);
            // 如果返回应结果的时候，负责返回没有Normal标记，则需要回调onIdentifyCodeNeedSend
            // 让image验证后，再重新发送短信
            if (!data.is_normal)
            {
                onIdentifyCodeNeedSend?.Invoke(data);
            }
            else
            {
                Data.SmsesRequestData requestData = GetRequestData(_requestData, data);
                SendMsg(requestData);
            }
        }

        protected override void GetSessionFailureCallback(ErrorData errorData)
        {
            base.GetSessionFailureCallback(errorData);
            onSmsSendFailed?.Invoke(errorData);
        }

        private void SendMsg(Data.SmsesRequestData requestData)
        {
            // A non-empty _vOrgId selects the V host with a fixed /v0.1 prefix and skips LoginTool
            // headers. Otherwise the UC host and version prefix are used and the headers are
            // added.
            bool isVSignedRequire = !string.IsNullOrEmpty(_vOrgId);
            string host, path;
            if (isVSignedRequire)
            {
                host = UrlManager.GetVHost(VLoginModule.Instance.VUCEnvironment);
                path = "/v0.1" + string.Format(UrlManager.GetUrl(UrlManager.UriType.VSmses), _vOrgId);
            }
            else
            {
                host = LoginModule.Instance.GetUCHost();
                path = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.Smses);
            }
            NetworkRequest netwoRequest = new NetworkRequest(host, path, OnSendSmgSuccess, HTTPMethods.Post);
            if (!isVSignedRequire)
            {
                LoginTool.AddHeaders(netwoRequest);
            }
            netwoRequest.scheme = "https://";
            if (requestData != null)
            {
                netwoRequest.data = JsonConvert.ToJson(requestData);
            }
            netwoRequest.onRequestFinishedError += OnSendSmgFailed;
            netwoRequest.Connect(this);
        }

        private void OnSendSmgSuccess(HTTPRequest request, params object[] args)
        {
            // The response body is not read; reaching this handler is enough to report success.
            onSmsSendSuccess?.Invoke();
        }

        private void OnSendSmgFailed(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            ErrorData errorData = JsonConvert.ToObject<ErrorData>(responseData);

            // Once the new session arrives, the success callback checks is_normal again before
            // resending, so this retry can end in onIdentifyCodeNeedSend instead of a send.
            if (errorData.code == RegisterErrConstant.SESSION_ID_INVALID)
            {
                _needSession = true;
                SessionType sessionType = GetSessionType();
                GetSession(sessionType, LoginModule.Device_id);
            }
            else
            {
                onSmsSendFailed?.Invoke(errorData);
            }
        }

        private Data.SmsesRequestData GetRequestData(Data.SmsesRequestData sourceData, SessionIDData sessionIDData)
        {
            // mobile is copied as plain text here, unlike in the registration sessions. Only
            // session_id is replaced, taken from the new session.
            Data.SmsesRequestData data = new Data.SmsesRequestData();
            data.mobile = sourceData.mobile;
            data.opType = sourceData.opType;
            data.country_code = sourceData.country_code;
            data.session_id = sessionIDData.session_id;
            data.identify_code = sourceData.identify_code;
            data.tid = sourceData.tid;
            data.org_name = sourceData.org_name;
            return data;
        }
    }
}
