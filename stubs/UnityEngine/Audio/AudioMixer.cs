// Stands in for Unity's UnityEngine.Audio.AudioMixer: the files that import UnityEngine.Audio use none of its members.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
