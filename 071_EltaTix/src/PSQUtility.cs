/*
 * Opens the questionnaire in the system's default handler, fetching its address with the same
 * login, authorized GET and JSON parsing as the embedded dialog. ShowPSQ first tries the address
 * cached in _psqURL. Only when that address is missing or is not an absolute http or https URL
 * does it fetch, store the first item's value and open it. All state is static and shared by every
 * caller, and failures appear as a toast.
 */
using System;
using System.Diagnostics;
using BestHTTP;
using PriviZo.Network;
using PriviZo.Network.ContentManager;
using PriviZo.Network.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;


namespace EltaTix
{
    class PSQUtility
    {
        private static bool _isLoad = false;

        private static LoginData loginData;
        /// <summary>
        /// Cached after a successful fetch so later ShowPSQ calls open it without a request;
        /// nothing clears it.
        /// </summary>
        private static string _psqURL;

        public static void ShowPSQ()
        {
            // A cached address that fails OpenURL's checks falls through to a fresh fetch.
            if (OpenURL(_psqURL))
                return;

            if (_isLoad)
            {
                LogHelper.Log("问卷已经在加载中...", LogHelper.LogType.Info);
                return;
            }

            _isLoad = true;
            LoadWeb((string mes) =>
            {
                if (mes == "StatusCode:-1")
                {
                    LogHelper.LogError("问卷加载失败");
                    ShowErrorTip();
                }
                else
                {
                    WebDdataList webList = JObject.Parse(mes).ToObject<WebDdataList>();
                    if (webList != null && webList.items.Count > 0)
                    {
                        // Stored even if it then fails OpenURL, in which case the next ShowPSQ
                        // fetches again.
                        _psqURL = webList.items[0].value;
                        LogHelper.Log("问卷地址：" + _psqURL, LogHelper.LogType.Info);
                        OpenURL(_psqURL);
                    }

                }
            });
            _isLoad = false;
        }

        /// <summary>
        /// Returns true only after launching an absolute http or https address; an empty string, a
        /// relative path or an ftp address returns false and starts nothing.
        /// </summary>
        private static bool OpenURL(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return false;

            // Process.Start with a URL hands it to the operating system's default handler,
            // normally the web browser.
            Process.Start(url);
            return true;
        }

        private static void ShowErrorTip()
        {
            DlgToast.ShowToast("问卷加载失败");
        }

        /// <summary>
        /// On silent-login failure the toast is shown and callback is never called.
        /// </summary>
        private static void LoadWeb(UnityAction<string> callback)
        {
            loginData = ContentManager.Instance._loginData;
            if (loginData != null)
            {
                Request(callback);
            }
            else
            {
                ContentManager.Instance.SilnetLogin(
                delegate ()
                {//无感登录成功回调
                    loginData = ContentManager.Instance._loginData;
                    if (loginData != null)
                    {
                        Request(callback);
                    }
                },
                delegate ()
                {//无感登录失败回调
                    ShowErrorTip();
                });
            }
        }

        /// <summary>
        /// The Authorization header is computed from the same method, path and host the request
        /// uses, so these must change together.
        /// </summary>
        private static void Request(UnityAction<string> callback)
        {
            string host = "object-store.example";
            string requestPath = "/v0.1/c/components/8/objects/1/datas/keys?$offset=0&$limit=20&$count=true";
            string Authorization = LoginModule.Instance.GetLoginSHeader(loginData, HTTPMethods.Get, requestPath, host);
            NetworkRequest networkRequest = new NetworkRequest(host, requestPath, CommonCallback, HTTPMethods.Get);
            networkRequest.Headers.Add("Authorization", Authorization);
            networkRequest.Headers.Add("taldanex-app-id", "YOUR_TALDANEX_APP_ID");
            networkRequest.Headers.Add("Content-Type", "application/json");
            networkRequest.onRequestFinishedError = CommonCallBackError;
            networkRequest.Connect(callback);
        }

        private static void CommonCallback(HTTPRequest request, params object[] args)
        {
            string str = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            if (str != null)
            {
                UnityAction<string> arg = GetArg<UnityAction<string>>(args, 0);
                if (arg != null)
                {
                    arg(str);
                }
            }
        }

        /// <summary>
        /// Collapses every failure to the StatusCode:-1 marker that ShowPSQ checks for.
        /// </summary>
        private static void CommonCallBackError(HTTPRequest request, params object[] args)
        {
            LogHelper.LogError("PSQUtility: request = " + request);
            string s = string.Format("StatusCode:{0}", -1);
            UnityAction<string> arg = GetArg<UnityAction<string>>(args, 0);
            if (arg != null)
            {
                arg(s);
            }
        }

        /// <summary>
        /// Yields default(T), which is null for delegates, when args is null, too short, or holds
        /// no T at that index.
        /// </summary>
        private static T GetArg<T>(object[] args, int index)
        {
            if (args != null && args.Length > index)
            {
                object obj = args[index];
                if (obj != null && obj is T)
                {
                    return (T)obj;
                }
            }
            return default(T);
        }
    }
}
