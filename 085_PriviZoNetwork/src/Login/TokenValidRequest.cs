using BestHTTP;
using PriviZo.Network.Json;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{
    /// <summary>
    /// Checks a MAC token with the UC: POST {version}/tokens/{access_token}/actions/valid with the signed
    /// request's mac, nonce, method, uri and host; the UC answers with the token's data.
    /// </summary>
    public static class TokenValidRequest
    {
        /// <summary>
        /// The check request, ready to Connect; the answer fills loginInfo before the callback.
        /// </summary>
        public static NetworkRequest GetTokenValid(string body, string accessToken, LoginData loginInfo, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            return TokenRequest(UrlManager.UriType.TokenValid, body, accessToken, loginInfo, callback, error);
        }

        internal static NetworkRequest TokenRequest(UrlManager.UriType action, string body, string accessToken, LoginData loginInfo, UnityAction<LoginData> callback, UnityAction<HTTPRequest, object[]> error)
        {
            string url = LoginModule.Instance.GetUCVersion() + string.Format(UrlManager.GetUrl(action), accessToken);
            NetworkRequest request = new NetworkRequest(LoginModule.Instance.GetUCHost(), url, (req, args) =>
            {
                LoginResponseData response = JsonConvert.ToObject<LoginResponseData>(req.Response.DataAsText);
                LoginTool.ParseLoginInfo(response, loginInfo);
                loginInfo.loginResponseData = response;
                if (callback != null)
                {
                    callback(loginInfo);
                }
            }, HTTPMethods.Post);
            request.data = body;
            request.scheme = "https://";
            request.onRequestFinishedError += error;
            LoginTool.AddHeaders(request);
            return request;
        }
    }
}
