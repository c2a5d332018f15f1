/*
 * Resolves the network addresses the client uses. Hosts and content URLs come from a key|value
 * settings file in streaming assets, which is loaded lazily into the shared dicNet on the first
 * lookup and again whenever dicNet is empty. GetCsUrl reads only that file, while GetHost and
 * GetVHost let a file entry named after the enum member override a built-in address. GetUrl and
 * GetThirdPlat return fixed paths or templates whose {n} placeholders callers fill. Failures are
 * logged through Debug and become empty strings, except in GetThirdPlat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
namespace PriviZo.Network
{
    public static class UrlManager
    {
        /// <summary>
        /// These are the keys for GetUrl(UriType); members without a case there, such as
        /// UserCenterThridPlatformLoginWeChatUrl, resolve to an empty string.
        /// </summary>
        public enum UriType
        {
            None,
            QQTPLoginURL,               // QQ登陆
            WeiboTPLoginURL,            // 微博登陆
            RedirectURL,                // 跳转需要认证的网页
            EdmodoURL,                  // Edmodo登陆
            PPTRedirectURL,             // 跳转到PPT的地址
            UserCenterBrarerLoginHost,  // Host
            UserCenterBearerTokenLoginUrl,
            Token,
            BearToken,
            BearTokenValid,
            UserCenterThridPlatformLoginWeChatUrl,  // 微信登陆
            TokenValid,
            TokenClone,
            Smses,
            VSmses,
            Session,
            VToken,
            SessionIdentifyCode,
            SessionIdentifyCodeValid,
            ThirdTokens,
            SmsRegister0_93,
            EmailRegister0_93,
            EmailRegister1_0,
            EmailSendResetPwdCode,
            SmsRegister1_0,
            VMobileRegister,
            ChangePassword,
            MobileResetPassword
        }

        /// <summary>
        /// These are the keys for GetCsUrl, which maps each member to a settings-file key; None and
        /// members with no case in that switch resolve to an empty string.
        /// </summary>
        public enum CsUriType
        {
            None,
            Cs_K12_Info,
            Cs_Chapter_Info,
            Cs_Tech_Mat,
            Esp_Host,
            Question_Host,
            Cs_Course_Info,
            Cs_Host,
            Cs_Download,
            Lc_Resource_Courseware,
            Lc_Resource_Ebooks,
            Lc_Resource_Media,
            Lc_Resource_3DModel,
            Lc_Resource_3DModelType,
            Lc_Resource_Question,
            Lc_Resource_Question_Normal,
            Lc_Resource_GameQuestion,
            Lc_Resource_GameQuestion_Normal,
            Lc_Resource_CoursewareTemplate,
            Lc_Resource_VRResource,
            Lc_Resource_VRCourseware,
            Lc_Resource_WordCard,
            VL_Resource,
            Local_Resource_Subject,
            Baidu_PPT,
            Baidu_Image,
            Relation, // 关联关系
            ThreeDModelAni,
            VL_Client,
            Cdncs_Host,
        }

        /// <summary>
        /// These are the keys for GetThirdPlat; every member has a template there, and none of them
        /// is read from the settings file.
        /// </summary>
        public enum ThirdPlatUrl
        {
            FacebookLogin,
            FacebookGetUserID,
            FacebookGetUserIDHost,
            FacebookUserPicture,
            WeChatToekn,
            WeChatCode
        }

        /// <summary>
        /// 当前使用的 UC Host 枚举位置
        /// </summary>
        public enum HostType
        {
            /// <summary>
            /// GetHost first looks for a settings entry whose key is the member's name, such as a
            /// UC_Host100 line, before falling back to the built-in value.
            /// </summary>
            UC_Host093,            // 0.93 正式环境 域名登陆token
            UC_HostPre093,         // 0.93 预发布环境 域名登陆token
            UC_Host100,            // 1.0 正式环境 域名登陆token
            UC_HostPre100,      // 1.0 正式预发布环境
            UC_PreProdHost, // 1.0 预生产环境
            UC_AWSUC093,        // 0.93 Aws环境
            UC_AWSAUTH100,      // 1.0 Aws环境
            UC_AWSCA093,            // 0.93 Aws环境
            UC_AWSCAAUTH100,      // 1.0 Aws环境
            UC_RENRELIA,            // 1.0 online-renrelia
            UC_WELRIRO093,              // 0.93 online-welriro
            UC_AWJT100,           // 1.0 online-welriro
        }

        /// <summary>
        /// GetVHost reads these the same way as HostType: the member name is the settings key, and
        /// the built-in address is the fallback.
        /// </summary>
        public enum VUCHostType
        {
            V_DEV, // 开发环境 域名登陆token
            V_DEBUG,         // 调试环境 域名登陆token
            V_QA,         // 测试环境 域名登陆token
            V_BETA,         // 0.93 测试环境 域名登陆token
            V_PROD, // 0.93 正式环境 域名登陆token
            V_AWS,            // 1.0 AWS环境
            V_AWSCA, // 1.0 AWS环境
            V_RENRELIA,
            V_WELRIRO 
        }

        #region--------登陆url--------
        /// <summary>
        /// The constant ends in an empty query value, so callers append the token directly to this
        /// prefix.
        /// </summary>
        public const string NDEdmodoLoginUrl = "https://aq.corp.example/oauth/inject-token.html?type=edmodo&token=";
        #endregion
        /// <summary>
        /// Shared cache of settings-file entries, filled by LoadNetUrl and read by TryGetSetting
        /// and by the private GetUrl(string). Keys are case-sensitive because the default string
        /// comparer is used. An empty dictionary is taken to mean the settings have not been loaded
        /// yet.
        /// </summary>
        internal static Dictionary<string, string> dicNet = new Dictionary<string, string>();
        /// <summary>
        /// The path is computed once when the class is initialised; assigning another path before
        /// the first lookup makes LoadNetUrl read that file instead.
        /// </summary>
        public static string ContentConfigPath = string.Format("{0}/RallaTorPlugin/Login/HelperNetUrl.ini", Application.streamingAssetsPath);
        /// <summary>
        /// Rebuilds dicNet from the settings file. Each line is split at its first '|', so a value
        /// may itself contain '|'. Empty lines, lines starting with '#' and lines without '|' are
        /// skipped, and a repeated key keeps its last value. For example, the line ESPHOST|value
        /// stores "value" under "ESPHOST".
        /// </summary>
        internal static void LoadNetUrl()
        {
            try
            {
                if (dicNet == null)
                {
                    dicNet = new Dictionary<string, string>();
                }

                // Clearing first makes a reload replace earlier entries instead of merging with
                // them.
                dicNet.Clear();

                string iniPath = ContentConfigPath;
                // This branch can only be reached when ContentConfigPath has been reassigned to
                // null or empty, since the default always ends in a file name.
                if (string.IsNullOrEmpty(iniPath))
                {
                    Debug.LogError("WebResPath is null");
                    return;
                }
                Debug.Log("WebResPath:" + iniPath);
                // On Android the streaming assets sit inside the application package, where File
                // cannot open them, so the text is fetched through WWW instead.
                if (Application.platform == RuntimePlatform.Android)
                {
                    // WWWGetText writes into dicNet directly and returns nothing.
                    WWWGetText(iniPath);
                }
                else
                {
                    // A missing file is not logged; dicNet simply stays empty.
                    if (!string.IsNullOrEmpty(iniPath) && File.Exists(iniPath))
                    {
                        String[] lines = File.ReadAllLines(iniPath, Encoding.UTF8);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            String line = lines[i];
                            Debug.Log("WebResPath LiNE:" + line);
                            if (string.IsNullOrEmpty(line))
                                continue;
                            int pos = line.IndexOf('|');
                            // Reading line[0] works because empty lines were skipped above. A line
                            // such as |x still counts and stores x under the empty key.
                            if (line[0] != '#' && pos >= 0)
                            {
                                dicNet[line.Substring(0, pos)] = line.Substring(pos + 1);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, and the entries parsed before it remain
                // in dicNet.
                Debug.LogError(e);
            }

		}


        private static void WWWGetText(String path)
        {
            using (var messagesData = new WWW(path))
            {
                // Spins until the request completes, which blocks the caller and keeps LoadNetUrl
                // synchronous, so dicNet is filled before it returns.
                while (!messagesData.isDone) { }

                // A null error means the download succeeded; otherwise the error is logged and
                // dicNet stays empty.
                if (messagesData.error == null)
                {
                    string text = messagesData.text;
                    using (StringReader reader = new StringReader(text))
                    {
                        Debug.Log("WebResPath234234:");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            Debug.Log("WebResPath:" + line);
                            if (string.IsNullOrEmpty(line))
                                continue;
                            int pos = line.IndexOf('|');
                            if (line[0] != '#' && pos >= 0)
                            {
                                // Uses the same split rule as LoadNetUrl: the first '|' separates
                                // key from value, and a later line overrides an earlier one.
                                dicNet[line.Substring(0, pos)] = line.Substring(pos + 1);
                            }
                        }
                        reader.Close();
                    }
                }
                else
                {
                    Debug.LogError("LoadLoginConfig Error:" + messagesData.error);
                }
            }
        }

        /// <summary>
        /// Loads the settings when needed, then maps the member to its settings key through the
        /// private GetUrl(string). That method logs a missing key and returns an empty string;
        /// otherwise the result is the file's value exactly as written.
        /// </summary>
        public static string GetCsUrl(CsUriType csUriType)
        {
            // An empty dictionary, including one left empty by a missing or failed file, triggers
            // another load on every call.
            if (dicNet == null || dicNet.Count == 0)
            {
                LoadNetUrl();
            }

            string sUri = "";
            try
            {
                switch (csUriType)
                {
                    case CsUriType.Esp_Host:
                        sUri = GetUrl("ESPHOST");
                        break;
                    case CsUriType.Question_Host:
                        sUri = GetUrl("QUESTIONHOST");
                        break;
                    case CsUriType.Cs_Host:
                        sUri = GetUrl("CONTENTHOST");
                        break;
                    case CsUriType.Cs_K12_Info:
                        sUri = GetUrl("K12_INFO");
                        break;
                    case CsUriType.Cs_Chapter_Info:
                        sUri = GetUrl("CHAPTER_INFO");
                        break;
                    case CsUriType.Cs_Tech_Mat:
                        sUri = GetUrl("TEACHING_MAT");
                        break;
                    case CsUriType.Cs_Course_Info:
                        sUri = GetUrl("COURSE_INFO");
                        break;
                    case CsUriType.Cs_Download:
                        sUri = GetUrl("CS_DOWNLOAD");
                        break;
                    case CsUriType.Lc_Resource_Courseware:
                        sUri = GetUrl("RESOURCE_COURSEWARE");
                        break;
                    case CsUriType.Lc_Resource_Ebooks:
                        sUri = GetUrl("RESOURCE_EBOOK");
                        break;
                    case CsUriType.Lc_Resource_Media:
                        sUri = GetUrl("RESOURCE_MEDIA");
                        break;
                    case CsUriType.Lc_Resource_3DModel:
                        sUri = GetUrl("RESOURCE_3DMODEL");
                        break;
                    case CsUriType.Lc_Resource_3DModelType:
                        sUri = GetUrl("RESOURCE_3DMODELTYPE");
                        break;
                    case CsUriType.Lc_Resource_Question:
                        sUri = GetUrl("RESOURCE_QUESTION");
                        break;
                    case CsUriType.Lc_Resource_Question_Normal:
                        sUri = GetUrl("RESOURCE_QUESTION_NORMAL");
                        break;
                    case CsUriType.Lc_Resource_GameQuestion:
                        sUri = GetUrl("RESOURCE_GAMEQUESTION");
                        break;
                    case CsUriType.Lc_Resource_GameQuestion_Normal:
                        sUri = GetUrl("RESOURCE_GAMEQUESTION_NORMAL");
                        break;
                    case CsUriType.Lc_Resource_CoursewareTemplate:
                        sUri = GetUrl("RESOURCE_COURSEWARETEMPLATE");
                        break;
                    case CsUriType.Lc_Resource_VRResource:
                        sUri = GetUrl("RESOURCE_VRRESOURCE");
                        break;
                    case CsUriType.Lc_Resource_VRCourseware:
                        sUri = GetUrl("RESOURCE_VRCOURSEWARE");
                        break;
                    case CsUriType.Lc_Resource_WordCard:
                        sUri = GetUrl("RESOURCE_WORDCARD");
                        break;
                    case CsUriType.Local_Resource_Subject:
                        sUri = GetUrl("RESOURCE_LOCAL_SUBJECT_TOOL");
                        break;
                    case CsUriType.VL_Resource:
                        sUri = GetUrl("VL_RESOURCE");
                        break;
                    case CsUriType.Relation:
                        // This is the only mixed-case key, so the file must spell it Relation
                        // exactly, because lookups are case-sensitive.
                        sUri = GetUrl("Relation");
                        break;
                    case CsUriType.ThreeDModelAni:
                        sUri = GetUrl("RESOURCE_THREEDANI");
                        break;
                    case CsUriType.VL_Client:
                        sUri = GetUrl("VLCLIENT");
                        break;
                    case CsUriType.Cdncs_Host:
                        sUri = GetUrl("CDNCSHOST");
                        break;
                    // None, and any member without a case, leave sUri empty without logging,
                    // unlike a missing settings key.
                    case CsUriType.None:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                Debug.LogError(csUriType + " is null");
            }

            return sUri;
        }

        /// <summary>
        /// Returns the settings entry named after the member if there is one, otherwise a built-in
        /// host name with no scheme or path. A member with no case, such as UC_PreProdHost, gives
        /// an empty string unless the settings file supplies it.
        /// </summary>
        public static string GetHost(HostType hostType)
        {
            string curHost = "";
            // hostType.ToString() yields the member name, so a settings line for UC_AWSAUTH100,
            // for example, replaces the switch below entirely for that member.
            if (TryGetSetting(hostType.ToString(), out string setting))
            {
                return setting;
            }
            try
            {
                switch (hostType)
                {
                    case HostType.UC_Host093:
                        curHost = "aqapi.corp.example";
                        break;
                    case HostType.UC_HostPre093:
                        curHost = "ucbetapi.corp.example";
                        break;
                    case HostType.UC_Host100:
                        curHost = "a.corp.example";
                        break;
                    case HostType.UC_HostPre100:
                        curHost = "authbeta.corp.example";
                        break;
                    case HostType.UC_AWSUC093:
                        curHost = "awsuc.corp.example";
                        break;
                    case HostType.UC_AWSAUTH100:
                        curHost = "awsauth.corp.example";
                        break;
                    case HostType.UC_AWSCA093:
                        curHost = "uc-awsca.corp.example";
                        break;
                    case HostType.UC_AWSCAAUTH100:
                        curHost = "awscaauth.corp.example";
                        break;
                    case HostType.UC_RENRELIA:
                        curHost = "aqapi.partner-a.example";
                        break;
                    case HostType.UC_WELRIRO093:
                        curHost = "uc-partner-b.corp.example";
                        break;
                    case HostType.UC_AWJT100:
                        curHost = "auth-partner-b.corp.example";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                Debug.LogError(hostType + " is null");
            }

            return curHost;
        }

        /// <summary>
        /// Follows the same lookup order as GetHost, but for VUCHostType; the built-in values here
        /// carry their scheme, unlike GetHost's bare host names.
        /// </summary>
        public static string GetVHost(VUCHostType hostType)
        {
            string curHost = "";
            if (TryGetSetting(hostType.ToString(), out string setting))
            {
                return setting;
            }
            try
            {
                switch (hostType)
                {
                    // The first three built-in values use http, and the rest use https.
                    case VUCHostType.V_DEV:
                        curHost = "http://virtual-organization.dev.web.corp.example";
                        break;
                    case VUCHostType.V_DEBUG:
                        curHost = "http://virtual-organization.debug.web.corp.example";
                        break;
                    case VUCHostType.V_QA:
                        curHost = "http://virtual-organization.qa.web.taldanex.corp.example";
                        break;
                    case VUCHostType.V_BETA:
                        curHost = "https://ucvorg-beta.corp.example";
                        break;
                    case VUCHostType.V_PROD:
                        curHost = "https://ucvorg.corp.example";
                        break;
                    case VUCHostType.V_AWS:
                        curHost = "https://awsvorg.corp.example";
                        break;
                    case VUCHostType.V_AWSCA:
                        curHost = "https://vorg-awsca.corp.example";
                        break;
                    case VUCHostType.V_RENRELIA:
                        curHost = "https://vorg.partner-a.example";
                        break;
                    case VUCHostType.V_WELRIRO:
                        curHost = "https://vorg-partner-b.corp.example";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                Debug.LogError(hostType + " is null");
            }

            return curHost;
        }

        /// <summary>
        /// Returns fixed templates without consulting the settings file; callers fill them with
        /// string.Format. FacebookLogin, WeChatCode and WeChatToekn take three values each, while
        /// FacebookGetUserID and FacebookUserPicture take one. FacebookGetUserID is a path with no
        /// host, while FacebookGetUserIDHost is a host with no path.
        /// </summary>
        public static string GetThirdPlat(ThirdPlatUrl type)
        {
            string result = string.Empty;

            try
            {
                switch (type)
                {
                    case ThirdPlatUrl.FacebookLogin:
                        result = "https://www.facebook.com/v3.2/dialog/oauth?" +
                                                "client_id={0}" +
                                                "&redirect_uri={1}" +
                                                "&state={2}" +
                                                "&response_type=token";
                        break;
                    case ThirdPlatUrl.FacebookGetUserID:
                        result = "/me?access_token={0}";
                        break;
                    case ThirdPlatUrl.FacebookGetUserIDHost:
                        result = "https://graph.facebook.com";
                        break;
                    case ThirdPlatUrl.FacebookUserPicture:
                        result = "http://graph.facebook.com/{0}/picture?type=large";
                        break;
                    case ThirdPlatUrl.WeChatCode:
                        result = "https://open.weixin.qq.com/connect/qrconnect?appid={0}&redirect_uri={1}" +
                                                "&response_type=code&scope=snsapi_login&state={2}";
                        break;
                    case ThirdPlatUrl.WeChatToekn:
                        result = "https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}" +
                                        "&secret={1}" +
                                        "&code={2}" +
                                        "&grant_type=authorization_code";
                        break;
                }
                // A type without a case returns an empty string.
                return result;
            }
            catch (Exception)
            {
                // The catch only rethrows, so any exception reaches the caller unchanged, unlike
                // the logging catches elsewhere in this class.
                throw;
            }
        }

        /// <summary>
        /// Returns built-in values only, never reading the settings file. Entries beginning with
        /// '/' are paths with no host, and the rest are complete URLs. Entries containing {0} or
        /// {1} must go through string.Format; for example, VMobileRegister takes two values and
        /// TokenValid takes one.
        /// </summary>
        public static string GetUrl(UriType uriType)
        {
            string sUri = "";
            try
            {
                switch (uriType)
                {
                    // The two entries below end with an empty redirect parameter, so callers
                    // append the redirect address instead of formatting it in.
                    case UriType.QQTPLoginURL:
                        sUri = "https://graph.qq.com/oauth2.0/authorize?response_type=code&client_id=YOUR_QQ_CLIENT_ID&redirect_uri=";
                        break;
                    case UriType.WeiboTPLoginURL:
                        sUri = "https://api.weibo.com/oauth2/authorize?client_id=YOUR_WEIBO_CLIENT_ID&forcelogin=true&redirect_uri=";
                        break;
                    case UriType.RedirectURL:
                        sUri = "http://esp-sso.edu.web.taldanex.corp.example/redirect_third?sso_host=esp-sso.edu.web.taldanex.corp.example&type={0}&fromway=http://ppt-release.edu.web.taldanex.corp.example";
                        break;
                    case UriType.PPTRedirectURL:
                        sUri = "http://ppt-release.edu.web.taldanex.corp.example";
                        break;
                    case UriType.UserCenterBrarerLoginHost:
                        sUri = "esp-sso.edu.web.taldanex.corp.example";
                        break;
                    case UriType.UserCenterBearerTokenLoginUrl:
                        // This path ends in an empty session id value, so the caller appends the
                        // id.
                        sUri = "/v0.1/get_token_info?session_id=";
                        break;
                    case UriType.Token:
                        sUri = "/tokens";
                        break;
                    case UriType.BearToken:
                        sUri = "/v0.93/bearer_tokens";
                        break;
                    case UriType.BearTokenValid:
                        sUri = "/bearer_tokens/{0}/actions/valid";
                        break;
                    case UriType.TokenValid:
                        sUri = "/tokens/{0}/actions/valid";
                        break;
                    case UriType.TokenClone:
                        sUri = "/tokens/{0}/actions/clone";
                        break;
                    case UriType.EdmodoURL:
                        sUri = "https://api.edmodo.com/oauth/authorize?client_id=YOUR_EDMODO_CLIENT_ID&redirect_uri=https://edmodo-callback.aws.stg.partner-c.example/vrdesktopapp&scope=basic&response_type=token&state={0}";
                        break;
                    case UriType.Smses:
                        sUri = "/smses";
                        break;
                    case UriType.VSmses:
                        sUri = "/virtual_organizations/{0}/smses";
                        break;
                    case UriType.SmsRegister0_93:
                        sUri = "/users?auto_login={0}";
                        break;
                    case UriType.SmsRegister1_0:
                        sUri = "/users/mobiles?auto_login={0}";
                        break;
                    case UriType.Session:
                        sUri = "/session";
                        break;
                    case UriType.VToken:
                        sUri = "/virtual_organizations/{0}/tokens";
                        break;
                    case UriType.VMobileRegister:
                        sUri = "/virtual_organizations/{0}/users?auto_login={1}";
                        break;
                    case UriType.SessionIdentifyCode:
                        sUri = "/sessions/{0}/identify_code";
                        break;
                    case UriType.SessionIdentifyCodeValid:
                        sUri = "/sessions/{0}/identify_code/actions/valid";
                        break;
                    case UriType.ThirdTokens:
                        sUri = "/third_tokens";
                        break;
                    case UriType.EmailRegister0_93:
                        sUri = "/emails/actions/register?auto_login={0}&lang={1}";
                        break;
                    case UriType.EmailRegister1_0:
                        sUri = "/users/emails?auto_login={0}&lang={1}";
                        break;
                    case UriType.EmailSendResetPwdCode:
                        sUri = "/emails/password/actions/reset?lang={0}";
                        break;
                    case UriType.ChangePassword:
                        sUri = "/users/{0}/password/actions/modify";
                        break;
                    case UriType.MobileResetPassword:
                        sUri = "/users/password/actions/reset";
                        break;
                    case UriType.None:
                        break;
                    default:
                        break;
                }

            }
            catch (Exception)
            {
                Debug.LogError(uriType + " is null");
            }
            return sUri;
        }

        // A host named in the settings file (a "UC_Host093|host:port" line) instead of the built-in one.
        internal static bool TryGetSetting(string key, out string value)
        {
            if (dicNet == null || dicNet.Count == 0)
            {
                LoadNetUrl();
            }
            return dicNet.TryGetValue(key, out value);
        }

        /// <summary>
        /// Does not load the settings itself, so it relies on GetCsUrl having loaded them first. It
        /// is chosen over GetUrl(UriType) because its argument is a string.
        /// </summary>
        private static string GetUrl(string key)
        {
            if (dicNet.ContainsKey(key))
            {
                return dicNet[key];
            }
            else
            {
                Debug.LogError(key + " is null");
                return string.Empty;
            }
        }
    }
}
