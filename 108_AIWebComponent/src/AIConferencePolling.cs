/*
 * Polls a conference push-event service. Start asks the server for a register id, and once the
 * reply fills request_id it sends a GET for that id's events every second, passing each extracted
 * message to listeners added with RegisterEventListener. request_id links the two phases. Dispose
 * clears it and stops the timer, so a later Start waits for a fresh id. A not-found reply makes
 * the instance tear itself down and register again.
 */
using System;
using BestHTTP;
using UniRx;
using PriviZo.Network;
using UnityEngine;

namespace AIWebComponent
{
    public class AIConferencePolling : IDisposable
    {
        /// <summary>
        /// AIWebUtility.GetMessageFromEventData compares the event reply's "msg" value against
        /// this; a match makes the poller re-register.
        /// </summary>
        public static string ERR_NOTFOUND = "AI_PUSH_EVENT_REGISTER_NOT_FOUND";

        /// <summary>
        /// Stays empty until the register-id reply arrives; both the readiness check in Start and
        /// the polling URL depend on it.
        /// </summary>
        private string request_id;

        private IDisposable pollingTask;

        public event Action<string> onPollingLog;

        private event Action<string> onPollingEvent;

        public void Start()
        {
            RequestRegisterID();
            // Checks request_id every frame and calls StartPolling once, on the first frame it is
            // non-empty, because the register request completes asynchronously.
            Observable.EveryUpdate().First(_ => !string.IsNullOrEmpty(request_id)).Subscribe(_ => StartPolling());
        }

        public void RegisterEventListener(Action<string> listener)
        {
            onPollingEvent += listener;
        }

        public void RemoveEventListener(Action<string> listener)
        {
            onPollingEvent -= listener;
        }

        public void RegisterLogEvent(Action<string> logListener)
        {
            onPollingLog += logListener;
        }

        #region Private

        void RequestRegisterID()
        {
            var url = AIWebModule.Instance.Param.GetConferenceRegisterIDUrl();
            var host = AIWebModule.Instance.Param.GetConferenceHost();
            var taldanexID = AIWebModule.Instance.Param.GetConferenceSDPID();
            var RequestRegisterID = new NetworkRequest(host, url, (request, objs) =>
            {
                // If the reply has no "register_id" key, the whole response text is stored, which
                // still counts as non-empty and starts polling.
                request_id = AIWebUtility.GetRegisterIDFromData(request.Response.DataAsText);

            }, HTTPMethods.Get);

            var RegisterID_auth = AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Get, url, host);
            RequestRegisterID.Headers.Add("Authorization", RegisterID_auth);
            RequestRegisterID.Headers.Add("taldanex-app-id", taldanexID);
            RequestRegisterID.Headers.Add("Accept", "application/json");
            RequestRegisterID.Headers.Add("Content-Type", "application/json");
            RequestRegisterID.scheme = AIWebModule.Instance.Param.GetConferenceScheme();

            RequestRegisterID.Connect();
        }

        void StartPolling()
        {
            if (onPollingLog != null)
            {
                onPollingLog("AIConferencePolling :: StartPolling: Get registerID:" + request_id);
            }
            // Dropping any earlier interval keeps a restart from running two pollers at once.
            pollingTask?.Dispose();
            // Each tick sends a new request without waiting for the previous reply.
            pollingTask = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => RequestPushEvent());
        }

        void RequestPushEvent()
        {
            var pollingHost = AIWebModule.Instance.Param.GetConferenceHost();
            var pollingUrl = AIWebModule.Instance.Param.GetPollingEventUrl(request_id);
            var taldanexID = AIWebModule.Instance.Param.GetConferenceSDPID();
            var PollingRequest = new NetworkRequest(pollingHost, pollingUrl, (request, objs) =>
            {
                // With no listener the reply is ignored entirely, including the not-found check,
                // so re-registration only happens while someone listens.
                if (onPollingEvent != null)
                {
                    string msg = "";
                    if (AIWebUtility.GetMessageFromEventData(request.Response.DataAsText, out msg))
                    {
                        onPollingEvent(msg);
                    }
                    else
                    {
                        // Polling stops and the id is cleared first, so Start's per-frame check
                        // waits for the new register id instead of reusing the old one.
                        Dispose();
                        Start();
                    }
                }

            }, HTTPMethods.Get);
            PollingRequest.Headers.Add("taldanex-app-id", taldanexID);
            PollingRequest.scheme = AIWebModule.Instance.Param.GetConferenceScheme();

            PollingRequest.Connect();

        }

        public void Dispose()
        {
            pollingTask?.Dispose();
            request_id = string.Empty;
        }

        #endregion
    }
}
