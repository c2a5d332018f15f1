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

        /// <summary>A legacy clip, played by an Animation component.</summary>
        public bool legacy { get; set; }

        /// <summary>Adds a curve; the clip lasts until the last key of its longest curve.</summary>
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            Keyframe[] keys = curve.keys;
            if (keys.Length > 0)
            {
                length = Mathf.Max(length, keys[keys.Length - 1].time);
            }
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
