// Stands in for Unity's UnityEngine.Ping: one ICMP echo to an address, sent on a worker thread; isDone turns true when a reply comes.
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private readonly System.Net.NetworkInformation.Ping _ping = new System.Net.NetworkInformation.Ping();
        private volatile bool _done;

        public Ping(string address)
        {
            Task.Run(() =>
            {
                try
                {
                    _done = _ping.Send(address, 5000).Status == System.Net.NetworkInformation.IPStatus.Success;
                }
                catch (System.Net.NetworkInformation.PingException)
                {
                    // No reply: isDone stays false.
                }
                catch (System.ObjectDisposedException)
                {
                    // DestroyPing came first.
                }
            });
        }

        public bool isDone { get { return _done; } }

        public void DestroyPing()
        {
            _ping.Dispose();
        }
    }
}
