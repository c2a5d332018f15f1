/*
 * Mirrors the web-element factory for word cards: it checks the JSON build parameter and the
 * parent, deserializes the JSON into ItemDataWordCard, builds an ItemCefWordCard under the parent,
 * and reports it through the callback once its creation completes.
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
    /// 创建WordCard控件的工厂
    /// </summary>
    [Register(Singleton = true, As = typeof(IElementFactory), Key = "ItemCefWordCard")]
    public class ItemCefWordCardFactory : IElementFactory
    {
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            // An empty string throws the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }
            if (null == parent)
            {
                throw new ArgumentNullException("parent");
            }
            ItemDataWordCard itemDataWordCard = DataConvertUtility.ConvertJsonStringToInstance<ItemDataWordCard>(buildParam);
            ItemCefWordCard itemCefWeb = new ItemCefWordCard(itemDataWordCard);
            itemCefWeb.Create(parent, () =>
            {
                // A null callback is skipped, but the word card is still created.
                callback?.Invoke(itemCefWeb);
            });
        }


    }
}
