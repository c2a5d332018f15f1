/*
 * Server error codes, each a "UC/"-prefixed string compared with ErrorData.code in failure
 * handlers. SmsSendSession answers SESSION_ID_INVALID by fetching a fresh session and sending
 * again. IdentifyCodeSession answers SESSION_EXPIRED by requesting a new Register session. Every
 * other code is passed unchanged to the relevant failure event.
 */
namespace PriviZo.Network.Login.Register.Constant
{
    /// <summary>
    /// 错误提示
    /// </summary>
    public class RegisterErrConstant
    {
        /// <summary>
        /// SessionId一次有效第二次请求时候用
        /// </summary>
        public const string SESSION_ID_INVALID = "UC/SESSION_ID_INVALID";
        /// <summary>
        /// 操作超时
        /// </summary>
        public const string SESSION_EXPIRED = "UC/SESSION_EXPIRED";
        /// <summary>
        /// Matching is exact, case-sensitive string equality, so these literals must match the
        /// server's text character for character.
        /// </summary>
        public const string EMAIL_FORMAT_INVALID = "UC/EMAIL_FORMAT_INVALID";
        public const string EMAIL_HAS_REGISTER = "UC/EMAIL_HAS_REGISTER";
        public const string ENCRYPT_DATA_INVALID = "UC/ENCRYPT_DATA_INVALID";
        public const string REGISTER_OVER_SUM = "UC/REGISTER_OVER_SUM";
        public const string LANGUAGE_NO_EXIST = "UC/LANGUAGE_NO_EXIST";
        public const string PHONE_NUMBER_FORMAT_INVALID = "UC/PHONE_NUMBER_FORMAT_INVALID";
        public const string ORG_NOT_EXIST = "UC/ORG_NOT_EXIST";
        public const string PHONE_HAS_REGISTER = "UC/PHONE_HAS_REGISTER";
        public const string SMS_SEND_FAILURE = "UC/SMS_SEND_FAILURE";
        public const string SMS_OVER_SUM = "UC/SMS_OVER_SUM";
        public const string SMS_OVER_FREQUENT = "UC/SMS_OVER_FREQUENT";
        public const string SMS_EXPIRED = "UC/SMS_EXPIRED";
        public const string SMS_INVALID = "UC/SMS_INVALID";
        public const string SMSCODE_ERROR_OVER_SUM = "UC/SMSCODE_ERROR_OVER_SUM";
        public const string NO_PERMISSION_JOIN_USER = "UC/NO_PERMISSION_JOIN_USER";
    }
}
