/*
 * Offers blocking, string-returning wrappers over BestHTTP requests. Each call tags its request
 * with a new GUID, sends it, and spins on the calling thread until the BestHTTP callback writes
 * the reply text under that GUID, or until 60 seconds pass. The Response dictionary is static, so
 * every instance and every thread shares it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using BestHTTP;

namespace ResTransfer.UserCenter
{
    public class URLRequest
    {
        private Dictionary<string, string> _Headers;
        private readonly Action<WebRequest> onGetWebRequestHandler;
        private readonly Action<WebResponse> onGetWebResponseHandler;

        /// <summary>
        /// Maps a request GUID to its reply text, which is empty when no response object arrived.
        /// </summary>
        private static Dictionary<string, string> Response = new Dictionary<string, string>();

        /// <summary>
        /// Always sends a BestHTTP POST with data as a UTF-8 JSON body. Returns the reply text, or
        /// "" when nothing arrives within 60 seconds.
        /// </summary>
        public string UploadString(string address, string method, string data,int failedTimes = 0)
        {

            Guid guid = Guid.NewGuid();

            SendRequest(guid.ToString(), address, data, HTTPMethods.Post);

            DateTime dt1 = DateTime.Now;
            // Polls without sleeping until the GUID appears or 60 seconds have passed, keeping the
            // calling thread busy for the whole wait.
            do
            {
                if (Response.ContainsKey(guid.ToString())) break;
                TimeSpan ts1 = DateTime.Now - dt1;
                if (ts1.TotalSeconds >= 60) return "";
            } while (true);

            if (!Response.ContainsKey(guid.ToString()))
            {
                return ""; 
            }
            return Response[guid.ToString()];


        }

        /// <summary>
        /// Sends a GET with an optional Authorization value and waits for the reply in the same
        /// way, for up to 60 seconds.
        /// </summary>
        public string DownloadString(string address,string mac = "")
        {            
            Guid guid = Guid.NewGuid();

            SendRequest(guid.ToString(), address, "", HTTPMethods.Get, mac);

            DateTime dt1 = DateTime.Now;
            do
            {
                if (Response.ContainsKey(guid.ToString())) break;
                TimeSpan ts1 = DateTime.Now - dt1;
                if (ts1.TotalSeconds >= 60) return "";
            } while (true);

            if (!Response.ContainsKey(guid.ToString()))
            {
                return "";
            }
            return Response[guid.ToString()];
        }

        private void SendRequest(string guid, string url, string data, HTTPMethods method, string mac = "")
        {
            // The callback stores an empty string when there is no response object, so callers see
            // a failed request and an empty body alike.
            HTTPRequest request = new HTTPRequest((new Uri(url)), method, (sendData, reponseData) =>
            {
                string result = "";
                var error = HttpError(sendData);
                result = reponseData == null ? "" : reponseData.DataAsText;
             
                Response[guid] = result;
            });

            // Only POST gets a body and the JSON Accept and Content-Type headers; a GET carries at
            // most the Authorization header.
            if (method == HTTPMethods.Post)
            {
                request.RawData = Encoding.UTF8.GetBytes(data);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Content-Type", "application/json");
            }

            if (!string.IsNullOrEmpty(mac))
            {
                request.AddHeader("Authorization", mac);
            }
            //请求发送
            request.Send();
        }

        /// <summary>
        /// Builds an error text from the exception, or from the status code and message, and
        /// returns an empty string when the response succeeded. Example: a 404 reply gives "error
        /// code :404, message : ..., url:...".
        /// </summary>
        private string HttpError(HTTPRequest request)
        {
            string error = string.Empty;
            if (request.Response == null)
            {
                if (request.Exception != null)
                {
                    error = request.Exception.Message + ", url:" + request.CurrentUri;
                }
                else
                {
                   error = "service error, url:" + request.CurrentUri;
                }

            }
            else if (!request.Response.IsSuccess)
            {
                error = "error code :" + request.Response.StatusCode+", message : "+ request.Response.Message + ", url:" + request.CurrentUri;
            }
            
            return error;
        }
    }

}
