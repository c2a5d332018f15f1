using BestHTTP;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{
    /// <summary>
    /// Clones a MAC token at the UC (POST {version}/tokens/{access_token}/actions/clone with the signed
    /// request's data): a new token of the same user, sent at once.
    /// </summary>
    public static class TokenCloneRequest
    {
        public static void GetTokenClone(string body, string accessToken, LoginData loginInfo, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            TokenValidRequest.TokenRequest(UrlManager.UriType.TokenClone, body, accessToken, loginInfo, callback, error).Connect();
        }
    }
}
