/*
 * Sends JSON requests to the user-center REST service and turns the reply text into typed objects.
 * PostSync and GetThread go through URLRequest, which waits on a BestHTTP request, while Post and
 * PostThread use SendPostRequest, a blocking HttpWebRequest. Get starts one background thread per
 * call, so its callback runs off the calling thread; Post runs entirely on the caller's thread.
 * Every path ends in ParseResult, which yields null for empty or unparseable text, so failures
 * reach callers as null rather than as exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace ResTransfer.UserCenter
{
    public class TaldanexApiClient
    {
        /// <summary>
        /// Milliseconds; used as the HttpWebRequest timeout in SendPostRequest.
        /// </summary>
        private readonly int timeout = 10000;  

        public delegate void GetFinished<in T>(T back);

        private readonly string host;

        /// <summary>
        /// Returns null without sending when url or data is missing. It also returns null when the
        /// reply is empty or cannot be parsed, or when a WebException is thrown. failedTimes is
        /// passed on to URLRequest.UploadString.
        /// </summary>
        public T PostSync<T>(string url, object data, int failedTimes = 0) where T : class
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (data == null)
            {
                return null;
            }

            URLRequest request = new URLRequest();
            T t = null;
            try {
                string json = TaldanexJsonConverter.ToJson(data);
                string result = request.UploadString(url, "POST", json, failedTimes);
                t = ParseResult<T>(result);
                return t;
             }catch (WebException){

            }
            return null;

        }

		public delegate void PostFinished<in T>(T t);

		/// <summary>
		/// Blocks the calling thread until SendPostRequest returns, then passes the parsed result,
		/// or null, to finished.
		/// </summary>
		public void Post<T>(string url, object data, Action<T> finished) where T : class
		{
            URLRequest request = new URLRequest();
            string json = TaldanexJsonConverter.ToJson(data);
            
            string result = SendPostRequest(url, json, "");
            // Logs the reply length, or 0 when the reply is null.
            Debug.Log("登录返回信息： " + (result == null ? 0 : result.Length));
            finished(ParseResult<T>(result));
            return;
		}

        

        /// <summary>
        /// On any exception the exception message becomes the result text, so an error reaches
        /// ParseResult like an ordinary reply body.
        /// </summary>
        public string SendPostRequest(string url, string body, string mac) {

            Debug.Log(string.Format("url = [{0}]", url));
            string result = "";

            HttpWebRequest httpWebRequest = (HttpWebRequest)(WebRequest.Create(url));
            try
            {
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = timeout;//设置请求超时时间

                // The Authorization and bysyskey headers are added only when a mac string is
                // given; Post and PostThread pass an empty one.
                if (!string.IsNullOrEmpty(mac))
                {
                    httpWebRequest.Headers.Add("Authorization", mac);
                    httpWebRequest.Headers.Add("bysyskey", "YOUR_BYSYS_KEY");
                }

                // ContentLength counts UTF-8 bytes rather than characters, matching the
                // StreamWriter, whose default encoding is UTF-8 without a byte order mark.
                int bytes = Encoding.UTF8.GetByteCount(body);
                httpWebRequest.ContentLength = bytes;

                //设置包体
                StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream());

                streamWriter.Write(body);
                streamWriter.Close();

                //Get Response
                var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(),  Encoding.GetEncoding("utf-8"));

                result = streamReader.ReadToEnd();

                streamReader.Close();
                httpWebResponse.Close();
            }
            catch (WebException webex)
            {
                result = webex.Message;
                httpWebRequest.Abort();
            }
            catch (Exception ex)
            {
                result = ex.Message;
                httpWebRequest.Abort();
            }

            //关闭创建对象连接
            httpWebRequest.Abort();

            return result;
        }

		/// <summary>
		/// Worker body for an asynchronous POST that receives a ThreadParam&lt;T&gt;. An argument
		/// of the wrong type returns without calling finished, while a missing url or data calls
		/// finished(null).
		/// </summary>
		private void PostThread<T>(object obj) where T : class
		{
		    ThreadParam<T> param = obj as ThreadParam<T>;
			if (param == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(param.url))
			{
                ShowError("url is Empty");
				param.finished(null);
				return;
			}
			if (param.data == null)
			{
                ShowError("data is Empty");
                param.finished(null);
				return;
			}
			URLRequest request = new URLRequest();
            try
            {
		        string json = TaldanexJsonConverter.ToJson(param.data);

                string result = SendPostRequest(param.url, json, "");
                param.finished(ParseResult<T>(result));

            }
            catch (WebException webex)
            {
                param.finished(null);
                
            }
		}

		/// <summary>
		/// Returns at once. The request and the finished callback both run on a new background
		/// thread, so a callback that needs the main thread must hand its work back there itself.
		/// </summary>
		public void Get<T>(string url, Action<T> finished ,string mac= "") where T : class
		{
			ThreadParam<T> param = new ThreadParam<T>();
			param.url = url;
			param.data = null;
			param.mac = mac;
			param.finished = finished;
            Thread thread = new Thread(GetThread<T>)
		    {
		        IsBackground = true,
		        Name = "GetThread" + Guid.NewGuid()
		    };
		    thread.Start(param);
		}

		/// <summary>
		/// A missing url, or any exception during the download or parsing, makes finished receive
		/// null.
		/// </summary>
		private void GetThread<T>(object obj) where T : class
		{
			ThreadParam<T> param = obj as ThreadParam<T>;
			if (param == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(param.url))
			{
				param.finished(null);
				return;
			}

            try
            {
                URLRequest request = new URLRequest();
                string result = request.DownloadString(param.url,param.mac);
                param.finished(ParseResult<T>(result));
            }
            catch (WebException)
            {
                param.finished(null);
            }
            catch (Exception)
            {
                param.finished(null);
            }
		}

		/// <summary>
		/// Virtual so a subclass can change how reply text becomes T. Empty text and any
		/// deserialization exception both give null.
		/// </summary>
		protected virtual T ParseResult<T>(string json) where T : class
		{
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
		    try
		    {
                var result = TaldanexJsonConverter.FromJson<T>(json);
                return result;

		    }
            catch (Exception)
            {
                return null;
            }
		}

		/// <summary>
		/// Hook for adjusting a WebRequest before it is sent; SecurityTaldanexApiClient overrides
		/// it to add the MAC Authorization header.
		/// </summary>
		protected virtual void OnGetWebRequest(WebRequest request)
		{
			if (host != null)
			{
				(request as HttpWebRequest).Headers.Add("Host", host);
			}
		}

		/// <summary>
		/// Returns the URI unchanged; a subclass may override it to rewrite request addresses.
		/// </summary>
		protected virtual Uri OnCreateWebRequestUri(Uri uri)
		{
			return uri;
		}

		private void ShowError(string error)
		{
		}
    }

	/// <summary>
	/// Bundles the request inputs and the callback into one object, because Thread.Start passes a
	/// single object argument.
	/// </summary>
	public class ThreadParam<T> where T:class
	{
		public string url;
		public object data;
		public string mac;
		public Action<T> finished;
	}
}
