/*
 * Registers this machine as a PPT shell with a room server, then exchanges length-prefixed
 * protobuf messages with a remote controller over a socket. GetServerVerificationInfo starts a
 * chain of callbacks: a login if needed, then three HTTPS requests that fetch the shell id, the
 * controller id and the socket address, after which PPTShellRegister connects and sends PREG.
 * SocketClient queues incoming frames, and they are handled only when UpdateReceiveMessage is
 * polled; it routes each frame by command id to the Parse methods. A successful PREGRES starts the
 * SendHRT heartbeat task, which runs the whole chain again when a heartbeat goes unanswered. Every
 * outgoing message is built by CreateBufData, CreateCommonHeader and CreatePPTHeader, which share
 * one sequence counter, and is framed by SerializeCommonProtocolData.
 */
using PriviZo.MobileControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using BestHTTP;
using LitJson;
using PriviZo.Network;
using PriviZo.Network.Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Events;
using ND3DPPTCommon;
using Task = ND3DPPTCommon.Task;

namespace PriviZo.TcpModule
{
    /// <summary>
    /// Holds all connection state for one shell (ids, flags, socket, heartbeat task and sequence
    /// counter), so every user of the single registered instance sees the same state.
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class RoomServerManager : IRoomServerManager
    {
        /// <summary>
        /// Every HTTPS request in the registration chain goes to this host. GetLoginSHeader also
        /// signs against it, so changing it changes both the request target and the signature
        /// input.
        /// </summary>
        private string roomServerHost = "ppt-roommanager.example";

        // Url Debug 地址
        private string serverUrl_Debug = "http://ppt-uploader.debug.example/#/?ppt_shell_id={0}";
        /// <summary>
        /// Like the debug variant above, this is a format string whose single {0} takes the shell
        /// id.
        /// </summary>
        private string serverUrl = "http://ppt-uploader.example/#/?ppt_shell_id={0}";
        public string Machine_Key { get { return machine_key; } }
        /// <summary>
        /// Per-machine key, read from the current user's registry or generated once and stored
        /// there. The same PC therefore sends the same key on every run. It is empty until
        /// GetServerVerificationInfo runs.
        /// </summary>
        private string machine_key = "";

        /// <summary>
        /// Set by OnPPTIDCallback and copied into every PPT header this class creates. Messages
        /// sent before the chain finishes carry an empty id.
        /// </summary>
        private string pptShellId = string.Empty;
        /// <summary>
        /// Holds the controller request path while GetControllerID runs. OnControllerIDCallback
        /// then replaces it with the id from the reply.
        /// </summary>
        private string controllerId = string.Empty;

        private IPAddress ip;

        /// <summary>
        /// Null until OnConnectionInfoCallback parses the connection reply. PPTShellRegister does
        /// nothing while it is null, and the PREG payload reads its secure code.
        /// </summary>
        private RoomConnectionInfo connInfo = null;
        /// <summary>
        /// Set only by ParsePPTShellRegCode, ParsePPTShellUnRegCode and PCDisConnectNet. It gates
        /// PPTShellRegister, PPTShellUnRegister and the heartbeat loop.
        /// </summary>
        private bool isPPTShellRegister = false;
        public bool IsPPTShellRegister { get { return isPPTShellRegister; } }

        /// <summary>
        /// True after a controller's CREG is accepted. Status code 1, PCDisConnectNet or
        /// ControllerDisconnect clear it, and it lets onControllerDisconnect fire only while a
        /// controller is marked connected.
        /// </summary>
        private bool isConnectController = false;
        public bool IsConnectController { get { return isConnectController; } }

        /// <summary>
        /// Set by ParseHRT_ACK. SendHRT checks it and clears it three seconds after each HRT it
        /// sends.
        /// </summary>
        private bool isReceiverHRTAck = false;
        private bool isHRT = false;
        /// <summary>
        /// True while SendHRT is unregistering after a missed ack, so that ParsePUNREGRES leaves
        /// the heartbeat task running and the loop can finish its recovery.
        /// </summary>
        private bool isHRTUnRegistering = false;

        private SocketClient socketClient;
        /// <summary>
        /// The task running SendHRT. StopSendHRT stops it, and ParsePREGRES replaces it on each
        /// successful registration.
        /// </summary>
        private Task _srtTask;
        /// <summary>
        /// Sequence counter for messages this side starts. CreateCommonHeader increments it for
        /// every header it builds, replies included.
        /// </summary>
        private uint msgSeqID = 0;
        /// <summary>
        /// Used as both the shell type and the controller type in the headers this class creates
        /// for its own messages.
        /// </summary>
        private uint type = 2;

        /// <summary>
        /// Passed to onPPTShellRegisterSuccuss on success and reset to empty when a registration
        /// reply reports failure.
        /// </summary>
        public string textForEncoding = string.Empty;
        /// <summary>
        /// Readable reason from the last failed PREGRES. It is cleared on success and left
        /// unchanged for result codes outside 1 to 7.
        /// </summary>
        public string pptShellRegisterErrorMsg = string.Empty;

        // 登陆相关
        private LoginData _loginData;
        /// <summary>
        /// Null until login succeeds. GetServerVerificationInfo skips the login step once it is
        /// set, and the CREG and PREG payloads read credentials from it.
        /// </summary>
        public LoginData LoginData { get { return _loginData; } }

        #region Event

        /// <summary>
        /// Raised from ParsePREGRES after a successful registration has restarted the heartbeat. It
        /// runs on whichever thread polls UpdateReceiveMessage.
        /// </summary>
        public event OnPPTShellRegisterSuccuss onPPTShellRegisterSuccuss;
        /// <summary>
        /// Raised from ParsePUNREGRES only when the unregister result code actually cleared the
        /// registered flag.
        /// </summary>
        public event OnPPTShellUnRegisterSuccuss onPPTShellUnRegisterSuccuss;
        /// <summary>
        /// Raised for every CREG received. When deserialization fails, serialized is false and the
        /// message is the default value.
        /// </summary>
        public event OnControllerRegisterSuccess onControllerRegisterSuccess;
        /// <summary>
        /// Raised from ParseControllerStatusCode when status 1 arrives while a controller is marked
        /// connected.
        /// </summary>
        public event OnControllerDisconnect onControllerDisconnect;
        public event OnTransferDentryIdData onTransferDentryIdData;
        /// <summary>
        /// Invoked by PPTShellReceiverTransferData after the download result, the ack and the
        /// confirmation have been handed to the socket.
        /// </summary>
        public UnityAction<PPTShellCSFileDownload> OnReceiverTransferData;

        public delegate void OnControllerDisconnect();
        public delegate void OnPPTShellRegisterSuccuss(string textForEncoding);
        public delegate void OnControllerRegisterSuccess(bool serialized, ControllerRegister controllerRegMsg);
        public delegate void OnPPTShellUnRegisterSuccuss();
        public delegate void OnTransferDentryIdData(string dentryId);

        #endregion

        /// <summary>
        /// Must run before anything that touches the socket. PPTShellRegister, SendData and the
        /// send helpers all use socketClient without a null check.
        /// </summary>
        public void Init()
        {
            socketClient = new SocketClient();
        }

        #region Dispose

        /// <summary>
        /// Hands PUNREG with the current ids to the socket first and only then disposes it, so the
        /// unregister is queued while the socket still exists. If Init never ran, nothing is sent.
        /// </summary>
        public void Dispose()
        {
            if (socketClient != null)
            {
                SendDataHeaderInfo sendData = new SendDataHeaderInfo();
                sendData.command = RoomServerCommand.PUNREG;
                sendData.pptID = pptShellId;
                sendData.pptShellType = type;
                sendData.controllerID = controllerId;
                sendData.controllerType = type;
                SendData(sendData);
                socketClient.Dispose();
            }
        }

        #endregion


        #region GetConnInfo

        private static byte[] result = new byte[1024];

        /// <summary>
        /// Entry point of the registration chain; SendHRT also calls it after a missed heartbeat.
        /// Each step runs in the callback of the previous HTTP request, so nothing is finished when
        /// this method returns.
        /// </summary>
        public void GetServerVerificationInfo()
        {
            Debug.Log("## RoomServerManager Start");

            // Reusing the stored key keeps this machine's identity stable. When the registry has
            // none, a new code is generated and written back so later runs read it.
            machine_key = RegeditTool.GetRegisterValue("SOFTWARE\\DefaultCompany\\3DPPT", "Machine_Key", RegeditTool.RegistryKeyRoot.CurrentUser);
            if (string.IsNullOrEmpty(machine_key))
            {
                machine_key = MathMethods.GenerateCheckCode(64);
                RegeditTool.CreateRegisterKey("Machine_Key", machine_key, "SOFTWARE\\DefaultCompany\\3DPPT", RegeditTool.RegistryKeyRoot.CurrentUser);
            }

            // 登陆账户然后才能继续后面的操作.
            
            if (_loginData == null)
            {
                // The failure handler only logs the response text, so a failed login ends the
                // chain here.
                LoginModule.Instance.onLoginFailed += OnLoginFailed;

                // 没有登陆信息，需要我们先登陆账户然后才做后面的事.
                Debug.Log("## RoomServerManager Start Login demo-user@login.example");

                // OnLoginSuccess continues the chain. Until it fires, _loginData stays null and
                // every call takes this branch again.
                LoginModule.Instance.CLoginS("demo-user@login.example@org_sample_live", 
                    "demo-user", "org_sample_live", OnLoginSuccess, null);
            }
            else
            {
                // 账户已经登陆了，直接进行后面的操作.
                GetPCPlatformVerificationInfo(machine_key);
            }
        }



        /// <summary>
        /// The login result is stored before anything else because every later request header and
        /// the PREG payload read _loginData.
        /// </summary>
        private void OnLoginSuccess(LoginData loginData)
        {
            Debug.Log($"## Uni Output ## cls:RoomServerManager func:GetServerVerificationInfo info: Login Success !! ");
            _loginData = loginData;

            GetPCPlatformVerificationInfo(machine_key);
        }


        /// <summary>
        /// Logs the server's response body; nothing further happens after a failed login.
        /// </summary>
        private void OnLoginFailed(HTTPRequest request, params object[] args)
        {
            Debug.Log($"## Uni Output ## --------------------------------------------------------------------------------");
            Debug.LogError(request.Response.DataAsText);
        }


        /// <summary>
        /// 获取对应的直播机器的ID，保证对应的机器注册不同的直播间. 
        /// </summary>
        private void GetPCPlatformVerificationInfo(string pc_machine_key)
        {
            GetPPTShellID(pc_machine_key); 
        }

        /// <summary>
        /// First HTTPS step. It POSTs the machine key as a one-field JSON body, for example
        /// {"machine_key":"abc"} for key abc, and OnPPTIDCallback receives the shell id.
        /// </summary>
        private void GetPPTShellID(string machine_key)
        {
            // 组装一下参数   
            string machineStr = $"{{\"{"machine_key"}\":\"{machine_key}\"}}";
            string request = "/v0.1/c/pptshells";
            NetworkRequest networkRequest = new NetworkRequest(
                roomServerHost, request,
                OnPPTIDCallback, HTTPMethods.Post);

            networkRequest.data = machineStr;
            networkRequest.scheme = "https://";
            networkRequest.Headers.Add("orgname", "ORG_SAMPLE_LIVE");

            // The authorization header is computed from the same method, path and host the request
            // uses. A change to any of them here needs the same change in this call.
            string loginHeader = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Post, request, roomServerHost);
            networkRequest.Headers.Add("Authorization", loginHeader);
            networkRequest.Connect();
        }

