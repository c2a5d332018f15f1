/*
 * Adapts WebSocketSharp to ILinkWrapper by forwarding socket events to an INetMsgNotifyer. On the
 * client side, the caller supplies one notifier; it receives open, message and close events, plus
 * a send delegate once the connection opens. On the server side, each accepted session builds its
 * own notifier from a type stored statically before the service is registered. That notifier is
 * given send, kick-out and client-address delegates. Both sides use the '/Connect' path.
 */
using System;
using UnityEngine;
using Log4Net;

namespace AgentSystem
{
    internal class WebSocketBehavior_Client : WebSocketSharp.WebSocket
    {
        public WebSocketBehavior_Client(string url, params string[] protocols) : base(url, protocols)
        {
            OnOpen += ClientOnOpen;
            OnMessage += ClientOnMessage;
            OnClose += ClientOnClose;
        }

        public INetMsgNotifyer netMsgNotifyer;

        public void ConnectToServer()
        {
            try
            {
                // Exceptions from connecting are logged and not rethrown.
                base.Connect();
            }
            catch (Exception ex)
            {
                ActionLogger.Error("Connect to server failed, because of:" + ex.Message);
            }
        }

        private void ClientOnOpen(object sender, EventArgs e)
        {
            ActionLogger.Info("Connect to server success!");
            netMsgNotifyer?.OnOpen();
            // The send delegate is registered only once the connection is open.
            netMsgNotifyer?.RegisterSend(SendMessage);
        }

        void SendMessage(byte[] msg)
        {
            Send(msg);
        }

        private void ClientOnClose(object sender, EventArgs e)
        {
            ActionLogger.Info("Connected with server have closed!");
            netMsgNotifyer?.OnClose();
        }

        private void ClientOnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            netMsgNotifyer?.OnMessage(e.RawData);
        }
    }

    internal class WebSocketBehavior_Server : WebSocketSharp.Server.WebSocketBehavior
    {
        /// <summary>
        /// Static, so every session of every server started in this process builds notifiers of the
        /// type most recently set by StartServer.
        /// </summary>
        public static Type MsgNotifyerType;

        INetMsgNotifyer netMsgNotifyer;

        protected override void OnOpen()
        {
            // A fresh notifier per session, so per-connection state lives in it.
            // Activator.CreateInstance needs the type to have a public parameterless constructor.
            netMsgNotifyer = (INetMsgNotifyer)Activator.CreateInstance(MsgNotifyerType);
            netMsgNotifyer.RegisterSend(SendMessage);
            netMsgNotifyer.RegisterKickout(KickOut);
            netMsgNotifyer.RegisterGetIp(GetIp);
            netMsgNotifyer.OnOpen();
        }

        void SendMessage(byte[] msg)
        {
            Send(msg);
        }

        void KickOut()
        {
            // Closes only this session, found by its ID among the service's sessions.
            Sessions.CloseSession(ID);
        }

        string GetIp()
        {
            return Context.UserEndPoint.Address.ToString();
        }

        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {

            netMsgNotifyer?.OnClose();

        }

        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            netMsgNotifyer?.OnMessage(e.RawData);
        }
    }

    internal class WebSocketWrapper : ILinkWrapper
    {
        private WebSocketSharp.Server.WebSocketServer wssv;
        private WebSocketBehavior_Client wscl;

        public void Close()
        {
            wssv?.Stop();
            wscl?.Close();
        }

        public void StartServer(string ip, int binPort, Type notifyerType)
        {
            wssv = new WebSocketSharp.Server.WebSocketServer(binPort);

            // Set before AddWebSocketService so sessions opened by this service see the notifier
            // type.
            WebSocketBehavior_Server.MsgNotifyerType = notifyerType;
            wssv.AddWebSocketService<WebSocketBehavior_Server>("/Connect");
            wssv.Start();

            if (wssv.IsListening)
            {
                ActionLogger.Info("Listening on port {0}, and providing WebSocket services:", wssv.Port);
                foreach (var path in wssv.WebSocketServices.Paths)
                {
                    ActionLogger.Info("- {0}", path);
                }
            }
        }

        public void ConnectToServer(string ip, int port, INetMsgNotifyer notifyer)
        {
            wscl = new WebSocketBehavior_Client("ws://" + ip + ":" + port + "/Connect");
            wscl.netMsgNotifyer = notifyer;
            wscl.ConnectToServer();
        }
    }
}
