// Stands in for More Effective Coroutines' MovementEffects.CoroutineHandle: names one running coroutine.
namespace MovementEffects
{
    public struct CoroutineHandle
    {
        internal readonly int id;

        internal CoroutineHandle(int id)
        {
            this.id = id;
        }
    }
}
