/*
 * Scales groups by the ratio of window size to design size, capped at 1; e.g. 960/1920 gives 0.5.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class GroupRatioCalculator : IGroupCalculator
    {
        public float CalculateWindowValue(float currentValue, float originValue)
        {
            var value = 1.0f;

            if (currentValue > 0 && originValue != 0)
            {
                value = currentValue / originValue;

                if (value > 1.0f)
                {
                    value = 1.0f;
                }
            }

            return value;
        }

        public float CalculateGroupValue(float windowValue, float currentValue, float originValue)
        {
            // The target is truncated and made even, e.g. 0.5 × 802 = 401 → 400. Subtracting the
            // current size means that a repeat call with the same ratio yields 0.
            int value = (int)(windowValue * originValue);

            if (value % 2 == 1)
            {
                value--;
            }

            return value - currentValue;
        }
    }
}
