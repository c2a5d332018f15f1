// Stands in for the servers' side of one request (see Server): the request read, the address parsed, the answer written.
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    /// <summary>
    /// One request and its answer.
    /// </summary>
    internal sealed class Exchange
    {
        private readonly HttpListenerContext context;
        private byte[] body;

        public Exchange(HttpListenerContext context)
        {
            this.context = context;
            RawUrl = context.Request.RawUrl;
            int query = RawUrl.IndexOf('?');
            // The program joins hosts and paths with a doubled "/" in places ("host/" + "/v0.6/..."): one is meant.
            Path = HttpUtility.UrlDecode(query < 0 ? RawUrl : RawUrl.Substring(0, query));
            while (Path.Contains("//"))
            {
                Path = Path.Replace("//", "/");
            }
            Query = HttpUtility.ParseQueryString(query < 0 ? "" : RawUrl.Substring(query + 1));
        }

        public string Method { get { return context.Request.HttpMethod; } }

        public string RawUrl { get; private set; }

        public string Path { get; private set; }

        public NameValueCollection Query { get; private set; }

        public int Status { get; private set; }

        public string SignedBy { get; set; }

        public HttpListenerRequest Request { get { return context.Request; } }

        public byte[] Body
        {
            get
            {
                if (body == null)
                {
                    MemoryStream all = new MemoryStream();
                    context.Request.InputStream.CopyTo(all);
                    body = all.ToArray();
                }
                return body;
            }
        }

        public JObject JsonBody
        {
            get { return JObject.Parse(Encoding.UTF8.GetString(Body)); }
        }

        public void Reply(int status, JToken json)
        {
            Reply(status, Encoding.UTF8.GetBytes(json.ToString(Formatting.None)), "application/json; charset=utf-8");
        }

        public void Reply(int status, byte[] data, string contentType, long rangeStart = -1, long fullLength = 0)
        {
            Status = status;
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            if (rangeStart >= 0)
            {
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", rangeStart, fullLength - 1, fullLength));
            }
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        public void Error(int status, string code, string message)
        {
            Reply(status, new JObject { ["code"] = code, ["message"] = message });
        }
    }
}
