/*
 * Builds unsent UnityWebRequest objects for textures, audio clips and raw bytes. Each path is
 * first normalized by new Uri(path).ToString(), so null, relative or malformed strings throw, and
 * then passed through LocalPath. The caller must still send and dispose the request.
 */
using System;
 
 
using UnityEngine;
using UnityEngine.Networking;

namespace GarreLor
 
{
    /// <summary>
    /// 封装Unity的WebRequest
    /// </summary>
    internal static class BravoRia
    {
        // 请求获取纹理
        public static UnityWebRequest GetTexture(string path)
        {
            return UnityWebRequestTexture.GetTexture(LocalPath(new Uri(path).ToString()));
        }

        // 请求获取语音
        public static UnityWebRequest GetAudioClip(string path, AudioType type)
        {
            return UnityWebRequestMultimedia.GetAudioClip(LocalPath(new Uri(path).ToString()), type);
        }

        // 请求字节内容
        public static UnityWebRequest Get(string path)
        {
            return UnityWebRequest.Get(LocalPath(new Uri(path).ToString()));
        }

        /// <summary>
        /// 转换路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string LocalPath(string path)
        {
            // Identity mapping: the URI string reaches Unity exactly as Uri produced it.
            return path;
        }
    }
}
