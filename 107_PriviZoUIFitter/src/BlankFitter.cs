/*
 * Fitter with no visual object: it keeps a virtual size in CurValue, clamps changes to
 * MinValue..MaxValue and returns the change it took, e.g. CurValue 0, MaxValue 40, value 100 gives
 * 40.
 */
namespace PriviZo.UIFitter
{
    public class BlankFitter : IFitterItem
    {
        public int Layer { get; set; }
        public int Order { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float CurValue { get; set; }

        public float Fit(float value, IItemCalculator itemCalculator)
        {
            float retValue = 0.0f;
            // Without a calculator it takes nothing and returns 0.
            if (itemCalculator != null)
            {
                var newValue = itemCalculator.Calculate(CurValue, value, MinValue, MaxValue);
                retValue = newValue - CurValue;
                CurValue = newValue;
            }
            return retValue;
        }
    }
}
