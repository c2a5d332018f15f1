/*
 * Builds a video element from a JSON build parameter. It checks its inputs, deserializes them into
 * ItemDataVideo and resolves ResFile to a file path. It then creates an ItemVideo under the parent
 * and passes it to the callback after creation completes.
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
	[Register(As = typeof(IElementFactory), Singleton = true, Key = "ItemVideo")]
	public class VideoFactory : IElementFactory
	{
		public void Create(string buildParam, GameObject parent, Action<PriviZo.DataProvider.BaseData.BaseInstance> callback)
		{
			if (string.IsNullOrEmpty(buildParam))
			{
				throw new ArgumentNullException("buildParam");
			}
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			ItemDataVideo itemDataVideo = DataConvertUtility.ConvertJsonStringToInstance<ItemDataVideo>(buildParam);
			// With no ResFile, both path fields keep their deserialized values.
			if (!string.IsNullOrEmpty(itemDataVideo.ResFile))
			{
				string filePathByResourceId = ResFactory.Instance.GetFilePathByResourceId(itemDataVideo.ResFile, string.Empty, string.Empty, string.Empty);
				itemDataVideo.AbsolutePath = filePathByResourceId;
				// The same resolved path fills VideoPath as well as AbsolutePath.
				itemDataVideo.VideoPath = filePathByResourceId;
			}
			ItemVideo itemVideo = new ItemVideo(itemDataVideo);
			// The callback receives the video only once Create reports completion, and only if a
			// callback was given.
			itemVideo.Create(parent, delegate
			{
				if (callback != null)
				{
					callback(itemVideo);
				}
			});
		}
	}
}
