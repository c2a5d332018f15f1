/*
 * Static strings for the login plugin: resource paths, file names, fallback Chinese error texts,
 * third-party labels and localization keys. GetErrorText turns a server code into display text,
 * and entries in ServerCodeDic take precedence over its built-in switch. GetErrorKey maps a
 * missing code to a fixed key and returns any other code unchanged. Most members are static fields
 * rather than consts, so their values can be reassigned at runtime.
 */
using System.Collections.Generic;

namespace RallaTor {
	/// <summary>
	/// Shared static member or member methods .
	/// </summary>
	public static class LoginConst {
        public static string LoginAssetPath = "/RallaTorPlugin/Login/";
        public static string LoginResPath = "RallaTorPlugin/";

        public static string LocalVisitorAccountPath = "VisitorLogin.json";
        public static string LoginConfigPath = "LoginConfig.ini";

        /// <summary>
        /// Shown by GetErrorText when the code is null.
        /// </summary>
        public static string TipNotNullStr = "用户名或密码不能为空";

        /// <summary>
        /// Fallback messages that GetErrorText returns for the matching "UC/" server codes.
        /// </summary>
        public static string REQUIRE_ARGUMENT = "缺少参数";
        public static string INVALID_ARGUMENT = "登录名格式不正确,只能包括字母、数字、_、.、@，最长50字符";
        public static string INVALID_LOGIN_NAME = "登录名格式不正确,只能包括字母、数字、_、.、@，最长50字符";
        public static string ORGNAME_INVALID = "组织名格式不正确,只允许字母、数字、_，最长50字符";
        public static string ACCOUNT_NOT_EXIST = "帐号不存在";
        public static string PASSWORD_NOT_CORRECT = "用户名或密码错误";
        public static string ACCOUNT_UN_ENABLE = "帐号未启用";
        public static string LOGIN_FAILURE = "登录失败";
        public static string SESSION_EXPIRED = "Session未创建或已过期";
        public static string SESSION_ID_NEED_FOR_ORG = "该组织登录需要session_id";
        public static string SESSION_TYPE_INVALID = "会话类型不正确";
        public static string IDENTIFY_CODE_REQUIRED = "需要验证码登录";
        public static string IDENTIFY_CODE_INVALID = "无效的验证码";
        public static string ACCOUNT_LOCKED = "帐号登录错误次数太多，被锁定！请5分钟后再登录！";
        public static string ORG_NOT_EXIST = "指定的组织不存在";

        /// <summary>
        /// Starts empty; any entry added here overrides the built-in text for that code.
        /// </summary>
        public static Dictionary<string, string> ServerCodeDic = new Dictionary<string, string>();
        /// <summary>
        /// Example: "UC/ACCOUNT_LOCKED" returns ACCOUNT_LOCKED unless ServerCodeDic holds that key,
        /// in which case the dictionary's text wins.
        /// </summary>
        public static string GetErrorText(string code)
        {
            // The IsNullOrEmpty test keeps a null code away from ContainsKey, which throws
            // ArgumentNullException on a null key.
            if (!string.IsNullOrEmpty(code) && ServerCodeDic.ContainsKey(code))
            {
                return ServerCodeDic[code];
            }
            else
            {
                switch (code)
                {
                    // Only null reaches this case; an empty string falls through to default and
                    // comes back empty.
                    case null:
                        return TipNotNullStr;
                    case "UC/REQUIRE_ARGUMENT":
                        return REQUIRE_ARGUMENT;
                    case "UC/INVALID_ARGUMENT":
                        return INVALID_ARGUMENT;
                    case "UC/INVALID_LOGIN_NAME":
                        return INVALID_LOGIN_NAME;
                    case "UC/ORGNAME_INVALID":
                        return ORGNAME_INVALID;
                    case "UC/ACCOUNT_NOT_EXIST":
                        return ACCOUNT_NOT_EXIST;
                    case "UC/PASSWORD_NOT_CORRECT":
                        return PASSWORD_NOT_CORRECT;
                    case "UC/ACCOUNT_UN_ENABLE":
                        return ACCOUNT_UN_ENABLE;
                    case "UC/LOGIN_FAILURE":
                        return LOGIN_FAILURE;
                    case "UC/SESSION_EXPIRED":
                        return SESSION_EXPIRED;
                    case "UC/SESSION_ID_NEED_FOR_ORG":
                        return SESSION_ID_NEED_FOR_ORG;
                    case "UC/SESSION_TYPE_INVALID":
                        return SESSION_TYPE_INVALID;
                    case "UC/IDENTIFY_CODE_REQUIRED":
                        return IDENTIFY_CODE_REQUIRED;
                    case "UC/IDENTIFY_CODE_INVALID":
                        return IDENTIFY_CODE_INVALID;
                    case "UC/ACCOUNT_LOCKED":
                        return ACCOUNT_LOCKED;
                    case "UC/ORG_NOT_EXIST":
                        return ORG_NOT_EXIST;
                    default:
                        // Unknown codes are returned unchanged, so "UC/OTHER" comes back as
                        // "UC/OTHER".
                        return code;
                }
            }
        }

