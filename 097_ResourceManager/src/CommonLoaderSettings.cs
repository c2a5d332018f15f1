/*
 * Downloads an NDR resource by ID and turns the local file into a usable object, which it passes
 * to a callback. OnLoadNDRResObj starts the download, DownloadAssetFinish checks for an error, and
 * LoadResource dispatches by requested type and file extension. PNG textures are decoded directly,
 * JSON files requested as XML assets are handed on as their path, and everything else goes through
 * ResFactory.LoadRes. HandleAssetbundleRes makes the same PNG-or-bundle split for a path that is
 * already local, and reports through an observer. Subclasses such as PersonalLoaderSettings change
 * the public category names.
 */
using System;
using CommonUtility;
using UnityEngine;
using UniRx;
using GarreLor;

namespace ResourceManager
{
    // 为方便使用 整个类扩展成几个默认的属性方法
    public class CommonLoaderSettings
    {
        /// <summary>
        /// Category ID this loader works with; subclasses may override it.
        /// </summary>
        public virtual string CategoryId=>NDR_CategoryUtility.CustomTextureID;

        /// <summary>
        /// Plain category names. PersonalLoaderSettings rewrites each of them with a "Custom"
        /// prefix.
        /// </summary>
        public string TextureCategory = "Texture";
        public string MaterialCategory = "Material";
        public string GameObjectCategory = "Product";

        /// <summary>
        /// resCache is changed in place: once the download succeeds, its Path is set to the
        /// downloaded local file.
        /// </summary>
        public void OnLoadNDRResObj(ResRecord resCache, CommonUtility.LoaderResType type, Action<object> downloadComplete)
        {
            ResFactory.Instance.GetAssetFile(
                resCache.resId
                , result => DownloadAssetFinish(resCache, result, type, downloadComplete), null
            );
        }

        private void DownloadAssetFinish(ResRecord resCache, DownloadData result, CommonUtility.LoaderResType type,Action<object> downloadComplete)
        {
            if (!CommonUtility.CommonUtility.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("下载的错误信息：" + result.Error);
                // A failed download still invokes the callback, with null, so the caller gets an
                // answer either way.
                downloadComplete(null);
            }
            else
            {
                LoadResource(resCache, result.LocalPath, type, downloadComplete);
            }
        }

        protected virtual void LoadResource(ResRecord resCache, string localPath, CommonUtility.LoaderResType type,Action<object> downloadComplete)
        {
            Debug.Log("资源assetbundle："+ localPath);
            // The path is recorded before dispatch, so the record holds the local file whichever
            // branch follows.
            resCache.Path = localPath;
            //根据文件类型进行不同的操作
            if (type == CommonUtility.LoaderResType.Texture2D)
            {
                // Only a Texture2D request for a file ending in "png" is decoded here. Other
                // extensions for that type fall through to LoadRes.
                if (localPath.EndsWith("png"))
                {
                    var bytes = CommonUtility.CommonUtility.GetImageByte(localPath);
                    // 256x256 is only a starting size, because LoadImage resizes the texture to
                    // match the decoded image.
                    var tempTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                    tempTexture.LoadImage(bytes);
                    tempTexture.Apply();
                    downloadComplete(tempTexture);
                    return;
                }
            }else if (type == CommonUtility.LoaderResType.XMLAsset)
            {
                if (localPath.EndsWith("json"))
                {
                    // The JSON file is passed on as its local path, not as parsed content.
                    downloadComplete(localPath);
                    return;
                }
            }


            // Casts between the two LoaderResType enums by underlying value, so their members must
            // line up number for number.
            ResFactory.Instance.LoadRes(
                (GarreLor.LoaderResType)type
            , resCache.resId
            , finish => LoadResFinish(finish, downloadComplete)
            );
        }
        
        /// <summary>
        /// 通用的文件加载术语
        /// </summary>
        /// <param name="finish"></param>
        /// <param name="downloadComplete"></param>
        private void LoadResFinish(ResLoaderData finish, Action<object> downloadComplete)
        {
            // When there is no error but Get() returns null, downloadComplete is not invoked at
            // all.
            if (!string.IsNullOrEmpty(finish.errorMsg))
            {
                Debug.Log("加载资源GameObject失败：" + finish.errorMsg);
                downloadComplete?.Invoke(null);
            }
            else if (finish.Get() != null)
            {
                var source = finish.Get();
                downloadComplete?.Invoke(source);
            }
        }

        /// <summary>
        /// Returns true in every case. A PNG path yields one texture. Any other path yields each
        /// GameObject in the loaded bundle as a separate OnNext, and an empty bundle simply
        /// completes.
        /// </summary>
        public virtual bool HandleAssetbundleRes(string abPath,IObserver<object> observer)
        {
            if (abPath.EndsWith("png"))
            {
                var bytes = CommonUtility.CommonUtility.GetImageByte(abPath);
                var tempTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                tempTexture.LoadImage(bytes);
                tempTexture.Apply();
                observer.OnNext(tempTexture);
                observer.OnCompleted();
                return true;
            }

            var ab = AssetbundleManager.LoadAssetbundle(abPath);
            var gos = ab.LoadAllAssets<GameObject>();
            if (gos != null && gos.Length != 0)
            {
                foreach (var temp in gos)
                    observer.OnNext(temp);
            }

            observer.OnCompleted();
            return true;
        }

    }
}
