/*
 * Runs a TCP listener on the host's first IPv4 address at port 17777. A background polling thread
 * accepts clients, and each client is read through asynchronous BeginRead callbacks. Received
 * bytes go to that client's own package manager, and valid packages are raised through the static
 * OnRecieveMsgEvent together with their TcpClient. The static allDone event is shared by the
 * accept loop and every read callback. Setup must run first; Close clears bConnected, and pending
 * callbacks then return without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using UnityEngine;
using System.Net;

namespace PriviZo.TcpModule
{
    public class UniTcpServer
    {
        private TcpListener _tcpListener;
        private Thread _connectThread;
        public delegate void OnRecieveMsgDelegate(TcpClient client, UniTcpPackage package);
        /// <summary>
        /// Static, so every subscriber hears packages from every UniTcpServer instance, on the
        /// thread that runs ReadCallback.
        /// </summary>
        public static OnRecieveMsgDelegate OnRecieveMsgEvent;
        /// <summary>
        /// Close sets this to false, which ends the accept loop and makes both callbacks return
        /// early.
        /// </summary>
        private bool bConnected = true;
        private List<TcpClient> _clientSet = new List<TcpClient>();
        /// <summary>
        /// Shared by the accept loop and the read callbacks: a waiter calls Reset and then WaitOne,
        /// and a callback calls Set to release it.
        /// </summary>
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        public void Setup()
        {
            string localIP = GetIPAdress();
            IPAddress localAddr = IPAddress.Parse(localIP);
            IPEndPoint end = new IPEndPoint(localAddr, 17777);
            // If the port is already in use, it is passed to ExternalExeHelper.CloseProcessByPort
            // and Setup returns without listening, so Setup must be called again to start the
            // server.
            if (SocketHelper.IsPortInUse(17777))
            {
                Debug.Log("## Uni Output ## cls:UniTcpServer func:Setup info: IP End Occupied !!");
                ExternalExeHelper.CloseProcessByPort(17777); //干掉监听17777端口的进程
            }
            else
            {
                _tcpListener = new TcpListener(end);
                // ReuseAddress is set before Start, because Start binds the socket and the option
                // only affects the bind when it is set first.
                _tcpListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _tcpListener.Start(10);

                _connectThread = new Thread(new ThreadStart(OnConnectionListen));
                _connectThread.IsBackground = true;
                _connectThread.Start();
            }
        }

        /// <summary>
        /// Returns the first IPv4 address that the host name resolves to, or string.Empty when none
        /// does.
        /// </summary>
        private string GetIPAdress()
        {
            string hostName = Dns.GetHostName();

            string strIPv4 = string.Empty;
            IPAddress[] addresses = Dns.GetHostAddresses(hostName);
            foreach (IPAddress ip in addresses)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    strIPv4 = ip.ToString();
                    break;
                }
            }

            return strIPv4;
        }

        public void Close()
        {
            bConnected = false;
            if (_connectThread != null)
            {
                _connectThread.Abort();
            }

            // The port is let go, so that a later Setup (or another program) can listen on it again.
            if (_tcpListener != null)
            {
                _tcpListener.Stop();
            }

            if (_clientSet != null)
            {
                for (int i = 0; i < _clientSet.Count; i++) {
                    _clientSet[i].Close();
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms rather than blocking in Accept, so the loop notices when bConnected
        /// turns false. When a connection is pending, it starts one asynchronous accept and waits
        /// on allDone until OnClientConnectListen signals it.
        /// </summary>
        private void OnConnectionListen()
        {
            while (bConnected)
            {
                Thread.Sleep(100);
                if (_tcpListener == null || !_tcpListener.Pending())
                {
                    continue;
                }

                TcpClient client = null;
                if (_tcpListener != null)
                {
                    allDone.Reset();
                    AsyncCallback callback = OnClientConnectListen;
                    _tcpListener.BeginAcceptTcpClient(callback, _tcpListener);
                    allDone.WaitOne();
                }

                if (client != null && !client.Connected)
                {
                    continue;
                }
            }
        }

        private void OnClientConnectListen(IAsyncResult obj)
        {
            if (obj == null || !bConnected)
            {
                return;
            }
            // Set before EndAcceptTcpClient, so the accept loop resumes polling at once while the
            // accept finishes on this thread.
            allDone.Set();
            Debug.Log("## Uni ## Client Connect!!");
            TcpListener listener = (TcpListener)obj.AsyncState;
            TcpClient client = listener.EndAcceptTcpClient(obj);

            if (client != null)
            {
                if (_clientSet.Contains(client))
                {
                    _clientSet.Remove(client);
                }
                _clientSet.Add(client);
                allDone.Reset();
                // Each client gets its own UniTcpStream, so buffers and partial-package state are
                // not shared between clients.
                UniTcpStream uniTcpStream = new UniTcpStream(client);
                OnRecieveMsgListen(uniTcpStream);
                allDone.Set();

            }
        }
        private void OnRecieveMsgListen(UniTcpStream data)
        {
            if (data == null)
            {
                return;
            }

            try
            {
                if (data.netStream != null)
                {
                    data.netStream.BeginRead(data.read, 0, data.read.Length, new AsyncCallback(ReadCallback), data);
                }

            }
            catch (System.Exception e)
            {
                Debug.Log(string.Format("## Uni ## Receive Msg Exception {0} ", e.StackTrace));
            }
        }



        /// <summary>
        /// Completes one read, passes the bytes to the client's package manager, then starts the
        /// next read. If EndRead throws or returns 0 bytes, which TCP uses when the peer closes, no
        /// further read is started for this client.
        /// </summary>
        private void ReadCallback(IAsyncResult obj)
        {
            if (obj == null || !bConnected)
            {
                return;
            }
 
            UniTcpStream data = (UniTcpStream)obj.AsyncState;
            if (data != null && data.client != null && data.client.Connected)
            {
                int bytesRead;
                try
                {
                    bytesRead = data.netStream.EndRead(obj);
                }
                catch (System.Exception e)
                {
                    Debug.Log(string.Format("## Uni ## End Read Exception {0} ", e.StackTrace));
                    return;
                }
                if (bytesRead > 0)
                {
                    Debug.Log(string.Format("## Uni ## num of reading bytes {0} ", bytesRead));

                    try
                    {
                        lock (data.read)
                        {
                            // bytesRead tells ParsePackage how many bytes of the buffer are new;
                            // for example, 37 bytes read into an 8192-byte buffer means only the
                            // first 37 count.
                            data.packageManager.ParsePackage(bytesRead, data.read, (UniTcpPackage p) =>
                            {
                                if (p.isPackageValid)
                                {
                                    if (OnRecieveMsgEvent != null)
                                    {
                                        OnRecieveMsgEvent(data.client, p);
                                    }
                                    allDone.Set();
                                }
                            });
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(string.Format("## Uni ## Read Data Exception {0} ", e.StackTrace));
                    }

                    allDone.WaitOne(); 

                    // A new array replaces the one just parsed before the next read is started
                    // into it.
                    data.InitReadArr();
                    data.netStream.BeginRead(data.read, 0, data.read.Length, new AsyncCallback(ReadCallback), data);
                    allDone.Set();
                }
            }

        }
    }


}
