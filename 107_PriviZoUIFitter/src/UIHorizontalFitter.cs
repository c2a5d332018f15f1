/*
 * Resizes its own RectTransform width by a requested change, clamped to MinValue..MaxValue, and
 * reports back the change actually applied.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class UIHorizontalFitter : BaseUIFitter
    {
        protected override void Awake()
        {
            base.Awake();

            var size = RectTransform.rect.size;

            // An unset MaxValue becomes the width at Awake, so by default the rect never grows
            // past its starting width; MinValue stays 0.
            if (MaxValue == 0)
            {
                MaxValue = size.x;
            }
        }

        public override float Fit(float value, IItemCalculator itemCalculator)
        {
            float retValue = 0.0f;
            if (RectTransform != null && itemCalculator != null)
            {
                var curValue = RectTransform.rect.width;
                var newValue = itemCalculator.Calculate(curValue, value, MinValue, MaxValue);
                // Example: width 300, min 100, value −250 gives 100 and returns −200, leaving −50
                // for the next fitter.
                retValue = newValue - curValue;
                ProtectedFit(RectTransform.Axis.Horizontal, curValue, newValue);
            }
            return retValue;
        }
    }
}
