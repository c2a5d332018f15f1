/*
 * Reads and writes JSON files for the module. ParseConfig and LoadConfig both fetch text through
 * GetText, which picks a reading method by platform and by whether the path lies under the
 * streaming assets folder. They then parse the text either into a JObject or into a typed object.
 * Failures are logged through LogHelper and returned as a null or default result instead of being
 * thrown, and SaveConfig likewise reports failure as false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using UnityEngine;



namespace PriviZo.PPTSceneModule

{



    /// <summary>
    /// v1.0
    /// 与项目业务逻辑有关，为了保证脚本的通用性，统一放置本类中
    /// json解析方式
    /// </summary>
    internal class JsonHelper
    {
        /// <summary>
        /// AsSet中的配置模型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static JObject ParseConfig(string path)
        {
            JObject jObj = null;
            try
            {
                string json = GetText(path);
                // Empty text, such as a missing file on Windows or iOS produces, gives null
                // without attempting a parse.
                if (!string.IsNullOrEmpty(json))
                {
                    jObj = JObject.Parse(json);
                }
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

            return jObj;
        }

        /// <summary>
        /// PPTScene中的配置模型
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static TData LoadConfig<TData>(string path)
        {
            // For value types the failure result is default(TData), for example 0 for int, which
            // callers cannot tell apart from a real value.
            TData data = default(TData);
            try
            {
                string json = GetText(path);
                if (!string.IsNullOrEmpty(json))
                {
                    data = JsonConvert.DeserializeObject<TData>(json);
                }
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

            return data;
        }

        private static string GetText(string path)
        {
            string jsonString = string.Empty;

            // On Windows and iOS a missing file yields an empty string. On other platforms, paths
            // outside the streaming assets folder are read without an existence check, so a
            // missing file throws and the caller's catch logs it.
            if (PlatformUtility.IsWindows || PlatformUtility.IsiOS)
            {
                if (File.Exists(path))
                {
                    jsonString = File.ReadAllText(path);
                }
            }
            else
            {
                if (!path.StartsWith(Application.streamingAssetsPath))
                {
                    jsonString = File.ReadAllText(path);
                }
                else
                {
                    // On the remaining platforms, paths under Application.streamingAssetsPath go
                    // through WWWUtility.LoadTextSync instead of File.
                    jsonString = WWWUtility.LoadTextSync(path);
                }
            }
            return jsonString;
        }
        
        /// <summary>
        /// 存储用户配置
        /// </summary>
        /// <param name="data"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool SaveConfig(object data, string path)
        {
            if (data == null || string.IsNullOrEmpty(path)) return false;
            try
            {
                // Default serializer settings produce unindented JSON, and ItemScene passes a
                // JObject here.
                var json = JsonConvert.SerializeObject(data);
                var dirPath = Path.GetDirectoryName(path);
                // GetDirectoryName returns null for a root path and "" for a bare file name, so
                // creation is skipped then.
                if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                // Encoding.UTF8.GetBytes emits no byte order mark, and an existing file at the
                // path is overwritten.
                File.WriteAllBytes(path, Encoding.UTF8.GetBytes(json));
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
                return false;
            }
            return true;
        }




    }


}