        /// <summary>
        /// Parses the reply with Newtonsoft. A reply without ppt_shell_id makes the indexer return
        /// null and ToString throw, and the chain stops there.
        /// </summary>
        private void OnPPTIDCallback(HTTPRequest request, params object[] args)
        {
            string jsonStr = request.Response.DataAsText;
            JToken json = JToken.Parse(jsonStr);
            pptShellId = json["ppt_shell_id"].ToString();

            // 把PPTShellID设置进去，方便我们生成二维码。
            ConnectMobileMgr.Instance.UrlServerStrng = pptShellId;

            // Passes the machine_key field into the next step, not a parameter of this callback.
            GetControllerID(machine_key, pptShellId);
        }

        /// <summary>
        /// Second step. It POSTs the same machine-key body to the shell's controller path, for
        /// example /v0.1/c/pptshells/42/controller for shell 42.
        /// </summary>
        private void GetControllerID(string machine_key, string pptShellId)
        {
            // 组装一下参数   
            controllerId = string.Format("/v0.1/c/pptshells/{0}/controller", pptShellId);
            string machineStr = $"{{\"{"machine_key"}\":\"{machine_key}\"}}";
            NetworkRequest request = new NetworkRequest(
                roomServerHost, controllerId, 
                OnControllerIDCallback, HTTPMethods.Post);
            request.data = machineStr;
            request.Headers.Add("orgname", "ORG_SAMPLE_LIVE");
            request.scheme = "https://";

            // Signs with the path currently held in controllerId, so controllerId must still hold
            // the request path at this point.
            string loginHeader = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Post, controllerId, roomServerHost);
            request.Headers.Add("Authorization", loginHeader);
            request.Connect();
        }

        /// <summary>
        /// Uses LitJson where the other callbacks use Newtonsoft; in both cases the code reads one
        /// top-level field as a string.
        /// </summary>
        private void OnControllerIDCallback(HTTPRequest request, params object[] args)
        {
            string jsonStr = request.Response.DataAsText;
            JsonData json = LitJson.JsonMapper.ToObject(jsonStr);
            controllerId = json["controller_id"].ToString();

            // The third step needs only the shell id; the controller id is already stored for
            // later headers.
            GetConnectionInfo(pptShellId);
        }

        /// <summary>
        /// GET request with no body, signed with the GET method and the connection path.
        /// </summary>
        private void GetConnectionInfo(string pptShellId)
        {
            // 组装一下参数
            string request = string.Format("/v0.1/c/pptshells/{0}/connection", pptShellId);
            NetworkRequest networkRequest = new NetworkRequest(
                roomServerHost, request,
                OnConnectionInfoCallback, HTTPMethods.Get);

            string loginHeader =  LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Get, request, roomServerHost);
            networkRequest.Headers.Add("Authorization", loginHeader);
            networkRequest.Headers.Add("orgname", "ORG_SAMPLE_LIVE");
            networkRequest.scheme = "https://";
            networkRequest.Connect();
        }

        /// <summary>
        /// Copies the four fields needed to open the socket and to authenticate PREG, then starts
        /// registration. The port is kept as a string here.
        /// </summary>
        private void OnConnectionInfoCallback(HTTPRequest request, params object[] args)
        {
            string jsonStr = request.Response.DataAsText;
            JToken json = JToken.Parse(jsonStr);

            connInfo = new RoomConnectionInfo();
            connInfo.domain = json["domain"].ToString();
            connInfo.ip = json["ip"].ToString();
            connInfo.port = json["port"].ToString();
            connInfo.secureCode = json["secure_code"].ToString();

            // Called directly, so a chain that completes always ends in a connect attempt unless
            // the shell is already registered.
            PPTShellRegister();
        }

        #endregion


        /// <summary>
        /// 注册一个直播间
        /// </summary>
        public void PPTShellRegister()
        {
            // Without connection info there is nowhere to connect, so calls made before the HTTPS
            // chain completes are ignored.
            if (connInfo == null)
            {
                return;
            }

            // Prevents a second connect and PREG while a registration is active. The heartbeat
            // recovery first clears the flag through an unregister, then runs the chain again.
            if (isPPTShellRegister)
            {
                return;
            }

            socketClient.AsynConnect(connInfo);
            // Once the socket reports a connection, this callback sends PREG. The PREGRES reply is
            // handled later in ParsePREGRES.
            socketClient.connectCompleteCallback = delegate ()
            {
                // 链接成功后注册直播间
                SendDataHeaderInfo headerInfo = new SendDataHeaderInfo();
                headerInfo.command = RoomServerCommand.PREG;
                headerInfo.pptID = pptShellId;
                headerInfo.pptShellType = type;
                headerInfo.controllerID = controllerId;
                headerInfo.controllerType = type;
                SendData(headerInfo);
            };
        }

        /// <summary>
        /// 注销直播间
        /// </summary>
        public void PPTShellUnRegister()
        {
            // Sends PUNREG only while registered. The flag itself is cleared when PUNREGRES code 1
            // comes back, not here.
            if (isPPTShellRegister)
            {
                SendDataHeaderInfo sendData = new SendDataHeaderInfo();
                sendData.command = RoomServerCommand.PUNREG;
                sendData.pptID = pptShellId;
                sendData.pptShellType = type;
                sendData.controllerID = controllerId;
                sendData.controllerType = type;
                SendData(sendData);
            }
        }

        /// <summary>
        /// 接收来自控制端的文件
        /// </summary>
        public void PPTShellReceiverTransferData(CommonProtocol commProto, SendDataHeaderInfo headerInfo, PPTShellCSFileDownload pptShellCSFileDownload)
        {
            // Nothing is acknowledged when the nested file message did not decode into a download
            // record.
            if (pptShellCSFileDownload == null)
            {
                return;
            }
            uint commandId = 0;
            CommonProtocol sendCommProto = new CommonProtocol();
            // Called only for its command id. The payload it builds is discarded, because
            // OnDownloadFileComplete sets Data itself.
            CreateBufData(headerInfo, out commandId);

            // Comm Header
            sendCommProto.CommHeader = CreateCommonHeader(headerInfo, commandId);
            // Headers come from the PTSF header info, so the replies echo the received shell and
            // controller ids. Building the common header also advances msgSeqID.
            sendCommProto.PPTHeader = CreatePPTHeader(headerInfo);
            string fileType = Path.GetExtension(pptShellCSFileDownload.FileName);
            if (!string.IsNullOrEmpty(fileType))
            {
                fileType = fileType.Replace(".", string.Empty);
            }
            // The result, the ack and the confirmation are handed to the socket before listeners
            // run, so listener code cannot stop the replies from being queued.
            OnDownloadFileComplete(sendCommProto, pptShellCSFileDownload);
            OnReceiverTransferData?.Invoke(pptShellCSFileDownload);
        }

        /// <summary>
        /// 当控制端下载完一个文件时触发事件,通知控制端文件已经下载完毕
        /// </summary>
        /// <param name="commProto"></param>
        /// <param name="pptShellCSFileDownload"></param>
        public void OnDownloadFileComplete(CommonProtocol commProto, PPTShellCSFileDownload pptShellCSFileDownload)
        {
            // Three messages go out in this order: the download result under the headers the
            // caller built, a CTSFACK echoing that header's sequence id, and the confirmation
            // package sent in the same CommonProtocol.
            SendCsDownloadResult(commProto, pptShellCSFileDownload);
            //发送文件ACK
            SendDataHeaderInfo ctsfAckHeaderInfo = PackHeadInfo(RoomServerCommand.CTSFACK, 2, 1, commProto);
            SendActMsg(ctsfAckHeaderInfo);
            byte[] confirmFileData = SendCSfileConfirm(commProto, pptShellCSFileDownload);

            // Replaces the Data that SendCsDownloadResult set. The headers are untouched, so the
            // confirmation carries the same command id and sequence id as the result.
            commProto.Data = CreatePPTShellTransfer(confirmFileData);

            byte[] sendMsg = SerializeCommonProtocolData(commProto);
            socketClient.AsynSend(sendMsg);
            Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: Send Act Msg !! ");

        }

        /// <summary>
        /// 发送Act Msg
        /// </summary>
        /// <param name="headerInfo"></param>
        private void SendActMsg(SendDataHeaderInfo headerInfo)
        {
            Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: Send Act Msg !! ");
            SendData(headerInfo);
        }

        /// <summary>
        /// Builds a reply header from a received message. Ids and controller type come from its PPT
        /// header and the sequence id from its common header. data becomes the int's four bytes, so
        /// 1 gives 01 00 00 00 on a little-endian machine.
        /// </summary>
        private SendDataHeaderInfo PackHeadInfo(RoomServerCommand serverCmd, uint pptShellType, int data, CommonProtocol commonProtocol)
        {
            SendDataHeaderInfo headerInfo = new SendDataHeaderInfo();
            headerInfo.command = serverCmd;

            headerInfo.pptID = commonProtocol.PPTHeader.PPTShellId;
            headerInfo.pptShellType = pptShellType;
            headerInfo.controllerID = commonProtocol.PPTHeader.ControllerId;
            headerInfo.controllerType = commonProtocol.PPTHeader.ControllerType;
            headerInfo.dataContent = BitConverter.GetBytes(data);
            headerInfo.msgSeqID = commonProtocol.CommHeader.SeqId;
            return headerInfo;
        }

        /// <summary>
        /// Overwrites the headers and Data of the object passed in and returns that same object,
        /// turning a received message into the reply. Later PackHeadInfo calls on it read the new
        /// header, including its new sequence id.
        /// </summary>
        private CommonProtocol PackCommonProtocol(byte[] data, CommonProtocol commonProtocol, SendDataHeaderInfo headInfo)
        {
            uint commandId = 0;
            CreateBufData(headInfo, out commandId);
            // Comm Header
            commonProtocol.CommHeader = CreateCommonHeader(headInfo, commandId);
            commonProtocol.PPTHeader = CreatePPTHeader(headInfo);
            commonProtocol.Data = data;
            return commonProtocol;
        }

        /// <summary>
        /// Frames and queues the message as it is, without building new headers.
        /// </summary>
        private void SendCommonProtobufMsg(CommonProtocol commonProtocol)
        {
            byte[] sendMsg = SerializeCommonProtocolData(commonProtocol);
            socketClient.AsynSend(sendMsg);
        }

        /// <summary>
        /// Heartbeat loop run as a Task. It ends when the shell is not registered at the top of an
        /// iteration. Otherwise it sends HRT every 60 seconds and expects HRT_ACK within about
        /// three.
        /// </summary>
        private IEnumerator SendHRT()
        {
            while (true)
            {
                if (!isPPTShellRegister)
                {
                    yield break;
                }
                yield return new WaitForSeconds(60f);
                // When the network check fails, the task is stopped and continue goes back to the
                // loop head instead of sending.
                if (!NetworkConnTest.CheckServeStatus())
                {
                    StopSendHRT();
                    continue;
                }

                SendDataHeaderInfo headerInfo = new SendDataHeaderInfo();
                headerInfo.command = RoomServerCommand.HRT;
                headerInfo.pptID = pptShellId;
                headerInfo.pptShellType = type;
                headerInfo.controllerID = controllerId;
                headerInfo.controllerType = type;
                SendData(headerInfo);

                // Gives the reply three seconds to arrive. ParseHRT_ACK can only run during this
                // wait if UpdateReceiveMessage is polled.
                yield return new WaitForSeconds(3f);

                // Clearing the flag makes each ack count for one heartbeat only.
                if (isReceiverHRTAck)
                {
                    isReceiverHRTAck = false;
                }
                else
                {
                    // Marks the unregister as driven by the heartbeat, so ParsePUNREGRES keeps
                    // this task alive while recovery completes.
                    isHRTUnRegistering = true;
                    PPTShellUnRegister();
                    yield return new WaitForSeconds(3f);
                    isHRTUnRegistering = false;
                    // Only an unregister confirmed within the wait, meaning PUNREGRES code 1,
                    // leads to running login and registration again. The loop then exits at its
                    // next check because the flag is false, and the next successful PREGRES starts
                    // a new task.
                    if (isPPTShellRegister == false)
                    {
                        GetServerVerificationInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no task has been created. ParsePREGRES calls it before creating a
        /// task, so only one heartbeat loop is kept.
        /// </summary>
        public void StopSendHRT()
        {
            _srtTask?.Stop();
        }

        /// <summary>
        /// Builds a new CommonProtocol from the header and queues it. Used for messages whose
        /// payload comes entirely from CreateBufData.
        /// </summary>
        public void SendData(SendDataHeaderInfo headerInfo)
        {
            byte[] sendData = CreateSendDataContent(headerInfo);
            socketClient.AsynSend(sendData);
        }

        /// <summary>
        /// CreateBufData must run before CreateCommonHeader, because it supplies the command id the
        /// header carries.
        /// </summary>
        private byte[] CreateSendDataContent(SendDataHeaderInfo headerInfo)
        { 
            if (headerInfo == null)
            {
                return null;
            }
            uint commandId = 0;
            CommonProtocol commProtocol = new CommonProtocol();
            commProtocol.Data = CreateBufData(headerInfo, out commandId);

            // CommHeader
            commProtocol.CommHeader = CreateCommonHeader(headerInfo, commandId);
            commProtocol.PPTHeader = CreatePPTHeader(headerInfo);

            byte[] sendData = SerializeCommonProtocolData(commProtocol);
            return sendData;
        }

        /// <summary>
        /// Frame layout is a four-byte big-endian length followed by the protobuf bytes. For
        /// example, a 300-byte body goes out as 00 00 01 2C plus the body, 304 bytes in all.
        /// </summary>
        private byte[] SerializeCommonProtocolData(CommonProtocol commonProtocol)
        {
            if (commonProtocol == null)
            {
                return null;
            }
            byte[] data = ProtobufHelper.Serialize(commonProtocol);
            byte[] bsharp = Int2Bytes(data.Length);
            byte[] tempResult = new byte[4 + data.Length];
            if (bsharp != null)
            {
                // Int2Bytes returns four bytes, so the copy offset is 0.
                bsharp.CopyTo(tempResult, 4 - bsharp.Length);
            }
                
            if (data != null)
            {
                data.CopyTo(tempResult, 4);
            }
            return tempResult;
        }

        /// <summary>
        /// Shell type is fixed at 2 whatever headerInfo.pptShellType holds; the controller fields
        /// are copied as given.
        /// </summary>
        private CommonProtocol.PPTCommonHeader CreatePPTHeader(SendDataHeaderInfo headerInfo)
        {
            CommonProtocol.PPTCommonHeader pptHeader = new CommonProtocol.PPTCommonHeader();
            pptHeader.PPTShellId = headerInfo.pptID;
            pptHeader.PPTShellType = 2;
            pptHeader.ControllerId = headerInfo.controllerID;
            pptHeader.ControllerType = headerInfo.controllerType;
            return pptHeader;
        }

        /// <summary>
        /// Outgoing nesting: the package bytes go into a TransferData, which is serialized into a
        /// PPTShellTransfer with Encrypt 1 and EventId 0. The result becomes CommonProtocol.Data.
        /// </summary>
        private byte[] CreatePPTShellTransfer(byte[] data)
        {
            byte[] pptShellTansferResult = null;
            PPTShellTransfer pptShellTransfer = new PPTShellTransfer();
            pptShellTransfer.Encrypt = 1;
            pptShellTransfer.EventId = 0;
            pptShellTransfer.PPTShellData = CreateTransData(data);
            pptShellTansferResult = ProtobufHelper.Serialize(pptShellTransfer);
            return pptShellTansferResult;
        }

        /// <summary>
        /// Variant for file results. The inner TransferData is flagged as proto data and holds a
        /// PPTShellCSFileTransfer instead of raw package bytes.
        /// </summary>
        private byte[] CreatePPTShellTransfer(uint commandID, PPTShellCSFileDownload downloadFile)
        {
            byte[] pptShellTansferResult = null;
            PPTShellTransfer pptShellTransfer = new PPTShellTransfer();
            pptShellTransfer.Encrypt = 1;
            pptShellTransfer.EventId = 0;
            pptShellTransfer.PPTShellData = CreateTransData(commandID, downloadFile);
            pptShellTansferResult = ProtobufHelper.Serialize(pptShellTransfer);
            return pptShellTansferResult;
        }

        /// <summary>
        /// Pairs the given command id with a serialized PPTShellCSFileResult. This is the same
        /// nesting ParseCTSF unwraps on receipt.
        /// </summary>
        private byte[] CreatePPTCsFileDownload(uint commandID, PPTShellCSFileDownload downloadFile)
        {
            byte[] pptShellCSFileDownload = null;
            PPTShellCSFileTransfer shellCsFileDownload = new PPTShellCSFileTransfer();
            shellCsFileDownload.CommandId = commandID;
            shellCsFileDownload.ProtoData = CreateCSFileDownloadResult(downloadFile);
            pptShellCSFileDownload = ProtobufHelper.Serialize(shellCsFileDownload);
            return pptShellCSFileDownload;
        }

        /// <summary>
        /// Leaves IsProtoData unset, unlike the overload below, which sets it to 1.
        /// </summary>
        private byte[] CreateTransData(byte[] data)
        {
            byte[] result = null;
            TransferData transferData = new TransferData();
            transferData.Data = data;
            result = ProtobufHelper.Serialize(transferData);
            return result;
        }

        private byte[] CreateTransData(uint commandID, PPTShellCSFileDownload downloadFile)
        {
            byte[] result = null;
            TransferData transferData = new TransferData();
            transferData.IsProtoData = 1;
            transferData.Data = CreatePPTCsFileDownload(commandID, downloadFile);
            result = ProtobufHelper.Serialize(transferData);
            return result;
        }

        /// <summary>
        /// Copies type, CRC, dentry id, size, file id and random id into a new record; the file
        /// name is not copied.
        /// </summary>
        private byte[] CreateCSFileDownloadData(PPTShellCSFileDownload downloadFile)
        {
            byte[] result = null;
            PPTShellCSFileDownload csFileDownload = new PPTShellCSFileDownload();
            csFileDownload.FileType = downloadFile.FileType;
            csFileDownload.FileCrc = downloadFile.FileCrc;
            csFileDownload.DentryID = downloadFile.DentryID;
            csFileDownload.FileSize = downloadFile.FileSize;
            csFileDownload.FileID = downloadFile.FileID;
            csFileDownload.RandomID = downloadFile.RandomID;
            result = ProtobufHelper.Serialize(csFileDownload);
            return result;
        }

        /// <summary>
        /// Sends result 0 for every download, with the random id tying the reply to the request.
        /// </summary>
        private byte[] CreateCSFileDownloadResult(PPTShellCSFileDownload downloadFile)
        {
            byte[] result = null;
            PPTShellCSFileResult csFileResult = new PPTShellCSFileResult();
            csFileResult.RandomID = downloadFile.RandomID;
            csFileResult.Result = 0;
            result = ProtobufHelper.Serialize(csFileResult);
            return result;
        }
        
        /// <summary>
        /// Every header gets version 3, an empty sender and biz type 0. Messages this side starts
        /// take the counter value, while acks and transfer replies echo the sequence id in
        /// headerInfo so the peer can match them.
        /// </summary>
        private CommonProtocol.CommonHeader CreateCommonHeader(SendDataHeaderInfo headerInfo, uint commandID)
        {
            CommonProtocol.CommonHeader commonHeader = new CommonProtocol.CommonHeader();
            commonHeader.CommandId = commandID;
            commonHeader.Version = 3;
            commonHeader.FromUid = "";
            commonHeader.BizType = 0;
            switch (headerInfo.command)
            {
                case RoomServerCommand.CREG:
                case RoomServerCommand.CREGRES:
                case RoomServerCommand.CUNREG:
                case RoomServerCommand.CUNREGRES:
                case RoomServerCommand.PREG:
                case RoomServerCommand.PREGRES:
                case RoomServerCommand.PUNREG:
                case RoomServerCommand.PUNREGRES:
                case RoomServerCommand.CTBC:
                case RoomServerCommand.PTSF:
                case RoomServerCommand.PTBC:
                case RoomServerCommand.CST:
                case RoomServerCommand.PST:
                case RoomServerCommand.HRT:
                    commonHeader.SeqId = msgSeqID;
                    break;
                case RoomServerCommand.CTSF:
                case RoomServerCommand.CTSFACK:
                case RoomServerCommand.PTSFACK:
                case RoomServerCommand.HRT_ACK:
                    commonHeader.SeqId = headerInfo.msgSeqID;
                    break;
            }
            // The counter advances for every header, echoed or not. For example, a CTSFACK built
            // while the counter is 7 leaves it at 8, and the next HRT then carries 8.
            msgSeqID = msgSeqID + 1;
            return commonHeader;
        }

        /// <summary>
        /// Maps each command to its wire command id and payload. Commands without a payload branch
        /// get an empty array, and any command not listed keeps the 0xFF set before the switch.
        /// </summary>
        private byte[] CreateBufData(SendDataHeaderInfo headerInfo, out uint commandID)
        {
            byte[] data = new byte[0];
            commandID = 0xFF;
            switch (headerInfo.command)
            {
                case RoomServerCommand.CREG: 
                    Debug.Log("##Dev UnityLog## 发送--CREG");
                    ControllerRegister controllerReg = new ControllerRegister();
                    controllerReg.SecureCode = "";
                    // Requires a completed login, because _loginData is read here without a null
                    // check.
                    controllerReg.UserName = _loginData.username;
                    controllerReg.Password = _loginData.password;
                    controllerReg.AccessToken = _loginData.access_token;
                    // The nonce comes from the current time, and the MAC is computed with the
                    // session's mac key over the UC host, the token path, the nonce and POST.
                    controllerReg.Nonce = MathMethods.GetNonce(DateTime.Now);
                    controllerReg.Mac = MathMethods.EncryptMac(_loginData.mac_key, LoginModule.Instance.GetUCHost(),
                        "/v0.93/tokens",  controllerReg.Nonce, "POST");
                    data = ProtobufHelper.Serialize(controllerReg);
                    commandID = 0x10;
                    break;
                case RoomServerCommand.CREGRES:
                    Debug.Log("##Dev UnityLog## 发送--CREGRES");
                    ControllerRegisterResult cregRes = new ControllerRegisterResult();
                    cregRes.ResultCode = 1;
                    data = ProtobufHelper.Serialize(cregRes);
                    commandID = 0x11;
                    break;
                case RoomServerCommand.CUNREG:
                    commandID = 0x12;
                    break;
                case RoomServerCommand.CUNREGRES:
                    commandID = 0x13;
                    break;
                case RoomServerCommand.PREG:
                    Debug.Log("##Dev UnityLog## 发送--PREG");
                    PPTShellRegister pptShellReg = new PPTShellRegister();
                    // Only PREG carries the secure code from the connection reply, so connInfo
                    // must already be set.
                    pptShellReg.SecureCode = connInfo.secureCode;
                    pptShellReg.UserName = _loginData.username;
                    pptShellReg.Password = _loginData.password;
                    pptShellReg.AccessToken = _loginData.access_token;
                    pptShellReg.Nonce = MathMethods.GetNonce(DateTime.Now);
                    pptShellReg.Mac = MathMethods.EncryptMac(_loginData.mac_key, LoginModule.Instance.GetUCHost(),
                        "/v0.93/tokens", pptShellReg.Nonce, "POST");
                    data = ProtobufHelper.Serialize(pptShellReg);
                    commandID = 0x20;
                    break;
                case RoomServerCommand.PREGRES:
                    commandID = 0x21;
                    break;
                case RoomServerCommand.PUNREG:
                    commandID = 0x22;
                    break;
                case RoomServerCommand.PUNREGRES:
                    commandID = 0x23;
                    break;
                case RoomServerCommand.CTSF:
                    ControllerTransfer ctsf = new ControllerTransfer();
                    ctsf.Encrypt = 1;
                    ctsf.Data = headerInfo.dataContent;
                    ctsf.EventId = 1;
                    data = ProtobufHelper.Serialize(ctsf);
                    commandID = 0x30;
                    break;
                case RoomServerCommand.CTBC:
                    commandID = 0x0131;
                    break;
                case RoomServerCommand.CTSFACK:
                    Debug.Log("##Dev UnityLog## 发送--CTSFACK");
                    ControllerTransferAck ctsfAck = new ControllerTransferAck();
                    // Reads back the int that PackHeadInfo stored, so data 1 becomes error code 1.
                    ctsfAck.ErrorCode = (uint)BitConverter.ToInt32(headerInfo.dataContent, 0);
                    data = ProtobufHelper.Serialize(ctsfAck);
                    commandID = 0x8000_0030;
                    break;
                case RoomServerCommand.PTSF:
                    commandID = 0x31;
                    break;
                case RoomServerCommand.PTBC:
                    commandID = 0x0132;
                    break;
                case RoomServerCommand.PTSFACK:
                    commandID = 0x8000_0031;
                    break;
                case RoomServerCommand.CST:
                    commandID = 0x50;
                    break;
                case RoomServerCommand.PST:
                    commandID = 0x51;
                    break;
                case RoomServerCommand.HRT:
                    Debug.Log("##Dev UnityLog## 发送--HRT");
                    commandID = 0xFF;
                    break;
                case RoomServerCommand.HRT_ACK:
                    Debug.Log("##Dev UnityLog## 发送--HRT_ACK");
                    commandID = 0x1000_00FF;
                    break;
            }
            return data;
        }

        /// <summary>
        /// Drains the socket's queue on the calling thread. All parsing, replies and events in this
        /// class run from here, so it must be polled for registration results and heartbeat acks to
        /// be seen.
        /// </summary>
        public void UpdateReceiveMessage()
        {
            if (socketClient != null && socketClient.MessageQueue != null)
            {
                while (socketClient.MessageQueue.Count > 0)
                {
                    SocketClient.Message message = socketClient.MessageQueue.Dequeue();
                    if (message != null)
                    {
                        ParseReceiveData(message.Data, message.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the four-byte length prefix, so a 104-byte frame leaves 100 bytes of protobuf. A
        /// frame shorter than four bytes gives a negative array size and throws.
        /// </summary>
        private void ParseReceiveData(byte[] data, int dataLength)
        {
            Debug.Log("## Uni Output Dev ## cls;RoomServerManager func:ParseReceiveData info: Parse Received Data !! ");
            byte[] tempData = new byte[dataLength - 4];
            Debug.Log("## Uni Output Dev ## cls;RoomServerManager func:ParseReceiveData info: Parse Data Len !! " + dataLength);
            Buffer.BlockCopy(data, 4, tempData, 0, dataLength - 4);
            // Deserialize
            CommonProtocol commonProtocol = null;
            Debug.Log("## Uni Output Dev ## cls;RoomServerManager func:ParseReceiveData info: protoBuf data Len !! " + tempData.Length);
            // On failure commonProtocol is left at its default, so the method logs and returns.
            if (!DeSerialize(tempData, out commonProtocol))
            {
                if (commonProtocol == null)
                {
                    Debug.LogError("## Uni Output Dev ## cls: RoomServerManager func: ParseReceiveData info: DeSerialize CommonProtocol Failed !! ");
                    return;
                }
            }

            Debug.Log("## Uni Output Dev ## cls;RoomServerManager func:ParseReceiveData info: command ID " + commonProtocol.CommHeader.CommandId);
            ParseCommonProtocol(commonProtocol);
        }

        /// <summary>
        /// Routes by the command id in the common header; ids without a case are ignored.
        /// </summary>
        private void ParseCommonProtocol(CommonProtocol commonProtocol)
        {
            switch (commonProtocol.CommHeader.CommandId)
            {
                case 0x10:
                    Debug.Log("##Dev UnityLog## 接收--CREG");
                    ParseCREG(commonProtocol);
                    break;
                case 0x21:
                    Debug.Log("##Dev UnityLog## 接收--PREGRES");
                    ParsePREGRES(commonProtocol);
                    break;
                case 0x23:
                    Debug.Log("##Dev UnityLog## 接收--PUNREGRES");
                    ParsePUNREGRES(commonProtocol);
                    break;
                case 0x30:
                    Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: Receive CTSF Msg !! ");
                    ParseCTSF(commonProtocol);
                    break;
                case 0x50:
                    Debug.Log("##Dev UnityLog## 接收--CST");
                    ParseCST(commonProtocol);
                    break;
                case 0xFF:
                    Debug.Log("##Dev UnityLog## 接收--HRT");
                    ParseHRT(commonProtocol);
                    break;
                case 0x1000_00FF:
                    Debug.Log("##Dev UnityLog## 接收--HRT_ACK");
                    ParseHRT_ACK();
                    break;
            }
        }

        private void ParseHRT_ACK()
        {
            isReceiverHRTAck = true;
        }

        /// <summary>
        /// Answers a server heartbeat with HRT_ACK echoing its sequence id.
        /// </summary>
        private void ParseHRT(CommonProtocol commonProtocol)
        {
            SendDataHeaderInfo hrtHeaderInfo = PackHeadInfo(RoomServerCommand.HRT_ACK, 2, 1, commonProtocol);
            SendData(hrtHeaderInfo);
            isHRT = true;
        }

        /// <summary>
        /// Only the status code is used; ParseControllerStatusCode decides what it changes.
        /// </summary>
        private void ParseCST(CommonProtocol commonProtocol)
        {
            ControllerStatusModule.ControllerStatus controller;
            bool result = DeSerialize(commonProtocol.Data, out controller);
            if (result)
            {
                ParseControllerStatusCode(controller.StatusCode);
            }
            else
            {
                Debug.LogError("##Dev UnityLog## Controller状态消息反序列化异常");
            }
        }

        /// <summary>
        /// Unwraps CommonProtocol.Data into a ControllerTransfer, its Data into a TransferData, and
        /// then either a raw package or, when IsProtoData is nonzero, a PPTShellCSFileTransfer
        /// holding a download record.
        /// </summary>
        private void ParseCTSF(CommonProtocol commonProtocol)
        {
            // Controller transfer file to PPTShell
            bool result;
            ControllerTransfer cTransfer = null;
            result = DeSerialize(commonProtocol.Data, out cTransfer);
            if (result)
            {
                // 发送Act Ack
                SendDataHeaderInfo ctsfAckHeaderInfo = PackHeadInfo(RoomServerCommand.CTSFACK, 2, 1, commonProtocol);
                // The ack goes out before the inner payload is decoded, so any transfer whose
                // outer layer parses is acknowledged.
                SendActMsg(ctsfAckHeaderInfo);

                //设置接受Seq
                SendDataHeaderInfo ptsfHeaderInfo = PackHeadInfo(RoomServerCommand.PTSF, 2, 1, commonProtocol);
                // This header carries the received sequence id, and every reply the handlers send
                // for this transfer reuses it.
                Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: seq ID {ptsfHeaderInfo.msgSeqID} !! ");

                TransferData transferData = null;
                result = DeSerialize(cTransfer.Data, out transferData);
                if (result && transferData.Data != null)
                {
                    byte[] data = transferData.Data;
                    if (transferData.IsProtoData == 0)
                    {
                        // Raw data goes through UniTcpPackageManager, whose callback hands each
                        // parsed package to OnReceiveMsg together with this message and header.
                        UniTcpPackageManager.Instance.ParsePackage(data.Length, data, 
                            (package) => OnReceiveMsg(commonProtocol, ptsfHeaderInfo, package));
                    }
                    else
                    {
                        PPTShellCSFileTransfer pptShellCSFileTransfer = null;
                        result = DeSerialize(data, out pptShellCSFileTransfer);
                        if (result)
                        {
                            if (pptShellCSFileTransfer.ProtoData != null)
                            {
                                PPTShellCSFileDownload csFileDownload = null;
                                // PPTShellReceiverTransferData returns early when this decode
                                // yields no record.
                                result = DeSerialize(pptShellCSFileTransfer.ProtoData, out csFileDownload);
                                PPTShellReceiverTransferData(commonProtocol, ptsfHeaderInfo, csFileDownload);
                            }
                        }
                        else
                        {
                            Debug.Log($"## Uni Output ## cls:RoomServerManager func:PPTShellCSFileTransfer info: DeSerialize PPTShellCSFileTransfer Failed !! ");
                        }
                    }
                }
                else
                {
                    Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: DeSerialize TransferData Failed !! ");
                }
            }
            else
            {
                Debug.Log($"## Uni Output ## cls:RoomServerManager func:ParseReceiveData info: DeSerialize ControllerTransfer Failed !! ");
            }
        }

        private void ParsePUNREGRES(CommonProtocol commonProtocol)
        {
            PPTShellUnRegisterResult pptShellUnRegRes;

            bool result = DeSerialize(commonProtocol.Data, out pptShellUnRegRes);
            if (result)
            {
                ParsePPTShellUnRegCode(pptShellUnRegRes.ResultCode);

                // ParsePPTShellUnRegCode clears the flag only for result code 1. Listeners are
                // notified only in that case, and the heartbeat stops unless it sent the unregister.
                if (isPPTShellRegister == false)
                {
                    if (!isHRTUnRegistering)
                    {
                        StopSendHRT();
                    }

                    if (onPPTShellUnRegisterSuccuss != null)
                    {
                        onPPTShellUnRegisterSuccuss.Invoke();
                    }
                }
            }
            else
            {
                Debug.LogError("##Dev UnityLog## PPTShell注销消息反序列化异常");
            }
        }

        /// <summary>
        /// On success the previous heartbeat is stopped before a new one starts, so at most one
        /// SendHRT loop is kept. The recovery flag is reset for the new registration.
        /// </summary>
        private void ParsePREGRES(CommonProtocol commonProtocol)
        {
            PPTShellRegisterResult pptShellRegRes;

            bool result = DeSerialize(commonProtocol.Data, out pptShellRegRes);
            if (result)
            {
                ParsePPTShellRegCode(pptShellRegRes.ResultCode);
                if (isPPTShellRegister)
                {
                    StopSendHRT();
                    isHRTUnRegistering = false;
                    _srtTask = Task.CreateTask(SendHRT(), true);

                    if (onPPTShellRegisterSuccuss != null)
                    {
                        onPPTShellRegisterSuccuss.Invoke(textForEncoding);
                    }
                }
                else
                {
                    textForEncoding = string.Empty;
                    isPPTShellRegister = false;
                }
            }
            else
            {
                Debug.LogError("##Dev UnityLog## PPTShell注册消息反序列化异常");
            }
        }

        /// <summary>
        /// Accepts any controller whose CREG decodes. It marks the controller connected and replies
        /// with CREGRES result code 1, without checking the credentials in the message.
        /// </summary>
        private void ParseCREG(CommonProtocol commonProtocol)
        {
            ControllerRegister controllerReg;

            bool result = DeSerialize(commonProtocol.Data, out controllerReg);
            if (result)
            {
                SendDataHeaderInfo controllerRegReply = PackHeadInfo(RoomServerCommand.CREGRES, 2, 1, commonProtocol);
                isConnectController = true;
                SendData(controllerRegReply);
            }

            if (onControllerRegisterSuccess != null)
            {
                onControllerRegisterSuccess.Invoke(result, controllerReg);
            }
        }

        /// <summary>
        /// Handles packages from raw controller transfers, keyed by FirstOrder and then SecondOrder
        /// or ThirdOrder; unmatched combinations are ignored.
        /// </summary>
        private void OnReceiveMsg(CommonProtocol commonProtocol, SendDataHeaderInfo headerInfo, UniTcpPackage package)
        {
            if (package != null)
            {
                switch (package.FirstOrder)
                {
                    case (int)SocketHelper.FIRST_ORDER.ACTION_USER:
                        // 客户端进入退出直播小于
                        if (package.SecondOrder == 1)
                        {
                            // 用户进入或者退出直播间
                            SendUserLogonMsg(headerInfo, commonProtocol);
                            // After the logon reply, a tool group with id 917 enabled is sent as a
                            // package with orders 3, 0x18 and 0.
                            List<SubjectToolPackage> list = new List<SubjectToolPackage>()
                            {
                                new SubjectToolPackage(917, true),
                            };
                            SubjectToolGroup group = new SubjectToolGroup("菜单", 99, list);
                            SendSubjectToolConfirm(commonProtocol, 3, 0x18, 0, group.Seriliaze());
                        }
                        break;
                    case (int)SocketHelper.FIRST_ORDER.ACTION_CONTROL:
                        // 客户端开始播放课件等信息
                        if (package.SecondOrder == 1)
                        {
                            // 服务器接收到播放课件请求
                            SendPPTPlayMessage(headerInfo, commonProtocol);
                            // The play case sends the same group with ids 917 and 919 enabled.
                            List<SubjectToolPackage> list = new List<SubjectToolPackage>()
                            {
                                new SubjectToolPackage(917, true),
                                new SubjectToolPackage(919, true)
                            };
                            SubjectToolGroup group = new SubjectToolGroup("菜单", 99, list);
                            SendSubjectToolConfirm(commonProtocol, 3, 0x18, 0, group.Seriliaze());
                        }
                        else if (package.SecondOrder == 26)
                        {
                            // 激光翻页笔
                            string remoteMouseAction = System.Text.Encoding.UTF8.GetString(package.JsonData);
                            // The UTF-8 text of the package is passed unchanged to the mouse
                            // package manager.
                            WirelessMousePackageManager.Instance.CreatePackage(remoteMouseAction);
                        }
                        else if (package.SecondOrder == 28)
                        {
                            if (package.ThirdOrder == 4)
                            {
                                string videoVolume = System.Text.Encoding.UTF8.GetString(package.JsonData);
                            }
                        }
                        break;
                    case (int)SocketHelper.FIRST_ORDER.ACTION_TRANSFER_FILE_CONTINU_V2:
                        // Only third order 5 with a valid package gets a confirmation reply.
                        if (package.ThirdOrder == 5)
                        {
                            if (package.isPackageValid)
                            {
                                string picCofirm = System.Text.Encoding.UTF8.GetString(package.JsonData);
                                FilePackage fp = FilePackageManager.Instance.CreatePackage(picCofirm);
                                SerilizePicConfirm(headerInfo, commonProtocol, fp);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Replies to a user entering with a version JSON in a package with orders 1/1/1 and four
        /// bytes of extra order data. It is sent in the received message's CommonProtocol, reused.
        /// </summary>
        private void SendUserLogonMsg(SendDataHeaderInfo headInfo, CommonProtocol commonProtocol)
        {
            int toolVersion = 0;
            toolVersion = BitHelper.SetBitValue(toolVersion, 0, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 1, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 2, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 3, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 4, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 5, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 6, true);
            toolVersion = BitHelper.SetBitValue(toolVersion, 7, true);
            JObject json = new JObject();
            json["VersionName"] = string.Empty;
            json["VersionType"] = 0;
            json["PPTShellType"] = 0;
            json["toolVersion"] = toolVersion;
            byte[] data = System.Text.Encoding.UTF8.GetBytes(json.ToString());
            UniTcpPackage package = new UniTcpPackage();
            package.FirstOrder = 0x01;
            package.SecondOrder = 0x01;
            package.ThirdOrder = 0x01;
            package.OrderExData = new byte[4];
            package.JsonData = data;

            byte[] sendData = CreatePPTShellTransfer(package.Serialize());
            // Packing with headInfo replaces the received headers, so the later tool-group
            // confirmation on the same object reads this reply's sequence id.
            commonProtocol = PackCommonProtocol(sendData, commonProtocol, headInfo);
            SendCommonProtobufMsg(commonProtocol);
        }

        /// <summary>
        /// Echoes the fields of the parsed file package with File_isExist 2, in a package with
        /// orders 9/2/6.
        /// </summary>
        private void SerilizePicConfirm(SendDataHeaderInfo headInfo, CommonProtocol commonProtocol, FilePackage fp)
        {
            byte[] confirmFileData = null;
            JObject json = new JObject();
            json["File_isExist"] = Convert.ToInt64(2);
            json["File_CRC"] = fp.File_CRC;
            json["Start_Pos"] = fp.Start_Pos;
            json["Receive_Pos"] = fp.Receive_Pos;
            json["File_name"] = fp.File_name;
            json["task_id"] = fp.Task_id;
            json["File_Size"] = fp.File_Size;
            json["Transfer_Type"] = fp.Transfer_Type;
            json["Recevie_bSucessful"] = fp.Recevie_bSucessful;
            string sendMsg = JsonConvert.SerializeObject(json);

            byte[] fileByte = System.Text.Encoding.UTF8.GetBytes(sendMsg);
            fileByte = BitHelper.AddBytes(fileByte, 2, 0);

            UniTcpPackage package = new UniTcpPackage();
            package.FirstOrder = 9;
            package.SecondOrder = 2;
            package.ThirdOrder = 6;
            package.OrderExData = null;
            package.JsonData = fileByte;

            confirmFileData = CreatePPTShellTransfer(package.Serialize());

            commonProtocol = PackCommonProtocol(confirmFileData, commonProtocol, headInfo);
            SendCommonProtobufMsg(commonProtocol);
        }

        /// <summary>
        /// Only builds and returns bytes: a package 9/2/9 holding JSON with File_isExist 1, zero
        /// positions, and the download's CRC, name and size, with its random id as task id. The
        /// caller wraps and sends them.
        /// </summary>
        public byte[] SendCSfileConfirm(CommonProtocol commProtocol, PPTShellCSFileDownload csFileDownload)
        {
            byte[] confirmFileData = null;
            JObject json = new JObject();
            json["File_isExist"] = Convert.ToInt64(1);
            json["File_CRC"] = csFileDownload.FileCrc;
            json["Start_Pos"] = 0;
            json["Receive_Pos"] = 0;
            json["File_name"] = csFileDownload.FileName;
            json["task_id"] = csFileDownload.RandomID;
            json["File_Size"] = csFileDownload.FileSize;
            json["Transfer_Type"] = 2;
            json["Recevie_bSucessful"] = true;
            string sendMsg = JsonConvert.SerializeObject(json);

            byte[] fileByte = System.Text.Encoding.UTF8.GetBytes(sendMsg);
            fileByte = BitHelper.AddBytes(fileByte, 2, 0);

            UniTcpPackage package = new UniTcpPackage();
            package.FirstOrder = 9;
            package.SecondOrder = 2;
            package.ThirdOrder = 9;
            package.OrderExData = null;
            package.JsonData = fileByte;

            confirmFileData = package.Serialize();
            return confirmFileData;
        }
        /// <summary>
        /// Acks the received message with CTSFACK, then sends the given orders and data as a PTSF
        /// reply in the same object.
        /// </summary>
        public void SendSubjectToolConfirm(CommonProtocol commProtocol, 
            int firstOrder, int secondOrder, int thirdOrder, byte[] data)
        {
            if (commProtocol == null)
            {
                return;
            }
            //发送CTSF close-open订阅工具栏
            SendDataHeaderInfo ptsfHeaderInfo = PackHeadInfo(RoomServerCommand.CTSFACK, 2, 1, commProtocol);
            SendActMsg(ptsfHeaderInfo);
            ptsfHeaderInfo = PackHeadInfo(RoomServerCommand.PTSF, 2, 1, commProtocol);

            byte[] confirmFileData = null;
            UniTcpPackage package = new UniTcpPackage();
            package.FirstOrder = firstOrder;
            package.SecondOrder = secondOrder;
            package.ThirdOrder = thirdOrder;
            package.OrderExData = null;
            package.JsonData = data;

            confirmFileData = CreatePPTShellTransfer(package.Serialize());

            commProtocol = PackCommonProtocol(confirmFileData, commProtocol, ptsfHeaderInfo);
            SendCommonProtobufMsg(commProtocol);

        }

        /// <summary>
        /// Replies with a package of orders 3/4/0 and no JSON under the given header.
        /// </summary>
        public void SendPPTPlayMessage(SendDataHeaderInfo headInfo, CommonProtocol commProtocol)
        {
            if (commProtocol == null)
            {
                return;
            }
            byte[] confirmFileData = null;
            UniTcpPackage package = new UniTcpPackage();
            package.FirstOrder = 3;
            package.SecondOrder = 4;
            package.ThirdOrder = 0;
            package.OrderExData = null;
            package.JsonData = null;

            confirmFileData = package.Serialize();
            confirmFileData = CreatePPTShellTransfer(confirmFileData);

            commProtocol = PackCommonProtocol(confirmFileData, commProtocol, headInfo);
            SendCommonProtobufMsg(commProtocol);
        }

        /// <summary>
        /// Copies the current header's command id into the inner file transfer, then sends with the
        /// headers already on the object.
        /// </summary>
        public void SendCsDownloadResult(CommonProtocol commProtocol, PPTShellCSFileDownload csFileDownload)
        {

            commProtocol.Data = CreatePPTShellTransfer(commProtocol.CommHeader.CommandId, csFileDownload);
            SendCommonProtobufMsg(commProtocol);
        }

        /// <summary>
        /// Only code 1 changes state; codes 2 to 4 are only logged.
        /// </summary>
        private void ParseControllerStatusCode(uint statusCode)
        {
            switch (statusCode)
            {
                case 1:
                    if (isConnectController && onControllerDisconnect != null)
                    {
                        onControllerDisconnect.Invoke();
                    }
                    isConnectController = false;
                    Debug.LogError("##Dev UnityLog## Controller未连接");
                    break;
                case 2:
                    Debug.LogError("##Dev UnityLog## Controller已连接");
                    break;
                case 3:
                    Debug.LogError("##Dev UnityLog## Controller正在注册");
                    break;
                case 4:
                    Debug.LogError("##Dev UnityLog## Controller已注册");
                    break;
            }
        }

        /// <summary>
        /// Code 1 means success, and codes 2 to 7 clear the flag and record a message. Any other
        /// value changes nothing, so ParsePREGRES then acts on the flag as it already was.
        /// </summary>
        private void ParsePPTShellRegCode(uint resultCode)
        {
            switch (resultCode)
            {
                case 1:
                    isPPTShellRegister = true;
                    pptShellRegisterErrorMsg = string.Empty;
                    Debug.Log("##Dev UnityLog## PPTShell注册成功");
                    break;
                case 2:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## PPTShell注册失败");
                    pptShellRegisterErrorMsg = "PPTShell注册失败";
                    break;
                case 3:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## 未识别的PPTShell");
                    pptShellRegisterErrorMsg = "未识别的PPTShell";
                    break;
                case 4:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## PPTShell 已注册");
                    pptShellRegisterErrorMsg = "PPTShell 已注册";
                    break;
                case 5:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## 用户登录效验失败");
                    pptShellRegisterErrorMsg = "用户登录效验失败";
                    break;
                case 6:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## 登陆效验参数异常");
                    pptShellRegisterErrorMsg = "登陆效验参数异常";
                    break;
                case 7:
                    isPPTShellRegister = false;
                    Debug.LogError("##Dev UnityLog## 直播间信息效验失败");
                    pptShellRegisterErrorMsg = "直播间信息效验失败";
                    break;
            }
        }

        /// <summary>
        /// Only code 1 clears the registered flag; code 2 is only logged.
        /// </summary>
        private void ParsePPTShellUnRegCode(uint resultCode)
        {
            switch (resultCode)
            {
                case 1:
                    isPPTShellRegister = false;
                    Debug.Log("##Dev UnityLog## PPTShell注销成功");
                    break;
                case 2:
                    Debug.LogError("##Dev UnityLog## 注销失败");
                    break;
            }
        }

        /// <summary>
        /// Resets local state after a network loss without sending anything or closing the socket.
        /// </summary>
        public void PCDisConnectNet()
        {
            isPPTShellRegister = false;
            isConnectController = false;
            StopSendHRT();
        }

        /// <summary>
        /// Clears the flag without raising onControllerDisconnect.
        /// </summary>
        public void ControllerDisconnect()
        {
            isConnectController = false;
        }

        #region Util

        /// <summary>
        /// Big-endian, most significant byte first, so 300 becomes 00 00 01 2C.
        /// </summary>
        private byte[] Int2Bytes(int value)
        {
            byte[] src = new byte[4];
            src[0] = (byte)((value >> 24) & 0xFF);
            src[1] = (byte)((value >> 16) & 0xFF);
            src[2] = (byte)((value >> 8) & 0xFF);
            src[3] = (byte)(value & 0xFF);
            return src;
        }

        /// <summary>
        /// protobuf-net decode that reports failure instead of throwing. Any exception, including
        /// one from a null buffer, is logged and turned into false with result set to default.
        /// </summary>
        private bool DeSerialize<T>(byte[] msg, out T result)
        {
            try
            {
                using (var memStream = new MemoryStream(msg, 0, msg.Length))
                {
                    memStream.Position = 0;
                    result = Serializer.Deserialize<T>(memStream);
                    memStream.Flush();
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("反序列化失败: " + e);
                result = default(T);
                return false;
            }
        }

        #endregion
    }
}
