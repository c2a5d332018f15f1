// UTree是一个可以折叠展开的树型目录，可以很方便的改造成很多需要树型的地方，比如DirectoryTree，比如商城里的分类等等
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SylaTec;
namespace EltaTix
{
	/// <summary>
	/// Raised by ToggleExpandTreeItem with the node just expanded, after the tree has been rebuilt.
	/// </summary>
	public class OnItemExpandEvent:UnityEngine.Events.UnityEvent<UTreeData>{}
	
	/// <summary>
	/// Raised by ToggleExpandTreeItem with the node just collapsed, after the tree has been
	/// rebuilt.
	/// </summary>
	public class OnItemShrinkEvent:UnityEngine.Events.UnityEvent<UTreeData>{}
    
	public class UTree : MonoBehaviour
    {
		
		/// <summary>
		/// Called from CreateTreeItem after the new item is added to itemList and OnItemAdd has
		/// run.
		/// </summary>
		public System.Action<UTreeItem> OnItemCreatedAction;
		
		/// <summary>
		/// Called from ClearItems and RemoveItemObj just before the item's GameObject is destroyed.
		/// </summary>
		public System.Action<UTreeItem> OnItemRemoveAction;
		
		public System.Action<List<UTreeItem>> OnSelectItemChanged;
		
		public List<UTreeData> TreeRootList { get { return treeRootList; } private set { treeRootList = value; }  }
		
		public List<UTreeItem> ItemList { get { return itemList; } }
		
        public bool EnableMultiselect { get { return enableMultiselect; } set{ enableMultiselect = value; } }
        
        /// <summary>
        /// parentID value that marks a root node; such nodes go into treeRootList instead of a
        /// parent's child list.
        /// </summary>
        public const string defaultRootParentId = "0";
		
        protected bool enableMultiselect = true;
		
        private List<UTreeData> treeRootList = new List<UTreeData>();
		
		/// <summary>
		/// Lookup by id of every registered node, roots and descendants alike; ChangeData may swap
		/// in a dictionary passed by the caller.
		/// </summary>
		private Dictionary<string, UTreeData> treeDataDic = new Dictionary<string, UTreeData>();
		
        /// <summary>
        /// Every UTreeItem made by CreateTreeItem, in creation order rather than display order.
        /// </summary>
        private List<UTreeItem> itemList = new List<UTreeItem>();

        /// <summary>
        /// Selected node ids, kept free of duplicates by AddSelectId; the order of insertion
        /// decides FirstSelectTreeItemId.
        /// </summary>
        protected List<string> multiselectItemIdList = new List<string>();
		
		protected string FirstSelectTreeItemId
		{
			get
			{
				// With nothing selected, the root id is returned instead.
				if(multiselectItemIdList.Count>0)
					return multiselectItemIdList[0];
				return defaultRootParentId;
			}
		}
		
		/// <summary>
		/// Prefab templates; AddItemTemplate&lt;T&gt; skips a new template when a stored one
		/// already has a T component.
		/// </summary>
		private List<GameObject> listTreeItemTemplate = new List<GameObject>();

		/// <summary>
		/// Set to the UI camera in Start, after InitTree; while it is null, the screen-corner
		/// queries return zeros.
		/// </summary>
		public Camera camera = null;
		
		/// <summary>
		/// Reused buffer returned by GetWorldCorners, so a caller's copy of the reference sees it
		/// overwritten on the next call.
		/// </summary>
		private Vector3[] wordCorners = new Vector3[]{Vector3.zero,Vector3.zero,Vector3.zero,Vector3.zero};
		
		protected float spacing = 0;
		protected RectOffset padding = null;
		
		OnItemExpandEvent onItemExpand = new OnItemExpandEvent();
		public OnItemExpandEvent OnItemExpand {get{return onItemExpand;}}
		
		OnItemShrinkEvent onItemShrink = new OnItemShrinkEvent();
		public OnItemShrinkEvent OnItemShrink {get{return onItemShrink;}}
		
		[HideInInspector]
		public Transform itemParent;
		
		/// <summary>
		/// Running sibling position during a whileItem walk; InitItemList resets it to 0 at the
		/// start of each ChangeData.
		/// </summary>
		int itemIndex = 0;
		
        #region Interface
		
		protected virtual void Awake()
		{
			padding = new RectOffset(0, 0, 0, 0);
		}
		
