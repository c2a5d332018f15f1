/*
 * Answers the packages that UniTcpServer delivers from connected clients and passes their content
 * to listeners in the rest of the program. TcpModuleBehaviour creates the server and one shared
 * TcpModule in Awake and subscribes OnRecieveMsgListen to UniTcpServer.OnRecieveMsgEvent.
 * OnRecieveMsgListen picks a branch by the package's FirstOrder, SecondOrder and ThirdOrder. A
 * login is confirmed, JSON control messages go to onReceiveMsg, and resumable file transfers are
 * written through FilePackageManager with a reply after most steps. Replies are built as
 * UniTcpPackage, serialized and written synchronously to the client's NetworkStream, so a handler
 * blocks until its write returns.
 */
using PriviZo.MobileControl;
using System;
using System.Net.Sockets;
using System.Text;
using Autofac;
using LitJson;
using PriviZo.TcpModule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.TcpModule
{    
    [RegisterAttribute(Singleton = true)]
    public class TcpModule : ITcpModule
    {
        public UnityAction<string> OnFileReceivedEvent;
        /// <summary>
        /// Raised on every login package, valid or not.
        /// </summary>
        public UnityAction OnClientConnectedEvent;
        public UnityAction<int, string> OnCommadReceivedEvent;
        /// <summary>
        /// Raised after a resumable transfer has ended and its package was removed from
        /// FilePackageManager, and the handler still receives the package object.
        /// </summary>
        public UnityAction<FilePackage> onTransferFileEnd;

        

        /// <summary>
        /// Receives UTF-8 JSON text from control packages: second order 11 with third order 3, or
        /// 28 with third order 4. Empty text is not forwarded.
        /// </summary>
        public UnityAction<string> onReceiveMsg;

        public void AddReceiveMsgListener(UnityAction<string> action)
        {
            // Removing first means a delegate added twice is still called once. Removing one that
            // is absent changes nothing.
            onReceiveMsg -= action;
            onReceiveMsg += action;
        }

        public void AddTransferFileEndListener(UnityAction<FilePackage> action)
        {
            onTransferFileEnd -= action;
            onTransferFileEnd += action;
        }

        public void AddClientConnectedListener(UnityAction action)
        {
            OnClientConnectedEvent -= action;
            OnClientConnectedEvent += action;
        }

        public void RemoveReceiveMsgListener(UnityAction<string> action)
        {
            onReceiveMsg -= action;
        }

        public void RemoveTransferFileEndListener(UnityAction<FilePackage> action)
        {
            onTransferFileEnd -= action;
        }

        public void RemoveClientConnectedListener(UnityAction action)
        {
            OnClientConnectedEvent -= action;
        }



        public void OnRecieveMsgListen( TcpClient client, UniTcpPackage package)
        {
            if(package == null)
            {
                return;
            }

            // FirstOrder values outside the three handled families fall through to default and are
            // ignored.
            switch ((SocketHelper.FIRST_ORDER)package.FirstOrder)
            {
                case SocketHelper.FIRST_ORDER.ACTION_USER :
                    if(package.SecondOrder == 1)
                    {
                        // The connected event fires before validity is checked, so listeners also
                        // hear of logins whose header failed to parse.
                        if(OnClientConnectedEvent != null)
                        {
                            OnClientConnectedEvent();
                        }

                        // Only a package that parsed cleanly gets the login reply.
                        if(package.isPackageValid)
                        {
                            SendUserLogonConfirm(client);
                        }
                            
                    }
                    break;

                case SocketHelper.FIRST_ORDER.ACTION_CONTROL:
                    if(package.SecondOrder == 1)
                    {
                        if(package.ThirdOrder == 1)
                        {
                            // Second order 1 with third order 1 is answered with a header-only
                            // push packet built by SendPPTBeginPlayMode.
                            SendPPTBeginPlayMode(client);
                        }                        
                    }else if(package.SecondOrder == 11)
                    {
                        if(package.ThirdOrder == 3)
                        {
                            if(package != null && package.JsonData != null)
                            {
                                // JsonData is decoded as UTF-8, and the whole text is logged
                                // before it is forwarded.
                                string jsonStr = Encoding.UTF8.GetString(package.JsonData);
                               
                                Debug.Log($"## Uni Kai Output ## cls:TcpModule func:OnRecieveMsgListen info: {jsonStr} ");
                                if(!string.IsNullOrEmpty(jsonStr) && onReceiveMsg != null) {
                                    onReceiveMsg(jsonStr);
                                }
                            }                                                                                          
                        }
                    }else if(package.SecondOrder == 28)
                    {
                        // Third order 4 is M2P_JSON_PROTOCOL_PARAM, and its JSON is forwarded the
                        // same way as for second order 11, without logging.
                        if(package.ThirdOrder == 4)
                        {
                            if(package != null && package.JsonData != null)
                            {
                                string jsonStr = Encoding.UTF8.GetString(package.JsonData);
                                if(!string.IsNullOrEmpty(jsonStr) && onReceiveMsg != null) {
                                    onReceiveMsg(jsonStr);
                                }
                            }                        
                        }
                    }
                    break;

                case SocketHelper.FIRST_ORDER.ACTION_TRANSFER_FILE_CONTINU_V2:
                    
                    // Every step of this family needs JsonData, because Encoding.GetString throws
                    // ArgumentNullException on null. SecondOrder is not checked here.
                    string statusStr = Encoding.UTF8.GetString(package.JsonData);
                    // The CRC read from the status JSON identifies the package in
                    // FilePackageManager for all later steps of the same file.
                    uint packageCRC = FilePackageManager.Instance.GetPackageCRC(statusStr);

                    if(package.ThirdOrder == (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_CHECK_EXISTS)
                    {
                        // An invalid check request gets no reply and creates no package.
                        if(package.isPackageValid)
                        {
                            // Creates the receive package from the status JSON. The reply uses
                            // second order 2 and third order 6 and carries the package's Start_Pos
                            // and Receive_Pos.
                            FilePackage filePackage = FilePackageManager.Instance.CreatePackage(statusStr);
                            SendPicConfirm(client, (int)SocketHelper.FIRST_ORDER.ACTION_TRANSFER_FILE_CONTINU_V2, 2, (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_CHECK_RESULT, filePackage);
                        }                                                                        
                        
                    }else if(package.ThirdOrder == (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_START)
                    {
                       // The start packet's binary part is written like data, but no reply is
                       // sent.
                       FilePackage sp =  FilePackageManager.Instance.GetPackage(packageCRC);
                        FilePackageManager.Instance.Write2Package(packageCRC, package.Data);
                    }else if(package.ThirdOrder == (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_DATA)
                    {
                        FilePackage p =  FilePackageManager.Instance.GetPackage(packageCRC);
                        FilePackageManager.Instance.Write2Package(packageCRC, package.Data);
                        // Each data chunk is acknowledged with third order 8 after it is written,
                        // so the reply shows the package state at that point.
                        SendPicConfirm(client, (int)SocketHelper.FIRST_ORDER.ACTION_TRANSFER_FILE_CONTINU_V2, 2, (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_DATA_RESPONSE, p);                              
                    }
                    else if(package.ThirdOrder == (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_END)
                    {
                        // GetPackage must find the CRC here, because a null result throws at
                        // p.CreateFile.
                        FilePackage p =  FilePackageManager.Instance.GetPackage(packageCRC);
                        p.CreateFile();
                        // This is set before the reply, so the end response sends
                        // Recevie_bSucessful as true.
                        p.Recevie_bSucessful = true;
                        FilePackageManager.Instance.Write2Package(packageCRC, package.Data);
                        SendPicConfirm(client, (int)SocketHelper.FIRST_ORDER.ACTION_TRANSFER_FILE_CONTINU_V2, 2, (int)SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_END_RESPONSE, p);
                        // The package is removed after the reply, and p keeps the object for the
                        // end event below.
                        FilePackageManager.Instance.RemovePackage(packageCRC);
                        FileIOHelper.FILE_TYPE fileType = FileIOHelper.GetFileType(p.File_name);
                        if(onTransferFileEnd != null)
                        {
                            onTransferFileEnd(p);                            
                        }
                    }
                    else if( package.ThirdOrder == ( int )SocketHelper.ACTION_TRANSFER_FILE_CONTINU_V2.TFC_TRANSFER_FILE_CANCEL )
                    {
                        // Cancel only drops the package, and no reply is sent.
                        FilePackageManager.Instance.RemovePackage(packageCRC);
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Writes a login reply synchronously, and does nothing when client is null.
        /// </summary>
        private void SendUserLogonConfirm(TcpClient client)
        {
            if(client == null)
            {
                return;
            }

            int toolVersion = 0;
            // toolVersion starts at 0 and is passed through SetBitValue for bits 0 to 7 in turn,
            // and the result is sent as the toolVersion JSON field.
            toolVersion = BitHelper.SetBitValue(toolVersion, 0, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 1, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 2, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 3, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 4, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 5, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 6, true );
            toolVersion = BitHelper.SetBitValue(toolVersion, 7, true );            

            UniTcpPackage package = new UniTcpPackage();

            // 设置包头
            package.FirstOrder = ( int )SocketHelper.FIRST_ORDER.ACTION_USER;
            package.SecondOrder = ( int )SocketHelper.ACTION_USER.USER_LOGON;
            package.ThirdOrder = 1;
            package.OrderExData = new byte[4];
            
            //设置确认包
            JObject jsonObj = new JObject();
            // With ThirdOrder 1 and a 4-byte OrderExData, Serialize builds a 16-byte head, then
            // the 4 zero bytes, then this JSON. Example: 60 bytes of JSON give an 80-byte packet.
            jsonObj["VersionName"] = string.Empty;
            jsonObj["VersionType"] = 0;
            jsonObj["PPTShellType"] = 0;
            jsonObj["toolVersion"] = toolVersion;
            byte[] jsonData = Encoding.UTF8.GetBytes(jsonObj.ToString()); // 设置数据包            
            package.JsonData = jsonData;
            
            // 序列化并发送包
            byte[] packageData = package.Serialize();
            
            NetworkStream stream = client.GetStream();
            // If the stream cannot be written, it is closed and the method returns without
            // sending, and nothing tells the caller.
            if (stream.CanWrite)
            {
                stream.Write(packageData, 0, packageData.Length); // 发送链接成功消息
                stream.Flush(); // 清空流
            }
            else
            {
                stream.Close();
                // 返回异常
                return;
            }
            
        }

        /// <summary>
        /// Sends a JSON file-transfer reply with the three given orders. filePackage must not be
        /// null, because its fields are read without a check.
        /// </summary>
        private void SendPicConfirm(TcpClient client, int firstOrder, int secondOrder, int thirdOrder, FilePackage filePackage)
        {
            if( client == null )
            {
                return;
            }

            JObject jsonObj = new JObject();
            // File_isExist is 2 in every reply, stored as a 64-bit integer.
            jsonObj["File_isExist"] = Convert.ToInt64(2);
            jsonObj["File_CRC"] = filePackage.File_CRC;
            jsonObj["Start_Pos"] = filePackage.Start_Pos;
            jsonObj["Receive_Pos"] = filePackage.Receive_Pos;
            jsonObj["File_name"] = filePackage.File_name;
            jsonObj["task_id"] = filePackage.Task_id;
            jsonObj["File_Size"] = filePackage.File_Size;
            jsonObj["Transfer_Type"] = filePackage.Transfer_Type;
            jsonObj["Recevie_bSucessful"] = filePackage.Recevie_bSucessful;

            // json -> 二进制
            string jStr = JsonConvert.SerializeObject(jsonObj);
            byte[] jData = Encoding.UTF8.GetBytes(jStr);
            // The two added bytes become part of JsonData, so they count in the packet's total
            // length.
            jData = BitHelper.AddBytes(jData, 2, 0x00); // 末尾添加两个空格(解决文末jsonbug)
            UniTcpPackage package = new UniTcpPackage();

            // 设置包头
            package.FirstOrder = firstOrder;
            package.SecondOrder = secondOrder;
            package.ThirdOrder = thirdOrder;
            package.OrderExData = null;
            package.JsonData = jData;

            // 组装包
            byte[] data = package.Serialize();            
            // With OrderExData null and a non-zero third order, Serialize puts the JSON right
            // after the 16-byte head.
            NetworkStream stream = client.GetStream();
            if (stream.CanWrite)
            {
                stream.Write(data, 0, data.Length); // 发送链接成功消息
            }
            else
            {
                stream.Close();
                // 返回异常
                return;
            }

        }

        /// <summary>
        /// Sends a header-only packet with first order 3 (ACTION_PUSH_DATA) and second order 4
        /// (CONTROL_M2P_3D), and does nothing when client is null.
        /// </summary>
        private void SendPPTBeginPlayMode( TcpClient client )
        {
            if( client == null )
            {
                return;
            }

            UniTcpPackage package = new UniTcpPackage();

            // 设置包头
            package.FirstOrder = ( int )SocketHelper.FIRST_ORDER.ACTION_PUSH_DATA;
            package.SecondOrder = ( int )SocketHelper.MOBILE_OPERATION.CONTROL_M2P_3D;
            package.ThirdOrder = 0;
            package.OrderExData = null;
            package.JsonData = null;

            // 组装包
            byte[] data = package.Serialize();
            // ThirdOrder 0 and no JSON make Serialize leave out the third-order field, giving a
            // 12-byte packet of length, first order and second order.
            NetworkStream stream = client.GetStream();
            if (stream.CanWrite)
            {
                stream.Write(data, 0, data.Length); // 发送链接成功消息
                stream.Flush(); // 清空流
            }
            else
            {
                stream.Close();
                // 返回异常
                return;
            }
        }
    }

    /// <summary>
    /// Unity component that owns the server's lifetime. The TcpModule it creates is static, so all
    /// instances share it and it outlives this component.
    /// </summary>
    public class TcpModuleBehaviour : MonoBehaviour
    {
        private UniTcpServer _server;
        private static TcpModule _tcpModule;
        public static TcpModule TcpModuleI
        {
            get{
                return _tcpModule;
            }
        }

        private void Awake()
        {
            if (_server == null)
            {
                _server = new UniTcpServer();
                // Setup is called once per component, only when that component has no server yet.
                _server.Setup();
            }

            if (_tcpModule == null)
            {
                // The first Awake creates the module, and later components reuse it.
                _tcpModule = new TcpModule();                
            }

            // Unsubscribing before subscribing keeps one handler on the static event even when
            // several components run Awake.
            if(_tcpModule != null) UniTcpServer.OnRecieveMsgEvent -= _tcpModule.OnRecieveMsgListen;
            if(_tcpModule != null) UniTcpServer.OnRecieveMsgEvent += _tcpModule.OnRecieveMsgListen;
        }        
 
        /// <summary>
        /// Closes only this component's server, while the static module and its event subscription
        /// stay in place.
        /// </summary>
        private void OnDestroy()
        {
            if (_server != null)
            {
                _server.Close();
            }
        }    
    }
}
