/*
 * Turns a JSON build parameter into an ItemHeadFoot under a given parent GameObject. The string is
 * deserialized into ItemDataHeadFoot, an ItemHeadFoot is built from that data and asked to create
 * itself, and the caller's callback later receives the item.
 */
using System;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using Autofac;
using HeadFoot;

namespace HeadFootPlugin
{
    /// <summary>
    /// 生成项目的工厂
    /// </summary>
    [RegisterAttribute(Singleton = true, As = typeof(IElementFactory), Key = "ItemHeadFoot")]
    public class HeadFootFactory : IElementFactory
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

            ItemDataHeadFoot itemDataHeadFoot = DataConvertUtility.ConvertJsonStringToInstance<ItemDataHeadFoot>(buildParam);
            ItemHeadFoot item = new ItemHeadFoot(itemDataHeadFoot);
            // The callback runs only when ItemHeadFoot.Create signals completion, so the caller
            // gets a finished item; a null callback is skipped while the item is still created.
            item.Create(parent, () => { callback?.Invoke(item); });
        }
    }
}