		protected virtual void OnDestroy()
		{
		}
		
		protected virtual void OnEnable()
		{
		}
		
		protected virtual void OnDisable()
		{
		}
        // Use this for initialization
		protected virtual void Start()
		{
			// InitTree runs before camera is assigned, so corner checks made inside it use
			// whatever camera held at that point.
			InitTree();
			camera = CameraManager.UICamera;
		}
		
		protected virtual void InitTree()
		{
		}
		#region Item
		
		/// <summary>
		/// Instantiates the first template whose root carries templateType and parents it under
		/// itemParent. It returns null when no template matches, or when the clone has no
		/// UTreeItem, in which case the clone is not added to itemList.
		/// </summary>
		private UTreeItem CreateTreeItem(System.Type templateType,int index)
		{
			UTreeItem item = null;
			GameObject itemTemplate = GetItemTemplate(templateType);
			if(itemTemplate!=null)
			{
				GameObject itemObj = GameObject.Instantiate(itemTemplate);
				// itemParent is resolved once and then cached: the ScrollRect's content when there
				// is one, otherwise this transform.
				if(itemParent==null)
				{
					bool hasFoundCnt = false;
					ScrollRect scrollRect = GetComponent<ScrollRect>();
					if(scrollRect!=null)
					{
						if(scrollRect.content!=null)
						{
							hasFoundCnt = true;
						  	itemParent = scrollRect.content;
						}
					}
					
					if(!hasFoundCnt)
						itemParent = this.transform;
				}
				itemObj.transform.SetParent(itemParent,false);
				// SetParent with false keeps the clone's local values, and the scale is reset to 1
				// so the clone fits the parent's layout.
				itemObj.transform.localScale = new Vector3(1,1,1);
				// Layout is rebuilt at once, the item first and then the parent, so sizes are
				// current before OnItemAdd and OnItemCreatedAction run.
				LayoutRebuilder.ForceRebuildLayoutImmediate(itemObj.transform as RectTransform);
				LayoutRebuilder.ForceRebuildLayoutImmediate(itemParent as RectTransform);
					
				item = itemObj.GetComponent<UTreeItem>();
				if(item!=null)
				{
					itemList.Add(item);
					
					OnItemAdd(item);
					
					if(OnItemCreatedAction!=null)
						OnItemCreatedAction(item);
					
				}
			}
			return item;
		}
		
		/// <summary>
		/// Registers data only; no item appears until ChangeData runs. A root is added to
		/// treeRootList before the duplicate check. A node whose id is already in the dictionary is
		/// neither registered again nor attached to a parent. A child is attached only if its
		/// parent was added first, because the parent is looked up by id.
		/// </summary>
		public UTreeData AddItemData(UTreeData uTreeData)
		{
			AddItemToTreeRoot(uTreeData);
			if(!treeDataDic.ContainsKey(uTreeData.id))
			{
				treeDataDic.Add(uTreeData.id,uTreeData);
				AddChildToParentChilds(uTreeData.parentID,uTreeData);
			}
			return uTreeData;
		}
		
		/// <summary>
		/// Full rebuild: it resets itemIndex, adopts the given dictionary and walks from
		/// treeRootList, so nodes reachable only through the dictionary are not drawn.
		/// </summary>
		protected void ChangeData(Dictionary<string,UTreeData> treeDataDic)
		{
			InitItemList();
			this.treeDataDic = treeDataDic;
			whileItem(defaultRootParentId,treeRootList, true);		
		}
		
