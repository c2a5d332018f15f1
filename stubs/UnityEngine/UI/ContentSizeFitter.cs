// Stands in for Unity's UnityEngine.UI.ContentSizeFitter: sizes its own RectTransform to the preferred size of its layout elements (its text, its layout group).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            PreferredSize = 2
        }

        public FitMode horizontalFit { get; set; }

        public FitMode verticalFit { get; set; }

        public virtual void SetLayoutHorizontal()
        {
            SetLayout(0);
        }

        public virtual void SetLayoutVertical()
        {
            SetLayout(1);
        }

        private void SetLayout(int axis)
        {
            FitMode fitting = axis == 0 ? horizontalFit : verticalFit;
            RectTransform rect = transform as RectTransform;
            if (fitting == FitMode.Unconstrained || rect == null)
            {
                return;
            }
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(rect, axis));
        }

        /// <summary>A fitter that no layout group above it controls fits itself each frame, as Unity does before drawing.</summary>
        protected virtual void LateUpdate()
        {
            RectTransform rect = transform as RectTransform;
            if (rect != null && LayoutRebuilder.IsLayoutRoot(rect))
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }
        }
    }
}
