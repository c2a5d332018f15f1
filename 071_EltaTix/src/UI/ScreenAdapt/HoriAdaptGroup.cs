/*
 * Keeps registered IHoriAdapt elements in a list sorted by Priority. After every registration,
 * removal or size change of its RectTransform, it compares their summed RealWidth with its own
 * width and offers the difference to the elements one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向适配组：注册的组件分享组的宽度。组件需要的宽度超过组宽时按优先级（级别小的先）收缩，
    /// 有空余宽度时按同样顺序扩张；组注册、注销组件或自身宽度改变时重新适配。
    /// </summary>
    public class HoriAdaptGroup : MonoBehaviour
    {
        /// <summary> 组件适配后（宽度改变）通知 </summary>
        [System.Serializable]
        public class AdaptEvent : UnityEvent { }

        private readonly List<IHoriAdapt> _adapts = new List<IHoriAdapt>();
        private RectTransform _rt;

        public void Register(IHoriAdapt adapt)
        {
            // Null and already registered elements are ignored, so no element sits in the list
            // twice.
            if (adapt == null || _adapts.Contains(adapt)) return;
            // Kept in priority order; equal levels keep the order they registered in.
            int index = _adapts.FindLastIndex(a => a.Priority <= adapt.Priority) + 1;
            _adapts.Insert(index, adapt);
            Adapt();
        }

        public void Unregister(IHoriAdapt adapt)
        {
            if (_adapts.Remove(adapt))
            {
                Adapt();
            }
        }

        private void OnRectTransformDimensionsChange()
        {
            Adapt();
        }

        private void Adapt()
        {
            if (_rt == null)
            {
                _rt = transform as RectTransform;
            }
            if (_rt == null) return;

            float used = 0;
            for (int i = 0; i < _adapts.Count; i++)
            {
                used += _adapts[i].RealWidth;
            }
            // Negative: the elements need that much more than the group has.
            float free = _rt.rect.width - used;
            // Example: group 300 wide, elements using 360, so free is -60; if the first shrinks by
            // 40, free becomes -20 and only 20 is asked of the next; the loop ends once free
            // reaches 0.
            for (int i = 0; i < _adapts.Count && free != 0; i++)
            {
                float usedWidth;
                if (free < 0)
                {
                    if (_adapts[i].ShrinkAdapt(-free, out usedWidth)) free += usedWidth;
                }
                else
                {
                    if (_adapts[i].ExpandAdapt(free, out usedWidth)) free -= usedWidth;
                }
            }
        }
    }
}
