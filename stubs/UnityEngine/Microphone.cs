// Stands in for Unity's UnityEngine.Microphone: the player sees no recording device.
namespace UnityEngine
{
    public static class Microphone
    {
        public static string[] devices { get { return new string[0]; } }

        public static bool IsRecording(string deviceName)
        {
            return false;
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return null;
        }

        public static void End(string deviceName)
        {
        }
    }
}
