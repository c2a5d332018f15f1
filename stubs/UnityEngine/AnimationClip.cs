// Stands in for Unity's UnityEngine.AnimationClip: keeps its length, loop flag and events; sampling moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private AnimationEvent[] _events = new AnimationEvent[0];

        public float length { get; internal set; }

        public bool isLooping { get; internal set; }

        /// <summary>Unity's average cycle time of the clip: its length here.</summary>
        public float averageDuration { get { return length; } }

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])_events.Clone(); }
            set { _events = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); }
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
