/*
 * Resets a password by mobile number: the typed overload serializes ResetPasswordRequestData to
 * JSON, and the string overload PUTs that body over HTTPS to the UC host's mobile reset endpoint
 * with no Authorization header. callback receives the request on success and errorCallback on
 * failure.
 */
using UnityEngine.Events;
using BestHTTP;
using PriviZo.Network.Login;

namespace PriviZo.Network.UC
{
    /// <summary>
    /// 重置密码
    /// </summary>
    public class ResetPasswordRequest
    {
        public static void ChangePassword(ResetPasswordRequestData data, UnityAction<HTTPRequest, object[]> callback = null,UnityAction<HTTPRequest, object[]> errorCallback=null)
        {
            string requestData = PriviZo.Network.Json.JsonConvert.ToJson(data);
            ChangePassword(requestData, callback, errorCallback);
        }

        public static void ChangePassword(string data, UnityAction<HTTPRequest, object[]> callback = null, UnityAction<HTTPRequest, object[]> errorCallback = null)
        {
            string appUrl = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.MobileResetPassword);
            NetworkRequest request = new NetworkRequest(LoginModule.Instance.GetUCHost(), appUrl, callback, HTTPMethods.Put);
            request.data = data;
            request.onRequestFinishedError = errorCallback;
            request.scheme = "https://";
            // Called with no args, so both callbacks receive a null args array.
            request.Connect();
        }
    }

}
