/*
 * Builds the containers that hold right-click menu items. Each container's Create makes or loads a
 * root GameObject into obj. CreateMenu then calls Create on every MenuItem and parents the results
 * under that root, and SetPosition places the root relative to a transform or the cursor. Vertical
 * containers load their root prefab from an asset bundle, with the path and manifest adjusted by
 * ScreenResolutionHelper; the grid container builds its root in code. The replacer container adds
 * an Image, sizes itself to its children and, after filling, shifts itself to stay on screen.
 * Create must run before CreateMenu or SetPosition, since both act on the root it stores.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
	/// <summary>
	/// 界面元素类
	/// </summary>
	class MenuElement
	{
		public float PreferredWidht = 0f;
		public float PreferredHeight = 0f;
		/// <summary>
		/// The base Create only logs and returns null; MenuContainer.CreateMenu treats a null
		/// result as nothing to parent and skips that item.
		/// </summary>
		public virtual GameObject Create()
		{
			LogHelper.Log("Create调用错误", LogHelper.LogType.Info);
			return null;
		}

		/// <summary>
		/// The base version only logs. MenuItem overrides it to unregister its mouse listeners, and
		/// the dialog's OnExit calls it on every element.
		/// </summary>
		public virtual void DestoryMouseListener()
		{
			LogHelper.Log("DestoryMouseListener调用错误", LogHelper.LogType.Info);
		}
	}


	/// <summary>
	/// 右键菜单项的容器类
	/// </summary>
	class MenuContainer : MenuElement
	{
		/// <summary>
		/// Root GameObject of the container, set by Create or LoadABResource; CreateMenu parents
		/// items under it and Destory removes it.
		/// </summary>
		protected GameObject obj = null;

		public override GameObject Create()
		{
			return base.Create();
		}

		/// <summary>
		/// 根绝传入的菜单项数据列表创建列表
		/// </summary>
		/// <param name="listMenuItems"></param>
		public virtual void CreateMenu(System.Collections.Generic.List<MenuItem> listMenuItems)
		{
			// A null or empty list adds nothing, and items whose Create returns null are skipped
			// without a log.
			if (listMenuItems != null && listMenuItems.Count > 0)
			{
				for (int i = 0; i < listMenuItems.Count; i++)
				{
					GameObject obj = listMenuItems[i].Create();
					// worldPositionStays is false, so each item keeps its local layout values
					// under the root rather than its world position.
					if (obj != null)
					{
						(obj.transform as RectTransform).SetParent(this.obj.transform, false);
					}
				}
			}
		}

		/// <summary>
		/// 销毁菜单
		/// </summary>
		public void Destory()
		{
			if (obj != null)
			{
				GameObject.Destroy(obj);
			}
		}

		/// <summary>
		/// Does nothing here; the subclasses override it to attach the root under the given
		/// transform.
		/// </summary>
		public virtual void SetPosition(Transform trans)
		{
		}


		/// <summary>
		/// 加载ab包资源
		/// </summary>
		/// <param name="objPath"></param>
		/// <param name="objName"></param>
		/// <returns></returns>
		protected GameObject LoadABResource(string objPath, string objName)
		{
			// The suffix from ScreenResolutionHelper is appended to the bundle's directory name,
			// not the file name: with a suffix S, a path ending in 3DPPTEditor/contextmenuitem.ab
			// becomes 3DPPTEditorS/contextmenuitem.ab.
			string strAddDirExtension = ScreenResolutionHelper.AddDirExtension;
			string strManifestPath = ScreenResolutionHelper.ManifestPath;

			if (!string.IsNullOrEmpty(strAddDirExtension))
			{
				objPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(objPath) + strAddDirExtension, System.IO.Path.GetFileName(objPath));
			}
			// An empty manifest setting passes string.Empty; otherwise the manifest is resolved
			// under streamingAssetsPath. The loaded asset is the prefab, so it is instantiated and
			// obj then holds the scene copy; on a failed load both obj and the return value are
			// null.
			obj = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(objPath, objName, false, string.IsNullOrEmpty(strManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, strManifestPath));
			if (obj != null)
			{
				obj = GameObject.Instantiate(obj);
			}
			return obj;
		}

		/// <summary>
		/// 根据语言设置menu的宽度
		/// </summary>
		/// <returns></returns>
		private float GetCurContainerWidthByLanguage()
		{
			// Any language not listed keeps the default of 120; only en-US widens the menu to 160.
			float w = 120f;
			switch (SylaTec.MultiLanguageDef.CurrentLanguage)
			{
				case "zh-CN":
					w = 120f;
					break;
				case "zh-HK":
					w = 120f;
					break;
				case "en-US":
					w = 160f;
					break;
			}

			return w;
		}

		/// <summary>
		/// 设置显示菜单
		/// </summary>
		private void SetPosition()
		{
			// The layout is rebuilt first so rect reports the real size of the newly added items;
			// without it, width and height could still be the values from before the items were
			// added.
			if (obj != null)
			{
				RectTransform rect = obj.transform as RectTransform;

				//计算菜单的大小
				LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
				float w = rect.rect.width;
				float h = rect.rect.height;

				// 设置菜单位置根据鼠标的位置显示菜单
				Vector3 tempPos = Input.mousePosition;
				// Horizontal flip: with Screen.width 1920, w 160 and the cursor at x 1850,
				// 1850+160 exceeds 1920, so x becomes 1690 and the menu opens to the left of the
				// cursor. A cursor at or past the edge pins x to 1920-160.
				if (tempPos.x + w > Screen.width)
				{
					if (tempPos.x < Screen.width)
					{
						tempPos.x = tempPos.x - w;
					}
					else
					{
						tempPos.x = Screen.width - w;
					}
				}
				// Vertical flip: with h 200 and the cursor at y 50, the menu is moved to y 250, so
				// with a top pivot its whole height stays above the screen bottom. A cursor at or
				// below 0 gives y = h.
				if (tempPos.y < h)
				{
					if (tempPos.y > 0)
					{
						tempPos.y = tempPos.y + h;
					}
					else
					{
						tempPos.y = h;
					}
				}
				// The final clamps keep the point inside the screen after the flips, for example
				// when the menu is wider than the cursor's distance from the left edge.
				if (tempPos.x < 0)
				{
					tempPos.x = 0;
				}
				if (tempPos.y > Screen.height)
				{
					tempPos.y = Screen.height;
				}
				//设置为整数，显示不然会模糊
				tempPos.x = Mathf.RoundToInt(tempPos.x);
				tempPos.y = Mathf.RoundToInt(tempPos.y);
				rect.anchoredPosition3D = tempPos;
			}
		}
	}


	/// <summary>
	/// 替换物料的容器
	/// </summary>
	class MenuContainerResReplacer : MenuVerticalContainer
	{
		/// <summary>
		/// After Create this is the same object as the inherited obj. It is kept as a separate
		/// reference that this class's methods use.
		/// </summary>
		GameObject Obj;

		/// <summary>
		/// After CreateMenu this holds the caller's list itself, not a copy.
		/// </summary>
		private System.Collections.Generic.List<MenuItem> elementList = new System.Collections.Generic.List<MenuItem>();

		/// <summary>
		/// 记录menu位置的区域
		/// </summary>
		private RectTransform DlgContextMenuTran = null;
		public override GameObject Create()
		{
			// base.Create fills both obj and Obj with the loaded instance. SetParameter then
			// renames it to ResReplacer2 and gives it a top-left pivot and a vertical layout.
			Obj = base.Create();
			SetParameter(Obj, "ResReplacer2");

			Obj.AddComponent<Image>();

			//适应子节点大小
			ContentSizeFitter csf = Obj.GetComponent<ContentSizeFitter>();
			// SetParameter sets both fitter axes to Unconstrained, so PreferredSize has to be
			// assigned after it. In the other order the container would not shrink to fit its
			// children.
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

			return Obj;
		}

		/// <summary>
		/// 根据传入的list创建替换物料菜单的子菜单
		/// </summary>
		/// <param name="list"></param>
		public override void CreateMenu(System.Collections.Generic.List<MenuItem> list)
		{
			// Unlike the base version, items are parented with world position kept, so their local
			// position and scale are reset to zero and one afterwards. AutoSetPosition runs even
			// when the list is empty.
			if (list != null && list.Count > 0)
			{
				this.elementList = list;
				for (int i = 0; i < list.Count; i++)
				{
					GameObject go = list[i].Create();
					if (go != null)
					{
						go.transform.SetParent(Obj.transform);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
					}
					else
					{
						Debug.LogError("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: gameobject is null  ##");
					}
				}
			}
			else
			{
				Debug.LogError("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: list is null  ##");
			}

			// SetPosition(Transform) must have run first, because AutoSetPosition reads
			// DlgContextMenuTran when the menu overflows the right edge.
			AutoSetPosition();
		}

		/// <summary>
		/// 设置菜单的位置根据鼠标位置
		/// </summary>
		public void SetPosition(Vector3 position)
		{
			(Obj.transform as RectTransform).anchoredPosition3D = position;
		}

		/// <summary>
		/// 设置菜单的位置根据传入的transform，根据传入的节点位置来确认谱单位置
		/// </summary>
		public override void SetPosition(Transform trans)
		{
			// Attaches the root under trans, resets it to trans's origin, then offsets it by half
			// of trans's width and height: for a 200 by 40 item the root moves to (100, 20). trans
			// is stored for later use by AutoSetPosition.
			if (Obj != null)
			{
				DlgContextMenuTran = trans as RectTransform;

				//将Obj放置于传入的node节点，即menu的父节点
				RectTransform rect = Obj.transform as RectTransform;
				Obj.transform.SetParent(trans);
				rect.localScale = Vector3.one;
				rect.localPosition = Vector3.zero;

				//将实际的menu节点移动到父节点的右下角
				Vector2 newPos = rect.localPosition;
				newPos.x += (trans as RectTransform).rect.width / 2;
				newPos.y += (trans as RectTransform).rect.height / 2;
				SetPosition(newPos);
			}
		}

		/// <summary>
		/// 根具menu的大小和子menu的位置调整大小和间距（解决子menu越界出现滚动条的问题）
		/// </summary>
		private void AutoSetPosition()
		{
			// Works in screen space: the root's world position is projected through the UI camera,
			// clamped to the screen, then converted back into a local offset.
			RectTransform rect = Obj.transform as RectTransform;

			//计算菜单的大小
			LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
			float w = rect.rect.width;
			float h = rect.rect.height;

			//将世界坐标转换为屏幕坐标
			Vector3 tempPos = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, Obj.transform.position);
			Vector2 localPoint;

			// On a right overflow the menu moves left by its own width plus the parent item's
			// width, so it opens on the other side of that item: screen 1920, x 1800, w 200 and
			// item width 200 give x 1400.
			if (tempPos.x + w > Screen.width)
			{
				if (tempPos.x < Screen.width)
				{
					tempPos.x = tempPos.x - w - DlgContextMenuTran.rect.width;
				}
				else
				{
					tempPos.x = Screen.width - w - DlgContextMenuTran.rect.width;
				}
			}

			// Unlike the cursor-based version, a menu that is too low is only lifted to y = h.
			if (tempPos.y < h)
			{
				tempPos.y = h;
			}

			if (tempPos.x < 0)
			{
				tempPos.x = 0;
			}
			if (tempPos.y > Screen.height)
			{
				tempPos.y = Screen.height;
			}

			//将屏幕坐标转换为相对坐标(菜单的父节点的相对坐标即localPoint)
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, tempPos, SylaTec.CameraManager.UICamera, out localPoint))
			{
				rect.anchoredPosition += localPoint;
			}
		}

		/// <summary>
		/// 销毁菜单
		/// </summary>
		public void Destory()
		{
			if (Obj != null)
			{
				GameObject.Destroy(Obj);
			}
		}
	}

	/// <summary>
	/// 网格类型的右键菜单类
	/// </summary>
	class MenuGridContainer : MenuContainer
	{
		/// <summary>
		/// 创建右键菜单
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			// The root is built in code. Adding GridLayoutGroup also adds a RectTransform, which
			// the RectTransform cast in SetParameter relies on.
			GameObject gameobject = new GameObject();
			this.obj = gameobject;
			gameobject.name = "MenuGridContainer";
			UnityEngine.UI.GridLayoutGroup layout = gameobject.AddComponent<UnityEngine.UI.GridLayoutGroup>();
			if (layout == null)
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:Create ,error:The Component GridLayoutGroup is null  ##", LogHelper.LogType.Info);
			}
			UnityEngine.UI.ContentSizeFitter csf = gameobject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
			if (csf == null)
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:Create ,error:The Component ContentSizeFitter is null  ##", LogHelper.LogType.Info);
			}

			return gameobject;
		}

		/// <summary>
		/// 设置右键菜单
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="name"></param>
		protected void SetParameter(GameObject obj, string name)
		{
			obj.name = name;
			(obj.transform as RectTransform).pivot = new Vector2(0, 1);
			UnityEngine.UI.GridLayoutGroup layout = obj.GetOrAddComponent<UnityEngine.UI.GridLayoutGroup>();
			if (layout != null)
			{
				// Pivot is top-left and cells are a fixed 100 by 100. Both fitter axes are
				// Unconstrained, so the grid does not resize itself to its content.
				layout.cellSize = new Vector2(100, 100);
			}
			else
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:SetParameter ,error:The Component GridLayoutGroup is null  ##", LogHelper.LogType.Info);
			}

			UnityEngine.UI.ContentSizeFitter csf = obj.GetOrAddComponent<UnityEngine.UI.ContentSizeFitter>();
			if (csf != null)
			{
				csf.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
				csf.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
			}
			else
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:SetParameter ,error:The Component ContentSizeFitter is null  ##", LogHelper.LogType.Info);
			}
		}
	}

	/// <summary>
	/// 菜单类
	/// </summary>
	class MenuVerticalContainer : MenuContainer
	{
		/// <summary>
		/// 加载ab包资源然后创建菜单
		/// </summary>
		/// <returns></returns>
		public override GameObject Create()
		{
			// The root prefab named MenuVerticalContainer comes from contextmenuitem.ab under
			// streamingAssetsPath, and LoadABResource may redirect its folder by the suffix rule.
			// A failure is only logged, and null is returned.
			this.obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuVerticalContainer");
			if (obj != null)
			{
			}
			else
			{
				LogHelper.Log(string.Format("MenuContainer Create fail {0}", this.GetType()), LogHelper.LogType.Info);
			}
			return obj;
		}

		/// <summary>
		/// 设置菜单参数
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="name"></param>
		protected void SetParameter(GameObject obj, string name = "")
		{
			// An empty name keeps the prefab's current name.
			if (!string.IsNullOrEmpty(name))
			{
				obj.name = name;
			}

			(obj.transform as RectTransform).pivot = new Vector2(0, 1);
			UnityEngine.UI.VerticalLayoutGroup layout = obj.GetOrAddComponent<UnityEngine.UI.VerticalLayoutGroup>();
			if (layout != null)
			{
				// With childControl off, the layout does not size the children, so each item keeps
				// its own RectTransform size while the group stacks them vertically.
				layout.childForceExpandWidth = true;
				layout.childForceExpandHeight = true;
				layout.childControlHeight = false;
				layout.childControlWidth = false;
			}
			else
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:SetParameter ,error:The Component GridLayoutGroup is null  ##", LogHelper.LogType.Info);
			}

			UnityEngine.UI.ContentSizeFitter csf = obj.GetOrAddComponent<UnityEngine.UI.ContentSizeFitter>();
			if (csf != null)
			{
				csf.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
				csf.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
			}
			else
			{
				LogHelper.Log("##  Cs:MenuGridContainer ,func:SetParameter ,error:The Component ContentSizeFitter is null  ##", LogHelper.LogType.Info);
			}
		}

		/// <summary>
		/// Parents the root under trans at its origin and shifts it right by trans's full width, so
		/// the submenu sits beside the item. Unlike the replacer, it applies no vertical offset and
		/// no screen clamping.
		/// </summary>
		public override void SetPosition(Transform trans)
		{
			if (obj != null)
			{
				RectTransform rect = obj.transform as RectTransform;
				obj.transform.SetParent(trans);
				rect.localScale = Vector3.one;
				rect.localPosition = Vector3.zero;

				Vector2 newPos = rect.localPosition;
				newPos.x += (trans as RectTransform).rect.width;
				(obj.transform as RectTransform).anchoredPosition3D = newPos;
			}
		}
	}
}
