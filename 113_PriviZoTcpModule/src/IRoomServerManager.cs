/*
 * Contract for a room server manager: initialise it, send data, poll received messages and dispose
 * it.
 */
namespace PriviZo.TcpModule
{
    public interface IRoomServerManager
    {
        void Init();
        void Dispose();
        void UpdateReceiveMessage();
        void SendData(SendDataHeaderInfo headInfo);
    }
}