		/// <summary>
		/// Depth-first walk that creates or reuses one item per node, places it by itemIndex, binds
		/// the data and recurses into the children. A node that ends up with no item (null
		/// templageType or no matching template) is skipped together with its whole subtree.
		/// </summary>
		public void whileItem(string parentID, IList<UTreeData> childDataList, bool activeItem = true)
		{
			UTreeData parentData = GetItemData(parentID);
			// Level is one more than the parent's; when the parent id is not in the dictionary,
			// which is normally the case for the root id, level stays 0.
			int level = 0;
			if(parentData!=null)
			{
				level = parentData.level + 1;
			}
			try
			{
                if (childDataList != null && childDataList.Count > 0)
                {
					foreach (UTreeData uTreeData in childDataList)
					{
						// Incremented before use, so the first item visited gets sibling index 1.
						// For example, with root A (one child a1) and root B, A gets 1, a1 gets 2
						// and B gets 3. Children of collapsed nodes still take a slot.
						itemIndex++;
						uTreeData.level = level;
						UTreeItem item = null;

						if (uTreeData.treeItem == null)
						{
							if(uTreeData.templageType!=null)
							{
								item = CreateTreeItem(uTreeData.templageType, itemIndex);
							}
                        }
                        else
                        {
							// Items survive rebuilds through treeItem; a rebuild only repositions
							// and rebinds them.
							item = uTreeData.treeItem;
                        }
						if (item != null)
						{
							item.transform.SetSiblingIndex(itemIndex);
							// tree is assigned on every rebuild; UTreeItem.GetScreenCorners and
							// Select rely on it.
							item.tree = this;
							item.ChangeData(uTreeData);
							SetActive(item.gameObject.transform, activeItem);
							InitItem(item);
							uTreeData.treeItem = item;
							IList<UTreeData> childDataList1 = uTreeData.childTreeDatas;
							if (childDataList1 != null && childDataList1.Count > 0)
							{
								// Children are shown only when this node is shown and expanded; a
								// hidden node passes false down whatever its own Expand says.
								whileItem(uTreeData.id, childDataList1, (activeItem ? uTreeData.Expand : activeItem));
							}
						}
					}
				}
			}catch(System.Exception ex)
			{
				// An exception stops the remaining siblings at this level only, because it is
				// caught here; callers further up keep iterating.
				LogHelper.LogError(ex, "");
			}
		}
		
		/// <summary>
		/// Destroys every tracked item, then empties the selection, the dictionary and the root
		/// list; the closing ChangeData walks an empty root list and builds nothing.
		/// </summary>
		public virtual void ClearItems()
		{
			for(int i=0;i<itemList.Count;i++)
			{
				UTreeItem item = itemList[i];
				if(item!=null)
				{
					OnItemRemove(item);
					if (OnItemRemoveAction != null)
					{
						OnItemRemoveAction(item);
					}
					DestroyImmediate(item.gameObject);
				}
			}
			
			itemList.Clear();
			ClearSelectId();
			treeDataDic.Clear();
			treeRootList.Clear();
			itemIndex = 0;
			ChangeData(treeDataDic);
		}
		
		/// <summary>
		/// Removes a node and all its descendants from the dictionary, the root list, the selection
		/// and itemList, destroying their items, then rebuilds. The node stays in its parent's
		/// childTreeDatas here; RemoveFromParentChilds is the method that detaches it there.
		/// </summary>
		protected void RemoveItemObj(UTreeData uTreeData)
		{
			RemoveSelectId(uTreeData.id);
			if(treeDataDic.ContainsKey(uTreeData.id))
			{
				List<UTreeData> childItemList = new List<UTreeData>();
				childItemList.Add(uTreeData);
				// childItemList holds the node first, then its descendants in depth-first order.
				GetAllChildItem(ref childItemList,uTreeData);
				int count = 0;
				for (int i = 0; i < childItemList.Count; i++)
				{
					UTreeData childData = childItemList[i];
					treeDataDic.Remove(childData.id);
					RemoveItemFromTreeRoot(childData);
					for(int j = 0; j < itemList.Count;j++)
					{
						UTreeItem item = itemList[j];
						if(item!=null && item.treeData == childData)
						{
							// The break right after RemoveAt means the loop never reads the
							// shifted list; at most one item per node is removed.
							itemList.RemoveAt(j);
							OnItemRemove(item);
							if (OnItemRemoveAction != null)
							{
								OnItemRemoveAction(item);
							}
							DestroyImmediate(item.gameObject);
							count++;
							break;
						}
					}
					childData = null;
				}
				itemIndex -= count;
				ChangeData(treeDataDic);
			}
		}
		
		/// <summary>
		/// Root nodes are detached from TreeRootList, others from their parent's childTreeDatas if
		/// the parent is still registered; nothing is rebuilt here.
		/// </summary>
		protected virtual void RemoveFromParentChilds(UTreeData uTreeData)
		{
			if(uTreeData.parentID == defaultRootParentId)
			{
				if(TreeRootList.Contains(uTreeData))
				{
					TreeRootList.Remove(uTreeData);
				}
			}
			else
			{
				UTreeData parentData = GetItemData(uTreeData.parentID);
				if(parentData!=null)
				{
					if(parentData.childTreeDatas.Contains(uTreeData))
					{
						parentData.childTreeDatas.Remove(uTreeData);
					}
				}
			}
			RemoveSelectId(uTreeData.id);
		}
		
