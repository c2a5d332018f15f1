/*
 * Sends one GET request built from a formatted address, and hands the parsed JSON answer to the
 * callback. Failures go to the error handler.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login;
using UnityEngine.Events;

namespace PriviZo.Network.UC
{
    /// <summary>
    /// Trades a WeChat sign-in code for WeChat's access token and open id (GET of the WeChat token address).
    /// </summary>
    public class WeChatCodeRequest
    {
        public void GetAccessToken(string appId, string appSecret, string code, UnityAction<WeChatTokenResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            // The app id, secret and code fill the template's {0}, {1} and {2}. Uri then splits
            // the result into host and path for the request.
            Uri uri = new Uri(string.Format(UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.WeChatToekn), appId, appSecret, code));
            NetworkRequest request = new NetworkRequest(uri.Authority, uri.PathAndQuery, (req, args) =>
            {
                if (callback != null)
                {
                    callback(JsonConvert.ToObject<WeChatTokenResponseData>(req.Response.DataAsText));
                }
            }, HTTPMethods.Get);
            request.scheme = uri.Scheme + "://";
            request.onRequestFinishedError += error;
            request.Connect();
        }
    }
}
