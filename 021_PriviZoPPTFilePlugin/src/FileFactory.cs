/*
 * Turns a JSON build string into a file element: the string is deserialized to FileData, wrapped
 * in a FileInstance, created under the parent GameObject, and only then passed to the callback.
 */
using Autofac;
using CalsaVoCommon;
using PriviZo.PPTFile;
using System;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace PriviZo.PPTFilePlugin
{
    [Register(Singleton = true, As = typeof(IElementFactory), Key = "PPTFile")]
    public class FileFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // An empty string is rejected with ArgumentNullException too, not only null.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException(nameof(buildParam));
            }

            var imageData = DataConvertUtility.ConvertJsonStringToInstance<FileData>(buildParam);
            var imageInstance = new FileInstance(imageData);
            imageInstance.Create(parent, () => { callback?.Invoke(imageInstance); });
        }
    }
}
