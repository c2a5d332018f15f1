/*
 * Builds an item model from a JSON build parameter under a parent GameObject, registered as a
 * singleton factory keyed "ItemModel". When a resource id is present, its file path is resolved
 * first; the finished model is passed to the callback.
 */
using CalsaVoCommon;
using PriviZo.Model;
using System;
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.ModelPlugin
{
    [RegisterAttribute(Singleton = true, As = typeof(IElementFactory), Key = "ItemModel")]
    public class ModelFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // Null or empty JSON and a missing parent are rejected before any parsing.
            if(string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }

            if(parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            ItemDataModel data = DataConvertUtility.ConvertJsonStringToInstance<ItemDataModel>(buildParam);       
            // Only when ResFile is set is the path looked up and the model marked as loadable from
            // it.
            if (!string.IsNullOrEmpty(data.ResFile))// 可以从res文件加载
            {
                string path = GarreLor.ResFactory.Instance.GetFilePathByResourceId(data.ResFile, string.Empty, string.Empty, string.Empty);
                data.AbsolutePath = path;
                data.modelProgres = ItemDataModel.ModelProgres.YES;
            }

            ItemModel itemModel = new ItemModel(data);
            // The callback is optional and gets the model only once Create signals completion.
            itemModel.Create(parent, () => {
                if(callback != null)
                callback(itemModel);
            });
        }
    }
}
