/*
 * Loads an image file from disk through WWW into a Texture2D. LoadResource stores the callback and
 * starts a coroutine that builds a file URL, waits for the download, decodes .tga files with
 * TGALoader and other formats with Texture2D.LoadImage, and keeps the raw bytes. ResLoaderFinish
 * is called on every path, and GetLoaderData then copies texture and bytes into TextureLoaderData,
 * flagging an error if either is missing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// Result holder whose Get returns the texture.
    /// </summary>
    internal class TextureLoaderData : ResLoaderData
    {
        public Texture2D texture;

        public override object Get()
        {
            return texture;
        }
    }
    /// <summary>
    /// 贴图直接加载器
    /// </summary>
    internal class TextureLoader : ResLoader
    {

        /// <summary>
        /// 加载出来的贴图
        /// </summary>
        protected Texture2D m_Texture;

        #region 构造函数

        public TextureLoader()
        {
            resLoaderData = new TextureLoaderData();
        }
        #endregion

        #region 获取类型

        /// <summary>
        /// 获取类型
        /// </summary>
        public override LoaderResType GetResType()
        {
            return LoaderResType.Texture2D;
        }
        #endregion

        private WWW www;

        #region 加载资源进度查询方法

        /// <summary>
        /// 加载资源进度查询方法
        /// </summary>
        public override float GetLoaderProgress()
        {
            if (null != www)
            {
                return www.progress;
            }
            return base.GetLoaderProgress();
        }
        #endregion

        #region 加载方法

        /// <summary>
        /// 加载方法
        /// </summary>
        /// <param name="path">全路径</param>
        /// <param name="dgLoadFinished">加载完成委托</param>
        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            CoroutineMgr.StartCoroutine(AsycLoaderTexture(path, ResLoaderFinish));
        }

        /// <summary>
        /// 协程实现的方法
        /// </summary>
        /// <param name="path">全路径</param>
        /// <param name="textureLoaderFinish">加载完成回调</param>
        protected IEnumerator AsycLoaderTexture(string path, System.Action textureLoaderFinish)
        {
            string url = path;
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!path.Contains("jar:file") && !path.Contains("file://"))
                {
                    url = "file://" + path;
                }
            }
            else
            {
                url = "file:///" + path;
            }

            // A failure creating the request is logged and still finishes, leaving m_Texture null.
            try
            {
                www = new WWW(url);
            }
            catch
            {
                MyDebug.Log("load: " + path + " error", LogType.ERROR);
                if (null != textureLoaderFinish)
                {
                    textureLoaderFinish();
                }
                yield break;
            }
            yield return www;
            try
            {
                // The check is case-sensitive, so a name ending in ".TGA" goes to LoadImage
                // instead of TGALoader.
                if (path.EndsWith(".tga"))
                    m_Texture = TGALoader.LoadTGA(www.bytes);
                else
                {
                    //更改为原始分辨率
                    m_Texture = new Texture2D(2, 2);
                    // LoadImage resizes the 2x2 placeholder to the decoded image, so the 2x2 size
                    // only matters until this call.
                    m_Texture.LoadImage(www.bytes);
                }

                //赋值
                m_data = www.bytes;

            }
            catch (Exception)
            {
                // A decode exception, such as TGALoader throwing on a bit depth other than 24 or
                // 32, is logged and finishes without storing m_data.
                MyDebug.Log("load: " + path + " error", LogType.ERROR);
                if (null != textureLoaderFinish)
                {
                    textureLoaderFinish();
                }
                yield break;
            }
            if (null != textureLoaderFinish)
            {
                textureLoaderFinish();
            }
        }
        #endregion

        #region 获取通用LoaderData

        /// <summary>
        /// 获取通用LoaderData
        /// </summary>
        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            TextureLoaderData textureLoaderData = resLoaderData as TextureLoaderData;
            if (textureLoaderData != null)
            {
                textureLoaderData.texture = m_Texture;
                textureLoaderData.data = m_data;
                // Both the texture and the bytes must be present; a texture without bytes is still
                // reported as an error.
                if (null == m_Texture || null == m_data)
                {
                    textureLoaderData.errorMsg = "m_Texture is null";
                    return;
                }
            }
        }
        #endregion

    }
}
