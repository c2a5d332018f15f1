// Stands in for Unity's UnityEngine.Timeline.TimelineAsset: a timeline's output tracks; it lasts until its last clip ends.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        internal readonly List<TrackAsset> tracks = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            return tracks;
        }

        public TrackAsset GetOutputTrack(int index)
        {
            return index >= 0 && index < tracks.Count ? tracks[index] : null;
        }

        public override double duration
        {
            get
            {
                double end = 0d;
                tracks.ForEach(t => end = System.Math.Max(end, t.duration));
                return end;
            }
        }

        /// <summary>One binding per output track, keyed by the track.</summary>
        public override IEnumerable<PlayableBinding> outputs
        {
            get { return tracks.ConvertAll(t => new PlayableBinding(t)); }
        }
    }
}
