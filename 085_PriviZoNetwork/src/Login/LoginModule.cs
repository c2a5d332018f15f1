/*
 * Holds the app's single login state and fills it in several ways: username and password, refresh
 * token, token clone or token validation from a MAC authorization string, or third-party callbacks
 * parsed here. Each request goes to the host chosen by SetUCHost, with a path prefixed by
 * GetUCVersion. On success a path replaces or updates Login, sets isLogin and raises its public
 * UnityAction. Without an earlier SetUCHost, the UCHost getter falls back to v0.93 and PROD.
 * Signed requests take nonces from GetCurrTime, so OffsetTime shifts their timestamps.
 */
using BestHTTP;
using PriviZo.Network.GLSlim;
using PriviZo.Network.Json;
using PriviZo.Network.Login.Data;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
namespace PriviZo.Network.Login
{
    public class LoginModule
    {
        /// <summary>
        /// Set only by OnTPLoginBearerLogin; GetLoginAccessToken sends nothing until it is true.
        /// </summary>
        private bool _hasBearerToken = false;
        public bool isLogin = false;
        private static object locker = new object();
        private static LoginModule _instance;
        /// <summary>
        /// Creates the instance on the first access that finds none; later accesses return the
        /// stored one.
        /// </summary>
        public static LoginModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        _instance = new LoginModule();
                    }
                }
                return _instance;
            }
        }
        private LoginData _login;
        /// <summary>
        /// The getter never returns null: if no login was stored or null was assigned, it stores a
        /// new empty LoginData("", "") first.
        /// </summary>
        internal LoginData Login
        {
            get
            {
                if (_login == null)
                {
                    _login = new LoginData("", "");

                }
                return _login;
            }
            set
            {
                _login = value;
            }
        }

        private LoginData _bearerLogin;

        public LoginData BearerLoginData
        {
            get { return _bearerLogin; }
        }
        /// <summary>
        /// Raw response text from the most recent refresh-token reply, exposed through DataString.
        /// </summary>
        private string _dataString = string.Empty;
        public string DataString
        {
            get { return _dataString; }
        }

        private string _uchost;
        /// <summary>
        /// Added to DateTime.Now in GetCurrTime, so every nonce and MAC timestamp moves with it; it
        /// is zero until set.
        /// </summary>
        public TimeSpan _offsetTime;

        /// <summary>
        /// Raised by most login paths with the args their caller passed in, so several callers can
        /// share one handler and tell their calls apart.
        /// </summary>
        public UnityAction<object[]> onLoginComplete;
        public UnityAction<HTTPRequest, object[]> onLoginFailed;

        public UnityAction onLogoffComplete;

        public UnityAction<object[]> onTokenLoginComplete;
        public UnityAction<HTTPRequest, object[]> onTokenLoginFailed;

        public UnityAction onTokenValidLoginComplete;
        public UnityAction<HTTPRequest, object[]> onTokenLoginValidFailed;

        public LoginData GetLoginData()
        {
            return Login;
        }
        public string GetNickName()
        {
            return Login.nickName;
        }
        public string GetUserName()
        {
            return Login.username;
        }
        private string GetPassword()
        {
            return Login.password;
        }
        private string GetPasswords()
        {
            return Login.loginRequestData.password;
        }
        public string GetUserId()
        {
            return Login.user_id;
        }
        public string GetAccessToken()
        {
            return Login.access_token;
        }
        public string GetRefreshToken()
        {
            return Login.refresh_token;
        }
        public string GetMackey()
        {
            return Login.mac_key;
        }
        public string GetServerTime()
        {
            return Login.server_time;
        }
        public string GetExpiresTime()
        {
            return Login.expires_at;
        }
        public static string TALDANEX_APP_ID { get; set; }
        public static string Device_id { get; set; }

        public static string WeChatAppSecret { get; set; }
        /// <summary>
        /// An empty host makes the getter call SetUCHost with defaults, which also resets the
        /// stored version and environment to v0_93 and PROD.
        /// </summary>
        private string UCHost
        {
            get
            {
                if (string.IsNullOrEmpty(_uchost))
                {
                    SetUCHost(UCHostVersion.v0_93, UCHostEnvironment.PROD);
                }
                return _uchost;
            }
            set
            {
                _uchost = value;
            }
        }
        public TimeSpan OffsetTime
        {
            get { return _offsetTime; }
            set { _offsetTime = value; }
        }
        public string GetUCHost()
        {
            return UCHost;
        }

        /// <summary>
        /// Returns the enum's integer, so v0_93 is 0 and v1_0 is 1; LoginFlow forces its session
        /// route on 1.
        /// </summary>
        public int GetUCHostVersionType()
        {
            return (int)_ucHostVersion;
        }
        public int GetUCEnvironmentType()
        {
            return (int)_ucHostEnvironment;
        }

        public enum UCHostVersion
        {
            v0_93,
            v1_0
        }
        public enum UCHostEnvironment
        {
            //生产
            PROD,
            //预生产
            PREPROD,
            //AWS上的UC
            AWSUC,
            //AWSCA
            UC_AWSCA,
            DYEJIA,
            //外交通
            UCWJT
        }
        private UCHostVersion _ucHostVersion = UCHostVersion.v0_93;
        private UCHostEnvironment _ucHostEnvironment = UCHostEnvironment.PROD;
        /// <summary>
        /// Only the environment picks the host; the version is stored and used later by
        /// GetUCVersion for the path prefix. For example, (v1_0, PREPROD) gives the UC_HostPre093
        /// host with the "/v1.0" prefix. PROD and any unlisted value fall to UC_Host093.
        /// </summary>
        public void SetUCHost(UCHostVersion uchostVer = UCHostVersion.v0_93, UCHostEnvironment env = UCHostEnvironment.PROD)
        {
            _ucHostVersion = uchostVer;
            _ucHostEnvironment = env;
            UrlManager.HostType hostType;
            switch (env)
            {
                case UCHostEnvironment.PREPROD:
                    hostType = UrlManager.HostType.UC_HostPre093;
                    break;
                case UCHostEnvironment.AWSUC:
                    hostType = UrlManager.HostType.UC_AWSUC093;
                    break;
                case UCHostEnvironment.UC_AWSCA:
                    hostType = UrlManager.HostType.UC_AWSCA093;
                    break;
                case UCHostEnvironment.DYEJIA:
                    hostType = UrlManager.HostType.UC_RENRELIA;
                    break;
                case UCHostEnvironment.UCWJT:
                    hostType = UrlManager.HostType.UC_WELRIRO093;
                    break;
                default:
                    hostType = UrlManager.HostType.UC_Host093;
                    break;
            }
            UCHost = UrlManager.GetHost(hostType);

        }
        /// <summary>
        /// Path prefix placed before every user-center URL; any value other than v1_0 maps to
        /// "/v0.93".
        /// </summary>
        internal string GetUCVersion()
        {
            switch (_ucHostVersion)
            {
                case UCHostVersion.v1_0:
                    return "/v1.0";
                default:
                    return "/v0.93";
            }
        }
        /// <summary>
        /// Both values are static and shared; LoginFlow reads Device_id when it asks for a session.
        /// </summary>
        public void Init(string taldanexAppId = "", string device_id = "")
        {
            TALDANEX_APP_ID = taldanexAppId;
            Device_id = device_id;
        }
        /// <summary>
        /// Keeps the bearer login so GetLoginAccessToken can put its access_token in the
        /// Authorization header.
        /// </summary>
        private void OnTPLoginBearerLogin(LoginData loginData)
        {
            _hasBearerToken = true;
            _bearerLogin = loginData;
        }

        /// <summary>
        /// Success replaces the whole Login object rather than updating its fields. Failures go to
        /// onLoginFailed through CLoginS.
        /// </summary>
        public void CLogin(string username = null, string password = null, string orgname = "ND", params object[] args)
        {

            CLoginS(

                        username, password, orgname,
                        delegate (LoginData loginData)
                        {
                            isLogin = true;
                            Login = loginData;
                            if (onLoginComplete != null)
                            {
                                onLoginComplete(args);
                            }
                        },
                        onLoginFailed);

        }
        /// <summary>
        /// Sends the caller's LoginData as it is, with none of the login-name, organisation or
        /// password preparation done in CLoginS.
        /// </summary>
        public void CLogin(LoginData loginInfo, params object[] args)
        {
            LoginRequest.CLoginS(
                           loginInfo,
                       delegate (LoginData loginData)
                       {
                           isLogin = true;
                           this.Login = loginData;
                           if (onLoginComplete != null)
                           {
                               onLoginComplete(args);
                           }
                       },
                       onLoginFailed).Connect();
        }
        /// <summary>
        /// Clears the state locally without any request. onLogoffComplete fires only if a login was
        /// active, and it fires before the fields are cleared. The fields are nulled in place on
        /// the same Login object, so username and nickName survive.
        /// </summary>
        public void CLogoff()
        {
            if (onLogoffComplete != null && isLogin)
            {
                onLogoffComplete();
            }

            isLogin = false;
            Login.loginRequestData.login_name = null;
            Login.loginRequestData.password = null;
            Login.password = null;
            Login.user_id = null;
            Login.access_token = null;
            Login.refresh_token = null;
            Login.mac_key = null;
            Login.expires_at = null;
            Login.server_time = null;

        }
        /// <summary>
        /// The refresh reply carries no username, so the name passed in is written back before the
        /// result becomes Login.
        /// </summary>
        public void RefreshTokenLogin(string username, string refreshToken, int persist = 0, params object[] args)
        {
            RefreshTokenS(refreshToken, persist, delegate (LoginData loginData)
            {
                loginData.username = username;
                isLogin = true;
                this.Login = loginData;
                if (onLoginComplete != null)
                {
                    onLoginComplete(args);
                }
            }, onLoginFailed);
        }

        /// <summary>
        /// The URL is built from the version prefix, the token path, the refresh token and the
        /// persist flag. For example, with v0_93 and persist 0 it ends in
        /// "/&lt;refreshToken&gt;/actions/refresh?persist=0". The StringBuilder stays empty, so the
        /// POST body is an empty string.
        /// </summary>
        public void RefreshTokenS(string refreshToken, int persist = 0, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("");
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            headers["Accept"] = "application/json";
            var url = GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.Token) + "/" + refreshToken + "/actions/refresh?persist=" + persist;
            NetworkRequest request = new NetworkRequest(UCHost, url, OnRefreshTokenSCallback, HTTPMethods.Post);
            request.data = sb.ToString();
            request.onRequestFinishedError += error;
            request.scheme = "https://";
            LoginTool.AddHeaders(request);
            // The callback goes through Connect rather than the constructor;
            // OnRefreshTokenSCallback reads it back as the first arg.
            request.Connect(callback);
        }

        /// <summary>
        /// With no response nothing is parsed or called. Otherwise the raw text is kept in
        /// _dataString before deserializing, and the callback, if present, gets the refreshed data
        /// without touching Login.
        /// </summary>
        private void OnRefreshTokenSCallback(HTTPRequest request, params object[] args)
        {
            if (request.Response != null)
            {
                string vStr = request.Response.DataAsText;
                _dataString = vStr;
                LoginData refreshLoginData = JsonConvert.ToObject<LoginData>(vStr);
                if (args != null && args.Length > 0)
                {
                    UnityAction<LoginData> callback = LoginTool.GetArg<UnityAction<LoginData>>(args, 0);
                    if (callback != null)
                    {
                        callback(refreshLoginData);
                    }
                }
            }
        }
        /// <summary>
        /// Signs with the current Login, so it returns a usable header only after a login has
        /// filled mac_key and access_token.
        /// </summary>
        public string GetLoginHeader(HTTPMethods method, string url, string host)
        {
            return GetLoginSHeader(Login, method, url, host);
        }
        /// <summary>
        /// Returns GetTokenCloneS's result: false means no request was made because the MAC id or
        /// token data could not be read from data.
        /// </summary>
        public bool GetTokenClone(string data,
          string method = "GET", UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            bool result = GetTokenCloneS(data, method, delegate (LoginData loginData)
            {
                isLogin = true;
                Login = loginData;
                if (callback != null)
                {
                    callback(loginData);
                }
            }, error);
            return result;
        }
        public enum ThirdPlatformType
        {
            QQ,
            WEIXIN,
            WEIXINSERVER,
            SINAWB,
            EDMODO,
            FACEBOOK
        }
        /// <summary>
        /// QQ and SINAWB return the base login URL followed by a URL-escaped redirect that carries
        /// the platform tag ("qq" or "sinawb"). The other types return a complete URL from
        /// UrlManager, and unknown types return an empty string.
        /// </summary>
        public string GetThirdPlatformLoginURL(ThirdPlatformType type)
        {
            string url;
            string redirectUrl;
            switch (type)
            {
                case ThirdPlatformType.QQ:
                    url = UrlManager.GetUrl(UrlManager.UriType.QQTPLoginURL);
                    redirectUrl = string.Format(UrlManager.GetUrl(UrlManager.UriType.RedirectURL), "qq");
                    break;
                case ThirdPlatformType.WEIXIN:
                case ThirdPlatformType.WEIXINSERVER:
                    return UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.WeChatCode);
                case ThirdPlatformType.SINAWB:
                    url = UrlManager.GetUrl(UrlManager.UriType.WeiboTPLoginURL);
                    redirectUrl = string.Format(UrlManager.GetUrl(UrlManager.UriType.RedirectURL), "sinawb");
                    break;
                case ThirdPlatformType.EDMODO:
                    return UrlManager.GetUrl(UrlManager.UriType.EdmodoURL);
                case ThirdPlatformType.FACEBOOK:
                    return UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.FacebookLogin);
                default:
                    return string.Empty;
            }
            string escapedURL = WWW.EscapeURL(redirectUrl);
            string result = url + escapedURL;
            return result;
        }

        /// <summary>
        /// Routes the data returned by a third-party login page. WEIXINSERVER and SINAWB are
        /// accepted but do nothing, and QQ falls to the default branch, where responseData is used
        /// as the session id. Any exception is logged and rethrown to the caller.
        /// </summary>
        public void OnTPLoginCallBack(object responseData, ThirdPlatformType type, params object[] args)
        {
            try
            {
                switch (type)
                {
                    case ThirdPlatformType.WEIXIN:
                        WeChatLogin(responseData, args);
                        break;
                    case ThirdPlatformType.WEIXINSERVER:
                        break;
                    case ThirdPlatformType.SINAWB:
                        break;
                    case ThirdPlatformType.EDMODO:
                        EdmodoLogin(responseData.ToString(), args);
                        break;
                    case ThirdPlatformType.FACEBOOK:
                        FacebookLogin(responseData, args);
                        break;
                    default:
                        GetLoginAccessToken(responseData.ToString(), args);
                        break;
                }
            }
            catch (Exception)
            {
                Debug.Log("登录失败");
                throw;
            }

        }

        /// <summary>
        /// Passing method selects the overload of GetTokenValidS that returns whether a request was
        /// sent.
        /// </summary>
        public bool GetTokenValidLogin(string data, string method = "GET")
        {
            return GetTokenValidS(data, method, delegate (LoginData loginData)
             {
                 isLogin = true;
                 Login = loginData;
                 if (onTokenValidLoginComplete != null)
                 {
                     onTokenValidLoginComplete();
                 }
             }, onTokenLoginValidFailed);
        }

        public void FacebookLogin(object data, params object[] args)
        {
            // Anything other than ThirdTokenRequestData is ignored without a callback.
            ThirdTokenRequestData requestData = data as ThirdTokenRequestData;
            if (requestData != null)
            {
                // third_access_token holds a redirect URL here; only its fragment is read, and
                // nothing happens unless the fragment starts with "#access_token=".
                string url = GetUrlFragment(requestData.third_access_token);
                if (url.StartsWith("#access_token="))
                {
                    // Dropping the "#" lets the fragment be split like a query string, e.g.
                    // "access_token=abc&expires_in=60" gives access_token=abc and expires_in=60.
                    url = url.Replace("#access_token=", "access_token=");
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    string[] parameters = url.Split('&');
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        // Each pair is split on every '='; only the first two pieces are used, a
                        // pair with no '=' throws on index 1, and a repeated key throws from
                        // Dictionary.Add.
                        string[] keyValueArrary = parameters[i].Split('=');
                        string key = keyValueArrary[0] ?? string.Empty;
                        if (key.Contains("?"))
                        {
                            key = key.Remove(0, key.LastIndexOf("?") + 1);
                        }
                        string value = keyValueArrary[1] ?? string.Empty;
                        dic.Add(key, value);
                    }
                    string ac_token = dic["access_token"];
                    FacebookLogin facebookLogin = new FacebookLogin();
                    // The parsed token replaces the URL in requestData before it goes to
                    // UCFacebookLogin.
                    requestData.third_access_token = ac_token;
                    facebookLogin.UCFacebookLogin(ac_token,
                        requestData,
                        Login,
                            delegate (LoginData loginData)
                            {
                                isLogin = true;
                                Login = loginData;
                                if (onLoginComplete != null)
                                {
                                    onLoginComplete(args);
                                }
                            },
                            onLoginFailed);

                }
            }
        }

        private string GetUrlFragment(string url)
        {
            var curUri = new System.Uri(url);
            return curUri.Fragment;
        }
        /// <summary>
        /// Turns the query of url into a key-value map. For example, "?code=123&amp;state=x" gives
        /// code=123 and state=x, because the leading "?" is cut from the first key through
        /// LastIndexOf. Splitting follows the same rules as the fragment parsing in FacebookLogin.
        /// </summary>
        private Dictionary<string, string> GetUrlQuery(string url)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            Uri u1 = new Uri(url);
            string[] parameters = u1.Query.Split('&');
            if (u1.Query == "?")
            {
                return dic;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValueArrary = parameters[i].Split('=');
                string key = keyValueArrary[0] ?? string.Empty;
                if (key.Contains("?"))
                {
                    key = key.Remove(0, key.LastIndexOf("?") + 1);
                }
                string value = keyValueArrary[1] ?? string.Empty;
                dic.Add(key, value);
            }
            return dic;
        }
        /// <summary>
        /// WeChatLogin
        /// </summary>
        public void WeChatLogin(object data, params object[] args)
        {
            ThirdTokenRequestData requestData = data as ThirdTokenRequestData;
            if (requestData != null)
            {
                // third_access_token holds the redirect URL; login goes on only when its query has
                // a "code" parameter, and otherwise returns without any callback.
                Dictionary<string, string> dic = GetUrlQuery(requestData.third_access_token);
                if (dic.ContainsKey("code"))
                {
                    string code = dic["code"];
                    WeChatLogin weChatLogin = new WeChatLogin();
                    // The secret is the static WeChatAppSecret, so it must be set before this
                    // runs.
                    string secert = WeChatAppSecret;
                    weChatLogin.UCWeChatLogin(code, secert, requestData, Login,
                        delegate (LoginData loginData)
                        {
                            isLogin = true;
                            Login = loginData;
                            if (onLoginComplete != null)
                            {
                                onLoginComplete(args);
                            }
                        },
                        onLoginFailed);
                }
            }
        }

        /// <summary>
        /// Clones a session from an existing access token. The MAC is computed from mackey, a nonce
        /// based on GetCurrTime, "POST", the URL and the host, and these same values go into a JSON
        /// body built by hand. For example, with v0_93 the path is
        /// "/v0.93/tokens/&lt;accessToken&gt;/actions/clone".
        /// </summary>
        public void TokenLogin(string accessToken, string mackey, params object[] args0)
        {
            string url = GetUCVersion() + "/tokens/" + accessToken + "/actions/clone";
            NetworkRequest request = new NetworkRequest(UCHost, url, OnTokenLoginComplete, HTTPMethods.Post);
            string nonce = MathMethods.GetNonce(GetCurrTime());
            string method = "POST";
            string mac = MathMethods.Hmac(mackey, nonce, method, url, UCHost);
            string data = "{\"mac\":\"" + mac + "\",\"nonce\":\"" + nonce + "\",\"http_method\":\"" + method + "\",\"request_uri\":\"" + url + "\",\"host\":\"" + UCHost + "\"}";
            request.data = data;
            request.onRequestFinishedError += onTokenLoginFailed;
            request.scheme = "https://";
            LoginTool.AddHeaders(request);
            // Version and environment go through Connect as args 0 and 1, and OnTokenLoginComplete
            // stores them on Login.
            request.Connect((int)_ucHostVersion, (int)_ucHostEnvironment);
        }
        /// <summary>
        /// Acts only on a 200 response. Unlike CLogoff, it raises onLogoffComplete without checking
        /// isLogin and before the fields are cleared.
        /// </summary>
        private void OnLogoff(HTTPRequest request = null, params object[] args)
        {
            if (request.Response != null && request.Response.StatusCode == 200)
            {
                isLogin = false;
                if (onLogoffComplete != null)
                {
                    onLogoffComplete();
                }
                Login.loginRequestData.login_name = null;
                Login.loginRequestData.password = null;
                Login.password = null;
                Login.user_id = null;
                Login.access_token = null;
                Login.refresh_token = null;
                Login.mac_key = null;
                Login.expires_at = null;
                Login.server_time = null;
            }
        }
        /// <summary>
        /// Fields match the keys of the JSON body in TokenLogin; GetTokenValidS and GetTokenCloneS
        /// serialize it as their request body.
        /// </summary>
        internal class TokenData
        {
            public string mac;
            public string nonce;
            public string http_method;
            public string request_uri;
            public string host;
        }
        /// <summary>
        /// Parses into the existing Login object instead of replacing it, so fields the reply lacks
        /// are kept. On a parse failure onTokenLoginFailed gets a null request, and the exception
        /// is rethrown.
        /// </summary>
        private void OnTokenLoginComplete(HTTPRequest request, params object[] args)
        {
            if (request.Response != null)
            {
                try
                {
                    LoginResponseData loginData = JsonConvert.ToObject<LoginResponseData>(request.Response.DataAsText);
                    LoginTool.ParseLoginInfo(loginData, Login);
                    Login.ucHostVersion = LoginTool.GetArg<int>(args, 0);
                    Login.ucHostEnvironment = LoginTool.GetArg<int>(args, 1);
                    isLogin = true;
                    if (onTokenLoginComplete != null)
                    {
                        onTokenLoginComplete(args);
                    }
                }
                catch (Exception)
                {
                    onTokenLoginFailed(null, args);
                    throw;
                }

            }
        }
        /// <summary>
        /// Sends only after OnTPLoginBearerLogin has stored a bearer token and when sessionid is
        /// not empty; otherwise it returns without any callback. sessionid is appended directly to
        /// the bearer-login URL.
        /// </summary>
        private void GetLoginAccessToken(string sessionid, params object[] args)
        {
            if (_hasBearerToken && !string.IsNullOrEmpty(sessionid))
            {
                NetworkRequest request = new NetworkRequest(UrlManager.GetUrl(UrlManager.UriType.UserCenterBrarerLoginHost),
                    UrlManager.GetUrl(UrlManager.UriType.UserCenterBearerTokenLoginUrl) + sessionid,
                    OnLoginAccessTokenCallBack, HTTPMethods.Get);
                // The token is wrapped in double quotes inside the Bearer header value.
                request.Headers.Add("Authorization", string.Format("Bearer \"{0}\"", _bearerLogin.access_token));
                request.onRequestFinishedError += onLoginFailed;
                LoginTool.AddHeaders(request);
                request.Connect(args);
            }
            else
            {

            }
        }

        /// <summary>
        /// The token part updates Login in place and is also kept as loginResponseData; the
        /// nickname comes from the info part of the same reply.
        /// </summary>
        private void OnLoginAccessTokenCallBack(HTTPRequest request, params object[] args)
        {
            if (request.Response != null)
            {
                string vStr = request.Response.DataAsText;
                try
                {
                    TPLoginData tpLoginData = JsonConvert.ToObject<TPLoginData>(vStr);
                    LoginTool.ParseLoginInfo(tpLoginData.token, Login);
                    Login.loginResponseData = tpLoginData.token;
                    isLogin = true;
                    Login.nickName = tpLoginData.info.nick_name;
                    if (onLoginComplete != null)
                    {
                        onLoginComplete(args);
                    }

                }
                catch (Exception)
                {
                    throw;
                }


            }
        }
        /// <summary>
        /// Returns false when url lacks the fixed inject-token prefix. Otherwise every copy of the
        /// prefix is removed, the rest is Base64-decoded as UTF-8 JSON and logged in with; decode
        /// or parse errors are written to the console and rethrown.
        /// </summary>
        public bool EdmodoLogin(string url, params object[] args)
        {
            try
            {
                if (url.Contains("https://login.example/oauth/inject-token.html?type=edmodo&token="))
                {
                    url = url.Replace("https://login.example/oauth/inject-token.html?type=edmodo&token=", string.Empty);
                    string data = MathMethods.Base64Decode(Encoding.UTF8, url);
                    OnLoginJsonLogin(data, args);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
        /// <summary>
        /// Updates Login in place from the decoded JSON and keeps the parsed object as
        /// loginResponseData.
        /// </summary>
        private void OnLoginJsonLogin(string data, params object[] args)
        {
            try
            {
                LoginResponseData loginData = JsonConvert.ToObject<LoginResponseData>(data);
                LoginTool.ParseLoginInfo(loginData, Login);
                Login.loginResponseData = loginData;
                isLogin = true;
                if (onLoginComplete != null)
                {
                    onLoginComplete(args);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
        /// <summary>
        /// Omitting method makes this call resolve to the void GetTokenValidS overload, which works
        /// on a URL carrying a Base64 header.
        /// </summary>
        private void GetTokenValid(string data, params object[] args)
        {
            GetTokenValidS(data, delegate (LoginData loginData)
            {
                isLogin = true;
                Login = loginData;
                if (onLoginComplete != null)
                {
                    onLoginComplete(args);
                }
            }, onLoginFailed);
        }

        #region AWS

        public void CLoginS(string username = null, string password = null, string orgname = "ND", UnityAction<LoginData> callBack = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            LoginData logInData = new LoginData(username, password);
            logInData.username = username;
            logInData.loginRequestData = new LoginRequestData();
            if (username.Contains("@"))
            {
                var last = username.LastIndexOf('@');
                string name = username.Remove(last);
                string domain = username.Remove(0, last + 1);//如果以@结尾，返回内容为空
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(domain))
                {
                    //内网 个人
                    if (!domain.Contains("."))
                    {
                        orgname = string.Empty;
                    }
                }

            }
            logInData.loginRequestData.login_name = username;
            // Only the encrypted password goes into the request data; the plain password stays on
            // the LoginData made from the constructor arguments.
            logInData.loginRequestData.password = LoginTool.EncryptPassword(password);
            logInData.loginRequestData.org_name = orgname;
            logInData.ucHostVersion = (int)_ucHostVersion;
            logInData.ucHostEnvironment = (int)_ucHostEnvironment;
            LoginRequest.CLoginS(logInData, callBack, error).Connect();
        }
        /// <summary>
        /// data must contain "//". The host is the text between "//" and the next "/", while the
        /// request URI is always "/" and the method always GET. The first 29 characters are dropped
        /// and the rest is Base64-decoded into a MAC authorization text. The MAC id, mac and nonce
        /// values are then cut out with regex lookarounds.
        /// </summary>
        public void GetTokenValidS(string data, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string url2 = data.Remove(0, (data.IndexOf("//") + 2));
                string host = (url2.Remove(url2.IndexOf("/"), url2.Length - url2.IndexOf("/")));
                string uri = "/";
                string requestinfo = data.Remove(0, 29);
                var bytes = Convert.FromBase64String(requestinfo);
                string str = System.Text.Encoding.Default.GetString(bytes);
                string pattern1 = "(?<=MAC id=\").*?(?=\",nonce)";
                var rs1 = Regex.Matches(str, pattern1);
                // This "nonce" holds the MAC id value and is passed separately to GetTokenValid;
                // the nonce placed in the body is requestnonce. If any pattern does not match,
                // indexing rs1[0] throws.
                string nonce = rs1[0].Value;
                string pattern2 = "(?<=mac=\").*?(?=\")";
                rs1 = Regex.Matches(str, pattern2);
                string mac = rs1[0].Value;
                string pattern3 = "(?<=nonce=\").*?(?=\",mac)";
                rs1 = Regex.Matches(str, pattern3);
                string requestnonce = rs1[0].Value;
                string method = "GET";
                var str2 = "{\"mac\":\"" + mac + "\",\"nonce\":\"" + requestnonce + "\",\"http_method\":\"" + method + "\",\"request_uri\":\"" + uri + "\",\"host\":\"" + host + "\"}";
                LoginData loginInfo = new LoginData("", "");
                loginInfo.ucHostVersion = (int)_ucHostVersion;
                loginInfo.ucHostEnvironment = (int)_ucHostEnvironment;

                TokenValidRequest.GetTokenValid(str2, nonce, loginInfo, callback, error).Connect();
            }
            else
            {

            }
        }
        /// <summary>
        /// Returns false for empty data, for data without a MAC id, or when
        /// LoginTool.TokenDataCreate gives null. It returns true only after the validation request
        /// has been connected. As in the other overload, the MAC id goes to GetTokenValid as its
        /// nonce argument.
        /// </summary>
        public bool GetTokenValidS(string data, string method = "GET", UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    string pattern1 = "(?<=MAC id=\").*?(?=\",nonce)";
                    MatchCollection vMatchCollection = Regex.Matches(data, pattern1);

                    string nonce = string.Empty;
                    if (vMatchCollection != null && vMatchCollection.Count > 0)
                    {
                        nonce = vMatchCollection[0].Value;
                    }
                    else
                    {
                        return false;
                    }

                    TokenData tokenData = LoginTool.TokenDataCreate(data, method);
                    if (tokenData == null)
                    {
                        return false;
                    }

                    string requestBody = JsonConvert.ToJson(tokenData);
                    LoginData loginInfo = new LoginData("", "");
                    loginInfo.ucHostVersion = (int)_ucHostVersion;
                    loginInfo.ucHostEnvironment = (int)_ucHostEnvironment;
                    var request = TokenValidRequest.GetTokenValid(requestBody, nonce, loginInfo, callback, error);
                    request.Connect();
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same checks and return values as the returning GetTokenValidS, but hands the
        /// body to TokenCloneRequest.GetTokenClone.
        /// </summary>
        public bool GetTokenCloneS(string data, string method = "GET", UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    string pattern1 = "(?<=MAC id=\").*?(?=\",nonce)";
                    MatchCollection vMatchCollection = Regex.Matches(data, pattern1);

                    string nonce = string.Empty;
                    if (vMatchCollection != null && vMatchCollection.Count > 0)
                    {
                        nonce = vMatchCollection[0].Value;
                    }
                    else
                    {
                        return false;
                    }

                    TokenData tokenData = LoginTool.TokenDataCreate(data, method);
                    if (tokenData == null)
                    {
                        return false;
                    }

                    string requestBody = JsonConvert.ToJson(tokenData);
                    LoginData loginInfo = new LoginData("", "");
                    loginInfo.ucHostVersion = (int)_ucHostVersion;
                    loginInfo.ucHostEnvironment = (int)_ucHostEnvironment;
                    TokenCloneRequest.GetTokenClone(requestBody, nonce, loginInfo, callback, error);
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Builds a MAC Authorization value for a request. The method name is upper-cased, so
        /// HTTPMethods.Post signs as "POST". The MAC uses loginData.mac_key over the nonce, method,
        /// url and host, and MathMethods.Authorization combines it with access_token and the nonce.
        /// A null loginData gives an empty string.
        /// </summary>
        public string GetLoginSHeader(LoginData loginData, HTTPMethods method, string url, string host)
        {
            if (loginData != null)
            {
                string nonce = MathMethods.GetNonce(GetCurrTime());
                string str_method = method.ToString().ToUpper();
                string mac = MathMethods.Hmac(loginData.mac_key, nonce, str_method, url, host);
                string Auth = MathMethods.Authorization(loginData.access_token, nonce, mac);
                return Auth;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Local time plus OffsetTime; with the default zero offset it is plain DateTime.Now.
        /// </summary>
        public DateTime GetCurrTime()
        {
            if (_offsetTime != null)
            {
                return DateTime.Now + _offsetTime;
            }
            else
            {
                return DateTime.Now;
            }
        }
    }
}
