/*
 * Base stream description: the source path, and a duration with a flag saying whether it is known.
 */
namespace SmashPlayer.Src.Core.Base
{
    public class StreamInfo
    {
        public string filePath { get; set; }

        public bool hasDuration { get; set; }

        public float durationS { get; set; }
    }
}
