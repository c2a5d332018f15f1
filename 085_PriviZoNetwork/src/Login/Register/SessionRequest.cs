/*
 * Base class for flows that first need a server session. GetSession posts a SessionRequestData to
 * the UC session endpoint, parses the reply, and then calls the virtual success or failure hook.
 * Subclasses override GetSessionSuccessCallback to continue with their real request, so one
 * instance issues the session request and then its follow-up.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;
using UnityEngine;
using Delegate = System.Delegate;

namespace PriviZo.Network.Login.Register
{
    public class SessionRequest
    {
        /// <summary>
        /// 注册不需要SessionId，
        /// </summary>
        /// <param name="sessionType"></param>
        /// <param name="device_id"></param>
        /// <param name="org_name"></param>
        protected void GetSession(SessionType sessionType, string device_id, string org_name = null)
        {
            // The enum is sent as its integer value, so SessionType.SmsLogin becomes session_type
            // 11; org_name stays null unless a value is given.
            SessionRequestData data = new SessionRequestData
            {
                session_type = (int)sessionType,
                device_id = device_id,
                org_name = org_name,
            };

            GetSession(data);
        }

        private void GetSession(SessionRequestData data)
        {
            string host = LoginModule.Instance.GetUCHost() ;
            string path = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.Session);
            NetworkRequest networkRequest = new NetworkRequest(host, path, OnGetSessionSuccess, HTTPMethods.Post)
            {
                data = JsonConvert.ToJson(data),
                scheme = "https://"
            };
            networkRequest.onRequestFinishedError += OnGetSessionFailure;
            LoginTool.AddHeaders(networkRequest);
            networkRequest.Connect();
        }

        /// <summary>
        /// Whatever JSON arrives on success is parsed as SessionIDData and handed to the hook
        /// without further checks.
        /// </summary>
        private void OnGetSessionSuccess(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            Debug.Log("GetSessionSuccess");
            SessionIDData data = JsonConvert.ToObject<SessionIDData>(responseData);
            GetSessionSuccessCallback(data);
        }

        /// <summary>
        /// Logs the raw body first, then parses it as ErrorData for the failure hook.
        /// </summary>
        private void OnGetSessionFailure(HTTPRequest request, params object[] args)
        {
            string responseData = request.Response.DataAsText;
            Debug.LogError("GetSessionFailure:" + responseData);

            ErrorData errorData = JsonConvert.ToObject<ErrorData>(responseData);
            GetSessionFailureCallback(errorData);
        }

        /// <summary>
        /// Both hooks do nothing by default, so a subclass that doesn't override the failure hook
        /// never reports session errors.
        /// </summary>
        protected virtual void GetSessionSuccessCallback(SessionIDData sessionIDData) { }

        protected virtual void GetSessionFailureCallback(ErrorData errorData) { }
    }
}
