/*
 * Turns a JSON build string into item data, wraps it in an ItemWordCloud and creates that element
 * under the given parent. The caller's callback gets the element when the element's Create calls
 * back. Empty strings and null parents are rejected before any parsing.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.WordCloud;
using System;
using UnityEngine;
using CalsaVoCommon;

namespace PriviZo.WordCloudPlugin
{
    [RegisterAttribute(Singleton = true, As = typeof(IElementFactory), Key = "ItemWordCloud")]
    public class WordCloudFactory : IElementFactory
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
			ItemDataWordCloud itemDataWordCloud = DataConvertUtility.ConvertJsonStringToInstance<ItemDataWordCloud>(buildParam);
			ItemWordCloud contentElement = new ItemWordCloud(itemDataWordCloud);
			// The callback is optional. When it is null, creation still runs but nothing is handed
			// back.
			contentElement.Create(parent, delegate
			{
				if (callback != null)
				{
					callback(contentElement);
				}
			});
        }
    }
}
