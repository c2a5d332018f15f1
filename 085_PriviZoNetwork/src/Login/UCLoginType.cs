/*
 * Serializable data classes for the login flows: the reply of a login call, the session state kept
 * on the client, a third-party login reply pairing a token with a nickname, and the request body
 * that trades a third-party identity for a UC token.
 */
using BestHTTP;
using PriviZo.Network.Json;
using System;
using System.Collections.Generic;

namespace PriviZo.Network.Login {
    /// <summary>
    /// Client-side record of a login: ParseLoginInfo and the third-party flows fill its token
    /// fields, and ChangePasswordRequest hands it to GetLoginSHeader to sign requests.
    /// </summary>
    [Serializable]
    public class LoginData {
        public string nickName;

        public LoginRequestData loginRequestData;

        public LoginResponseData loginResponseData;

        public string username;
        public string password;
        public string user_id;
        public string auth_id;
        public string auth_items;
        public string access_token;
        //for uc login service
        public string refresh_token;
        public string mac_key;
        public string mac_algorithm;
        public string expires_at;
        public string server_time;
        public int ucHostVersion;
        /// <summary>
        /// The bearer login copies this from LoginModule.GetUCEnvironmentType.
        /// </summary>
        public int ucHostEnvironment;

        /// <summary>
        /// Reads through loginRequestData, so it throws NullReferenceException until that object is
        /// set.
        /// </summary>
        public string orgname {
            get {
                return loginRequestData.org_name;
            }
        }

        //other
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public LoginData(string username, string password) {
        }
    }


    /// <summary>
    /// 登陆请求返回信息
    /// </summary>
    [Serializable]
    public class LoginResponseData {
        public string user_id;
        public string access_token;
        public string expires_at;
        public string refresh_token;
        public string mac_key;
        public string mac_algorithm;
        public string server_time;
        // 第三方登录需要返回的信息
        public string auth_id;
        public string auth_items;
        public string region;

        public string warninig_code;
        public string user_items;
    }

    /// <summary>
    /// tp Login
    /// </summary>
    [Serializable]
    public class TPLoginData {
        /// <summary>
        /// Carries the same token fields as a direct login reply.
        /// </summary>
        public LoginResponseData token;
        public TPLoginInfo info;
    }

    /// <summary>
    /// tp Login info
    /// </summary>
    [Serializable]
    public class TPLoginInfo {
        public string nick_name;
    }

    /// <summary>
    /// Body of the third-party token exchange: the Facebook flow sets open_id and source_plat, the
    /// WeChat flow also sets third_access_token, and the caller supplies the rest.
    /// </summary>
    [Serializable]
    public class ThirdTokenRequestData {
        public string open_id;
        public string app_id;
        public string source_plat;
        public string third_access_token;
        public string org_name;
        public string default_register_org_name;
        public int node;
        public string imei;
        public string realm;
        public string device_type;
        public string device_desc;
    }
}
