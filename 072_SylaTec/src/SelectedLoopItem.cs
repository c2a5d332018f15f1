/*
 * Raises OnSelectedAction with the item's current data from GetData on each click; without
 * subscribers a click does nothing.
 */
using System;
using UnityEngine.EventSystems;

namespace SylaTec
{
    ///<summary>可选中的循环列表Item：点击时把自己的数据报给列表选中</summary>
    public class SelectedLoopItem<TData> : BaseLoopItem<TData>, IPointerClickHandler where TData : SelectedLoopData
    {
        ///<summary>点击选中</summary>
        public event Action<TData> OnSelectedAction;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            OnSelectedAction?.Invoke(GetData());
        }
    }
}