		/// <summary>
		/// Only a parentID equal to defaultRootParentId counts as a root; the Contains check keeps
		/// duplicates out of the list.
		/// </summary>
		protected virtual void AddItemToTreeRoot(UTreeData uTreeData)
		{
			if (uTreeData!=null&&uTreeData.parentID == defaultRootParentId)
			{
				if(!treeRootList.Contains(uTreeData))
				{
					treeRootList.Add(uTreeData);
				}
			}
		}
		
		protected virtual void RemoveItemFromTreeRoot(UTreeData uTreeData)
		{
			if(treeRootList.Contains(uTreeData))
			{
				treeRootList.Remove(uTreeData);
			}
			RemoveSelectId(uTreeData.id);
		}
		
		/// <summary>
		/// Root nodes have no parent node to join; for other nodes, an unregistered parent id makes
		/// the overload below do nothing.
		/// </summary>
		protected virtual void AddChildToParentChilds(string parentId, UTreeData treeData)
		{
			if(parentId!=defaultRootParentId)
			{
				AddChildToParentChilds(GetItemData(parentId), treeData);
			}
		}
		
		protected virtual void AddChildToParentChilds(UTreeData parentData,UTreeData treeData)
		{
			if (parentData!=null)
			{
				parentData.childTreeDatas.Add(treeData);
			}
		}
		/// <summary>
		/// Leaf nodes and unknown ids do nothing. The event fires after the rebuild, so listeners
		/// see the items already shown or hidden.
		/// </summary>
		public void ToggleExpandTreeItem(string treeItemId)
		{
			IList<UTreeData> tmpChildDatas = GetChildrenDataList(treeItemId);
			UTreeData treeData = GetItemData(treeItemId);
			if (treeData != null && (tmpChildDatas != null && tmpChildDatas.Count > 0))
			{
				treeData.Expand = !treeData.Expand;
				ChangeData(treeDataDic);
				if(treeData.Expand)
					onItemExpand.Invoke(treeData);
				else 
					onItemShrink.Invoke(treeData);
			}
		}
		
		/// <summary>
		/// If this transform is not a RectTransform, the shared buffer is returned without being
		/// updated.
		/// </summary>
		public Vector3[] GetWorldCorners()
	    {
	        if (transform is RectTransform)
				(transform as RectTransform).GetWorldCorners(wordCorners);
			
	        return wordCorners;
	    }
		
		/// <summary>
		/// Corners follow Unity's order: bottom-left, top-left, top-right, bottom-right; with no
		/// camera all four stay at zero.
		/// </summary>
		public Vector2[] GetScreenCorners()
		{
			Vector2[] screenCorners = new Vector2[]
			{
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero
			};
			if(camera!=null)
			{
				Vector3[] worldCorners = GetWorldCorners();
		        if (worldCorners != null && worldCorners.Length > 0)
		        {
		            for (int i = 0; i < worldCorners.Length; i++)
		            {
		                Vector2 item = RectTransformUtility.WorldToScreenPoint(camera, worldCorners[i]);
		                screenCorners[i] = item;
		            }
		        }
			}
			return screenCorners;
		}
		
		public bool IsItemShowInContent(UTreeItem item)
		{
	        bool flag = false;
	        if (item != null)
	        {
	            Vector2[] screenCorners = item.GetScreenCorners();
				Vector2[] thisScreenCorners = GetScreenCorners();
				if(screenCorners!=null && screenCorners.Length == 4 && thisScreenCorners!=null && thisScreenCorners.Length == 4)
				{
					// Each rect uses corner 0 as its origin, corner 3 for width and corner 1 for
					// height; Overlaps with allowInverse accepts negative sizes. For example, a
					// view from (0,0) to (100,300) and an item from (0,280) to (100,330) overlap,
					// so a partly clipped item counts as shown.
					Rect thisRect = new Rect(thisScreenCorners[0].x, thisScreenCorners[0].y, thisScreenCorners[3].x-thisScreenCorners[0].x, thisScreenCorners[1].y-thisScreenCorners[0].y);
					Rect rect = new Rect(screenCorners[0].x, screenCorners[0].y, screenCorners[3].x-screenCorners[0].x, screenCorners[1].y-screenCorners[0].y);
					flag = thisRect.Overlaps(rect, true);
				}
	        }
	        return flag;
		}
		
