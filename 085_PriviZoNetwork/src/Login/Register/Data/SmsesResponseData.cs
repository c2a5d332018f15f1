/*
 * Defines the SMS operation codes and the body that asks the server to text a verification code.
 */
using System;

namespace PriviZo.Network.Login.Register.Data
{
    /// <summary>
    /// 短信类型
    /// </summary>
    public enum SmsSype
    {
        /// <summary>
        /// 注册
        /// </summary>
        Register = 0,
        /// <summary>
        /// 更改密码
        /// </summary>
        ResetPassword = 1,
        /// <summary>
        /// 修改手机号
        /// </summary>
        UpdateMobile = 2,
        /// <summary>
        /// 短信登陆
        /// </summary>
        SmsLogin = 3,
        /// <summary>
        /// 修改手机号验证
        /// </summary>
        UpdateMobileValid = 5,
        /// <summary>
        /// 重置密保问题
        /// </summary>
        ResetQuestion = 6,
        /// <summary>
        /// 解绑手机号
        /// </summary>
        MobileUnbind = 7,
        /// <summary>
        /// 账户注销
        /// </summary>
        Logout = 8,

    }

    [Serializable]
    public class SmsesRequestData
    {
        public string mobile;

        public string org_name;

        /// <summary>
        /// 访问op_type字段
        /// data.opType = SmsSype.Register;
        /// </summary>
        public SmsSype opType
        {
            // Reading parses op_type as an integer, so a non-numeric or null op_type throws.
            // Writing stores the enum's number, so SmsSype.UpdateMobileValid becomes "5"; code 4
            // has no member.
            get { return (SmsSype)int.Parse(op_type); }
            set { op_type = ((int)value).ToString(); }
        }

        public string country_code;
        /// <summary>
        /// session_id
        /// </summary>
        public string session_id;
        /// <summary>
        /// 图形验证码
        /// </summary>
        public string identify_code;
        /// <summary>
        /// 事务ID
        /// </summary>
        public string tid;

        /// <summary>
        /// This string field, not the opType property, is what JsonUtility writes, since it
        /// serializes public fields only; it starts as "0", which is SmsSype.Register.
        /// </summary>
        public string op_type = "0";
    }
}
