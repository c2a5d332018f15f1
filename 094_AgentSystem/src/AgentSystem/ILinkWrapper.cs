/*
 * Transport contract: start a listening server, connect a client with a message notifier, or
 * close.
 */
using System;

namespace AgentSystem
{
    public delegate string GetIPAddress();

    public interface ILinkWrapper
    {
        void StartServer(string ip, int binPort, Type notifyerType);
        void ConnectToServer(string ip, int port, INetMsgNotifyer notifyer);
        void Close();
    }
}
