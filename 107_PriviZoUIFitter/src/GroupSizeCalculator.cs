/*
 * Shrinks groups by the window's pixel shortfall: current minus origin, capped at 0, e.g. 1600 −
 * 1920 = −320.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class GroupSizeCalculator : IGroupCalculator
    {
        public float CalculateWindowValue(float currentValue, float originValue)
        {
            var value = 0.0f;
            if (currentValue > 0)
            {
                value = currentValue - originValue;
                if (value > 0)
                {
                    value = 0;
                }
            }
            return value;
        }

        public float CalculateGroupValue(float windowValue, float currentValue, float originValue)
        {
            // Gives the delta to origin plus shortfall, e.g. 800 − 320 − 800 = −320; at 480 the
            // same call gives 0.
            return originValue + windowValue - currentValue;
        }
    }
}
