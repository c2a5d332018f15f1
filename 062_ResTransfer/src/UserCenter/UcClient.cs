/*
 * Wraps the user-center REST endpoints: login, token validation and refresh, third-party login,
 * user lookup, server time, session, registration and account check. Each method builds a URL on
 * the UC host from ResTransferCompontent and sends it through TaldanexApiClient, or through
 * HttpClientAdapt for Login. It then hands the parsed reply, or null, to the caller's callback.
 * Calls that need a signature get it from SecurityTaldanexApiClient, which reads the token
 * UCManager stored at login. Nothing here stores a result; that is left to callers such as
 * UCManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using ResTransfer.Common.HttpClient;

namespace ResTransfer.UserCenter
{
    /// <summary>
    /// Request body for Login, holding the name and password exactly as given.
    /// </summary>
    public class LoginData
    {

        public string login_Name;
        public string password;

        public LoginData(string name, string pwd)
        {
            login_Name = name;
            password = pwd;
        }
    }

    public class UcClient
    {

	    private readonly TaldanexApiClient client = new TaldanexApiClient();
		private readonly SecurityTaldanexApiClient securityClient = new SecurityTaldanexApiClient();

	    public void Login(string login_Name, string password, string org_Name, string imei, string device_Type, string devic_eDesc,
	        Action<UcMacToken> finished)
	    {

            UcMacToken token = new UcMacToken();

		    // The tokens endpoint is built with RequestUrlHelper on the UC host instead of GetUrl.
		    RequestUrlHelper httpClient = new RequestUrlHelper(ResTransferCompontent.Instance.GetUCHost());

            httpClient.SetFunName("tokens");

            Uri uriString = httpClient.GetUri();

		    LoginData data = new LoginData(login_Name, password);

            Dictionary<string, string> dicHeader = new Dictionary<string, string>();

            // No headers are added, so the login request is sent unsigned; finished receives
            // whatever HttpClientAdapt passes back.
            HttpClientAdapt.SendPostRequest<UcMacToken>(uriString, data, dicHeader, 
		    result =>
		    {
		        if (finished != null)
		        {
		            finished(result);
                }
		    });

        }


		/// <summary>
		/// Signs the validation request with the current token and sends the signature fields as
		/// the POST body rather than as a header; the access token travels in the path.
		/// </summary>
		public void LoginByToken(string access_token,Action<UcMacToken> finished)
	    {
			

		    // The leading slash does no harm, because UriPath.Combine trims separators from every
		    // part.
		    string uriString = GetUrl(string.Format("/tokens/{0}/actions/valid", access_token));
            Uri uri = new Uri(uriString);
			client.Post(uriString, securityClient.GetMacObj("POST", uri.PathAndQuery, uri.Host), (UcMacToken ucMacToken) =>
		    {
		        finished(ucMacToken);
		    });
	    }

		public void ThirdLogin(string openId, string appId, string sourcePlat,string thirdAccessToken,string orgName , Action<UcMacToken> finished)
		{
		    object data = new { open_id = openId, app_id = appId, source_plat = sourcePlat, third_access_token = thirdAccessToken, org_name = orgName };
		    string uriString = GetUrl("third_tokens");
			client.Post(uriString, data, (UcMacToken ucMacToken) =>
			{
				finished(ucMacToken);
			});
		}

		/// <summary>
		/// Sends an empty object as the body; the refresh token and the persist flag go in the path
		/// and query.
		/// </summary>
		public void RefreshToken(string refreshToken, Action<UcMacToken> finished,int persist=0)
	    {
		    string uriString = GetUrl(string.Format("tokens/{0}/actions/refresh?persit={1}", refreshToken,persist));

		    client.Post(uriString, new object(), ((UcMacToken ucMacToken) =>
		    {
				finished(ucMacToken);
		    })); 
	    }

        /// <summary>
        /// Blocking form of RefreshToken. It returns null when the request fails or the reply
        /// cannot be parsed, since PostSync returns null in those cases.
        /// </summary>
        public UcMacToken RefreshTokenSync(string refreshToken, int persist = 0 ,int failedTimes = 0)
        {
            string uriString = GetUrl(string.Format("tokens/{0}/actions/refresh?persit={1}", refreshToken, persist));
            UcMacToken resultdata = client.PostSync<UcMacToken>(uriString, new object(), failedTimes);
            return resultdata;
        }

        /// <summary>
        /// The signature is computed before the request starts, so this throws
        /// AuthenticationException when no token is stored. The GET then runs on a background
        /// thread, and finished is called there.
        /// </summary>
        public void GetUser(string userId, Action<UcUser> finished)
	    {
		    string uriString = GetUrl(string.Format("users/{0}?realm={1}", userId, UCManager.Instance.UcRealm));

            Uri uri = new Uri(uriString);

			client.Get(uriString, new Action<UcUser>((ucUser) =>
			{
				finished(ucUser);
			}),securityClient.GetAuthorization("GET",uri.PathAndQuery,uri.Host));
	    }

		/// <summary>
		/// Unsigned GET; finished runs on the worker thread and receives null on failure.
		/// </summary>
		public void GetServerTime(Action<UcServerTime> finished)
		{
			string uriString = GetUrl("server/time");
		    client.Get<UcServerTime>(uriString, new Action<UcServerTime>(time =>
		    {
		        finished(time);
		    }),"");
		}

		public void GetSession(int sessionType, string deviceId, string orgName, Action<UcSession> finished)
		{
			string uriString = GetUrl("session");
			var requestData = new
			{
				session_type = sessionType,
				device_id = deviceId,
				org_name = orgName
			};
			client.Post(uriString,requestData, new Action<UcSession>(session =>
			{
				finished(session);
			}));
			
		}

		/// <summary>
		/// The reply is parsed as a UcMacToken; the caller must store it if it should become the
		/// session, because this method does not touch UCManager.
		/// </summary>
		public void Register(string email,string password,string sessionId,string orgName,  Action<UcMacToken> finished)
		{
			string uriString = GetUrl("emails/actions/register?auto_login=true&lang=en");
		    object data = new
		    {
                email = email,
                password = password,
                session_id = sessionId,

                org_name = orgName,
            };
			client.Post(uriString,data ,
				new Action<UcMacToken>(ucMacToken =>
				{
					finished(ucMacToken);
				}));

		}

		/// <summary>
		/// The reply is parsed as a UcMacToken as well, and nothing is stored.
		/// </summary>
		public void AccountCheck(string loginName, string orgName, string sessionId, Action<UcMacToken> finished)
		{
			string uriString = GetUrl("users/actions/check");
		    object data = new
		    {
                login_name = loginName,
		        org_name = orgName,
                session_id = sessionId,
		    };
			client.Post(uriString, data,
				new Action<UcMacToken>(ucMacToken =>
				{
					finished(ucMacToken);
				}));
		}

	    protected string GetUrl(string url)
		{

            return UriPath.Combine(ResTransferCompontent.Instance.GetUCHost(), url);
		}

		/// <summary>
		/// Appends a fixed salt, encodes the result as Latin-1, hashes it with MD5 and returns the
		/// 16-byte digest as 32 lowercase hex characters.
		/// </summary>
		public static string EncryptPassword(string password)
		{
			string pwd = password + "£¬¡£fdjf,jkgfkl";
			MD5 sha256 = new MD5CryptoServiceProvider();

			var h4 = Encoding.GetEncoding("ISO-8859-1").GetBytes(pwd);
			var shaStr = sha256.ComputeHash(h4);
			return ToHex(shaStr);
		}

		/// <summary>
		/// Each byte becomes two characters, high nibble first. Values 0-9 add 0x30 to give
		/// '0'-'9'. Values 10-15 add 0x57 (0x37+0x20), so 10 becomes 0x61, 'a'. Example: 0xA3
		/// becomes "a3".
		/// </summary>
		private static string ToHex(byte[] bytes)
		{
			char[] c = new char[bytes.Length * 2];

			byte b;

			for (int bx = 0, cx = 0; bx < bytes.Length; ++bx, ++cx)
			{
				b = (byte)(bytes[bx] >> 4);
				c[cx] = (char)(b > 9 ? b + 0x37+0x20 : b + 0x30);

				b = (byte)(bytes[bx] & 0x0F);
				c[++cx] = (char)(b > 9 ? b + 0x37+0x20 : b + 0x30);
			}

			return new string(c);
		}
	}

    public class UcServerTime
    {
        public DateTime ServerTime { get; set; }
    }

    public class UcSession
    {
        public string SessionId { get; set; }
        public string SessionKey { get; set; }
        public int OpCount { get; set; }
        public bool IsNormal { get; set; }
    }


    /// <summary>
    /// Joins URL parts with exactly one slash between them.
    /// </summary>
    class UriPath
    {
        public static readonly char PathSeparatorChar = '/';

        /// <summary>  
        /// 合并app域下的相对路径，生成新的路径。忽略相对路径开头和结尾的分隔符。  
        /// </summary>  
        /// <param name="paths">待合并的路径集合</param>  
        /// <returns>新的路径</returns>  
        public static string Combine(params string[] paths)
        {
            if (paths == null)
                throw new ArgumentNullException("paths");
            //trim every path,remove empty path  
            var trimedPaths = paths.Select(path => path.Trim().Trim(PathSeparatorChar)).
                                    Where(path => path.Length > 0).ToList();
            return String.Join(PathSeparatorChar.ToString(), trimedPaths.ToArray());

        }
    }
}