	    /// <summary>
	    /// Stricter than IsItemShowInContent: all four item corners must lie inside the view rect,
	    /// and the loop stops at the first corner outside.
	    /// </summary>
	    public bool IsItemInContent(UTreeItem item)
		{
	        bool flag = false;
	        if (item != null)
	        {
	            Vector2[] screenCorners = item.GetScreenCorners();
				Vector2[] thisScreenCorners = GetScreenCorners();
				if(screenCorners!=null && screenCorners.Length == 4 && thisScreenCorners!=null && thisScreenCorners.Length == 4)
				{
					Rect rect = new Rect(thisScreenCorners[0].x, thisScreenCorners[0].y, thisScreenCorners[3].x-thisScreenCorners[0].x, thisScreenCorners[1].y-thisScreenCorners[0].y);
					for(int i = 0;i<screenCorners.Length;i++)
					{
						flag = rect.Contains((Vector3)screenCorners[i], true);
						if(!flag)
						{
							break;
						}
					}
				}
	        }
	        return flag;
		}
		
		/// <summary>
		/// The same containment test for any RectTransform, projecting its corners with this tree's
		/// camera.
		/// </summary>
		public bool IsItemInContent(RectTransform rectItem)
		{
			bool flag = false;
	        if (rectItem != null)
	        {
	            Vector2[] screenCorners = new Vector2[]
				{
					Vector2.zero,
					Vector2.zero,
					Vector2.zero,
					Vector2.zero
				};
				if(camera!=null)
				{
					Vector3[] worldCorners = new Vector3[]
					{
						Vector3.zero,
						Vector3.zero,
						Vector3.zero,
						Vector3.zero
					};
					rectItem.GetWorldCorners(worldCorners);
			        if (worldCorners != null && worldCorners.Length > 0)
			        {
			            for (int i = 0; i < worldCorners.Length; i++)
			            {
			                Vector2 item = RectTransformUtility.WorldToScreenPoint(camera, worldCorners[i]);
			                screenCorners[i] = item;
			            }
			        }
				}
				Vector2[] thisScreenCorners = GetScreenCorners();
				if(screenCorners!=null && screenCorners.Length == 4 && thisScreenCorners!=null && thisScreenCorners.Length == 4)
				{
					Rect rect = new Rect(thisScreenCorners[0].x, thisScreenCorners[0].y, thisScreenCorners[3].x-thisScreenCorners[0].x, thisScreenCorners[1].y-thisScreenCorners[0].y);
					for(int i = 0;i<screenCorners.Length;i++)
					{
						flag = rect.Contains((Vector3)screenCorners[i], true);
						if(!flag)
						{
							break;
						}
					}
				}
	        }
	        return flag;
		}
		
		/// <summary>
		/// Appends descendants depth-first, each node followed by its own subtree; the starting
		/// node itself is not added.
		/// </summary>
		public void GetAllChildItem(ref List<UTreeData> childItemList, UTreeData uTreeData)
		{
			List<UTreeData> tmpChildDatas = uTreeData.childTreeDatas;
			for (int i = 0; i < tmpChildDatas.Count; i++)
			{
				uTreeData = tmpChildDatas[i];
				childItemList.Add(uTreeData);					
				GetAllChildItem(ref childItemList, uTreeData);
			}
		}
		#endregion 
		
		#endregion 
		
		/// <summary>
		/// 每次刷新树时对item回调，供其它模块使用
		/// </summary>
		/// <param name="uTreeItem"></param>
		protected virtual void InitItem(UTreeItem uTreeItem)
		{
		}
		
