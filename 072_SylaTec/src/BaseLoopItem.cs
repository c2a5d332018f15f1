/*
 * Base class for loop-list item views that keeps the data and the index assigned to each item,
 * both overridable by subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SylaTec
{
    ///<summary>循环列表Item基类</summary>
    public class BaseLoopItem<TData> : UIBehaviour
    {
        ///<summary>数据</summary>
        private TData _data;
        ///<summary>数据</summary>
        public virtual void SetData(TData data)
        {
            // A null is logged but still stored; for a value-type TData this check is never true.
            if (data == null) LogHelper.LogError(string.Format("{0} data is null", GetType()));
            _data = data;
        }

        ///<summary>获取数据</summary>
        public virtual TData GetData()
        {
            return _data;
        }

        ///<summary>当前索引</summary>
        private int _index = -1;

        ///<summary>设置索引</summary>
        public virtual void SetIndex(int index)
        {
            // The index stays -1 until this is first called, and an override that skips base
            // leaves GetIndex returning the old value.
            _index = index;
        }

        ///<summary>获取索引</summary>
        public virtual int GetIndex()
        {
            return _index;
        }
    }
}
