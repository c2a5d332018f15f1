/*
 * Keeps one selected data object. Each showing item reports its click through OnSelectedAction to
 * OnSelectedActionDataEvent, which moves the Selected flag, rebinds the showing items and raises
 * OnSelectedChangedAction.
 */
using System;
using System.Collections.Generic;

namespace SylaTec
{
    ///<summary>可选中的循环列表：点击 Item 选中它的数据（只选中一个），并通知选中改变</summary>
    public class SelectedLoopList<TItem, TData> : BaseLoopList<TItem, TData>
        where TItem : SelectedLoopItem<TData> where TData : SelectedLoopData
    {
        ///<summary>选中改变</summary>
        public event Action<TData> OnSelectedChangedAction;

        private TData _selectedData;

        ///<summary>选中的数据：设置时只有它带选中标记，显示中的 Item 随之刷新</summary>
        public TData SelectedData
        {
            get { return _selectedData; }
            protected set
            {
                // The old data loses its flag first, so at most one object set through here is
                // marked.
                if (_selectedData != null) _selectedData.Selected = false;
                _selectedData = value;
                if (_selectedData != null) _selectedData.Selected = true;
                RefreshItemData();
            }
        }

        public override void SetDataList(List<TData> list)
        {
            // The data marked selected (the first one, if several are) becomes the selection.
            _selectedData = list?.Find(data => data != null && data.Selected);
            // The field is set directly rather than through the setter, so the flags already in
            // the new list are left as they are.
            base.SetDataList(list);
        }

        ///<summary>选中数据并通知</summary>
        protected void OnSelectedActionDataEvent(TData data)
        {
            SelectedData = data;
            OnSelectedChangedAction?.Invoke(data);
        }

        protected override void EnableItem(TItem item)
        {
            base.EnableItem(item);
            // Subscribed while showing and unsubscribed in DisableItem, so a pooled item never
            // reports and a reused one is never subscribed twice.
            item.OnSelectedAction += OnSelectedActionDataEvent;
        }

        protected override void DisableItem(TItem item)
        {
            item.OnSelectedAction -= OnSelectedActionDataEvent;
            base.DisableItem(item);
        }
    }
}