		/// <summary>
		/// When activating, if any child is already active, the children are left as they are;
		/// otherwise every child, and in turn their children, is switched on. So a row whose
		/// children are all inactive gets every one of them enabled, while a row with one active
		/// child keeps the others hidden. Deactivating only touches the object itself.
		/// </summary>
		private void SetActive(Transform t, bool active)
		{
			if (t.gameObject.activeSelf != active)
				t.gameObject.SetActive(active);
			
            if (active)
            {
				int childCount = t.childCount;
				int tmp = 0;
				for (int i = tmp, length = childCount; i < length; i++)
				{
					Transform childT = t.GetChild(i);
                    if (childT.gameObject.activeSelf)
                    {
						return;
					}
				}
				for (int i = tmp, length = childCount; i < length; i++)
				{
					Transform childT = t.GetChild(i);
					SetActive(childT, true);
				}
			}
		}
        /// <summary>
        /// 获取指定父节点的子节点数据列表，父节点为根时返回根节点列表
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        protected List<UTreeData> GetChildrenDataList(string parentID)
        {
			if (parentID == defaultRootParentId)
			{
				// This is the live list, not a copy, so changes made through it change the tree.
				return treeRootList;
			}
			else
			{
				UTreeData data = null;
				if (treeDataDic.TryGetValue(parentID,out data))
				{
					return data.childTreeDatas;
				}
			
				return null;
			}
        }
        /// <summary>
        /// 根据指定的id获取item数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UTreeData GetItemData(string id)
        {
            UTreeData uTreeData = null;
			if(id!=null)
				treeDataDic.TryGetValue(id, out uTreeData);
            return uTreeData;
        }
		
		/// <summary>
		/// Linear scan that compares payloads by reference.
		/// </summary>
		public UTreeData GetItemData(object treeData)
		{
			UTreeData uTreeData = null;
			if(treeData!=null)
			{
				foreach(string key in treeDataDic.Keys)
				{
					if(treeDataDic[key]!=null && treeDataDic[key].data == treeData)
					{
						uTreeData = treeDataDic[key];
						break;
					}
				}
			}
			return uTreeData;
		}
		
        /// <summary>
        /// 根据指定的id获取树节点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UTreeItem GetTreeItem(string id)
        {
            if(itemList!=null)
			{
				for(int i = 0; i < itemList.Count; i++)
				{
					UTreeItem item = itemList[i];
					if(item!=null && item.treeData.id == id)
					{
						return item;
					}
				}
			}
            return null;
        }
		
		/// <summary>
		/// The result follows the order of ids and skips ids that have no item; it is null rather
		/// than empty when nothing matches.
		/// </summary>
		public List<UTreeItem> GetTreeItems(List<string> ids)
		{
			List<UTreeItem> itemList = null;
			if(ids!=null && ids.Count > 0)
			{
				for(int i=0;i<ids.Count;i++)
				{
					string eId = ids[i];
					for(int j = 0; j < this.itemList.Count; j++)
					{
						UTreeItem item = this.itemList[j];
						if(item.treeData.id == eId)
						{
							if(itemList==null)
								itemList = new List<UTreeItem>();
							itemList.Add(item);
							break;
						}
					}
				}
			}
			return itemList;
		}
		
		/// <summary>
		/// The index is a sibling position under itemParent, which whileItem set from itemIndex;
		/// the result is null before itemParent is resolved or when the index is out of range.
		/// </summary>
		public virtual UTreeItem GetTreeItem(int index)
		{
			UTreeItem treeItem = null;
			if(itemParent!=null && index >= 0 && index < itemParent.childCount)
			{
				Transform itemTrans = itemParent.GetChild(index);
				if(itemTrans!=null)
				{
					treeItem = itemTrans.GetComponent<UTreeItem>();
				}
			}
			return treeItem;
		}
		/// <summary>
		/// 获取指定树节点在父节点下的索引
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual int GetTreeItemIndexByTreeItem(UTreeItem item)
		{
			int index = -1;
			if(itemParent !=null && item !=null)
			{
				if(item.transform.IsChildOf(itemParent))
				{
					index = item.transform.GetSiblingIndex();
				}
			}
			return index;
		}
		
		/// <summary>
		/// Counts every child of itemParent, hidden ones included.
		/// </summary>
		public virtual int GetTreeItemCount()
		{
			int count = 0;
			if(itemParent != null)
			{
				count = itemParent.childCount;
			}
			return count;
		}
		
		public UTreeItem GetTreeItem(UTreeData treeData)
		{
			UTreeItem item = null;
			if(treeData!=null)
			{
				for(int j = 0; j < itemList.Count; j++)
				{
					UTreeItem eItem = itemList[j];
					if(eItem.treeData == treeData)
					{
						item = eItem;
						break;
					}
				}
			}
			return item;
		}
		
		public UTreeItem GetTreeItem(object data)
		{
			UTreeItem item = null;
			if(data!=null)
			{
				for(int j = 0; j < itemList.Count; j++)
				{
					UTreeItem eItem = itemList[j];
					if(eItem.treeData!= null && eItem.treeData.data == data)
					{
						item = eItem;
						break;
					}
				}
			}
			return item;
		}
		
