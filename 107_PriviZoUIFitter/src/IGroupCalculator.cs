/*
 * Turns a window size into a window value, then a window value into one group's size delta.
 */
namespace PriviZo.UIFitter
{
    public interface IGroupCalculator
    {
        float CalculateWindowValue(float currentValue, float originValue);
        float CalculateGroupValue(float windowValue, float currentValue, float originValue);
    }
}
