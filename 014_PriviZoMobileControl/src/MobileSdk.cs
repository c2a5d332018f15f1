using System;
using System.Runtime.InteropServices;

namespace PriviZo.MobileControl
{
    enum LogType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }

    /// <summary>
    /// Native entry points of the Mobile library; the string arguments are UTF-16 or ANSI depending
    /// on each CharSet, which must match what the library expects.
    /// </summary>
    static partial class MobileSdk
    {
        /// <summary>
        /// The values start at 0 and are passed as integers to SetCallbackFunc, so their order must
        /// stay in line with the native side.
        /// </summary>
        public enum CallbackType
        {
            CT_QRChange = 0,
            CT_CtrlerStatus,
            CT_RecvPacket,
            CT_RecvCmdOper,
        }
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configCachePath">本地缓存路径 格式使用UTF16 language格式(zh_CN zh_TW en_US)</param>
        /// <param name="logPath">log路径</param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Init(string configCachePath, string logPath, string ppt101LibraryPath, string language);
        /// <summary>
        /// Takes a LAN port and the folder for received files as UTF-16 strings.
        /// </summary>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int LazyInit(int lanPort, string recvFilePath);

        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        [DllImport("Mobile")]
        public static extern int UnInit();


        /// <summary>
        /// 通用[设置] 接口 用于设置Json参数
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int SetParamByJson(string json, string uid);

        /// <summary>
        /// 给移动端发送其他放置协议指令
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pData"></param>
        /// <param name="dataSize"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int SendPacket(string session, string pData, uint dataSize);


        /// <summary>
        /// 给移动端发送控制指令
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int SendCmdOper(string jsonText);

        /// <summary>
        /// 发送缩略视图给移动端 每当pc端页面切换的时候就需要调用该接口发送给移动端 让移动端同步
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pFilePath">缩略图文件路径 绝对路径 用于拷贝 避免出现图片正在使用的情况下 </param>
        /// <param name="pageNum"></param>
        /// <param name="isHDThumb"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendThumbFile(IntPtr session,
            [MarshalAsAttribute(UnmanagedType.LPWStr)] string pFilePath,
            int pageNum, int isHDThumb);


        /// <summary>
        /// 当 播放<==>编辑之间切换模式的时候触发
        /// </summary>
        /// <param name="hPresWnd"></param>
        /// <param name="isPlay"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PagePlayStateChanged(IntPtr hPresWnd, int isPlay, string uid);

        /// <summary>
        /// 切换到指定页码 PPT SDK会自动同步到移动端
        /// </summary>
        /// <param name="hPresWnd"></param>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PageChanged(IntPtr hPresWnd, int pageNum);

        /// <summary>
        /// 设置回调函数
        /// </summary>
        /// <param name="setType"></param>
        /// <param name="pFunc"></param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallbackFunc(CallbackType setType, IntPtr pFunc);


        /// <summary>
        /// 获取生成二维码的字符串 返回ansi字符（不能传wchar_t）  可以自行生成二维码也可以让SDK内部产生二维码图片
        /// </summary>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr GetQRContent();

        /// <summary>
        /// 释放SDK返回的一些字符串资源
        /// </summary>
        /// <param name="type">资源类型</param>
        /// <param name="pData">资源数据</param>
        /// <returns></returns>
        [DllImport("Mobile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ReleaseRes(int type, IntPtr pData);


        /// <summary>
        /// 二维码改变回调
        /// </summary>
        /// <param name="json"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int FP_QRContentChangedDelegate(string json);

        /// <summary>
        ///   ctrler state changed
        /// </summary>
        /// <param name="json"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int FP_CtrlerStatusDelegate(string json);


        /// <summary>
        /// //  接受移动端控制信息就 移动端传过来的指令
        /// </summary>
        /// <param name="json"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int FP_RecvOperDelegate(string json);


        /// <summary>
        /// // recv unrecognize packet will call this func
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pData"></param>
        /// <param name="dataSize"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int FP_RecvUnRecogPacketDelegate(string session, string pData, uint dataSize);
    }

    /// <summary>
    /// 具体字段内容可查看对应的文案
    /// </summary>
    public enum ParamType
    {
        /// <summary>
        /// Each value is used as the type tag for SetParamJson, so changing the numbering alters
        /// what the native module receives.
        /// </summary>
        domain = 0,
        account = 1,
        pptinfo = 2,
        mouse_cursor,
        brush,
        file_transfer,
        setLanguage,
        pc2mobile_pass_through
    }
}