		/// <summary>
		/// The index is a position in TreeRootList; the result is the item bound to that root node,
		/// or null.
		/// </summary>
		public UTreeItem GetTreeRootItem(int index)
		{
			UTreeItem item = null;
			if(index >= 0 && index < TreeRootList.Count)
			{
				UTreeData treeData = TreeRootList[index];
				if(treeData!=null)
				{
					for(int j = 0; j < itemList.Count; j++)
					{
						if(itemList[j].treeData == treeData)
						{
							item = itemList[j];
							break;
						}
					}
				}				
			}
			return item;
		}
		
		
		public virtual void DeselectMultiSelectItem()
		{
			ClearSelectId();
		}
		
        private void InitItemList()
        {
			itemIndex = 0;
        }
		
		
        #region Modify

		internal void ChangeData()
		{
			ChangeData(treeDataDic);
		}
		protected void ClearSelectId()
		{
			multiselectItemIdList.Clear();
		}
		protected void RemoveSelectId(string id)
		{
			if(multiselectItemIdList.Contains(id))
			{
				multiselectItemIdList.Remove(id);
			}
		}
		
		protected void AddSelectId(string id)
		{
			if(!multiselectItemIdList.Contains(id))
			{
				multiselectItemIdList.Add(id);
			}
		}
		
        /// <summary>
        /// Orders the selected nodes by their position in TreeRootList. Non-root nodes get -1 from
        /// GetTreeItemIndex and so sort first, and List.Sort does not fix the order of equal keys.
        /// Ids that are no longer registered are dropped.
        /// </summary>
        public List<UTreeData> GetSelectItemData()
        {
			Dictionary<UTreeData, int> indexByItem = new Dictionary<UTreeData, int>(multiselectItemIdList.Count);
            for (int i = 0; i < multiselectItemIdList.Count; i++)
            {
                UTreeData item = GetItemData(multiselectItemIdList[i]);
                if (item != null)
                {
                    indexByItem[item] = GetTreeItemIndex(item.id);
                }
            }
            List<KeyValuePair<UTreeData, int>> sortedPairs = new List<KeyValuePair<UTreeData, int>>(indexByItem);
            sortedPairs.Sort((KeyValuePair<UTreeData, int> x, KeyValuePair<UTreeData, int> y) => x.Value.CompareTo(y.Value));
            List<UTreeData> sortedItems = new List<UTreeData>(sortedPairs.Count);
            foreach (KeyValuePair<UTreeData, int> pair in sortedPairs)
            {
                sortedItems.Add(pair.Key);
            }
            return sortedItems;
        }
		
		public List<UTreeItem> GetSelectItems()
		{
			List<UTreeData> selectItemList = GetSelectItemData();
			List<UTreeItem> itemList = new List<UTreeItem>(selectItemList.Count);
			for(int i = 0; i < selectItemList.Count;i++)
			{
				// Uses the item cached on each node, so an entry is null if that node never got an
				// item.
				itemList.Add(GetItem(selectItemList[i].id));
			}
			return itemList;
		}
		
		/// <summary>
		/// Rebuilds the sorted selection on every call.
		/// </summary>
		public bool CheckItemSelected(UTreeItem item)
		{
			bool isSelected = false;
			if(item!=null)
			{
				List<UTreeItem> selectItemList = GetSelectItems();
				if(selectItemList!=null)
				{
					isSelected = selectItemList.Contains(item);
				}
			}
			return isSelected;
		}
		
        public UTreeItem GetItem(string itemId)
        {
            UTreeItem item = null;
            UTreeData data = GetItemData(itemId);
            if (data != null)
            {
                item = data.treeItem;
            }
            return item;
        }
		
