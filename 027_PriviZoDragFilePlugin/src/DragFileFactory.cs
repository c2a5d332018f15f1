/*
 * Builds extend-file elements from a JSON parameter: it turns the JSON into ItemDataExtendFile,
 * fills in its absolute path from the resource id, creates an ItemExtendFile under the given
 * parent, and hands it to the callback once creation completes.
 */
using Autofac;
using UnityEngine;
using System;
using PriviZo.ExtendFileData;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using CalsaVoCommon;

namespace PriviZo.DragFilePlugin
{
    /// <summary>
    /// 扩展文件工厂
    /// </summary>
    [RegisterAttribute(Key = "ItemExtendFile",Singleton =true,As =typeof(IElementFactory))]
    public class DragFileFactory : IElementFactory
    {
        /// <summary>
        /// Failure is reported through the callback with null rather than by throwing, so callers
        /// must null-check the result.
        /// </summary>
        public void Create(string buildParam,GameObject parent,Action<BaseInstance> callback)
        {
            ItemExtendFile instance = null;
            if (!string.IsNullOrEmpty(buildParam))
            {
                if (parent != null)
                {
                    ItemDataExtendFile data = DataConvertUtility.ConvertJsonStringToInstance<ItemDataExtendFile>(buildParam);
                    // AbsolutePath is overwritten only when a resource id is present; otherwise
                    // the deserialized value stays as is.
                    if (!string.IsNullOrEmpty(data.ResFile))
                    {
                        string path = GarreLor.ResFactory.Instance.GetFilePathByResourceId(data.ResFile, string.Empty, string.Empty, string.Empty);
                        data.AbsolutePath = path;
                    }
                    instance = new ItemExtendFile(data);
                    // The callback runs from the completion action, so the caller receives the
                    // instance only after its own Create has finished.
                    instance.Create(parent, () => {
                        callback?.Invoke(instance);
                    });
                }                
                else
                {
                    Debug.LogError($"DragFileFactory Create parent is null");
                    callback?.Invoke(null);
                }
            }   
            else
            {
                Debug.LogError($"DragFileFactory Create buildParam is null");
                callback?.Invoke(null);
            }
        }
    }
}
