// Stands in for Unity's UnityEngine.AnimationEvent: a named call placed at a time in a clip.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; } = "";
    }
}
