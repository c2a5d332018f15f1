/*
 * Resizes a drop-down list between minWidth and its unpadded default width like
 * HoriAdaptChangeSize, but reports DefaultWidth and RealWidth with leftPadding and rightPadding
 * added. The resizing works only on the base widths, so the padding is part of the reported size
 * yet never grows or shrinks.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——下拉列表
    /// </summary>
    public class HoriAdaptDropDownList : HoriAdapt
    {
        public float minWidth = 0;
        public float leftPadding = 0;
        public float rightPadding = 0;

        [FormerlySerializedAs("onAdapt")]
        [SerializeField]
        private HoriAdaptGroup.AdaptEvent _onAdapt = new HoriAdaptGroup.AdaptEvent();

        public override float DefaultWidth
        {
            get
            {
                return base.DefaultWidth + leftPadding + rightPadding;
            }
        }

        public override float RealWidth
        {
            get
            {
                return base.RealWidth + leftPadding + rightPadding;
            }
        }

        public HoriAdaptGroup.AdaptEvent onAdapt
        {
            get
            {
                return _onAdapt;
            }
            set
            {
                _onAdapt = value;
            }
        }

        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            // Base widths keep the padding from being counted twice: base default 120 with padding
            // 10 and 10 reports 140, yet the rect grows at most to 120.
            float newWidth = base.RealWidth + expandWidth;
            if (newWidth > base.DefaultWidth)
            {
                newWidth = base.DefaultWidth;
            }
            usedWidth = newWidth - base.RealWidth;
            if (usedWidth > 0)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                onAdapt?.Invoke();
            }
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            float newWidth = base.RealWidth - shrinkWidth;
            // minWidth is clamped against the unpadded default and written back to the field.
            minWidth = Mathf.Min(minWidth, base.DefaultWidth);
            minWidth = Mathf.Max(minWidth, 0);
            if (newWidth < minWidth)
            {
                newWidth = minWidth;
            }
            usedWidth = base.RealWidth - newWidth;
            if (usedWidth > 0)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                onAdapt?.Invoke();
            }
            return true;
        }
    }
}
