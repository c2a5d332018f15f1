/*
 * Base menu item that reacts to the global MouseManager rather than per-object UI events. Create
 * registers down, click, enter and exit handlers and loads the click and hover background sprites;
 * each handler acts only when the event's target lies under this item's obj. Hovering sets aix and
 * swaps in the hover sprite, and leaving for a sibling item collapses the item by clearing its
 * child list and destroying its submenu container. Items with children ignore press and click.
 * DestoryMouseListener must be called to unregister the four handlers.
 */
using PriviZo.InputEvent;
using ND3DPPTCommon;
using SylaTec;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{	
	class MenuItem : MenuElement
	{
		private bool isActive = true;
		/// <summary>
		/// When this is false, all four mouse handlers ignore their events.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}

		public bool isAutoCloseSelf = true;//是否默认interepter关闭时menu自动关闭，false表示需要自行关闭

		/// <summary>
		/// In this code, only LoadABResource assigns this. The handlers call IsChildOf on its
		/// transform, and CheckContains and CheckParentContains test against it.
		/// </summary>
		protected GameObject obj = null;

		//左侧显示名字
		protected Text Name = null;

		//左侧显示快捷键
		protected Text ShortCutKey = null;

		// 背景图
		protected Image BG = null;

		//显示的图标
		protected Image Icon = null;
		// 标识该菜单项是否进入了
		protected bool aix = false;

		// 0是点击的图片，1是hover的图片
		protected System.Collections.Generic.List<Sprite> spList = null;

		//子菜单列表
		protected System.Collections.Generic.List<MenuItem> listChildMenuItems = null;
		//子菜单
		protected MenuContainer menuContainer = null;

		/// <summary>
		/// Registers four listeners on the shared MouseManager and returns null without building an
		/// object; DestoryMouseListener removes the same four.
		/// </summary>
		public override GameObject Create()
		{
			MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnDown);
			MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnClick);
			MouseManager.Instance.AddMouseEventListener(EMouseEvent.Enter, EMouseKey.None, OnEnter);
			MouseManager.Instance.AddMouseEventListener(EMouseEvent.Exit, EMouseKey.None, OnExit);

			// When both sprites load, index 0 is the click sprite and index 1 is the hover sprite.
			spList = LoadABResourceForPrefabsBGSprite();
			return null;
		}

		/// <summary>
		/// 鼠标按下
		/// </summary>
		/// <param name="eventInfo"></param>
		private void OnDown(MouseManager.ResonseInfo eventInfo)
		{
			if (IsActive)
			{
				// Every item hears every left press, so the target check keeps only presses on
				// this item or its descendants. An item that has children does nothing, leaving
				// the press to its sub items.
				if (eventInfo.objTarget != null && eventInfo.objTarget.transform.IsChildOf(this.obj.transform))
				{
					if (listChildMenuItems == null || listChildMenuItems.Count == 0)//有子菜单就点击子菜单
					{
						DoDown();
					}
				}
			}
		}

		/// <summary>
		/// 有背景的话就换成点击显示的图片
		/// </summary>
		protected virtual void DoDown()
		{
			if (BG != null && spList != null && spList.Count > 0)
			{
				BG.sprite = spList[0];
			}
		}

		/// <summary>
		/// 模拟菜单点击事件
		/// </summary>
		/// <param name="eventInfo"></param>
		private void OnClick(MouseManager.ResonseInfo eventInfo)
		{
			if (IsActive)
			{
				if (eventInfo.objTarget != null && eventInfo.objTarget.transform.IsChildOf(this.obj.transform))
				{
					if (listChildMenuItems == null || listChildMenuItems.Count == 0)//有子菜单就点击子菜单
					{
						DoClick();
						// After the click, this closes DlgContextMenu through UIManager; when
						// isAutoCloseSelf is false, closing is left to the caller.
						if (isAutoCloseSelf)
						{
							UIManager.Instance.Close<DlgContextMenu>();
						}
					}
				}
			}
		}

		/// <summary>
		/// 有背景的话就换成点击显示的图片
		/// </summary>
		protected virtual void DoClick()
		{
			if (BG != null && spList != null && spList.Count > 0)
			{
				BG.sprite = spList[0];
			}
		}

		/// <summary>
		/// 鼠标进入
		/// </summary>
		/// <param name="eventInfo"></param>
		private void OnEnter(MouseManager.ResonseInfo eventInfo)
		{
			if (IsActive)
			{
				//如果鼠标在进入的时候已经存在了菜单，那么就先销毁菜单
				if (aix)
				{
					// If aix is still set when a new enter arrives, DoExit runs first with the new
					// target as the entered object. It collapses the item only if that target is
					// outside this item and its sub items but inside the parent.
					DoExit(null, eventInfo.objTarget);
				}

				if (eventInfo.objTarget != null && eventInfo.objTarget.transform.IsChildOf(this.obj.transform))
				{
					DoEnter(null, eventInfo.objTarget);
				}
			}

		}		

		/// <summary>
		/// 有背景的话就换成hover显示的图片
		/// </summary>
		/// <param name="objLeave"></param>
		/// <param name="objEnter"></param>
		protected virtual void DoEnter(GameObject objLeave, GameObject objEnter)
		{
			aix = true;
			// This needs two sprites. If the click sprite failed to load, the hover sprite sits at
			// index 0, Count is 1, and hovering leaves the background unchanged.
			if (BG != null && spList != null && spList.Count > 1)
			{
				BG.sprite = spList[1];
			}
		}

		/// <summary>
		/// 鼠标离开
		/// </summary>
		/// <param name="eventInfo"></param>
		private void OnExit(MouseManager.ResonseInfo eventInfo)
		{
			if (IsActive)
			{
				if (eventInfo.objTarget != null && eventInfo.objTarget.transform.IsChildOf(this.obj.transform))
				{
					// enterObj is the object the pointer moved onto; DoExit uses it to decide
					// whether to collapse.
					DoExit(eventInfo.objTarget, eventInfo.enterObj);
				}
			}

		}

		/// <summary>
		/// 有背景的话就换成原始图片（还原不hover和点击的状态图片）
		/// </summary>
		/// <param name="objLeave"></param>
		/// <param name="objEnter"></param>
		protected virtual void DoExit(GameObject objLeave, GameObject objEnter)
		{
			if (aix)
			{
				// Collapse happens only when the pointer moves to something outside this item and
				// its sub items yet under this item's parent, such as a sibling item. Moving into
				// a submenu, or leaving the parent entirely, keeps the item expanded and aix set.
				bool enterInMenuItem = CheckContains(objEnter);
				bool enterInParentMenuItem = CheckParentContains(objEnter);

				if (!enterInMenuItem && enterInParentMenuItem)
				{
					//移除子菜单项
					RemoveChildMenuItems();
					if (menuContainer != null)
					{
						menuContainer.Destory();
						menuContainer = null;
					}
					if (BG != null)
					{
						// The background sprite is set to null, not to a stored default.
						BG.sprite = null;
					}
					aix = false;
				}
			}
		}

		/// <summary>
		/// 销毁鼠标事件监听
		/// </summary>
		public override void DestoryMouseListener()
		{
			// Uses the same event, key and handler triples as Create, then also clears the child
			// list.
			MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnClick);
			MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Enter, EMouseKey.None, OnEnter);
			MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Exit, EMouseKey.None, OnExit);
			MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnDown);
			RemoveChildMenuItems();

		}

		/// <summary>
		/// 加载ab包资源
		/// </summary>
		/// <param name="objPath"></param>
		/// <param name="objName"></param>
		/// <returns></returns>
		protected GameObject LoadABResource(string objPath, string objName)
		{
			string strAddDirExtension = ScreenResolutionHelper.AddDirExtension;
			string strManifestPath = ScreenResolutionHelper.ManifestPath;

			if (!string.IsNullOrEmpty(strAddDirExtension))
			{
				objPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(objPath) + strAddDirExtension, System.IO.Path.GetFileName(objPath));
			}
			// Same path and manifest rule as in the container classes. The instantiated copy
			// becomes this item's obj, which the mouse handlers test against.
			obj = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(objPath, objName, false, string.IsNullOrEmpty(strManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, strManifestPath));
			if (obj != null)
			{
				obj = GameObject.Instantiate(obj);
			}
			return obj;
		}

		/// <summary>
		/// 加载ab资源中的图片
		/// </summary>
		/// <param name="objPath"></param>
		/// <param name="spriteName">“ContextMenu_BG_Click”或“ContextMenu_BG_Hov”</param>
		/// <returns></returns>
		protected Sprite LoadAbresourceForSprite(string objPath, string spriteName)
		{
			Sprite sp = null;

			string strAddDirExtension = ScreenResolutionHelper.AddDirExtension;
			string strManifestPath = ScreenResolutionHelper.ManifestPath;

			if (!string.IsNullOrEmpty(strAddDirExtension))
			{
				objPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(objPath) + strAddDirExtension, System.IO.Path.GetFileName(objPath));
				// The sprite name gets the same suffix as the directory, so the bundle folder and
				// the asset name change together.
				spriteName += strAddDirExtension;
			}
			sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(objPath, spriteName, false, string.IsNullOrEmpty(strManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, strManifestPath));
			if (sp == null)
			{
				LogHelper.Log("##  MenuItem 中的_abCache 加载名为" + spriteName + "的预制体失败,sp为null  ##", LogHelper.LogType.Error);
			}
			return sp;
		}

		/// <summary>
		/// 从指定的ab包中加载名为"ContextMenu_BG_Click"和"ContextMenu_BG_Hov"的图片，返回list
		/// </summary>
		/// <returns></returns>
		private System.Collections.Generic.List<Sprite> LoadABResourceForPrefabsBGSprite()
		{
			// Each sprite is added only if it loads, so the list can hold 0, 1 or 2 entries, and
			// the hover sprite shifts to index 0 when the click sprite fails.
			System.Collections.Generic.List<Sprite> list = new System.Collections.Generic.List<UnityEngine.Sprite>();

			string objPath = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab");
			string strAddDirExtension = ScreenResolutionHelper.AddDirExtension;
			string strManifestPath = ScreenResolutionHelper.ManifestPath;
			string objName1 = "ContextMenu_BG_Click";
			string objName2 = "ContextMenu_BG_Hov";

			if (!string.IsNullOrEmpty(strAddDirExtension))
			{
				objPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(objPath) + strAddDirExtension, System.IO.Path.GetFileName(objPath));
				objName1 += strAddDirExtension;
				objName2 += strAddDirExtension;
			}

			Sprite sp = null;

			sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(objPath, objName1, false, string.IsNullOrEmpty(strManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, strManifestPath));
			if (sp == null)
			{
				LogHelper.Log("##  MenuItem 中的_abCache 加载名为ContextMenu_BG_Click的预制体失败,sp为null  ##", LogHelper.LogType.Info);
			}
			else if (sp != null)
			{
				list.Add(sp);
			}

			sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(objPath, objName2, false, string.IsNullOrEmpty(strManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, strManifestPath));
			if (sp == null)
			{
				LogHelper.Log("##  MenuItem 中的_abCache 加载名为ContextMenu_BG_Hov的预制体失败,sp为null  ##", LogHelper.LogType.Info);
			}
			else if (sp != null)
			{
				list.Add(sp);
			}

			return list;
		}

		/// <summary>
		/// 检查objCheck是否属于子菜单项
		/// </summary>
		/// <param name="objCheck"></param>
		/// <returns></returns>
		public bool CheckContains(GameObject objCheck)
		{
			bool theResult = false;
			if (objCheck != null)
			{
				// IsChildOf also returns true for obj itself. Otherwise each child item is checked
				// recursively, so the search covers the whole submenu tree and stops at the first
				// match.
				if(obj != null && objCheck.transform.IsChildOf(obj.transform))
				{
					theResult = true;
				}
				//如果物体不是目标本身的物体则递归检查子菜单中是否有此物体（遍历子菜单列表）
				else if (listChildMenuItems != null && listChildMenuItems.Count > 0)
				{
					for (int i = 0; i < listChildMenuItems.Count; i++)
					{
						if (listChildMenuItems[i] != null)
						{
							theResult = listChildMenuItems[i].CheckContains(objCheck);
							if (theResult)
							{
								break;
							}
						}
					}
				}
			}
			return theResult;
		}

		/// <summary>
		/// 检查objCheck是否是父类菜单项
		/// </summary>
		/// <param name="objCheck"></param>
		/// <returns></returns>
		public bool CheckParentContains(GameObject objCheck)
		{
			bool theResult = false;
			if (objCheck != null)
			{
				// Tests against obj's parent, so any object under that parent, including sibling
				// items and this item, returns true. An item with no parent always returns false.
				if (obj != null && obj.transform.parent != null)
				{
					if (objCheck.transform.IsChildOf(obj.transform.parent))
					{
						theResult = true;
					}
				}
			}

			return theResult;
		}

		/// <summary>
		/// 添加单个子菜单项"
		/// </summary>
		/// <param name="item"></param>
		public void AddChildMenuItem(MenuItem item)
		{
			if (item != null)
			{
				// The list is created on first use; null items and duplicates are ignored.
				if (listChildMenuItems == null)
				{
					listChildMenuItems = new System.Collections.Generic.List<MenuItem>();
				}
				if (!listChildMenuItems.Contains(item))
				{
					listChildMenuItems.Add(item);
				}
			}
		}

		/// <summary>
		/// 移除单个子菜单项
		/// </summary>
		/// <param name="item"></param>
		public void RemoveChildMenuItem(MenuItem item)
		{
			if (item != null)
			{
				if (listChildMenuItems != null && listChildMenuItems.Contains(item))
				{
					listChildMenuItems.Remove(item);
				}
			}
		}

		/// <summary>
		/// 移除全部子菜单项
		/// </summary>
		public void RemoveChildMenuItems()
		{
			if (listChildMenuItems != null)
			{
				// Only empties the list; the submenu objects are destroyed separately in DoExit
				// through menuContainer.
				listChildMenuItems.Clear();
			}
		}
	}
}