        /// <summary>
        /// 第三方登录提示语
        /// </summary>
        public static string LoginNameInputTip = "";

        public static string WeChatTips = "微信";
        public static string WeiboTips = "微博";
        public static string QQTips = "QQ";
        public static string EdmodoTips = "Edmodo";
        public static string FacebookTips = "facebook";

        /// <summary>
        /// Format string with one argument: string.Format(SmsTimer, 30) gives "重新获取(30)".
        /// </summary>
        public static string SmsTimer = "重新获取({0})";
        public static string SmsSender = "获取验证码";

        /// <summary>
        /// These two are consts, so their values are compiled into the code that uses them.
        /// </summary>
        public const string TpBtnPrefabName = "BtnTP";
        public const string TipPrefabName = "Tip";

        //登录字段key值
        public static string LOGIN_NAME = "login_name";
        public static string LOGIN_FORGOT_PASSWORD = "forgot_password";
        public static string LOGIN_AUTOMATIC = "automatic_login";
        public static string LOGIN_VISITORS = "visitors_login";
        public static string LOGIN_REMEMBER_PASSWORD = "remember_password";
        public static string LOGIN_REGISTER = "register_now";
        public static string LOGIN_THIRDPARTY_LOGIN = "third_party_login";
        public static string LOGIN_NO_ACCOUNT = "no_account";
        public static string LOGIN_ENTER_USER = "enter_user";
        public static string LOGIN_ENTER_PASSWORD = "enter_password";
        public static string LOGIN_NO_ACCOUNT_OR_PWD = "LOGIN_NO_ACCOUNT_OR_PWD";
        public static string LOGIN_SERVICE = "login_service";

        /// <summary>
        /// Lower-case counterparts of the server error codes, without the "UC/" prefix.
        /// </summary>
        public static string LOGIN_REQUIRE_ARGUMENT = "require_argument";
        public static string LOGIN_INVALID_ARGUMENT = "invalid_argument";
        public static string LOGIN_INVALID_LOGIN_NAME = "invalid_login_name";
        public static string LOGIN_ORGNAME_INVALID = "orgname_invalid";
        public static string LOGIN_ACCOUNT_NOT_EXIST = "account_not_exist";
        public static string LOGIN_PASSWORD_NOT_CORRECT = "password_not_correct";
        public static string LOGIN_ACCOUNT_UN_ENABLE = "account_un_enable";
        public static string LOGIN_LOGIN_FAILURE = "login_failure";
        public static string LOGIN_SESSION_EXPIRED = "session_expired";
        public static string LOGIN_SESSION_ID_NEED_FOR_ORG = "session_id_need_for_org";
        public static string LOGIN_SESSION_TYPE_INVALID = "session_type_invalid";
        public static string LOGIN_IDENTIFY_CODE_REQUIRED = "identify_code_required";
        public static string LOGIN_IDENTIFY_CODE_INVALID = "identify_code_invalid";
        public static string LOGIN_ACCOUNT_LOCKED = "account_locked";
        public static string LOGIN_ORG_NOT_EXIST = "org_not_exist";


        /// <summary>
        /// Example: null gives "LOGIN_NO_ACCOUNT_OR_PWD", while "account_locked" is returned
        /// unchanged.
        /// </summary>
        public static string GetErrorKey(string code)
        {
            switch (code)
            {
                case null:
                    return LOGIN_NO_ACCOUNT_OR_PWD;
                default:
                    return code;
            }
        }

        /// <summary>
        /// 登录模块名
        /// </summary>
        public const string LoginModuleName = "RallaTorPlugin";
        /// <summary>
        /// 多语言路径
        /// </summary>
        public const string LoginLanguagePath = "/Localization/";
        /// <summary>
        /// 本地资源加密私钥
        /// </summary>
        public const string LoginEncryptKey = "<encryption-key>";
        /// <summary>
        /// 多语言文件名 Localization_XXX.csv
        /// </summary>
        public const string LoginLanguageName = "Localization_RallaTorPlugin.csv";


    }
}