        /// <summary>
        /// Position among the roots only; any non-root id gives -1.
        /// </summary>
        public int GetTreeItemIndex(string treeId)
        {
            int index = -1;
            for (int i = 0; i < TreeRootList.Count; i++)
            {
                if (TreeRootList[i].id == treeId)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
		public int GetTreeItemIndex(UTreeData treeData)
        {
            int index = -1;
			if(treeData!=null)
			{
	            for (int i = 0; i < TreeRootList.Count; i++)
	            {
	                if (TreeRootList[i] == treeData)
	                {
	                    index = i;
	                    break;
	                }
	            }
			}
            return index;
        }
		
		public int GetTreeItemIndex(object treeData)
		{
			int index = -1;
			if(treeData!=null)
			{
				for(int i = 0; i < TreeRootList.Count; i++)
				{
					if(TreeRootList[i]!=null && TreeRootList[i].data == treeData)
					{
						index = i;
						break;
					}
				}
			}
			return index;
		}

        /// <summary>
        /// 设置tree的child间距
        /// </summary>
        /// <param name="spacing"></param>
        public void SetChildItemSpacing(float spacing)
        {
			this.spacing = spacing;
        }

        public void SetPadding(int left, int right, int top, int bottom)
        {
            RectOffset padding = new RectOffset(left, right, top, bottom);
            this.padding = padding;
        }
		
		protected virtual void OnItemAdd(UTreeItem item)
		{
		}
		
		protected virtual void OnItemRemove(UTreeItem item)
		{
		}
		#endregion
		
		#region 
		/// <summary>
		/// Keyed by component type: if a stored template already has a T, the new template is
		/// ignored rather than replacing it.
		/// </summary>
		public void AddItemTemplate<T>(GameObject itemTemplate) where T : MonoBehaviour
		{
			bool isExist = false;
			for(int i = 0; i < listTreeItemTemplate.Count; i++)
			{
				T t = listTreeItemTemplate[i].GetComponent<T>();
				if(t!=null)
				{
					isExist = true;
					break;
				}
			}
			if(!isExist)
				listTreeItemTemplate.Add(itemTemplate);
		}
		
		public GameObject GetItemTemplate<T>() where T : MonoBehaviour
		{
			GameObject itemTemplate = null;
			for(int i = 0; i < listTreeItemTemplate.Count; i++)
			{
				T t = listTreeItemTemplate[i].GetComponent<T>();
				if(t!=null)
				{
					itemTemplate = listTreeItemTemplate[i];
					break;
				}
			}
			
			return itemTemplate;
		}
		
		/// <summary>
		/// Returns the first stored template whose root has a component of templateType, or null.
		/// </summary>
		public GameObject GetItemTemplate(System.Type templateType)
		{
			GameObject itemTemplate = null;
			for(int i = 0; i < listTreeItemTemplate.Count; i++)
			{
				Component t = listTreeItemTemplate[i].GetComponent(templateType);
				if(t!=null)
				{
					itemTemplate = listTreeItemTemplate[i];
					break;
				}
			}
			
			return itemTemplate;
		}
		
		public void RemoveItemTemplate<T>() where T : MonoBehaviour
		{
			// Walks backwards so RemoveAt does not shift entries still to be checked; every
			// template with a T is removed.
			for(int i = listTreeItemTemplate.Count-1; i >= 0; i--)
			{
				T t = listTreeItemTemplate[i].GetComponent<T>();
				if(t!=null)
				{
					listTreeItemTemplate.RemoveAt(i);
				}
			}
		}
		#endregion
	}
	
	/// <summary>
	/// One tree node: its identity and parent link, the child list the walk follows, the payload
	/// and the item bound to it.
	/// </summary>
	public class UTreeData
	{
        public string id = string.Empty;

        /// <summary>
        /// Equals UTree.defaultRootParentId for a root; otherwise it must name a node registered
        /// earlier for AddItemData to attach this one.
        /// </summary>
        public string parentID = string.Empty;
        /// <summary>
        /// Indent per level, multiplied by level in UTreeItem.TreeItemRender.
        /// </summary>
        public float offset;

        /// <summary>
        /// Whether children are shown; UTree.ToggleExpandTreeItem flips it.
        /// </summary>
        private bool expand = false;

        /// <summary>
        /// Depth, set by UTree.whileItem on each rebuild; roots are at 0.
        /// </summary>
        public int level = 0;

        public bool Expand { get { return expand; } set { expand = value; } }

        public List<UTreeData> childTreeDatas = new List<UTreeData>();

        /// <summary>
        /// Caller's payload; lookups by object compare it by reference.
        /// </summary>
        public object data;

        /// <summary>
        /// The item bound on the last rebuild, reused on later ones.
        /// </summary>
        public UTreeItem treeItem;
		
		/// <summary>
		/// Component type that picks the template; null leaves the node, and with it its subtree,
		/// without items.
		/// </summary>
		public System.Type templageType;

    }
}
