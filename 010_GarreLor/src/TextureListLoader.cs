/*
 * Loads a file as an AssetBundle through WWW and extracts every Texture in it as an array.
 * LoadResource stores the callback and starts a coroutine that builds a file URL, waits for the
 * download, loads the textures, keeps the raw bytes and unloads the bundle, then calls
 * ResLoaderFinish on every path. GetLoaderData copies the array and bytes into
 * TextureListLoaderData, and progress follows the WWW request once it exists.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarreLor
{

    /// <summary>
    /// Result holder whose Get returns the Texture array.
    /// </summary>
    internal class TextureListLoaderData : ResLoaderData
    {
        public Texture[] texArray;

        public override object Get()
        {
            return texArray;
        }
    }
    /// <summary>
    /// 连锁资源加载
    /// </summary>
    internal class TextureListLoader : ResLoader
    {
        /// <summary>
        /// 图片列表
        /// </summary>
        protected Texture[] texArray;

        #region 构造函数

        public TextureListLoader()
        {
            resLoaderData = new TextureListLoaderData();
        }
        #endregion

        public override LoaderResType GetResType()
        {
            return LoaderResType.TextureList;
        }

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
            CoroutineMgr.StartCoroutine(AsycLoadTextureList(path, ResLoaderFinish));
        }
        /// <summary>
        /// 协程实现的方法
        /// </summary>
        /// <param name="path">全路径</param>
        /// <param name="textureListLoadFinish">加载完成回调</param>
        protected IEnumerator AsycLoadTextureList(string path, System.Action textureListLoadFinish)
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

            // A failure creating the request is logged and still finishes, leaving texArray null.
            try
            {
                www = new WWW(url);
            }
            catch
            {
                MyDebug.Log("load: " + path + " error", LogType.ERROR);
                if (null != textureListLoadFinish)
                {
                    textureListLoadFinish();
                }
                yield break;
            }
            yield return www;
            try
            {
                // Any exception while opening the bundle or loading its textures is logged and
                // finishes early without storing m_data.
                AssetBundle obj = www.assetBundle;
                texArray = obj.LoadAllAssets<Texture>();
                // Unload(false) releases the bundle but keeps the extracted textures.
                obj.Unload(false);

                //赋值
                m_data = www.bytes;
            }
            catch (Exception)
            {
                MyDebug.Log("load: " + path + " error", LogType.ERROR);
                if (null != textureListLoadFinish)
                {
                    textureListLoadFinish();
                }
                yield break;
            }
           
            if (null != textureListLoadFinish)
            {
                textureListLoadFinish();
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
            // The cast has no null check, so this relies on the constructor having set a
            // TextureListLoaderData.
            TextureListLoaderData TextureLoaderData = resLoaderData as TextureListLoaderData;
            TextureLoaderData.data = m_data;
            TextureLoaderData.texArray = texArray;
            // errorMsg is set only on failure; on success it is left as the base method set it.
            if (null == texArray)
            {
                TextureLoaderData.errorMsg = "Texture array is null";
                return;
            }
        }
        #endregion

    }
}
