/*
 * Builds an image element from a JSON build parameter by parsing it into ItemDataImage, resolving
 * its resource id to a file path and creating an ItemImageComp under the given parent. The
 * finished component is passed back through the callback.
 */
namespace _3DPPT_IMAGE_PLUGIN{
    using Autofac;
    using PriviZo.DataProvider.BaseData;
    using PriviZo.DataProvider.DataConvert;
    using CalsaVoCommon;
    using System;
    using UnityEngine;
    using GarreLor;
    using _3DPPT_IMAGE;

    [Register(Singleton = true, As = typeof(IElementFactory), Key = "ItemImageComp")]
    public class ImageFactory : IElementFactory
    {
        /// <summary>
        ///     实例化 ItemImage
        /// </summary>
        /// <param name="buildParam"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <param name="parent"></param>
        /// <param name="callback"></param>
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // buildParam is checked before parent, so when both are missing the buildParam error
            // is the one thrown.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            var newItemData = DataConvertUtility.ConvertJsonStringToInstance<ItemDataImage>(buildParam);

            // 根据当前资源构造资源的绝对路径
            if (!string.IsNullOrEmpty(newItemData.ResFile))
            {
                // The path is resolved before the component is built, so the component gets it
                // with its data; an empty ResFile leaves AbsolutePath untouched.
                var absPath = ResFactory.Instance.GetFilePathByResourceId(newItemData.ResFile);
                newItemData.AbsolutePath = absPath;
            }

            var itemMath = new ItemImageComp(newItemData);
            itemMath.Create(parent, () => callback?.Invoke(itemMath));
        }
    }
}
