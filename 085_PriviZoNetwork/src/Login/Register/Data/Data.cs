/*
 * Request and reply bodies for registering by mobile number, serialized to and from JSON by field
 * name.
 */
using PriviZo.Network.Login;
using System;
using System.Timers;

namespace PriviZo.Network.Login.Register.Data
{
    /// <summary>
    /// MobileRegisterSession never sends the caller's instance. It builds a fresh copy with mobile
    /// and password passed through MathMethods.EncryptDES, the fetched session id, and plain
    /// mobile_code, nick_name, country_code and org_name. As a result realm, user_name, node_id and
    /// is_need_password keep their defaults, and enable_status is always 1.
    /// </summary>
    [Serializable]
    public class SmsRegisterRequestData
    {
        public string mobile;
        public string password;
        public string mobile_code;
        public string org_name;

        /// <summary>
        /// 为空
        /// </summary>
        public string realm;
        /// <summary>
        /// 为空
        /// </summary>
        public string user_name;
        /// <summary>
        /// 根据要求随机取前缀
        /// </summary>
        public string nick_name;

        /// <summary>
        /// 为空
        /// </summary>
        public int node_id;
        /// <summary>
        /// 国家代码
        /// </summary>
        public string country_code;

        /// <summary>
        /// session_id
        /// </summary>
        public string session_id;

        /// <summary>
        /// 1 强制显示
        /// </summary>
        public int enable_status = 1;

        public string is_need_password;
    }

    /// <summary>
    /// 手机号注册返回结果
    /// </summary>
    [System.Serializable]
    public class SmsRegisterResponseData
    {
        /// <summary>
        /// UC userId
        /// </summary>
        public string user_id;
        public string user_name;
        public string auth_id;
        public string nick_name;
        public DateTime create_time;
        public string access_token;
        public DateTime expires_at;
        public string refresh_token;
        public string mac_key;
        public string mac_algorithm;
        public DateTime server_time;
        public string session_id;
    }
}
