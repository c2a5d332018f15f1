// Stands in for Unity's UnityEngine.Networking.DownloadHandler: receives a finished request's body.
namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        private byte[] _data;

        public byte[] data { get { return _data; } }

        /// <summary>The body as UTF-8 text.</summary>
        public string text { get { return _data == null ? null : WebTransfer.Text(_data); } }

        internal virtual void Receive(byte[] body)
        {
            _data = body;
        }
    }
}
