/*
 * Builds MAC-style Authorization values for user-center requests from the token that UCManager
 * holds. Each value is an HMAC-SHA256, keyed by the token's MacKey, over a fresh nonce, the HTTP
 * method, the path with query and the host, formatted together with the access token and nonce
 * into one string. OnGetWebRequest attaches it to a WebRequest before calling the base hook.
 * GetAuthorization and GetMacObj produce the same signature for callers that send the request
 * themselves. A login must have stored a token first, or every path throws
 * AuthenticationException.
 */
using System;
using System.Linq.Expressions;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ResTransfer.UserCenter
{
    public class SecurityTaldanexApiClient : TaldanexApiClient
    {
		protected override void OnGetWebRequest(WebRequest request)
		{

			string auth = GetAuthorization(request);
			request.Headers.Add(HttpRequestHeader.Authorization, auth);

			base.OnGetWebRequest(request);
		}

		protected string GetAuthorization(WebRequest request)
		{
			var token = UCManager.Instance.GetMacToken();
			if (token == null)
			{
			    Debug.LogError("获取认证失败");
				throw new AuthenticationException("missing authorization.");
			}

			string nonce = this.CreateNonce();

			var method = request.Method;
			var uri = request.RequestUri.PathAndQuery;
			var host = request.RequestUri.Host;
			// Only PathAndQuery and Host are signed, so the scheme and port are not part of the
			// signed text.
			string mac = this.Hmac(token.MacKey, nonce, method, uri, host);
			return string.Format("MAC id=\"{0}\",nonce=\"{1}\",mac=\"{2}\"", token.AccessToken, nonce, mac);
		}

	    public string GetAuthorization(string httpMethod, string url, string host)
	    {
            var token = UCManager.Instance.GetMacToken();
            if (token == null)
	        {
                Debug.LogError("获取认证失败");
                throw new AuthenticationException("missing authorization.");
	        }
	        string nonce = this.CreateNonce();

            string mac = this.Hmac(token.MacKey, nonce, httpMethod, url, host);
	        return string.Format("MAC id=\"{0}\",nonce=\"{1}\",mac=\"{2}\"", token.AccessToken, nonce, mac);
		}


		/// <summary>
		/// Returns the signature parts as an anonymous object instead of a header string, so a
		/// caller can serialize them as a request body.
		/// </summary>
		public object GetMacObj(string http_method, string request_uri, string host)
		{
			var token = UCManager.Instance.GetMacToken(false);
			if (token == null)
			{
				throw new AuthenticationException("missing authorization.");
			}

			var nonce = this.CreateNonce();
			string mac = this.Hmac(token.MacKey, nonce, http_method, request_uri, host);
			object result = new { mac = mac, nonce = nonce, http_method = http_method, request_uri = request_uri, host = host };
			return result;
		}

		public string Hmac(string key, string nonce, string httpMethod, string url, string host)
		{
			// Example: nonce "T:ab12CD34", method "post", url "/p?q=1" and host "h" give
			// "T:ab12CD34\nPOST\n/p?q=1\nh\n". The method is upper-cased, and every field ends
			// with a newline, the last one included.
			string content = string.Format("{0}\n{1}\n{2}\n{3}\n", nonce, httpMethod.ToUpper(), url, host);
			return this.Hmac(key, content);
		}

		protected virtual string CreateNonce()
		{
			// The nonce is the NetworkTime timestamp, a colon, and 8 random characters.
			return NetworkTime.TimeStamp + ":" + this.GetRandomStr(8);
        }

        protected string Hmac(string key, string content)
        {
            // Key and content are encoded one byte per character; characters above U+00FF have no
            // byte in this encoding.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            return Convert.ToBase64String(new HMACSHA256(latin1.GetBytes(key)).ComputeHash(latin1.GetBytes(content)));
        }

        protected string GetRandomStr(int num)
        {
            string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            int maxRand = chars.Length;
            StringBuilder ret = new StringBuilder(num);
            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < num; i++)
                {
                    rand.GetBytes(randomBytes);
                    // Each character comes from 4 random bytes read as an unsigned integer, taken
                    // modulo 62, the alphabet length.
                    ret.Append(chars[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)maxRand)]);
                }
            }
            return ret.ToString();
        }
    }
}
