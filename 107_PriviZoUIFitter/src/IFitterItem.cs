/*
 * Contract for anything FitterGroup resizes: Layer buckets it, Order sequences it, and Fit returns
 * the change applied.
 */
namespace PriviZo.UIFitter
{
    public interface IFitterItem
    {
        int Layer { get; set; }
        int Order { get; set; }
        float MinValue { get; set; }
        float MaxValue { get; set; }

        float Fit(float value, IItemCalculator itemCalculator);
    }
}
