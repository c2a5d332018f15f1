// Stands in for More Effective Coroutines' MovementEffects.Segment: the frame step a coroutine runs in.
namespace MovementEffects
{
    public enum Segment
    {
        Update,
        LateUpdate
    }
}
