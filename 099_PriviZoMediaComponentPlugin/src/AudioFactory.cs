/*
 * Builds an audio element from a JSON build parameter. It checks its inputs, deserializes them
 * into ItemDataAudio and resolves ResFile to a file path. It then creates an ItemAudio under the
 * parent and passes it to the callback once creation finishes.
 */
using System;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.DataConvert;
using PriviZo.MediaComponent;
using UnityEngine;
using GarreLor;

namespace PriviZo.MediaComponentPlugin
{
	[Register(As = typeof(IElementFactory), Singleton = true, Key = "ItemAudio")]
	public class AudioFactory : IElementFactory
	{
		public void Create(string buildParam, GameObject parent, Action<PriviZo.DataProvider.BaseData.BaseInstance> callback)
		{
			// Empty strings are rejected too, yet still raise ArgumentNullException.
			if (string.IsNullOrEmpty(buildParam))
			{
				throw new ArgumentNullException("buildParam");
			}
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			ItemDataAudio itemDataAudio = DataConvertUtility.ConvertJsonStringToInstance<ItemDataAudio>(buildParam);
			// With no ResFile, AbsolutePath keeps whatever the JSON supplied.
			if (!string.IsNullOrEmpty(itemDataAudio.ResFile))
			{
				string filePathByResourceId = ResFactory.Instance.GetFilePathByResourceId(itemDataAudio.ResFile, string.Empty, string.Empty, string.Empty);
				itemDataAudio.AbsolutePath = filePathByResourceId;
			}
			ItemAudio itemAudio = new ItemAudio(itemDataAudio);
			// A null callback is allowed and only skips the notification.
			itemAudio.Create(parent, delegate
			{
				if (callback != null)
				{
					callback(itemAudio);
				}
			});
		}
	}
}
