/*
 * Builds a photo wall element. The JSON parameter is parsed into ItemDataPhotoWall, and each
 * resource id in ResFiles is resolved to a path and collected in ImgPathList. A PhotoWallComp is
 * then created under the parent with that data attached before its Create runs.
 */
namespace _3DPPT_IMAGE_PLUGIN{
    using Autofac;
    using PriviZo.DataProvider.BaseData;
    using PriviZo.DataProvider.DataConvert;
    using CalsaVoCommon;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using GarreLor;
    using _3DPPT_IMAGE;

    [Register(Singleton = true, As = typeof(IElementFactory), Key = "PhotoWallComp")]
    public class PhotoWallFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            var itemData = DataConvertUtility.ConvertJsonStringToInstance<ItemDataPhotoWall>(buildParam);
            //容错处理
            if(itemData.ResFiles != null && itemData.ResFiles.Count > 0)
            {
                //防止唯一id绑定了多个图片
                if(itemData.ImgPathList == null)
                {
                    itemData.ImgPathList = new List<string>();
                }
                else
                {
                    // Clearing first leaves ImgPathList holding only paths derived from ResFiles,
                    // so stale entries from the JSON are not mixed in.
                    itemData.ImgPathList.Clear();
                }
                // Order is kept: ResFiles [a, b] yields ImgPathList [path of a, path of b]. When
                // ResFiles is null or empty, ImgPathList stays as parsed.
                for(int i = 0; i < itemData.ResFiles.Count; i++)
                {
                    //将资源唯一id解析成路径并存储起来
                    string path = GarreLor.ResFactory.Instance.GetFilePathByResourceId(itemData.ResFiles[i]);
                    itemData.ImgPathList.Add(path);
                }
            }
            var item = new PhotoWallComp();
            // The same data object goes into both Data and itemDataPhotoWall, and both are set
            // before Create is called.
            item.Data = itemData;
            item.itemDataPhotoWall = itemData;
            item.Create(parent, () => callback?.Invoke(item));
        }
    }
}
