using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace Text2Audio
{
    /// <summary>
    /// XunFeiTTS文本转语音插件
    /// </summary>
    public interface ITextToAudio
    {
        /// <summary>
        /// 生成AudioClip
        /// </summary>
        /// <param name="text">需要生成的文本</param>
        /// <param name="OnGet">成功后的回调</param>
        /// <param name="param">发音参数，预设可认为空</param>
        /// <param name="errorCallback">错误回调，当为空时自动打印在Debug输出</param>
        /// <returns></returns>
        IEnumerator GetAudioClip(string text, UnityAction<AudioClip> OnGet, Params param = null, UnityAction<string> errorCallback = null);
        /// <summary>
        /// 只下载音频文件
        /// </summary>
        /// <param name="text">下载的文本内容</param>
        /// <param name="onProgressChanged">当完成下载后返回下载完成度 1为下载完成</param>
        /// <param name="param">发音参数，预设可认为空</param>
        /// <returns></returns>
        IEnumerator Downland(string[] text, UnityAction<float> onProgressChanged, Params param = null);
        /// <summary>
        /// 错误回调，当为空时自动打印在Debug输出
        /// </summary>
        event UnityAction<string> onError;
        /// <summary>
        /// 清除文本缓存，返回文本缓存中没有用到的文件
        /// </summary>
        /// <returns></returns>
        List<string> CleanUpCaches();
    }
    /// <summary>
    /// 合成完成回调
    /// </summary>
    /// <param name="text">文本</param>
    /// <param name="bytes">数据</param>
    public delegate void TTS_SpeakFinished(string text, byte[] bytes);
    /// <summary>
    /// 错误回调
    /// </summary>
    /// <param name="err">错误信息</param>
    public delegate void TTS_SpeakError(string err);
}
