/*
 * A row of a UTree that holds one UTreeData, indents itself by level and tracks whether it is
 * shown. UTree.whileItem sets tree and calls ChangeData, which stores the data and runs
 * TreeItemRender; subclasses supply the filler element and override the visibility, select and
 * destroy hooks. Select toggles the owning tree's expansion for nodes that have children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class UTreeItem : MonoBehaviour
    {
        [HideInInspector]
        public bool ReceiveChild = false;
		
		public delegate void ItemClick (UTreeData treeData);
		
		[HideInInspector]
		public UTreeData treeData;
		protected LayoutElement filler = null;
		
		public UTree tree = null;

        protected bool isSelected = false;
		
		/// <summary>
		/// Reused buffer: each GetWorldCorners call overwrites and returns this same array.
		/// </summary>
		private Vector3[] wordCorners = new Vector3[]{Vector3.zero,Vector3.zero,Vector3.zero,Vector3.zero};

		public bool IsVisiable { get { return isVisiable; } protected set { isVisiable = value; } }
		
        private bool isVisiable = false;
		
		public void OnDestroy()
		{
			DestoryItem();
		}
		
        #region Interface
		~UTreeItem()
		{
		}
		
		public Vector3[] GetWorldCorners()
	    {
	        if (transform is RectTransform)
	            (transform as RectTransform).GetWorldCorners(wordCorners);
	        return wordCorners;
	    }
		public Vector2[] GetScreenCorners()
		{
			Vector2[] screenCorners = new Vector2[]
			{
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero
			};
			// tree must already be set, as UTree.whileItem does, before this is called; without a
			// camera all four corners stay at zero.
			if(tree.camera!=null)
			{
				Vector3[] worldCorners = GetWorldCorners();
		        if (worldCorners != null && worldCorners.Length > 0)
		        {
		            for (int i = 0; i < worldCorners.Length; i++)
		            {
		                Vector2 item = RectTransformUtility.WorldToScreenPoint(tree.camera, worldCorners[i]);
		                screenCorners[i] = item;
		            }
		        }
			}
			return screenCorners;
		}
        // Use this for initialization
        void Awake()
        {
            InitAwakeItem();
        }
		

		/// <summary>
		/// Together with LateUpdate this keeps IsVisiable in step: the first LateUpdate after
		/// activation calls OnVisible, and disabling calls OnInvisible.
		/// </summary>
		void OnDisable()
		{
			if(IsVisiable)
			{
				OnInvisible();
			}
		}
		
		void LateUpdate()
	    {
			if(gameObject.activeInHierarchy)
			{
				if(!IsVisiable)
				{
					OnVisible();
				}
			}
			else
			{
				if(IsVisiable)
				{
					OnInvisible();
				}
			}
	    }
		protected virtual void OnApplicationFocus(bool focus)
		{
		}
		
        /// <summary>
        /// 初始化item
        /// </summary>
        protected virtual void InitAwakeItem()
        {
            if (filler == null)
            {
            }
        }

        /// <summary>
        /// 保存item绑定的树数据并刷新显示
        /// </summary>
        /// <param name="treeData"></param>
        public void ChangeData(UTreeData treeData)
        {
            this.treeData = treeData;
            TreeItemRender();
        }
		
		public float GetFillerValue()
		{
			if(filler!=null)
			{
				return filler.minWidth;
			}
			return 0;
		}

        /// <summary>
        /// 根据层级设置缩进
        /// </summary>
        protected virtual void TreeItemRender()
        {
            if (filler != null)
            {
                // Indent grows linearly with depth: an offset of 20 at level 2 gives a minWidth of
                // 40, and level 0 roots get no indent.
                float calc = treeData.offset * treeData.level;
                filler.minWidth = calc;
            }
        }
        public virtual void OnVisible()
        {
            IsVisiable = true;
        }

        public virtual void OnInvisible()
        {
            IsVisiable = false;
        }

        protected virtual void DestoryItem() { }
        /// <summary>
        /// 被选中时的处理
        /// </summary>
        public virtual void Select()
        {
            isSelected = true;
			// Only nodes with children toggle, and the toggle rebuilds the whole tree through
			// UTree.ChangeData.
			if (treeData.childTreeDatas != null && treeData.childTreeDatas.Count > 0)
			{
				if(tree!=null)
					tree.ToggleExpandTreeItem(treeData.id);
			}
        }

        public virtual void Deselect()
        {
            isSelected = false;
        }
		
        #endregion
    }
}
