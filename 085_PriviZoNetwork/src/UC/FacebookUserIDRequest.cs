/*
 * Builds the Graph request from two configured URL templates and sends it. The parsed response
 * goes to callback and a failed request goes to error; both are optional.
 */
using System;
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login;
using UnityEngine.Events;

namespace PriviZo.Network.UC
{
    /// <summary>
    /// The Facebook user (id and name) of a Facebook access token (GET /me on the Graph host).
    /// </summary>
    public class FacebookUserIDRequest
    {
        public void GetUserID(string accessToken, UnityAction<FacebookUserResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            Uri host = new Uri(UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.FacebookGetUserIDHost));
            // The token is URL-escaped before it fills the template's {0}, so characters such as
            // '&' or '=' can't break the query.
            string url = string.Format(UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.FacebookGetUserID), Uri.EscapeDataString(accessToken));
            NetworkRequest request = new NetworkRequest(host.Authority, url, (req, args) =>
            {
                if (callback != null)
                {
                    callback(JsonConvert.ToObject<FacebookUserResponseData>(req.Response.DataAsText));
                }
            }, HTTPMethods.Get);
            // Scheme and authority both come from the configured host URL.
            request.scheme = host.Scheme + "://";
            request.onRequestFinishedError += error;
            request.Connect();
        }
    }
}
