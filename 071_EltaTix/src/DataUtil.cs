/*
 * Loads files from StreamingAssets synchronously: JSON arrays into Newtonsoft JArrays, JSON
 * objects into [Serializable] types through Unity's JsonUtility, and image files into a Texture or
 * Sprite. When PlatformUtility.IsWindows is true, ReadJsons and LoadTexture read the file with
 * FileStream; otherwise they call WWWUtility's synchronous loaders. ReadJson and LoadSprite use
 * the file system on every platform. ReadJsons and LoadTexture join paths with Path.Combine, while
 * ReadJson and LoadSprite append the relative path as it is. A missing or unreadable file is
 * logged and gives null or default(T) rather than an exception.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using UnityEngine;
using SylaTec;

namespace EltaTix
{
    class DataUtil
    {
        /// <summary>
        /// Newtonsoft.json.linq.jarray 解析json数组到jarray数组
        /// </summary>
        /// <param name="relaPath"></param>
        /// <returns></returns>
        public static JArray ReadJsons(string relaPath)
        {
            // Path.Combine adds a separator if relaPath lacks one, and returns relaPath unchanged
            // if it is already rooted.
            string path = Path.Combine(Application.streamingAssetsPath, relaPath);
            JArray json = null;
            string jsonStr = string.Empty;
            if (PlatformUtility.IsWindows)
            {
                // Only failures while opening or reading are caught. After one, jsonStr stays
                // empty and the method returns null.
                try
                {
                    using (FileStream file = File.Open(path, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader sReader = new StreamReader(file))
                        {
                            jsonStr = sReader.ReadToEnd();
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("读取json文件:" + path + "出错");
                    Debug.LogException(e);
                }
            }
            else
            {
                jsonStr = WWWUtility.LoadTextSync(path);
            }

            if (!string.IsNullOrEmpty(jsonStr))
            {
                // JArray.Parse throws when the text is not a JSON array, for example a top-level
                // object. That exception is not caught here and reaches the caller.
                json = JArray.Parse(jsonStr);
            }
            return json;
        }

        /// <summary>
        /// 返回指定的Json数据(返回Json类)
        /// 
        /// 注意：所有的变量需要标记本机为[Serializable]，并且要求变量数据结构与Json完全匹配
        /// 这也意味着一旦读取Json失败，内容将会返回0和null
        /// 这也意味着JsonUtility.FromJson无法反序列化Null到对象中，并且返回Null
        /// 
        /// 请确保Json目录下，存在该路径，否则将引发读取错误
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="relaPath">Json文件地址（直接拼接在StreamingAssets目录之后）</param>
        /// <returns></returns>
        public static T ReadJson<T>(string relaPath)
        {
            // This is plain concatenation, so relaPath must begin with a separator:
            // "/ThirdPlugins/ContractUs/ContractUs.json" gives
            // ".../StreamingAssets/ThirdPlugins/...", whereas "ThirdPlugins/..." would give
            // ".../StreamingAssetsThirdPlugins/...".
            string path = Application.streamingAssetsPath + relaPath;

            T returnClass = default(T);
            if (File.Exists(path))
            {
                // There is no catch here, so I/O errors while opening or reading propagate to the
                // caller. Only a missing file is handled, by the log below.
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sReader = new StreamReader(file))
                    {
                        string temp = sReader.ReadToEnd();
                        returnClass = JsonUtility.FromJson<T>(temp);
                    }
                }
            }
            else
            {
                Debug.LogError(path + ":Json文件不存在");
            }
            return returnClass;
        }

        public static Sprite LoadSprite(string relaPath)
        {
            string path = Application.streamingAssetsPath + relaPath;

            byte[] bytes = null;
            Sprite sprite = null;
            if (File.Exists(path))
            {
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file so the image bytes are read in one
                    // call.
                    bytes = new byte[file.Length];
                    file.Read(bytes, 0, bytes.Length);
                }
                if (bytes != null)
                {
                    // LoadImage decodes the PNG or JPG bytes into the texture and sets its size
                    // from the image. Compress(true) then compresses it with the high-quality
                    // setting, and Apply uploads the result.
                    Texture2D texture = new Texture2D(100, 100, TextureFormat.ARGB32, false);
                    ImageConversion.LoadImage(texture, bytes);
                    texture.Compress(true);
                    texture.Apply();
                    // The rect uses the texture's size after decoding, so the sprite spans the
                    // whole image. Vector2.zero puts the pivot at the bottom-left corner.
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
                }
            }
            else
            {
                Debug.LogError(path + "：图片不存在");
            }
            return sprite;
        }

        /// <summary>
        /// 加载图片资源(windows采用File加载)
        /// </summary>
        /// <param name="relaPath"></param>
        /// <returns></returns>
        internal static UnityEngine.Texture LoadTexture(string relaPath)
        {
            string path = Path.Combine(Application.streamingAssetsPath, relaPath);
            Texture2D texture = null;
            if (PlatformUtility.IsWindows)
            {
                byte[] bytes = null;
                // This is the same decode path as LoadSprite, but it returns the Texture2D itself.
                // A missing file is logged and gives null.
                if (File.Exists(path))
                {
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        bytes = new byte[file.Length];
                        file.Read(bytes, 0, bytes.Length);
                    }
                    if (bytes != null)
                    {
                        texture = new Texture2D(100, 100, TextureFormat.ARGB32, false);
                        ImageConversion.LoadImage(texture, bytes);
                        texture.Compress(true);
                        texture.Apply();
                    }
                }
                else
                {
                    Debug.LogError(path + "：图片不存在");
                }
            }
            else
            {
                // On other platforms the full combined path goes to WWWUtility.LoadTextureSync,
                // and its result is returned as is.
                texture = WWWUtility.LoadTextureSync(path);
            }

            return texture;
        }
    }
}
