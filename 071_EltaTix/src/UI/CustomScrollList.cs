/*
 * Builds a list of rows by cloning a hidden prefab and adding a CustomScrollItemView subclass to
 * each clone. A prefab and a view type are registered either as the default or under a string key.
 * For each data item, the callback from RegisterUpdateCallback picks the key, and a null or empty
 * key means the default pair. Rows are kept in creation order with index equal to position, and
 * RemoveAllItem destroys them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix.UI
{
    /// <summary> 滚动控件 只用于列表项是形状相同并且有序的情况下 </summary>
    internal class CustomScrollList : MonoBehaviour
    {
        /// <summary>
        /// Multicast delegate: with several callbacks registered, Invoke returns only the last
        /// one's result. With none registered, the key is null and the default pair is used.
        /// </summary>
        private Func<IScrollItemData, string> getKeyFunc;

        // 全局设置
        private Type _viewType;
        /// <summary>
        /// A key that was registered for a prefab but not for a view, or the reverse, makes
        /// AddChild throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string , Type> _viewTypeDic = new Dictionary<string, Type>();

        private Transform _itemPrefab;
        private readonly Dictionary<string, Transform> _itemPrefabDic = new Dictionary<string, Transform>();

        private List<CustomScrollItemView> _scrollItemList = new List<CustomScrollItemView>();


        /// <summary> 设置子项prefab  禁止调用此方法动态改变Prefab，可能导致滚动异常 </summary>
        /// <param name="itemTypeKey">当前prefab类型，不同类型之间不能重叠 用于多种预制类型共存情况下</param>
        public void SetItemPrefab(Transform itemPrefab, string itemTypeKey = null)
        {
            if (itemPrefab == null)
            {
                Debug.LogError("itemPrefab is null", this);
                return;
            }

            if (string.IsNullOrEmpty(itemTypeKey))
            {
                _itemPrefab = itemPrefab;
            }
            else
            {
               _itemPrefabDic[itemTypeKey] = itemPrefab;
            }

            // The template itself is hidden; AddChild activates each clone.
            itemPrefab.gameObject.SetActive(false);
        }

        public void RegisterUpdateCallback(Func<IScrollItemData, string> GetkeyFunc)
        {
            // Adds to any callbacks already present instead of replacing them.
            getKeyFunc += GetkeyFunc;
        }

        /// <summary> 注册子项View 禁止动态修改 </summary>
        /// <param name="itemTypeKey">当前视图类型，不同类型之间不能重叠 用于多种预制类型共存情况下</param>
        public void RegistItemView<T>(string itemTypeKey = null) where T : CustomScrollItemView
        {
            if (string.IsNullOrEmpty(itemTypeKey))
            {
                _viewType = typeof(T);
            }
            else
            {
                _viewTypeDic[itemTypeKey] = typeof(T);
            }
        }

        /// <summary> 加载数据 一定在SetItemPrefab 和 RegistItemView之后执行 </summary>
        public void LoadData<T>(List<T> viewDatas) where T : IScrollItemData
        {
            if (viewDatas == null)
            {
                Debug.LogError("viewDatas is null", this);
                return;
            }

            for (int i = 0; i < viewDatas.Count; i++)
            {
                LoadData<T>(viewDatas[i]);
            }
        }

        /// <summary> 加载数据 一定在SetItemPrefab 和 RegistItemView之后执行 </summary>
        public void LoadData<T>(T viewData) where T : IScrollItemData
        {
            string key = getKeyFunc?.Invoke(viewData);
            AddChild(key, viewData);
        }

        public void RemoveAllItem()
        {
            // The null check skips rows whose objects were already destroyed elsewhere.
            for(int i = 0; i < _scrollItemList.Count; ++i)
            {
                if(null != _scrollItemList[i])
                    UnityEngine.Object.Destroy(_scrollItemList[i].gameObject);
            }
            _scrollItemList.Clear();
        }

        public List<T> GetAllItems<T>() where T : CustomScrollItemView
        {
            // Rows that are not of type T become null entries, so the result always has one entry
            // per row.
            return _scrollItemList.ConvertAll<T>(m=> m as T); 
        }

        protected virtual CustomScrollItemView AddChild(string itemName, IScrollItemData data)
        {
            Transform prefab;
            Type viewType;
            if (string.IsNullOrEmpty(itemName))
            {
                prefab = _itemPrefab;
                viewType = _viewType;
            }
            else
            {
                prefab = _itemPrefabDic[itemName];
                viewType = _viewTypeDic[itemName];
            }

            var scroll = Instantiate(prefab);
            // The clone goes under the prefab's own parent; passing false keeps the prefab's local
            // layout values.
            scroll.SetParent(prefab.parent, false);
            scroll.gameObject.SetActive(true);
            CustomScrollItemView scrollItemView = scroll.gameObject.AddComponent(viewType) as CustomScrollItemView;
            // Set to the count before adding, so rows get 0, 1, 2 in order until RemoveAllItem
            // clears the list.
            scrollItemView.index = _scrollItemList.Count;
            // OnRefresh runs right after the view component is added, before the row joins the
            // list.
            scrollItemView.SetData<IScrollItemData>(data);
            
            _scrollItemList.Add(scrollItemView);
            return scrollItemView;
        }
    }
}
