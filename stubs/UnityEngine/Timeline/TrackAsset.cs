// Stands in for Unity's UnityEngine.Timeline.TrackAsset: a track of a timeline and its clips.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TrackAsset : PlayableAsset
    {
        internal readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips()
        {
            return clips;
        }

        /// <summary>The end of the track's last clip.</summary>
        public override double duration
        {
            get
            {
                double end = 0d;
                clips.ForEach(c => end = System.Math.Max(end, c.end));
                return end;
            }
        }
    }
}
