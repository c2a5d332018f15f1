using BestHTTP;
using PriviZo.Network.Json;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{
    /// <summary>
    /// The UC account login: POST {version}/tokens with the login request data; the token answer is copied
    /// into the login data handed to the callback.
    /// </summary>
    public static class LoginRequest
    {
        /// <summary>
        /// The login request, ready to Connect.
        /// </summary>
        public static NetworkRequest CLoginS(LoginData loginData, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            string url = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.Token);
            NetworkRequest request = new NetworkRequest(LoginModule.Instance.GetUCHost(), url, (req, args) =>
            {
                LoginResponseData response = JsonConvert.ToObject<LoginResponseData>(req.Response.DataAsText);
                LoginTool.ParseLoginInfo(response, loginData);
                loginData.loginResponseData = response;
                if (callback != null)
                {
                    callback(loginData);
                }
            }, HTTPMethods.Post);
            request.data = JsonConvert.ToJson(loginData.loginRequestData);
            // The sign-in's scheme: UC_SCHEME of the network settings file (HelperNetUrl.ini), else https.
            UrlManager.GetCsUrl(UrlManager.CsUriType.None);
            request.scheme = UrlManager.dicNet.TryGetValue("UC_SCHEME", out string scheme) ? scheme : "https://";
            request.onRequestFinishedError += error;
            LoginTool.AddHeaders(request);
            return request;
        }
    }
}
