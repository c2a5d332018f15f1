// Stands in for Unity's UnityEngine.Timeline.TimelineClip: a span of a track, with its start, length and speed.
namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public string displayName { get; set; }

        public double start { get; set; }

        public double duration { get; set; }

        public double end { get { return start + duration; } }

        public double timeScale { get; set; } = 1d;
    }
}
