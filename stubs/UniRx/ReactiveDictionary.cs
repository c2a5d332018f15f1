// Stands in for UniRx's UniRx.ReactiveDictionary<TKey, TValue>: a dictionary (the callers only use it as one; its
// change observables are not called).
using System.Collections.Generic;

namespace UniRx
{
    public class ReactiveDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
