/*
 * Builds 3D text elements from JSON parameters and reports the texture files those elements need.
 * Text3DFactory checks its inputs, parses the JSON into ItemDataText, wraps it in an ItemText and
 * creates it under the parent, handing the instance to the caller's callback from ItemText's
 * completion action. TextResourceElement walks every paragraph's characters and gathers the
 * texture paths used by fill or outline textures, without duplicates. Both classes are registered
 * as singletons under the key "ItemText".
 */
using System;
using System.Collections.Generic;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;

namespace PriviZo.FlyingText3DPlugin
{
    /// <summary>
    /// Text资源工厂，负责生成3D文字元素并设置参数
    /// </summary>
    [Register( Singleton = true, As = typeof(IElementFactory), Key = "ItemText")]
    public class Text3DFactory : IElementFactory
    {
        /// <summary>
        /// An empty buildParam or a null parent throws before any parsing; a null callback is
        /// allowed.
        /// </summary>
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            if (String.IsNullOrEmpty(buildParam))
            {
                throw new ArgumentNullException("buildParam");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            var dataItem = DataConvertUtility.ConvertJsonStringToInstance<ItemDataText>(buildParam);
            var instance = new ItemText(dataItem);
            // The callback receives the instance only when ItemText invokes this action; with a
            // null callback the element is still created.
            instance.Create(parent,
                () =>
                {
                    if (callback != null)
                    {
                        callback(instance);
                    }
                });
        }
    }

    /// <summary>
    /// Text元素资源列表
    /// </summary>
    [Register(Singleton = true, As = typeof(IResourceElement), Key = "ItemText")]
    internal class TextResourceElement : IResourceElement
    {
        /// <summary>
        /// 获取元素实例需要加载的资源列表
        /// </summary>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public List<string> GetElementRes(BaseData itemData)
        {
            if (itemData == null)
            {
                throw new ArgumentNullException("itemData");
            }

            // Only ItemDataText is accepted; any other BaseData subtype throws ArgumentException.
            if (itemData is ItemDataText)
            {
                // Stays null until the first texture is found, so an item with no paragraphs,
                // characters or textures returns null, not an empty list.
                List<string> resList = null;
                var dataText = itemData as ItemDataText;
                if (dataText.ParagraphInfo != null && dataText.ParagraphInfo.Count > 0)
                {
                    for (var index = 0; index < dataText.ParagraphInfo.Count; index++)
                    {
                        var chars = dataText.ParagraphInfo[index].charInfos;
                        if (chars != null)
                        {
                            for (var i = 0; i < chars.Count; i++)
                            {
                                // Fill and outline are checked separately, so a character whose
                                // fill and outline both use texture "a" yields ["a"] just once.
                                if (chars[i].richInfo.textFilling.fillingType == FillingType.Texture)
                                {
                                    resList = AddTextureResToList(resList, chars[i].richInfo.textFilling.texture.path);
                                }

                                if (chars[i].richInfo.outlineFilling.fillingType == FillingType.Texture)
                                {
                                    resList = AddTextureResToList(resList, chars[i].richInfo.outlineFilling.texture.path);
                                }
                            }
                        }
                    }
                }

                return resList;
            }
            else
            {
                throw new ArgumentException("itemData");
            }
        }

        /// <summary>
        /// Creates the list on the first path and afterwards adds only unseen paths; the caller
        /// must keep the returned reference because a new list may be returned.
        /// </summary>
        private static List<string> AddTextureResToList(List<string> textureRes, string path)
        {
            if (textureRes == null)
            {
                textureRes = new List<string>();
                textureRes.Add(path);
            }
            else if (!textureRes.Contains(path))
            {
                textureRes.Add(path);
            }

            return textureRes;
        }
    }
}
