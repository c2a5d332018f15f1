/*
 * Turns a JSON build parameter into an ItemCefWeb element placed under a Unity parent, and hands
 * the element to the caller only after its own creation step signals completion.
 */
using System;
using Autofac;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using EvvoTix;
using CalsaVoCommon;
namespace ItemCefPlugin
{
    /// <summary>
    /// 创建Cef控件的工厂
    /// </summary>
    [Register(Singleton =true,As = typeof(IElementFactory),Key = "ItemCefWeb")]
    public class ItemCefFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }
            if (null==parent)
            {
                throw new ArgumentNullException("parent");
            }
            ItemDataCefWeb itemDataCefWeb = DataConvertUtility.ConvertJsonStringToInstance<ItemDataCefWeb>(buildParam);
            ItemCefWeb itemCefWeb = new ItemCefWeb(itemDataCefWeb);
            // The callback fires from the element's completion action rather than on return, so
            // callers must not assume the element is ready when Create returns.
            itemCefWeb.Create(parent, () =>
            {
                callback?.Invoke(itemCefWeb);
            });
        }


    }
}
