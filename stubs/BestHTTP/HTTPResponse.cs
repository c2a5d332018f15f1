// Stands in for Best HTTP's BestHTTP.HTTPResponse: the status, headers and body of an answer (whole, or in
// fragments when the request streams).
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
        readonly List<byte[]> fragments = new List<byte[]>();

        internal HTTPResponse(HttpWebResponse response)
        {
            StatusCode = (int)response.StatusCode;
            Message = response.StatusDescription;
            foreach (string name in response.Headers.AllKeys)
            {
                headers[name.ToLowerInvariant()] = new List<string>(response.Headers.GetValues(name));
            }
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        // The whole body; null when the request streams.
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                {
                    return null;
                }
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }

        // True in the last callback of a streaming request.
        public bool IsStreamingFinished { get; internal set; }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0 ? values[0] : null;
        }

        // The Content-Range of the answer, or null if the server sent the whole body.
        public HTTPRange GetRange()
        {
            return GetFirstHeaderValue("content-range") == null ? null : new HTTPRange();
        }

        // The fragments streamed since the last call (null if none), each StreamFragmentSize bytes but the last.
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                if (fragments.Count == 0)
                {
                    return null;
                }
                List<byte[]> result = new List<byte[]>(fragments);
                fragments.Clear();
                return result;
            }
        }

        // Adds a streamed fragment; true if it is the only one waiting (so a callback should be queued).
        internal bool AddFragment(byte[] fragment)
        {
            lock (fragments)
            {
                fragments.Add(fragment);
                return fragments.Count == 1;
            }
        }
    }
}
