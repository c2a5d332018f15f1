/*
 * Adapts a style menu bar by moving the LayoutElement min and preferred widths of the bar and the
 * sizeDelta of its Container child by the same amount. Growth is capped at the bar's default width
 * and at the container width read in Awake, and shrinking stops at fixed minimums scaled by
 * ScreenResolutionHelper.ScaleRatio. Awake needs a child named Container, since it reads its width
 * at once.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——样式菜单栏
    /// </summary>
    public sealed class HoriAdaptFormStyleMenuBar : HoriAdapt
    {
        private RectTransform _contaniner;
        private LayoutElement _layoutElement;
        private float _contaninerDefaultWidth;
        /// <summary>
        /// Bar minimum 170 and container minimum 140, each times the scale ratio; both are applied
        /// together when a shrink takes the bar below its minimum.
        /// </summary>
        private float _fixedMinWidth = 170 * ScreenResolutionHelper.ScaleRatio;
        private float _contaninerMinSize = 140 * ScreenResolutionHelper.ScaleRatio;

        public float ContaninerRealWidth
        {
            get
            {
                if (_contaniner != null)
                {
                    return _contaniner.rect.width;
                }
                return 0;
            }
        }

        /// <summary>
        /// Unlike the base, this reads the rect width even while inactive or disabled.
        /// </summary>
        public override float RealWidth
        {
            get
            {
                return rectTransform.rect.width;
            }
        }

        public override float DefaultWidth
        {
            get
            {
                return base.DefaultWidth;
            }
        }

        protected override void Awake()
        {
            // base.Awake runs first, recording the default width and registering before the
            // container fields are set.
            base.Awake();
            _contaniner = transform.Find("Container") as RectTransform;
            _contaninerDefaultWidth = _contaniner.rect.width;
            _layoutElement = GetComponent<LayoutElement>();
        }

        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            float newWidth = RealWidth + expandWidth;
            if (newWidth > DefaultWidth)
            {
                newWidth = DefaultWidth;
            }
            usedWidth = newWidth - RealWidth;
            if (usedWidth > 0)
            {
                ExpandContaniner(usedWidth);
            }
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            float newWidth = RealWidth - shrinkWidth;
            // The outer width is limited by _fixedMinWidth, which ShrinkContaniner then enforces.
            float minWidth = Mathf.Min(_fixedMinWidth, DefaultWidth);
            minWidth = Mathf.Max(minWidth, 0);
            if (newWidth < minWidth)
            {
                newWidth = minWidth;
            }
            usedWidth = RealWidth - newWidth;
            if (usedWidth > 0)
            {
                ShrinkContaniner(usedWidth);
            }
            return true;
        }

        private void ExpandContaniner(float usedWidth)
        {
            if (_layoutElement != null && _contaniner != null)
            {
                // Setting minWidth and preferredWidth together pins the bar to the new width.
                _layoutElement.minWidth = _layoutElement.preferredWidth = _layoutElement.preferredWidth + usedWidth;
                _contaniner.sizeDelta += new Vector2(usedWidth, 0);
                // After growing, each size is capped: the bar at DefaultWidth and the container at
                // its width from Awake.
                if (RealWidth > DefaultWidth)
                {
                    _layoutElement.minWidth = _layoutElement.preferredWidth = DefaultWidth;
                }
                if (ContaninerRealWidth > _contaninerDefaultWidth)
                {
                    _contaniner.sizeDelta = new Vector2(_contaninerDefaultWidth, _contaniner.rect.height);
                }
            }
        }

        private void ShrinkContaniner(float usedWidth)
        {
            if (_layoutElement != null && _contaniner != null)
            {
                // Example with scale ratio 1: preferred width 200 minus 50 gives 150, below 170,
                // so the bar snaps to 170 and the container to 140.
                _layoutElement.minWidth = _layoutElement.preferredWidth = _layoutElement.preferredWidth - usedWidth;
                _contaniner.sizeDelta -= new Vector2(usedWidth, 0);
                if (_layoutElement.preferredWidth < _fixedMinWidth)
                {
                    _layoutElement.minWidth = _layoutElement.preferredWidth = _fixedMinWidth;
                    _contaniner.sizeDelta = new Vector2(_contaninerMinSize, _contaniner.rect.height);
                }
            }
        }
    }
}
