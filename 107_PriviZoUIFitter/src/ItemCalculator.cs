/*
 * Clamps current plus requested change to min..max, e.g. 100 + 50 with max 120 gives 120.
 */
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class ItemCalculator : IItemCalculator
    {
        public float Calculate(float curValue, float addValue, float min, float max)
        {
            float value = curValue + addValue;
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }
    }
}
