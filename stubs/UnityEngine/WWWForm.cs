// Stands in for Unity's UnityEngine.WWWForm: form fields sent by WWW as a POST body, URL-encoded, or multipart once a file is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity's WWWForm makes headers and data public and has AddField overloads taking an encoding
    /// or an int; here both properties are internal and those overloads are absent.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> _names = new List<string>();
        private readonly List<byte[]> _values = new List<byte[]>();
        private readonly List<string> _fileNames = new List<string>();
        private readonly List<string> _types = new List<string>();
        private readonly string _boundary = Guid.NewGuid().ToString("N");
        private bool _multipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            _multipart = true;
            Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        /// <summary>The Content-Type the body needs.</summary>
        internal Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        internal byte[] data
        {
            get
            {
                MemoryStream body = new MemoryStream();
                for (int i = 0; i < _names.Count; i++)
                {
                    if (_multipart)
                    {
                        string head = "--" + _boundary + "\r\nContent-Type: " + _types[i] + "\r\nContent-disposition: form-data; name=\"" + _names[i] + "\""
                            + (_fileNames[i] == null ? "" : "; filename=\"" + _fileNames[i] + "\"") + "\r\n\r\n";
                        Write(body, Encoding.UTF8.GetBytes(head));
                        Write(body, _values[i]);
                        Write(body, Encoding.UTF8.GetBytes("\r\n"));
                    }
                    else
                    {
                        string pair = (i > 0 ? "&" : "") + WWWTranscoder.URLEncode(_names[i], Encoding.UTF8) + "="
                            + WWWTranscoder.URLEncode(Encoding.UTF8.GetString(_values[i]), Encoding.UTF8);
                        Write(body, Encoding.UTF8.GetBytes(pair));
                    }
                }
                if (_multipart)
                {
                    Write(body, Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n"));
                }
                return body.ToArray();
            }
        }

        private void Add(string name, byte[] value, string fileName, string type)
        {
            _names.Add(name);
            _values.Add(value);
            _fileNames.Add(fileName);
            _types.Add(type);
        }

        private static void Write(MemoryStream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
