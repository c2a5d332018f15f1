using System.Net.Sockets;
namespace PriviZo.TcpModule
{
    /// <summary>
    /// Holds a client, its stream, read and write buffers sized to the socket buffer sizes, and
    /// its own package manager, which keeps the client's partial package pending.
    /// </summary>
    public class UniTcpStream
    {
        public TcpClient client;
        public NetworkStream netStream;
        public byte[] read;
        public byte[] write;
        public UniTcpPackageManager packageManager = new UniTcpPackageManager();


        public UniTcpStream(TcpClient client)
        {
            this.client = client;
            // netStream stays null for a client that is not connected, and then no read is ever
            // started.
            if (client.Connected)
            {
                this.netStream = client.GetStream();
            }

            this.read = new byte[client.ReceiveBufferSize];
            this.write = new byte[client.SendBufferSize];
        }

        public void InitReadArr()
        {
            if (client != null)
            {
                read = new byte[client.ReceiveBufferSize];
            }
        }
        public void InitWriterArr()
        {
            if (client != null)
            {
                write = new byte[client.SendBufferSize];
            }
        }
    }
}
