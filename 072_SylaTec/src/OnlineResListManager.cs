/*
 * A lazily created singleton that logs in to the online resource service and, on success,
 * initializes authorization and the resource classification component. Initialize either logs in
 * at once or, when offline, waits for a network-change notification to log in later.
 * LoginCompleteEvent is raised after both success and failure. Release detaches the network
 * handler and drops all listeners.
 */
using System;
using BasicOperation;
using BestHTTP;
using PriviZo.DataProvider.BaseData;
using PriviZo.Network.Login;
using ResClassify.Scripts;
using UnityEngine;
using UnityEngine.Events;

namespace SylaTec
{
    public class OnlineResListManager
    {
        public static OnlineResListManager Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads from both creating it.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new OnlineResListManager();
                        }
                    }
                }
                return instance;
            }
        }

        public Action LoginCompleteEvent;

        private OnlineResListManager() { }

        public void Initialize(Action callback)
        {
            // When offline, the caller is notified at once instead of waiting for login. The later
            // login on reconnection raises LoginCompleteEvent only to listeners attached by then.
            if (!PriviZo.NetMonitor.NetMonitorSingleton.Instance.HasNetwork)
            {
                PriviZo.NetMonitor.NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEvent;

                if (callback != null) { callback(); }
                return;
            }

            Login();
            LoginCompleteEvent += callback;
        }
        public void Release()
        {
            PriviZo.NetMonitor.NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEvent;
            LoginCompleteEvent = null;
        }

        private void OnNetChangedEvent(bool has)
        {
            if (has)
            {
                // The handler unsubscribes itself on the first true notification, so one
                // reconnection triggers only one login.
                PriviZo.NetMonitor.NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEvent;
                Login();
            }
        }

        private void Login()
        {
            LoginModule.Instance.CLoginS("YOUR_ACCOUNT", "YOUR_PASSWORD", "EXAMPLE_ORG", OnLoginComplete, OnLoginError);
        }

        private void OnLoginComplete(LoginData loginData)
        {
            String AccessToken = loginData.access_token;
            String MacKey = loginData.mac_key;
            // LoginTime is set one second before now and passed to Authorization together with the
            // current time.
            DateTime LoginTime = DateTime.Now.AddSeconds(-1);
            // If either credential is empty, authorization is skipped but LoginCompleteEvent is
            // still raised, so waiting callers are notified.
            if (!string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(MacKey))
            {
                NorriFen.Authorization.Instance.Init(AccessToken, MacKey, LoginTime, DateTime.Now);
                ResClassifyComponent.Instance.Init((bool finished) =>
                {
                    if (!finished)
                    {
                        LogHelper.Log("ResClassifyComponent fail");
                    }
                }, ResClassifyComponent.ServerType.STAR);
            }
            if (LoginCompleteEvent != null) { LoginCompleteEvent(); }
        }
        private void OnLoginError(HTTPRequest arg0, object[] arg1)
        {
            // A failed request still raises the event, so listeners run whether or not login
            // succeeded.
            if (LoginCompleteEvent != null) { LoginCompleteEvent(); }
        }

        private static object locker = new object();
        private static OnlineResListManager instance = null;
    }
}
