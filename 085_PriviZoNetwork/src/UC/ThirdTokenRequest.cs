using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login;
using UnityEngine.Events;

namespace PriviZo.Network.UC
{
    /// <summary>
    /// A UC token for a third-party account: POST {version}/third_tokens with the platform's open id and
    /// access token; the token answer is copied into the login data.
    /// </summary>
    public class ThirdTokenRequest
    {
        /// <summary>
        /// The request, ready to Connect.
        /// </summary>
        public NetworkRequest ThirdToken(ThirdTokenRequestData requestData, LoginData loginData, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            string url = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.ThirdTokens);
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
            request.data = JsonConvert.ToJson(requestData);
            request.scheme = "https://";
            request.onRequestFinishedError += error;
            LoginTool.AddHeaders(request);
            return request;
        }
    }
}
