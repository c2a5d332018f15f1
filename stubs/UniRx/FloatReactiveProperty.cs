// Stands in for UniRx's UniRx.FloatReactiveProperty: a ReactiveProperty<float>.

namespace UniRx
{
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty(float initialValue) : base(initialValue)
        {
        }
    }
}
