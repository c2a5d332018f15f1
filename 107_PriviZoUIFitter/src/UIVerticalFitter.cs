/*
 * Resizes its own RectTransform height by a requested change, clamped to MinValue..MaxValue, and
 * reports back the change actually applied.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class UIVerticalFitter : BaseUIFitter
    {
        protected override void Awake()
        {
            base.Awake();

            var size = RectTransform.rect.size;

            // An unset MaxValue becomes the height at Awake, so by default the rect never grows
            // past its starting height; MinValue stays 0.
            if (MaxValue == 0)
            {
                MaxValue = size.y;
            }
        }

        public override float Fit(float value, IItemCalculator itemCalculator)
        {
            float retValue = 0.0f;
            if (RectTransform != null && itemCalculator != null)
            {
                var curValue = RectTransform.rect.height;
                var newValue = itemCalculator.Calculate(curValue, value, MinValue, MaxValue);
                // Example: height 200, max 200, value +80 gives 200 and returns 0, so the whole
                // +80 passes to the next fitter.
                retValue = newValue - curValue;
                ProtectedFit(RectTransform.Axis.Vertical, curValue, newValue);
            }
            return retValue;
        }
    }
}
