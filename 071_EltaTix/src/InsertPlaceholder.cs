/*
 * Defers inserting a resource-center item into the current page until its download finishes.
 * FakeInsert stores the subcategory, entity and sub-index, adds a blank page when the file has
 * none, registers a spot under a fresh GUID with the current file and page, and starts the
 * download. The constructor subscribes to the big-file download manager's events. When a status
 * change for the same identifier reports Complete, the handler unsubscribes, takes and clears the
 * spot, resolves the local path and calls _Insert, which dispatches on the subcategory.
 * onInsertComplete reports true after dispatch, false on a download error or exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EltaTix.ImportItem;
using PriviZo.Network.ContentManager;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using GalroRo;
using EltaTix.ResourcesCenterData.DataModel;

using ICSharpCode.SharpZipLib.Zip;
using EltaTix.ResourcesCenterData;
using SylaTec;
using SylaTec.LO;
using LitJson;
using UnityEngine;

using Autofac;
using PriviZo.DataProvider.BaseData;



namespace EltaTix
{
	//资源占位符
	public class InsertPlaceholder : IInsertItem 
	{
	
		/// <summary>
		/// Every download's events reach this instance, not just its own; the handlers filter by
		/// identifier, so FakeInsert must set the entity before any event arrives.
		/// </summary>
		public InsertPlaceholder()
        {
			HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
			HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);
		}
		~InsertPlaceholder()
		{
			Debug.Log("###~InsertPlaceholder");
			HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
			HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
		}

		private void OnItemProgressChanged(string identifier,DownloadObjectItem item)
		{
			if (identifier == _itemResourceEntity.Identifier)
			{

            }
		}
		public Action<bool> onInsertComplete;
		string _itemSubCategory;
		ResourceEntity _itemResourceEntity;
		string _resSpotGuid;
		int _subIndex = -1;

		/// <summary>
		/// Statuses other than Complete and Error are ignored, and events for other identifiers
		/// fall through untouched.
		/// </summary>
		private void OnItemStatusChanged(DownloadObjectItem newItem)
		{
			if (newItem.identifier == _itemResourceEntity.Identifier)
			{
				if (newItem.downloadStatus == DownloadStatus.Complete)
				{
					// Its download is done: the placeholder stops listening, so later downloads of the
					// resource no longer reach it.
					HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
					HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
					// The spot is read before ClearResSpot removes it; if no spot exists for the
					// GUID, nothing is inserted and onInsertComplete is not raised.
					ResSpot resSpot = ResFactorySync.Instance.GetResSpot(_resSpotGuid);
					ResFactorySync.Instance.ClearResSpot(_resSpotGuid);
				
					if (null != resSpot)
					{
						string toPath = ResourcesCenterDataMgr.Instance.LoadFile(_itemSubCategory, _itemResourceEntity.Identifier);
						_Insert(toPath, resSpot.File, resSpot.Page);
					}
				}
				else if (newItem.downloadStatus == DownloadStatus.Error)
				{
					onInsertComplete?.Invoke(false);
				}
			}
		}

		public bool IsValid(string resPath)
		{
			return true;
		}

		/// <summary>
		/// 不支持直接插入，请调用FakeInsert
		/// </summary>
		/// <param name="resPath"></param>
		/// <param name="callback"></param>
		public void Insert(string resPath, System.Action<int, BaseInstance> callback = null)
		{
			Debug.LogErrorFormat( "请调用FakeInsert");
		}
		/// <summary>
		/// 假插入，如果资源未下载，先下载，待完成以后自动插入
		/// </summary>
		/// <param name="subCategory"></param>
		/// <param name="entity"></param>
		/// <param name="subIndex"></param>
		public void FakeInsert(string subCategory, ResourceEntity entity, int subIndex = -1)
		{
			_itemSubCategory = subCategory;
			_itemResourceEntity = entity;
			_subIndex = subIndex;

			if (FileManager.Instance.CurrentFile.PageCount == 0)
			{
				// 无页码时，给一个空白页面，以便资源插入
				RCUtil.AddPage();
			}

			// 插入到指定页面
			{
				// The GUID is the only key the completion handler uses to find this spot again.
				_resSpotGuid = System.Guid.NewGuid().ToString();
				ResFactorySync.Instance.AddResSpot(_resSpotGuid, new List<string>() { "" }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
			}

			// 下载并自动插入
			ResourcesCenterDataMgr.Instance.DownloadFile(subCategory, entity);
		}		
		/// <summary>
		/// Any exception from a helper is caught, logged by its message and reported as false; a
		/// subcategory matching no case still reports true.
		/// </summary>
		private void _Insert(string resPath, FileInstance file, PageInstance page)
		{
			try
			{
				switch (_itemSubCategory)
				{
					case "Course":
						LOParseManager.Instance.StartParse(resPath,true,_subIndex);
						break;
					case "EBook":
						{
							FileInfo f =new FileInfo(resPath);
							// -1 inserts every preview: with three previews, three pages are added
							// and each gets the image named by Source[previewUrl].FileName in the
							// downloaded file's directory. Any other value picks one preview and
							// inserts it without adding a page.
							if (_subIndex == -1)
							{
								// 选择全部插入
								// 添加页面单独插入
								foreach (string previewUrl in _itemResourceEntity.Previews)
								{
									RCUtil.AddPage();
									string filePath = string.Format( "{0}/{1}", f.Directory.FullName, _itemResourceEntity.Source[previewUrl].FileName);
									new InsertItemImage().Insert(filePath, null);
								}
							}
							else
							{
								// 插入第几页
								string previewUrl = _itemResourceEntity.Previews[_subIndex];
								string filePath = string.Format("{0}/{1}", f.Directory.FullName, _itemResourceEntity.Source[previewUrl].FileName);
								new InsertItemImage().Insert(filePath, null);
							}
						}
						break;
					case "Image":
						new InsertItemImage().Insert(resPath, null);
						break;
					case "Video":
						new InsertItemVideo().Insert(resPath, null);
						break;
					case "Audio":
						new InsertItemAudio().Insert(resPath, null);
						break;
					case "ThreeModel":
						// The model is made invisible through the container-resolved importer
						// before the new model is inserted.
						DependencyInjection.Container.Resolve<ImportItemModel>().SetModelVisable(false);
						new InsertItemModel().Insert(resPath, null);
						break;
					case "Animation":
						{
							InsertItemCef insert = new InsertItemCef();
							// Animations use a fixed 560 by 400 embedded view.
							insert.SetCefWidth(560);
							insert.SetCefHeight(400);
							insert.Insert(resPath, null);
						}
						break;
					case "BaseExercises":
						{
							// The archive is unpacked into its own directory with an empty filter;
							// the view then loads the entity's SubjectToolLocalPath, read after
							// RefreshExerisesPath runs, rather than the archive path.
							string _basePath = Path.GetDirectoryName(resPath);
							FastZip nZip = new FastZip();
							nZip.ExtractZip(resPath, _basePath, "");
							ResourcesCenterDataMgr.Instance.RefreshExerisesPath("BaseExercises", _itemResourceEntity);
							{
								InsertItemCef insert = new InsertItemCef();
								insert.SetCefWidth(560);
								insert.SetCefHeight(400);
								insert.Insert(_itemResourceEntity.SubjectToolLocalPath, null);
							}
						}
						break;
					case "ColorfulExercises":
						{
							// Same steps as BaseExercises, differing only in the category name
							// passed to RefreshExerisesPath.
							string _colorfulPath = Path.GetDirectoryName(resPath);
							FastZip nZip = new FastZip();
							nZip.ExtractZip(resPath, _colorfulPath, "");
							ResourcesCenterDataMgr.Instance.RefreshExerisesPath("ColorfulExercises", _itemResourceEntity);
							{
								InsertItemCef insert = new InsertItemCef();
								insert.SetCefWidth(560);
								insert.SetCefHeight(400);
								insert.Insert(_itemResourceEntity.SubjectToolLocalPath, null);
							}
						}
						break;
					case "SubjectTool":
						{
							InsertItemCef insert = new InsertItemCef();
							// Subject tools get a larger 700 by 500 view than the other embedded
							// types.
							insert.SetCefWidth(700);
							insert.SetCefHeight(500);
							insert.Insert(resPath, null);
						}
						break;
				}
				onInsertComplete?.Invoke(true);
			}
			catch (Exception e)
			{
				onInsertComplete?.Invoke(false);
				Debug.LogError(e.Message);
			}
		}
	}
}
