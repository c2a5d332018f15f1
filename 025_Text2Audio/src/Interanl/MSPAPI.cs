using System;
using System.Runtime.InteropServices;

namespace Text2Audio.Interanl
{
    /// <summary>
    /// MSPAPI声明类
    /// </summary>
    public class MSPAPI
    {
        /// <summary>
        /// Library name without extension or prefix, so the platform's P/Invoke resolves the native
        /// msc library per platform; every import in this class binds to it.
        /// </summary>
        public const string mscdll = "msc";

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="usr">用户名，需使用场景下创建的合法用户名，默认填写NULL</param>
        /// <param name="pwd">用户密码,目前合法用户无密码，默认填写NULL</param>
        /// <param name="parameters">登录参数</param>
        /// <returns>0：成功 见结果代码</returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "MSPLogin")]
        public static extern int MSPLogin(string usr, string pwd, string parameters);

        /// <summary>
        /// 用户退出登录
        /// </summary>
        /// <returns>0：成功 见结果代码</returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "MSPLogout")]
        public static extern int MSPLogout();

        /// <summary>
        /// 开始一次语音合成
        /// </summary>
        /// <param name="_params">合成参数</param>
        /// <param name="errorCode">会话函数执行错误码</param>
        /// <returns>成功则返回非NULL，失败则返回NULL</returns>
        [DllImport(mscdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSSessionBegin")]
        public static extern System.IntPtr QTTSSessionBegin(string _params, ref int errorCode);

        /// <summary>
        /// 写入需要合成的文本
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="textString">合成文本</param>
        /// <param name="textLen">合成文本长度</param>
        /// <param name="_params">扩展参数</param>
        /// <returns></returns>
        [DllImport(mscdll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSTextPut", ThrowOnUnmappableChar = true)]
        public static extern int QTTSTextPut(string sessionID, string textString, uint textLen, string _params);

        /// <summary>
        /// 获取合成音频
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="audioLen">音频长度</param>
        /// <param name="synthStatus">合成状态</param>
        /// <param name="errorCode">错误码</param>
        /// <returns></returns>
        [DllImport(mscdll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSAudioGet")]
        public static extern System.IntPtr QTTSAudioGet(string sessionID, ref int audioLen, ref SynthStatus synthStatus, ref int errorCode);

        /// <summary>
        /// 获取音频的采样率等信息
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <returns></returns>
        [DllImport(mscdll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSAudioInfo")]
        public static extern System.IntPtr QTTSAudioInfo(string sessionID);

        /// <summary>
        /// 结束本次语音合成
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="hints">结束原因,这会告诉SDK 应答结果的去向，以便在服务器端统计</param>
        /// <returns></returns>
        [DllImport(mscdll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSSessionEnd")]
        public static extern int QTTSSessionEnd(string sessionID, string hints);

        /// <summary>
        /// 获取引擎参数
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="paramName">参数名称</param>
        /// <param name="paramValue">参数值</param>
        /// <param name="valueLen">获取的长度</param>
        /// <returns></returns>
        [DllImport(mscdll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "QTTSGetParam")]
        public static extern int QTTSGetParam(string sessionID, string paramName, string paramValue, ref uint valueLen);

        /// <summary>
        /// 开始一次语音识别
        /// </summary>
        /// <param name="grammarList">语法列表，如果未上传语法，可以为NULL。</param>
        /// <param name="_params">会话参数，开发者可根据实际需要填写</param>
        /// <param name="errorCode">会话函数执行错误码</param>
        /// <returns></returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "QISRSessionBegin")]
        public static extern System.IntPtr QISRSessionBegin(string grammarList, string _params, ref int errorCode);

        /// <summary>
        /// 写入音频
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="waveData">音频数据</param>
        /// <param name="waveLen">音频长度</param>
        /// <param name="audioStatus">音频状态</param>
        /// <param name="epStatus">端点检测状态</param>
        /// <param name="recogStatus">识别状态</param>
        /// <returns></returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "QISRAudioWrite")]
        public static extern int QISRAudioWrite(string sessionID, byte[] waveData, uint waveLen, AudioStatus audioStatus, ref EpStatus epStatus, ref RecogStatus recogStatus);

        /// <summary>
        /// 获取识别结果
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="rsltStatus">识别结果状态</param>
        /// <param name="waitTime">等待每次结果返回的时间</param>
        /// <param name="errorCode">错误码</param>
        /// <returns></returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "QISRGetResult")]
        public static extern System.IntPtr QISRGetResult(string sessionID, ref RecogStatus rsltStatus, int waitTime, ref int errorCode);

        /// <summary>
        /// 结束本次语音识别
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="hints">结束原因,此参数只用于统计</param>
        /// <returns></returns>
        [DllImport(mscdll, CallingConvention = CallingConvention.StdCall, EntryPoint = "QISRSessionEnd")]
        public static extern int QISRSessionEnd(string sessionID, string hints);


    }
    /// <summary>
    /// 音频状态
    /// </summary>
    public enum AudioStatus
    {
        /// <summary>
        /// Bit-style values (1, 2, 4) passed as the audioStatus of QISRAudioWrite to mark where a
        /// written chunk sits in the stream.
        /// </summary>
        MSP_AUDIO_SAMPLE_INIT = 0x00,
        MSP_AUDIO_SAMPLE_FIRST = 0x01,
        MSP_AUDIO_SAMPLE_CONTINUE = 0x02,
        MSP_AUDIO_SAMPLE_LAST = 0x04
    }
    /// <summary>
    /// 端点检测状态
    /// </summary>
    public enum EpStatus
    {
        /// <summary>
        /// Value 2 is skipped; the numbers must match what the native library writes back through
        /// the ref epStatus argument, so do not renumber.
        /// </summary>
        MSP_EP_LOOKING_FOR_SPEECH = 0,			///< 已经开始拾取音频，但是还没有检测到音频前端点，即还没有检测到有效的语音。
        MSP_EP_IN_SPEECH = 1,					///< 已经检测到音频前端点，正在进行正常的音频拾取。
        MSP_EP_AFTER_SPEECH = 3,				///< 检测到音频后端点，后继的音频会被MSC忽略。
        MSP_EP_TIMEOUT = 4,						///< 超时
        MSP_EP_ERROR = 5,						///< 出现错误
        MSP_EP_MAX_SPEECH = 6,					///< 音频太大
        /// <summary>
        /// The other values are reported after writing audio; this one is the state before any
        /// write.
        /// </summary>
        MSP_EP_IDLE = 7						    ///< static state before start
    };

}
