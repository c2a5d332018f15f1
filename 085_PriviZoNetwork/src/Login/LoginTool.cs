using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace PriviZo.Network.Login
{
    /// <summary>
    /// Helpers shared by the UC requests: the password hash the UC expects, the common headers, callback
    /// arguments, and copying a token answer into the login data.
    /// </summary>
    public static class LoginTool
    {
        // The salt the UC adds to a password before its MD5 (the same hash as ResTransfer's UcClient).
        private const string PasswordSalt = "£¬¡£fdjf,jkgfkl";

        /// <summary>
        /// The salted MD5 of the password, in lower-case hex, as the UC stores it.
        /// </summary>
        public static string EncryptPassword(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.GetEncoding("ISO-8859-1").GetBytes(password + PasswordSalt));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The application id header of the UC requests, once LoginModule.Init has named one.
        /// </summary>
        public static void AddHeaders(NetworkRequest request)
        {
            if (!string.IsNullOrEmpty(LoginModule.TALDANEX_APP_ID))
            {
                request.Headers["taldanex-app-id"] = LoginModule.TALDANEX_APP_ID;
            }
        }

        /// <summary>
        /// The callback argument at index, or the type's default when there is none of that type.
        /// </summary>
        public static T GetArg<T>(object[] args, int index = 0)
        {
            if (args != null && index >= 0 && index < args.Length && args[index] is T)
            {
                return (T)args[index];
            }
            return default(T);
        }

        /// <summary>
        /// Copies the token fields of a UC answer into the login data.
        /// </summary>
        public static void ParseLoginInfo(LoginResponseData response, LoginData login)
        {
            if (response == null || login == null)
            {
                return;
            }
            login.user_id = response.user_id;
            login.access_token = response.access_token;
            login.expires_at = response.expires_at;
            login.refresh_token = response.refresh_token;
            login.mac_key = response.mac_key;
            login.mac_algorithm = response.mac_algorithm;
            login.server_time = response.server_time;
            login.auth_id = response.auth_id;
            login.auth_items = response.auth_items;
        }

        /// <summary>
        /// The body of a token check from a MAC Authorization value (MAC id="..",nonce="..",mac="..", and
        /// optionally request_uri=".." and host=".." of the signed request; "/" and the UC host otherwise);
        /// null when the value has no nonce or mac.
        /// </summary>
        internal static LoginModule.TokenData TokenDataCreate(string authorization, string method)
        {
            string nonce = Field(authorization, "nonce");
            string mac = Field(authorization, "mac");
            if (string.IsNullOrEmpty(nonce) || string.IsNullOrEmpty(mac))
            {
                return null;
            }
            return new LoginModule.TokenData
            {
                mac = mac,
                nonce = nonce,
                http_method = method.ToUpper(),
                request_uri = Field(authorization, "request_uri") ?? "/",
                host = Field(authorization, "host") ?? LoginModule.Instance.GetUCHost()
            };
        }

        private static string Field(string text, string name)
        {
            Match match = Regex.Match(text, "(?:^|[\\s,])" + name + "=\"(.*?)\"");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
