/*
 * Builds authentication headers for REST requests, either as a Unity WWWForm or as a name-to-value
 * dictionary. Each holds an Authorization value that the shared security client computes from the
 * HTTP method, the request path with query, and the host. Each also carries a JSON Accept entry
 * and a fixed bysyskey entry.
 */
using ResTransfer.UserCenter;
using System.Collections.Generic;
using UnityEngine;

namespace ResTransfer.HttpClient.RestClient
{
    /// <summary>
    /// All calls share one SecurityTaldanexApiClient, created once for the class.
    /// </summary>
    public static class Authentication
    {
        static readonly SecurityTaldanexApiClient securityClient = new SecurityTaldanexApiClient();

        
		/// <summary>
		/// Takes path and host as separate strings, unlike the Uri overloads below. AddField stores
		/// the values as form fields, not as request headers.
		/// </summary>
		public static WWWForm getAuthentication(string method,string  url,string host)
		{
			WWWForm form = new WWWForm ();
			form.AddField ("Authorization", securityClient.GetAuthorization (method,  url,  host));
			form.AddField ("Accept", "application/json");
			form.AddField ("bysyskey", "<SYS_KEY>");
		
			return form;
		}

        /// <summary>
        /// 用http method及请求的url 生成认证信息
        /// </summary>
        /// <param name="method">GET POST Option</param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Dictionary<string, string> getHeader(string method,  System.Uri uri)
        {
           
            var form = new Dictionary<string, string>();
            // PathAndQuery keeps the query string, so a request to "/res?page=2" is signed with
            // "?page=2" included, not just "/res".
            form.Add("Authorization", securityClient.GetAuthorization(method, uri.PathAndQuery, uri.Host));
            form.Add("Accept", "application/json");
            form.Add("bysyskey", "<SYS_KEY>");
            return form;
        }

        /// <summary>
        /// Differs from getHeader only by adding a Content-Type of application/json, for requests
        /// that send a JSON body.
        /// </summary>
        public static Dictionary<string, string> getJsonHeader(string method, System.Uri uri)
        {

            var form = new Dictionary<string, string>();
            form.Add("Authorization", securityClient.GetAuthorization(method, uri.PathAndQuery, uri.Host));
            form.Add("Accept", "application/json");
            form.Add("Content-Type", "application/json");
            form.Add("bysyskey", "<SYS_KEY>");
            return form;
        }
    }	

}
