/*
 * A millisecond clock for TimeWatch. The base reports 0, and UnityTimeProvider scales
 * realtimeSinceStartup, so 2.5 s becomes 2500.
 */
using UnityEngine;

namespace UnityEngine.PerformanceTesting
{
    abstract class TimeProvider
    {
        public virtual float TimeSinceStartupInMilliseconds { get { return 0; } }
    }

    class UnityTimeProvider : TimeProvider
    {
        public override float TimeSinceStartupInMilliseconds
        {
            get { return Time.realtimeSinceStartup * 1000; }
        }
    }
}
