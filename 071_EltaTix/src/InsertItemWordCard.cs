/*
 * Builds a word-card item sized from two settable fields, adds it at the local origin of the
 * current page of the current file, and passes it to an optional callback with the value 1. The
 * public Insert fills the data and stops with an error log when no tool path is found. The private
 * overload adds, positions and registers the item.
 */
using System;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using SylaTec;
using UnityEngine;
using Autofac;

namespace EltaTix
{
	[Register(Singleton = true)]
	internal sealed class InsertItemWordCard : IInsertItem
	{
		private int _cefWidth = 887;
		private int _cefHeight = 468;

		public void SetCefWidth(int width)
		{
			_cefWidth = width;
		}

		public void SetCefHeight(int height)
		{
			_cefHeight = height;
		}

		public bool IsValid(string resPath) { return true; }

		public void Insert(string url, Action<int, BaseInstance> callback = null)
		{
			EvvoTix.ItemDataWordCard data = new EvvoTix.ItemDataWordCard();
			data.Width = _cefWidth;
			data.Height = _cefHeight;
			data.urlPath = url;

			data.toolPath = NdrUtil.Url("", 73);
			// With an empty tool path nothing is added and the callback is never invoked.
			if(string.IsNullOrEmpty(data.toolPath))
			{
				Debug.LogError("请设置ToolPath");
				return;
			}

			Insert(data, callback);
		}
        
		private void Insert(EvvoTix.ItemDataWordCard data, Action<int, BaseInstance> callback = null)
		{
			var itemWordCard = new EvvoTix.ItemCefWordCard(data);
			FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemWordCard);
			itemWordCard.Root.transform.localPosition = Vector3.zero;
			Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem> ().OnAddItem (FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemWordCard);
			callback?.Invoke(1, itemWordCard);
        }
	}
}
