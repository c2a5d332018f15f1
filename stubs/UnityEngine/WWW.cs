// Stands in for Unity's UnityEngine.WWW: a real HTTP(S) GET or form POST (or a local file read for file:// and plain paths) started
// at once on a worker thread, so it also finishes for code that spins on MoveNext.
using System;
using System.IO;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string _url;
        private readonly WebTransfer _transfer;
        private AssetBundle _assetBundle;

        public WWW(string url)
        {
            _url = url;
            _transfer = WebTransfer.Start(url, "GET", null, null, 0);
        }

        public WWW(string url, WWWForm form)
        {
            _url = url;
            _transfer = WebTransfer.Start(url, "POST", form.data, form.headers, 0);
        }

        public override bool keepWaiting { get { return !isDone; } }

        public bool isDone { get { return _transfer.done; } }

        public float progress { get { return _transfer.progress; } }

        /// <summary>Null on success; the failure, or the HTTP status of an error answer (e.g. "404 Not Found").</summary>
        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                return _transfer.networkError ? _transfer.error : _transfer.httpError ? _transfer.statusLine : null;
            }
        }

        public byte[] bytes { get { return isDone && _transfer.data != null ? _transfer.data : new byte[0]; } }

        public string text { get { return WebTransfer.Text(bytes); } }

        /// <summary>A new texture of the downloaded image at each read, as in Unity.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>The downloaded asset bundle, loaded once; a bundle fetched from a server is kept in a temporary file to load it.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && isDone && error == null)
                {
                    string path = WebTransfer.LocalPath(_url);
                    if (path == null)
                    {
                        path = Path.GetTempFileName();
                        File.WriteAllBytes(path, bytes);
                    }
                    _assetBundle = AssetBundle.LoadFromFile(path);
                }
                return _assetBundle;
            }
        }

        public AudioClip GetAudioClip()
        {
            return AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(_url));
        }

        public void Dispose()
        {
            _transfer.Abort();
        }

        public static string EscapeURL(string s)
        {
            return WWWTranscoder.URLEncode(s, System.Text.Encoding.UTF8);
        }
    }
}
