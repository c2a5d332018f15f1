/*
 * Base component for one row of CustomScrollList. SetData stores the row's data, rejects null with
 * an error, and passes the data to OnRefresh, which subclasses override to draw it. The index
 * field holds the row's position, set by CustomScrollList.AddChild.
 */
using UnityEngine;

namespace EltaTix.UI
{
    /// <summary> 滚动控件子项的视图 带数据呈现实现  不带开关和隐藏显示  </summary>
    internal class CustomScrollItemView : MonoBehaviour
    {
        public int index;
        private IScrollItemData _itemData;

        public IScrollItemData GetData()
        {
            return _itemData;
        }

        /// <summary> 必须在注册类型之后调用才会有效 </summary>
        public void SetData<T>(T viewData) where T : IScrollItemData
        {
            if (viewData == null)
            {
                Debug.LogError("viewData is null", this);
                return;
            }

            _itemData = viewData;

            OnRefresh(viewData);
        }

        protected virtual void OnRefresh(IScrollItemData viewData) { }
    }
}
