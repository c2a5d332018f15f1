// Stands in for UniRx's UniRx.BoolReactiveProperty: a ReactiveProperty<bool>.

namespace UniRx
{
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }
}
