/*
 * Declares the serializable request and response shapes for the session and captcha steps of login
 * and registration, the SessionType codes sent as session_type, and a callback interface for
 * session, captcha image and captcha check results. Field names are the JSON keys because
 * JsonUtility maps public fields by name, so renaming a field changes what is sent and what is
 * read back.
 */
using System;
using UnityEngine;

namespace PriviZo.Network.Login
{
    /// <summary>
    /// Callback contract that pairs each of three requests (session, captcha image, captcha
    /// validation) with one success method and one error method; the error methods receive the
    /// BestHTTP request plus any extra arguments.
    /// </summary>
    public interface ISessionRequest
    {
        void OnSessionCallBack(Data.SessionIDData data);
        void OnIdentifyCodeTexCallBack(Texture2D tex);
        void OnIdentifyCodeValidCallBack(bool status);
        void OnSessionRequestError(BestHTTP.HTTPRequest req, params object[] args);
        void OnIdentifyCodeRequestError(BestHTTP.HTTPRequest req, params object[] args);
        void OnIdentifyCodeValidRequestError(BestHTTP.HTTPRequest req, params object[] args);
    }

    /// <summary>
    /// 登录请求
    /// </summary>
    [Serializable]
    public struct LoginRequestData
    {
        /// <summary>
        /// 登录名
        /// </summary>
        public string login_name;        
        /// <summary>
        /// 密码
        /// </summary>
        public string password;
        /// <summary>
        /// ORC名。
        /// 如果改值没有,在平台上会用登录名@default_org的形式配置。也就是对应baseUrl
        /// </summary>
        public string org_name;
        /// <summary>
        /// 设备ID的十六进制字符串形式
        /// </summary>
        public string imei;
        /// <summary>
        /// 设备类型
        /// </summary>
        public string device_type;
        /// <summary>
        /// 设备描述
        /// </summary>
        public string device_desc;
        /// <summary>
        /// sessionID
        /// </summary>
        public string session_id;
        /// <summary>
        /// 图形验证码值
        /// </summary>
        public string identify_code;
        /// <summary>
        /// 事务ID
        /// </summary>
        public string tid;
    }

    /// <summary>
    /// session
    /// </summary>
    public enum SessionType
    {
        /// <summary>
        /// 用户注册（邮箱或者手机注册）
        /// </summary>
        Register = 0,
        /// <summary>
        /// 登录账号
        /// </summary>
        Login = 1,
        /// <summary>
        /// 邮箱找回密码
        /// </summary>
        EmailFindPwd = 2,
        /// <summary>
        /// 重置密码
        /// </summary>
        ResetPwd = 3,
        /// <summary>
        /// 手机验证码登陆
        /// </summary>
        SmsLogin = 11,
        /// <summary>
        /// 手机找回密码
        /// </summary>
        PhoneFindPwd = 12,
        /// <summary>
        /// 修改手机号
        /// </summary>
        ChangePhoneNum = 13,
        /// <summary>
        /// 发送手机验证码
        /// </summary>
        SmsIdentifyCode = 14
    } 
}

namespace PriviZo.Network.Login.Data
{
    /// <summary>
    /// 注册SessionSMS申请请求
    /// </summary>
    [Serializable]
    public class SessionRequestData
    {
        /// <summary>
        /// 类型 0：客户端独立5.0 session类型
        /// </summary>
        public int session_type;

        /// <summary>
        /// 设备ID
        /// </summary>
        public string device_id;

        /// <summary>
        /// 申请注册账号的OrgName
        /// </summary>
        public string org_name;
    }

    /// <summary>
    /// Session reply. SessionRequest parses it from the server's answer, and the register and SMS
    /// flows use session_id as the session id they send and session_key as the key passed to
    /// MathMethods.EncryptDES.
    /// </summary>
    [Serializable]
    public class SessionIDData
    {
        public string session_id;
        public string session_key;

        /// <summary>
        /// 如果大于3则，需要验证码
        /// </summary>
        public int op_count;

        /// <summary>
        /// false 需要验证图形验证码
        /// </summary>
        public bool is_normal = true;
    }

    /// <summary>
    /// Single-field body carrying the captcha text to be checked.
    /// </summary>
    [Serializable]
    public class IdentifyCodeValidRequestData
    {
        public string identify_code;
    }

    /// <summary>
    /// Single-field reply whose status flag carries the result of the captcha check.
    /// </summary>
    [Serializable]
    public class IdentifyCodeValidResultData
    {
        public bool status;
    }
}
