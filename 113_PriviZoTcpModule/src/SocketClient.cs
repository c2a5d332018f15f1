/*
 * Connects to a TCP server as a client and turns the incoming byte stream into whole messages for
 * a consumer that drains MessageQueue. AsynConnect opens an IPv4 socket and starts BeginConnect.
 * ConnectComplete finishes the connect, fires connectCompleteCallback and starts the receive loop,
 * where each ReceiveData call posts the next BeginReceive. ReceiveData splits reads that carry
 * several messages, keeps an unfinished tail in globalCacheData and joins it to the next read.
 * These callbacks run on the socket's asynchronous completion threads, not on the caller's thread,
 * and Dispose closes the socket and drops the queue.
 */
using PriviZo.MobileControl;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace PriviZo.TcpModule
{   
    public class SocketClient : IDisposable
    {
        public delegate void ConnectCompleteCallback();

        // 客户端构造函数
        public SocketClient()
        {
            // The queue is created here so it exists before any receive callback can enqueue, and
            // it lasts until Dispose sets it to null.
            messageQueue = new Queue<Message>();
        }
        
        #region Properties

        private Socket tcpClient;
        public Socket TcpClient
        {
            get
            {
                return tcpClient;
            }
        }
        private Queue<Message> messageQueue;
        /// <summary>
        /// ReceiveData adds one Message per framed unit, and readers take messages from here. This
        /// returns null after Dispose.
        /// </summary>
        public Queue<Message> MessageQueue
        {
            get
            {
                return messageQueue;
            }
        }

        #endregion

        /// <summary>
        /// Invoked from ConnectComplete on the completion thread, only after EndConnect succeeds
        /// and before the first BeginReceive. A failed connect closes the socket without calling
        /// it.
        /// </summary>
        public ConnectCompleteCallback connectCompleteCallback;    

        string _serverIP;
        int _serverPort;
        /// <summary>
        /// 初始化tcpClient,连接对应IP和端口的tcpserver
        /// </summary>
        /// <param name="connInfo"></param>
        public void AsynConnect(RoomConnectionInfo connInfo)
        {            
            _serverIP = connInfo.ip;
            // The port is parsed from text, so a non-numeric value throws FormatException before
            // any socket exists. IPAddress.Parse accepts only a literal address, not a host name.
            _serverPort = int.Parse(connInfo.port);
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(_serverIP), _serverPort);
            // Every call creates a new socket that replaces the previous one, and the address must
            // be IPv4 to match AddressFamily.InterNetwork.
            tcpClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tcpClient.BeginConnect(endPoint, new AsyncCallback(ConnectComplete), tcpClient);
        }

        private void ConnectComplete(IAsyncResult asyncResult)
        {
            Socket client = (Socket)asyncResult.AsyncState;
            try
            {
                // EndConnect rethrows a connection failure. The failure is then logged, the socket
                // is closed and the receive loop never starts.
                client.EndConnect(asyncResult);
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("## Uni Output ## cls:SocketClient func:ConnectComplete info: connect exception {0}", e.Message));
                client.Close();
                return;
            }
            if (connectCompleteCallback != null)
            {
                connectCompleteCallback();
            }
            // Starts the receive loop, and ReceiveData posts the next receive after each read.
            client.BeginReceive(data, 0, data.Length, SocketFlags.None, new AsyncCallback(ReceiveData), client);
        }

        /// <summary>
        /// 异步向服务端发送数据
        /// </summary>
        /// <param name="data"></param>
        public void AsynSend(byte[] data)
        {
            // Nothing is sent when AsynConnect has never been called.
            if (tcpClient != null)
            {
                tcpClient.BeginSend(data, 0, data.Length, SocketFlags.None, (asyncResult) => {
                    Socket client = (Socket)asyncResult.AsyncState;
                    int bytesSent = client.EndSend(asyncResult);
                }, tcpClient);
            }
        }

        /// <summary>
        /// Every BeginReceive reads into this buffer, and it is replaced with a new zeroed array
        /// after each read.
        /// </summary>
        private byte[] data = new byte[8192];
        /// <summary>
        /// Holds bytes of an unfinished message left over from earlier reads, and is null when
        /// nothing is pending.
        /// </summary>
        private byte[] globalCacheData = null;// 缓存球包
        /// <summary>
        /// 异步接收数据
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveData(IAsyncResult ar)
        {
            try
            {   
                Socket client = (Socket)ar.AsyncState;
                int recv = client.EndReceive(ar);
                // A read of zero bytes means the server closed the connection, so the socket is
                // closed and no further receive is posted.
                if (recv == 0)
                {
                    client.Close();
                    return;
                }
                if (recv > 0)                                                      
                {
                    byte[] recvData = null;
                    // With nothing cached, the whole 8192-byte buffer is copied, so recvData can
                    // be longer than recv, and only recv says how many bytes are real.
                    if(globalCacheData == null)
                    {
                        recvData = new byte[data.Length];
                        Array.Copy(data, recvData, data.Length);
                    } else 
                    {
                        // With a cached tail, the new bytes are appended after it and recv grows
                        // by the cached length, so it counts both.
                        recvData = BitHelper.ApendBytes(globalCacheData, data, data.Length);
                        recv += globalCacheData.Length;
                        globalCacheData = null;
                    }
                    // The value is used as the body length of a message whose full size is that
                    // length plus a 4-byte header.
                    int jsonLength = ProtobufHelper.GetProtobufLen(recvData);
                    // The split path is taken only when more bytes arrived than one message needs.
                    // Example: recv 30 with a length of 10 means one 14-byte message plus 16 more
                    // bytes.
                    if (jsonLength > 0 && ( (recv - 4) > jsonLength))// 解决粘包问题...
                    {
                        int orignalRecv = recv;
                        // Loops while the remaining bytes still hold a whole message. Continuing
                        // the example, the first 14 bytes are enqueued and recv becomes 16. If the
                        // next length is 20, 16 - 4 is below 20 and the loop stops.
                        while (!((recv - 4) < jsonLength))
                        {
                            int rebuilReceiveLength = recv - 4 - jsonLength;
                            Debug.Log("## Uni Output Kai ## cls;SocketClient func:ParseReceiveData info: proto !! " + (recv - 4));
                            // 此时可解析的数据+大于总消息包 则循环解析(解成完整的单元)
                            Debug.Log("## Uni Output Kai ## cls;SocketClient func:ReceiveData info: proto + head !! " + (jsonLength));
                             // 反向生成数据
                            byte[] reverseReceiveData = new byte[rebuilReceiveLength];
                            // Copies everything after the current message into its own array
                            // before recvData is cut down to that message.
                            System.Buffer.BlockCopy(recvData, jsonLength + 4, reverseReceiveData, 0, rebuilReceiveLength);
                            // 生成接收数据
                            recvData = BitHelper.GetBytes(0, jsonLength + 4, recvData);
                            Message message = new Message();
                            message.Data = recvData;
                            message.Length = jsonLength + 4;
                            messageQueue.Enqueue(message);
                            // 重新赋值
                            recvData = reverseReceiveData;
                            recv = recvData.Length;
                            // 再次获取json长度
                            jsonLength = ProtobufHelper.GetProtobufLen(recvData);
                        }
                        // 解决缓存问题...
                        int sum = recv - 4 - jsonLength;
                        // The remainder is cached only when it is neither an exact whole message
                        // nor empty. In the example, sum is 16 - 4 - 20 = -8, so the 16 tail bytes
                        // wait in globalCacheData for the next read.
                        if (sum != 0 && recv != 0 && jsonLength != 0)
                        {
                            int abs = Mathf.Abs(sum);
                            globalCacheData = new byte[abs];
                            globalCacheData = recvData;
                        }
                    }else // 没有出现粘包的可以直接分发 解决完整性为可 (an incomplete message is cached until its rest arrives)
                    {
                        Debug.Log("## Uni Output Kai ## cls;SocketClient func:ReceiveData info: socket length !! " + jsonLength + 4);
                        // When fewer bytes arrived than the stated length, only the recv received
                        // bytes are kept, and they wait for the rest.
                        if (jsonLength > 0 && (recv - 4) < jsonLength)
                        {
                            globalCacheData = BitHelper.GetBytes(0, recv, recvData);
                        }
                        else
                        {
                            // Otherwise the bytes form one message. Length comes from the stated
                            // length, while Data holds the whole copied array.
                            Message message = new Message();
                            message.Data = recvData;
                            message.Length = jsonLength + 4;
                            messageQueue.Enqueue(message);
                        }
                    }                    
                }
                // A new zeroed buffer keeps bytes from this read out of the next one, since the
                // no-cache path copies the entire buffer.
                data = new byte[data.Length];
                // 递归
                client.BeginReceive(data, 0, data.Length, SocketFlags.None, new AsyncCallback(ReceiveData), client);
            }
            catch (Exception e)
            {
                // Any exception in EndReceive or in splitting logs the stack trace and closes the
                // socket, which ends the receive loop.
                Debug.Log(string.Format("## Uni Output ## cls:SocketClient func:ReceiveData info: client msg exception {0}", e.StackTrace));
                ((Socket)ar.AsyncState).Close();
            }
        }


        // 移除消息
        public void Dispose()
        {
            // Only a connected socket is shut down and closed. A socket that never connected is
            // left as it is.
            if (tcpClient != null && tcpClient.Connected)
            {
                // Close then blocks for up to 5 seconds while unsent data is still transmitted.
                LingerOption lingerOption = new LingerOption(true, 5);
                tcpClient.LingerState = lingerOption;
                if (tcpClient.Connected)
                    tcpClient.Shutdown(SocketShutdown.Both);
                tcpClient.Close();
            }
            // After this, MessageQueue returns null and no more messages can be read from this
            // object.
            messageQueue.Clear();
            messageQueue = null;
        }

        /// <summary>
        /// Length is the framed message size including the 4-byte header, and in the single-message
        /// path Data may be longer than Length.
        /// </summary>
        public class Message
        {
            public byte[] Data;
            public int Length;
        }
    }
}
