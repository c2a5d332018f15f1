/*
 * Tracks how far each file has got in being opened or imported, with one manager per file id that
 * GetInstance creates on first request. InitPages must run before any completion arrives: it makes
 * a progress entry for each page and subscribes to the parse and render sub-managers' completion
 * events. Each page counts as two steps, parsed and rendered. Every finished step sends a progress
 * fraction to the main thread through Loom. When all steps are done, the import or open completion
 * is raised there and the instance removes itself from the registry. The render sub-manager
 * decides that a page is done by counting down its outstanding items, and LOUnsupportedManager
 * gathers what goes into the open-completed argument.
 */
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTParse;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTParseRender;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace SylaTec.LO
{
	public class LOOpenFileProgressManager
	{
		/// <summary>
		/// Holds one entry per page id; the two flags are set independently, so parse and render
		/// may finish in either order.
		/// </summary>
		private class PageProgressData
		{
			public string pageId;
			public bool parseCompleted = false;
			public bool renderCompleted = false;
		}

		//渲染层级事件
		public static event Action<LOOpenFileCompletedArg> OnAddRenderItemCompletedEvent;

		//基础类型项渲染完成事件
		public static event Action<string, string, List<LORenderManager.RenderItemInstance>> OnPageItemAddCompleted;

		/// <summary>
		/// Instances keyed by file id; reads, creation and removals are all made under
		/// AsyncLocker.
		/// </summary>
		private static Dictionary<string, LOOpenFileProgressManager> _dic = new Dictionary<string, LOOpenFileProgressManager>();

		private static readonly object AsyncLocker = new object();

		internal LOParseProgressManager ParseMgr { get; private set; }

		internal LORenderProgressManager RenderMgr { get; private set; }
		internal LOUnsupportedManager UnsupportedMgr { get; private set; }
		internal LOImageFileCacheManager ImageFileCacheMgr { get; private set; }

		private string _fileId;
		private string _filePath;
		/// <summary>
		/// Set by InitFileInfo and chooses between the import events and the open events; if
		/// InitFileInfo is never called, the open path is taken with a null path.
		/// </summary>
		private bool _isImport;

		private List<PageProgressData> _pages;

		/// <summary>
		/// Creation runs under the lock, which stops two threads from both building an instance
		/// for the same id.
		/// </summary>
		public static LOOpenFileProgressManager GetInstance(string fileId)
		{
			lock (AsyncLocker)
			{
				if (!_dic.ContainsKey(fileId))
				{
					_dic[fileId] = new LOOpenFileProgressManager(fileId);
				}
				return _dic[fileId];
			}
		}

		public static void RemoveInstance(string fileId)
		{
			lock (AsyncLocker)
			{
				_dic.Remove(fileId);
			}
		}

		private LOOpenFileProgressManager(string fileId)
		{
			_fileId = fileId;
			UnsupportedMgr = new LOUnsupportedManager();
			ImageFileCacheMgr = new LOImageFileCacheManager();
		}

		public void InitFileInfo(string filePath, bool isImport)
		{
			_filePath = filePath;
			_isImport = isImport;
		}

		/// <summary>
		/// Replaces any earlier progress list and sub-managers. The same pageIds list object is
		/// stored by both sub-managers, so changes to it later are seen by both.
		/// </summary>
		public void InitPages(List<string> pageIds)
		{
			_pages = new List<PageProgressData>();
			for (int i = 0; i < pageIds.Count; i++)
			{
				PageProgressData data = new PageProgressData();
				data.pageId = pageIds[i];
				_pages.Add(data);
			}
			ParseMgr = new LOParseProgressManager(pageIds);
			ParseMgr.OnPageParseCompleted += ParseComplete;
			RenderMgr = new LORenderProgressManager(pageIds);
			RenderMgr.OnPageRenderCompleted += RenderComplete;
		}

		private void ParseComplete(string pageId)
		{
			// Ids that are not in the list are ignored; if ids are duplicated, Find marks only the
			// first matching entry.
			PageProgressData data =	_pages.Find(x => x.pageId == pageId);
			if (data != null)
			{
				data.parseCompleted = true;
				InvokeProgressChanged();
			}
		}

		private void RenderComplete(string pageId)
		{
			PageProgressData data =	_pages.Find(x => x.pageId == pageId);
			if (data != null)
			{
				data.renderCompleted = true;
				// The item list passed along is null when no RenderItemInstance was recorded for
				// the page, for example when the page was completed only through counts.
				OnPageItemAddCompleted?.Invoke(_fileId, pageId, RenderMgr.GetRenderItems(pageId));
				InvokeProgressChanged();
			}
		}

		/// <summary>
		/// Counts completed steps, for example 3 pages with 2 parsed and 1 rendered: finishCount 3,
		/// total 6, progress 0.5.
		/// </summary>
		private void InvokeProgressChanged()
		{
			int total = 0;
			int finishCount = 0;
			for (int i = 0; i < _pages.Count; i++)
			{
				var item = _pages[i];
				if (item.parseCompleted) finishCount++;
				if (item.renderCompleted) finishCount++;
			}
			total = _pages.Count * 2;
			if (finishCount == total)//全部加载完
			{
				// Completion runs on the main thread and removes the instance last, so a later
				// GetInstance for the same id creates a new manager.
				Loom.QueueOnMainThread(() =>
				{
					var fileInstance = FileManager.Instance.GetFileById(_fileId);
					if (_isImport)
					{
						FileManager.Instance.InvokeFileImportCompeleted(fileInstance, _filePath, true);
					}
					else
					{
						LOOpenFileCompletedArg arg = new LOOpenFileCompletedArg();
						arg.fileId = _fileId;
						arg.unsupportedData = UnsupportedMgr.GetUnsupportedData();
						OnAddRenderItemCompletedEvent?.Invoke(arg);
						FileManager.Instance.InvokeFileOpenCompeleted(fileInstance, _filePath, true);
					}
					RemoveInstance(_fileId);
				});
			}
			else
			{
				// The fraction is computed before queueing, so the lambda captures the value for
				// this step, not whatever later steps produce.
				float progress = (float)finishCount / total;
				Loom.QueueOnMainThread(() =>
				{
					if (_isImport)
					{
						var fileInstance = FileManager.Instance.GetFileById(_fileId);
						FileManager.Instance.InvokeFileImportProgressChanged(fileInstance, progress);
					}
					else
					{
						// Open progress is reported by file path, while import progress is
						// reported by file instance.
						FileManager.Instance.InvokeFileOpenProgressChanged(_filePath, progress);
					}
				});
			}
		}
	}

	/// <summary>
	/// Forwards parse completions only for page ids in the list it was constructed with.
	/// </summary>
	internal class LOParseProgressManager
	{
		private List<string> _pages;

		public event Action<string> OnPageParseCompleted;

		public LOParseProgressManager(List<string> pages)
		{
			_pages = pages;
		}

		public void ParseComplete(string pageId)
		{
			if (_pages.Contains(pageId))
			{
				OnPageParseCompleted?.Invoke(pageId);
			}
		}
	}

	/// <summary>
	/// Counts down the render items each page still needs; a page is complete only when its counter
	/// lands exactly on zero, after which the counter is removed.
	/// </summary>
	internal class LORenderProgressManager
	{
		private List<string> _pages;
		private Dictionary<string, int> _pageItemRemainAddCountDic;
		private Dictionary<string, List<LORenderManager.RenderItemInstance>> _pageItemDic;//只含上层绘制

		public event Action<string> OnPageRenderCompleted;

		public LORenderProgressManager(List<string> pages)
		{
			_pages = pages;
			_pageItemRemainAddCountDic = new Dictionary<string, int>();
			_pageItemDic = new Dictionary<string, List<LORenderManager.RenderItemInstance>>();
			if (pages != null)
			{
				for (int i = 0; i < pages.Count; i++)
				{
					// Counters start at -1, so decrements made before a real count is set go
					// further negative and can never complete the page by mistake.
					SetPageItemCount(pages[i], -1);
				}
			}
		}

		public void SetPageItemCount(string pageId, int count)
		{
			_pageItemRemainAddCountDic[pageId] = count;
		}

		public void AddPageItemCount(string pageId, int count)
		{
			// Throws if the page has no counter, whether it never had one or its counter was
			// removed on completion.
			_pageItemRemainAddCountDic[pageId] += count;
		}

		public void RenderComplete(LORenderManager.RenderItemInstance instance)
		{
			if (instance == null)
			{
				LogHelper.LogError("RenderItemInstance is null");
				return;
			}

			string pageId = instance.pageId;
			if (string.IsNullOrEmpty(pageId))
			{
				LogHelper.LogError("pageId is null");
				return;
			}

			// Groups instances per page so they can be handed to OnPageItemAddCompleted when the
			// page finishes.
			if (!_pageItemDic.TryGetValue(pageId, out var list))
			{
				list = new List<LORenderManager.RenderItemInstance>();
				_pageItemDic.Add(pageId, list);
			}
			list.Add(instance);
			RenderComplete(pageId, 1);
		}

		public void RenderComplete(string pageId, int count)
		{
			// This also catches late calls for a page that has already completed; the error
			// message takes the page index from the current file.
			if (!_pageItemRemainAddCountDic.ContainsKey(pageId))
			{
				var fileInstance = FileManager.Instance.CurrentFile;
				var pageIndex = FileManager.Instance.GetPageIndex(fileInstance, FileManager.Instance.GetPage(fileInstance, pageId));
				LogHelper.LogError($"渲染数量判断出错:PageIndex:{pageIndex}");
				return;
			}
			// Example: after SetPageItemCount(p, 3), three calls with 1 leave 2, then 1, then 0,
			// which completes p; a count that overshoots goes negative and never completes.
			int remainCount =	_pageItemRemainAddCountDic[pageId] -= count;
			if (remainCount == 0)
			{
				_pageItemRemainAddCountDic.Remove(pageId);
				RenderComplete(pageId);
			}
		}

		/// <summary>
		/// Raises completion straight away, bypassing the counter.
		/// </summary>
		public void RenderComplete(string pageId)
		{
			OnPageRenderCompleted?.Invoke(pageId);
		}

		public List<LORenderManager.RenderItemInstance> GetRenderItems(string pageId)
		{
			return _pageItemDic.ContainsKey(pageId) ? _pageItemDic[pageId] : null;
		}
	}

	/// <summary>
	/// Each add locks its own list, so adds can come from several threads. GetUnsupportedData
	/// returns the live lists, not copies.
	/// </summary>
	internal class LOUnsupportedManager
	{
		List<UnsupportedAnimation> _animList;// 非可用动画
		List<OtherUnsupportedElement> _itemList;//其他非可用元素

		public LOUnsupportedManager()
		{
			_animList = new List<UnsupportedAnimation>();
			_itemList = new List<OtherUnsupportedElement>();
		}
		
		public UnsupportedData GetUnsupportedData()
		{
			UnsupportedData data = new UnsupportedData();
			data.anims = this._animList;
			data.items = this._itemList;
			return data;
		}

		public void AddUnsupportedAnim(AnimData oriAnimData, ActionData actionData)
		{
			var unsupportedAnimation = new UnsupportedAnimation()
			{
				oriAnimData = oriAnimData,
				actionData = actionData
			};

			lock (_animList)
			{
				_animList.Add(unsupportedAnimation);
			}
		}

		public void AddOtherUnsupportedElementDic(LOSlideItemData lOSlideItemData, List<BaseInstance> instance)
		{
			var otherUnsupportedElement = new OtherUnsupportedElement()
			{
				instance = instance,
				lOSlideItemData = lOSlideItemData
			};
			
			
			lock (_itemList)
			{
				_itemList.Add(otherUnsupportedElement);
			}
		}
	}
}
