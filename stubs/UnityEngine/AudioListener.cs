// Stands in for Unity's UnityEngine.AudioListener: the camera's ears, with the global volume the code sets (nothing is heard).
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
