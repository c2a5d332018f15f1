/*
 * A stopwatch over a TimeProvider. Start saves the current milliseconds and zeroes Delta, and Stop
 * stores the elapsed milliseconds in Delta. ContextName and ContextValue go with it so
 * RecordElapsedTime can label samples.
 */
namespace UnityEngine.PerformanceTesting
{
    class TimeWatch
    {
        readonly TimeProvider m_TimeProvider;
        float m_Started;

        public string ContextName { get; set; }
        public string ContextValue { get; set; }
        public bool IsRunning { get; private set; }

        public TimeWatch(TimeProvider timeProvider)
        {
            m_TimeProvider = timeProvider;
            Delta = 0;
            IsRunning = false;
        }

        public void Start()
        {
            m_Started = m_TimeProvider.TimeSinceStartupInMilliseconds;
            Delta = 0;
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
            // Delta has meaning only after Stop. While the watch runs, it stays 0.
            Delta = m_TimeProvider.TimeSinceStartupInMilliseconds - m_Started;
        }

        public float Delta { get; private set; }
    }
}
