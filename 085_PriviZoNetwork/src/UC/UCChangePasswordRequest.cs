/*
 * Changes a logged-in user's password. The typed overload serializes ChangePasswordRequestData,
 * whose constructor has already encrypted both passwords with LoginTool.EncryptPassword. The
 * string overload PUTs it over HTTPS to a URL built from the user id and signs it with an
 * Authorization header that GetLoginSHeader derives from the login data, method, url and host.
 */
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login;
using UnityEngine.Events;

namespace PriviZo.Network.UC
{
    /// <summary>
    /// 修改密码
    /// </summary>
    public class ChangePasswordRequest
    {
        public static void ChangePassword(ChangePasswordRequestData data, LoginData loginData, UnityAction<HTTPRequest> callback = null)
        {
            string requestData = JsonConvert.ToJson(data);
            ChangePassword(requestData, loginData, callback);
        }

        public static void ChangePassword(string data,LoginData loginData, UnityAction<HTTPRequest> callback=null)
        {
            string host = LoginModule.Instance.GetUCHost();
            string url = LoginModule.Instance.GetUCVersion()+string.Format( UrlManager.GetUrl(UrlManager.UriType.ChangePassword), loginData.user_id);

            // No success callback is set; the caller hears only through onRequestFinishedFinal,
            // which runs after success and failure alike and is given null for the request, so
            // callback receives null.
            NetworkRequest request = new NetworkRequest(host, url, null, HTTPMethods.Put);
            request.data = data;
            request.onRequestFinishedFinal = (req, args) =>
            {
                if (null != callback)
                {
                    callback(req);
                }
            };
            // The header is computed over the same url and host that are sent, so both must be
            // final before this call.
            string auth = LoginModule.Instance.GetLoginSHeader(loginData, HTTPMethods.Put, url, host);
            request.Headers.Add("Authorization", auth);
            request.Headers.Add("Content-Type", "application/json");
            request.scheme = "https://";
            request.Connect();
        }
    }

    /// <summary>
    /// Body for ResetPasswordRequest; unlike ChangePasswordRequestData, the new password is placed
    /// here as given.
    /// </summary>
    public class ResetPasswordRequestData
    {
        public string mobile;// 手机号，国家代码#手机号
        public string mobile_code;// 手机验证码
        public string new_password;// 新密码
        public string org_name;
    }

    public class ChangePasswordRequestData
    {
        public string old_password;//1.String 加密后的原密码
        public string new_password;//2.String 加密后的新密码
        public ChangePasswordRequestData(string oldPassword, string newPassword)
        {
            this.old_password = PriviZo.Network.Login.LoginTool.EncryptPassword(oldPassword);
            this.new_password = PriviZo.Network.Login.LoginTool.EncryptPassword(newPassword);
        }
    }

    /// <summary>
    /// Holds the same token fields as LoginResponseData.
    /// </summary>
    public class ChangePasswordResponseData
    {
        public string user_id;
        public string access_token;
        public string expires_at;
        public string refresh_token;
        public string mac_key;
        public string mac_algorithm;
        public string server_time;
    }
}
