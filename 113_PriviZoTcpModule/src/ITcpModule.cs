/*
 * Contract for a TCP module that takes received packages and lets callers add or remove listeners
 * for text messages, finished file transfers and client connections.
 */
using System.Net.Sockets;
using UnityEngine.Events;

namespace PriviZo.TcpModule
{
    public interface ITcpModule
    {
        void OnRecieveMsgListen(TcpClient client, UniTcpPackage package);
        void AddReceiveMsgListener(UnityAction<string> action);
        void AddTransferFileEndListener(UnityAction<FilePackage> action);
        void AddClientConnectedListener(UnityAction action);

        void RemoveReceiveMsgListener(UnityAction<string> action);
        void RemoveTransferFileEndListener(UnityAction<FilePackage> action);
        void RemoveClientConnectedListener(UnityAction action);
    }
}
