/*
 * Declares the JSON shapes traded with the native mobile SDK. Classes deriving from
 * BaseParamObject are sent, and their ToString serializes them with Newtonsoft.Json using the
 * property names as written as JSON keys. QRInfo, MobileState and MoRecvCmdOper are only read:
 * MobileSdkMgr deserializes the JSON its native callbacks pass in into them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace PriviZo.MobileControl
{
    internal class SetLanguageObject : BaseParamObject
    {
        public string value { get; set; }
    }

    /// <summary>
    /// Filled in by MobileSdkMgr.SendToast; the incoming MoRecvCmdOper has the same fields except
    /// subtool.
    /// </summary>
    public class CmdOperObject : BaseParamObject
    {
        public string session { get; set; }

        public string tool { get; set; }

        public string subtool { get; set; }

        public string oper { get; set; }

        public string value { get; set; }
    }

    public class QRInfo
    {
        /// <summary>
        /// 二维码内容
        /// </summary>
        public string qrText { get; set; }
    }

    public class MobileState
    {
        /// <summary>
        /// 客户端ID
        /// </summary>
       public string uid { get; set; }

        /// <summary>
        /// 手机控制状态
        /// </summary>
        public string state { get; set; }
    }

    public class MoRecvCmdOper
    {
        public string session { get; set; }

        public string tool { get; set; }

        public string oper { get; set; }

        public string value { get; set; }
    }

    /// <summary>
    /// 账号信息
    /// </summary>
    public class AccountObject : BaseParamObject
    {
        public string token { get; set; }

        public string mackey { get; set; }

        public string orgname { get; set; }

        public string serverTime { get; set; }

        /// <summary>
        /// MobileSdkMgr.SetParamByJson stores DateTime.Now.Ticks here, which is local time in
        /// 100-nanosecond units.
        /// </summary>
        public long loginTick { get; set; }
    }
}
