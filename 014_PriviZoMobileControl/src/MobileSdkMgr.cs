/*
 * Singleton front for the native MobileSdk. InitSdk must run first: it calls Init and LazyInit,
 * pushes server hosts and account data as JSON parameter packets, and registers four native
 * callbacks. The callbacks are static methods that deserialize their JSON and raise this class's
 * events on the singleton. The send and page methods check the _init flag first and treat a
 * positive native return code as success, and UnInitSDk clears that flag again.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine;
using PriviZo.MobileControl;
using Application = UnityEngine.Application;
using System.Runtime.InteropServices;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 手机控制模块
    /// </summary>
    public class MobileSdkMgr
    {
        /// < 单例
        private static MobileSdkMgr _instance;

        /// < 是否初始化
        private bool _init;
        /// < 单例锁
        private static object locker = new object();
        /// < 保持回调委托的引用，防止被回收
        private static Delegate[] _callbacks;
        /// < 构造函数
        private MobileSdkMgr()
        {

        }
        /// <summary>
        /// 单例主体
        /// </summary>
        public static MobileSdkMgr Instance
        {
            // The outer null check skips the lock once the instance exists; the inner check,
            // inside the lock, stops two threads that both saw null from creating two instances.
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        // 如果类的实例不存在则创建，否则直接返回
                        if (_instance == null)
                        {
                            _instance = new MobileSdkMgr();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 回调：接收不能识别数据包内容
        /// </summary>
        public event Action<string, string> OnRecvUnRecogPacketAction;
        /// <summary>
        /// 回调：接收操作指令
        /// </summary>
        public event Action<MoRecvCmdOper> OnRecvOperAction;
        /// <summary>
        /// 回调：手机状态
        /// </summary>
        public event Action<MobileState> OnCtrlerStatusAction;
        /// <summary>
        /// 回调：qr code
        /// </summary>
        public event Action<QRInfo> OnQRContentChangedAction;

        /// <summary>
        /// 初始化Moblie的SDK
        /// </summary>
        /// <param name="loginData"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        internal bool InitSdk(Network.Login.LoginData loginData, string language)
        {
            if (!_init)
            {
                _init = true;
            }

            //101PPT 根目录
            DirectoryInfo dataPathDetail = new DirectoryInfo(Application.dataPath);
            LogHelper.Log("pptLibraryPath:" + dataPathDetail.Parent.FullName, LogHelper.LogType.Info);

            //101Library
            var pptLibraryPath = dataPathDetail.Parent.FullName + "\\101Library";
            // Example: with Application.dataPath "C:\App\App_Data" the parent is "C:\App" and the
            // library path becomes "C:\App\101Library"; the separator is always a backslash.
            LogHelper.Log("targetPptLibraryPath:" + pptLibraryPath, LogHelper.LogType.Info);

            // < sdk 初始化
            if (MobileSdk.Init(RunEnvir.ConfigCachePath, RunEnvir.ConfigCachePath, pptLibraryPath, language) < 0)
            {
                LogHelper.LogError("MobileSdk Init Fail");
                return false;
            }

            // Init has already run with the cache path twice, then the library path and the
            // language; LazyInit now gets the listening port and the folder for received files,
            // both read from RunEnvir, and a negative result from either call returns false.
            if (MobileSdk.LazyInit(RunEnvir.Port, RunEnvir.ReceFilePath) < 0)
            {
                LogHelper.LogError("MobileSdk LazyInit Fail");
                return false;
            }

            LogHelper.Log("MobileSdk Init Success", LogHelper.LogType.Info);

            // < 初始化其他参数
            var ret = SetParamByJson(loginData);

            // < 注册sdk层的回调
            ret &= RegisterCallback();
            // &= on bools does not short-circuit, so the callbacks are registered even when
            // setting the parameters failed, and ret is true only when both steps succeeded.
            return ret;
        }

        /// <summary>
        /// 退出SDK
        /// </summary>
        /// <returns></returns>
        internal bool UnInitSDk()
        {
            // A call made while not initialised returns false; _init is cleared before UnInit
            // runs, so later sends are refused whatever UnInit returns.
            if (!_init)
                return false;
            //
            _init = false;
            // realtimeSinceStartup is in seconds, so the log shows how many seconds UnInit took.
            var startTime = Time.realtimeSinceStartup;
            var ret =  MobileSdk.UnInit();
            LogHelper.Log($"Mobile UnInit time {Time.realtimeSinceStartup - startTime}", LogHelper.LogType.Info);
            return ret > 0;
        }

        /// <summary>
        /// 设置sdk参数
        /// </summary>
        /// <returns></returns>
        private bool SetParamByJson(Network.Login.LoginData loginData)
        {
            var ret = true;
            var host = new ServerHostObject()
            {
                uc_host = "uc.example",
                cs_host = "cs.example",
                cs_cdnhost = "cdncs.example",
                qr_prochost = "https://qr.example/",
                server_managerhost = "roommanager.example",
                server_resmgrhost = "resourcemng.example"
            };
            // The domain packet is sent first and the account packet only when loginData is not
            // null; with a null loginData the result depends on the domain call alone.
            ret &= SetParamJson(ParamType.domain, host, "");
            //账号
            if (loginData != null)
            {
                var account = new AccountObject()
                {
                    token = loginData.access_token,
                    mackey = loginData.mac_key,
                    orgname = loginData.orgname,
                    serverTime = loginData.server_time,
                    loginTick = DateTime.Now.Ticks
                };
                ret &= SetParamJson(ParamType.account, account, "");
            }
            if (!ret)
                LogHelper.LogError("SetParamByJson error");
            return ret;
        }

        /// <summary>
        /// 设置sdk各种参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="paramObject"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        internal bool SetParamJson(ParamType type, BaseParamObject paramObject, string uid = "")
        {
            var ret = false;
            try
            {
                // For an AccountObject only the type name is logged, which keeps the token and mac
                // key out of the log.
                LogHelper.Log(paramObject is AccountObject ? type.ToString() : paramObject.ToString(), LogHelper.LogType.Info);
                // Example: ParamType.domain with a host object is sent as
                // {"type":"domain","param":{"uc_host":...}}, because an enum's ToString gives the
                // member name and BaseParamObject.ToString serializes the whole packet.
                var packet = new JsonPacket()
                {
                    type = type.ToString(),
                    param = paramObject,
                };
                ret = MobileSdk.SetParamByJson(packet.ToString(), uid) > 0;
            }
            catch (Exception e)
            {
                // Exceptions, such as the one a null paramObject causes, are logged at Info level
                // and leave ret false.
                LogHelper.Log("cls: MobileSdkMgr func:SetParamJson Info:" + e, LogHelper.LogType.Info);
            }

            return ret;
        }

        /// <summary>
        /// 注册回调
        /// </summary>
        /// <returns></returns>
        private bool RegisterCallback()
        {
            // A registration that fails is logged, but the other registrations are still
            // attempted.
            MobileSdk.FP_QRContentChangedDelegate p1 = new MobileSdk.FP_QRContentChangedDelegate(OnQRContentChanged);
            var r1 = MobileSdk.SetCallbackFunc(MobileSdk.CallbackType.CT_QRChange, Marshal.GetFunctionPointerForDelegate(p1));
            if (r1 < 0) LogHelper.LogError("RegisterCallback CT_QRChange error " + r1);
            MobileSdk.FP_CtrlerStatusDelegate p2 = new MobileSdk.FP_CtrlerStatusDelegate(OnCtrlerStatus);
            var r2 = MobileSdk.SetCallbackFunc(MobileSdk.CallbackType.CT_CtrlerStatus, Marshal.GetFunctionPointerForDelegate(p2));
            if (r2 < 0) LogHelper.LogError("RegisterCallback CT_CtrlerStatus error " + r2);
            MobileSdk.FP_RecvUnRecogPacketDelegate p3 = new MobileSdk.FP_RecvUnRecogPacketDelegate(OnRecvUnRecogPacket);
            var r3 = MobileSdk.SetCallbackFunc(MobileSdk.CallbackType.CT_RecvPacket, Marshal.GetFunctionPointerForDelegate(p3));
            if (r3 < 0) LogHelper.LogError("RegisterCallback CT_RecvPacket error " + r3);
            MobileSdk.FP_RecvOperDelegate p4 = new MobileSdk.FP_RecvOperDelegate(OnRecvOper);
            var r4 = MobileSdk.SetCallbackFunc(MobileSdk.CallbackType.CT_RecvCmdOper, Marshal.GetFunctionPointerForDelegate(p4));
            if (r4 < 0) LogHelper.LogError("RegisterCallback CT_RecvCmdOper error " + r4);
            _callbacks = new Delegate[] { p1, p2, p3, p4 };
            // True only when the four return codes add up to 4, as they do when each call returns
            // 1.
            return r1 + r2 + r3 + r4 == 4;
        }

        /// <summary>
        /// 接收未知数据包
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pData"></param>
        /// <param name="dataSize"></param>
        /// <returns></returns>
        private static int OnRecvUnRecogPacket(string session, string pData, uint dataSize)
        {
            // Returns 1 to the SDK whether or not any handler is subscribed to the event.
            Instance.OnRecvUnRecogPacketAction?.Invoke(session, pData);
            return 1;
        }

        /// <summary>
        /// 接收操作
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private static int OnRecvOper(string json)
        {
            // There is no try block here, so a JsonException from malformed JSON propagates out of
            // the callback.
            MoRecvCmdOper cmd = JsonConvert.DeserializeObject<MoRecvCmdOper>(json);
            Instance.OnRecvOperAction?.Invoke(cmd);
            return 1;
        }

        /// <summary>
        /// 手机控制回调
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private static int OnCtrlerStatus(string json)
        {
            MobileState status = JsonConvert.DeserializeObject<MobileState>(json);
            Instance.OnCtrlerStatusAction?.Invoke(status);
            return 1;
        }

        /// <summary>
        /// qr code 变更
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private static int OnQRContentChanged(string json)
        {
            var qrInfo = JsonConvert.DeserializeObject<QRInfo>(json);
            Instance.OnQRContentChangedAction?.Invoke(qrInfo);
            return 1;
        }

        /// <summary>
        /// 获取当前qr code 数据[json格式]
        /// </summary>
        /// <returns></returns>
        internal string GetQRCodeContent()
        {
            // Returns an empty string, and logs an error, when InitSdk has not run.
            if (!IsInit())
                return string.Empty;
            var hand = MobileSdk.GetQRContent();
            // The native text is copied into a managed string before ReleaseRes frees it; swapping
            // these two calls would read freed memory.
            var ret = Marshal.PtrToStringAnsi(hand);
            MobileSdk.ReleaseRes(MobileSdk.ResType.RT_QR_Content, hand);
            LogHelper.Log("GetQRCodeContent: " + ret, LogHelper.LogType.Info);
            return ret;
        }

        /// <summary>
        /// 发送数据包
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pData">json格式</param>
        /// <returns></returns>
        internal bool SendPacket(string session, string pData)
        {
            if (!IsInit())
                return false;
            // The size is the marshalled byte count (ANSI code page, the system default
            // encoding), which differs from the UTF-16 char count for non-ASCII text.
            return MobileSdk.SendPacket(session, pData, (uint)System.Text.Encoding.Default.GetByteCount(pData)) > 0;
        }

        /// <summary>
        /// 发送Toast
        /// </summary>
        /// <param name="session"></param>
        /// <param name="toast"></param>
        /// <returns></returns>
        internal bool SendToast(string session, string toast)
        {
            if (!IsInit())
                return false;
            CmdOperObject pData = new CmdOperObject();
            pData.session = session;
            // The packet has tool "ppt", oper "toast" and an empty subtool, and it goes out
            // through SendCmdOper rather than SendPacket.
            pData.tool = "ppt";
            pData.subtool = "";
            pData.oper = "toast";
            pData.value = toast;
            return MobileSdk.SendCmdOper(pData.ToString()) > 0;
        }

        /// <summary>
        /// 发送缩略图
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pFilePath"></param>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        internal bool SendThumbFile(string session, string pFilePath, int pageNum, bool isHDThumb)
        {
            if (!IsInit())
                return false;
            // session is copied into unmanaged ANSI memory by hand because SendThumbFile takes an
            // IntPtr for it; that memory may be freed only after the native call returns.
            IntPtr ptrTag = Marshal.StringToCoTaskMemAnsi(session);
            var ret = MobileSdk.SendThumbFile(ptrTag, pFilePath, pageNum, isHDThumb ? 1 : 0) > 0;
            Marshal.FreeCoTaskMem(ptrTag);
            return ret;
        }

        /// <summary>
        /// 播放状态改变
        /// </summary>
        /// <param name="hPresWnd"></param>
        /// <param name="isPlay"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        internal bool PagePlayStateChanged(IntPtr hPresWnd, bool isPlay, string uid)
        {
            if (!IsInit())
                return false;
            // isPlay is passed to the native call as 1 or 0.
            return MobileSdk.PagePlayStateChanged(hPresWnd, isPlay ? 1 : 0, uid) > 0;
        }

        /// <summary>
        /// 换页
        /// </summary>
        /// <param name="hPresWnd"></param>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        internal bool PageChanaged(IntPtr hPresWnd, int pageNum)
        {
            if (!IsInit())
                return false;
            return MobileSdk.PageChanged(hPresWnd, pageNum) > 0;
        }

        /// <summary>
        /// 判断是sdk是否初始化
        /// </summary>
        /// <returns></returns>
        private bool IsInit()
        {
            // Each call refused here leaves an error in the log, and the caller gets false.
            if (!_init)
                LogHelper.LogError("Mobile SDK isn't init");
            return _init;
        }

    }
}
