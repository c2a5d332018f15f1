/*
 * Request and reply bodies for email registration; the field names are the JSON keys.
 */
using System;

namespace PriviZo.Network.Login.Register.Data
{
    /// <summary>
    /// EmailRegisterSession rebuilds this before sending. Email and password go through
    /// MathMethods.EncryptDES with the session key, the password after LoginTool.EncryptPassword.
    /// session_id comes from the fetched session, and every other field is copied as given.
    /// </summary>
    [Serializable]
    public class EmailRegisterRequestData
    {
        /// <summary>
        /// 邮箱
        /// </summary>
        public string email;
        /// <summary>
        /// 密码
        /// </summary>
        public string password;
        /// <summary>
        /// org_name
        /// </summary>
        public string org_name;
        /// <summary>
        /// 昵称
        /// </summary>
        public string nick_name;

        public string session_id;

        public string default_register_org_name;

        public string app_name;
        public string app_id;

        public int node_id;
    }

    [Serializable]
    public class EmailRegisterResponseData
    {
        /// <summary>
        /// UC userId
        /// </summary>
        public string auth_id;
        public string email;
        public string user_name;
        public string nick_name;
        public DateTime create_time;
        public string access_token;
        public DateTime expires_at;
        public string refresh_token;
        public string mac_key;
        public string mac_algorithm;
        public DateTime server_time;
    }
}
