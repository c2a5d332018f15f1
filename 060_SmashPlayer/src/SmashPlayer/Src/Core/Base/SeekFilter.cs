/*
 * Marks packets that end before seekTimeS. For example, seek 5, pts 3 and duration 1 gives true.
 * At 0 or below, nothing is filtered.
 */
namespace SmashPlayer.Src.Core.Base
{
    public class SeekFilter : IPtsFilter
    {
        public double seekTimeS { get; set; }

        public SeekFilter()
        {
            seekTimeS = -1;
        }

        public bool Filter(double pts, double duration)
        {
            double endPts = pts + duration;
            return seekTimeS > 0 && seekTimeS > endPts;
        }
    }
}
