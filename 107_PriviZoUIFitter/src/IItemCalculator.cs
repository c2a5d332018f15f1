/*
 * Gives a fitter's new size from its current size, the requested change and its limits.
 */
namespace PriviZo.UIFitter
{
    public interface IItemCalculator
    {
        float Calculate(float curValue, float addValue, float min, float max);
    }
}
