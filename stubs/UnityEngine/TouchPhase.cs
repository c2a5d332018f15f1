// Stands in for Unity's UnityEngine.TouchPhase: the stage of a finger's touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }
}
