/*
 * Resizes the element's RectTransform width between minWidth and DefaultWidth and fires onAdapt
 * only when the width actually changes. Both methods return true, with usedWidth holding the width
 * really gained or given up after clamping.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——改变宽度
    /// </summary>
    public class HoriAdaptChangeSize : HoriAdapt
    {
        public float minWidth = 0;

        [FormerlySerializedAs("onAdapt")]
        [SerializeField]
        private HoriAdaptGroup.AdaptEvent _onAdapt = new HoriAdaptGroup.AdaptEvent();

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
            float newWidth = RealWidth + expandWidth;
            // Example: RealWidth 100, DefaultWidth 150 and an offer of 80 give 180, clamped to
            // 150, so usedWidth is 50.
            if (newWidth > DefaultWidth)
            {
                newWidth = DefaultWidth;
            }
            usedWidth = newWidth - RealWidth;
            if (usedWidth > 0)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                onAdapt?.Invoke();
            }
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            float newWidth = RealWidth - shrinkWidth;
            // minWidth is clamped into 0 to DefaultWidth and written back; with width 150,
            // minWidth 80 and a request of 100, the width stops at 80 and usedWidth is 70.
            minWidth = Mathf.Min(minWidth, DefaultWidth);
            minWidth = Mathf.Max(minWidth, 0);
            if (newWidth < minWidth)
            {
                newWidth = minWidth;
            }
            usedWidth = RealWidth - newWidth;
            if (usedWidth > 0)
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
                onAdapt?.Invoke();
            }
            return true;
        }
    }
}
