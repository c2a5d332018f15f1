// Stands in for UniRx's UniRx.ReactiveCollection<T>: a list (the callers only read it as one; its change
// observables are not called).
using System.Collections.ObjectModel;

namespace UniRx
{
    public class ReactiveCollection<T> : Collection<T>
    {
    }
}
