/*
 * A component that times frames through the static PerformanceTest calls. Its first Update starts
 * a TotalTime timer and a FrameTime timer. Each later Update records one FrameTime lap labeled
 * with the frame number. The Update at the frame count records TotalTime and ends the test.
 */
using UnityEngine;

namespace UnityEngine.PerformanceTesting
{
    class TimeMeasurementScript : MonoBehaviour
    {
        bool m_MeasurementStarted;
        int m_FrameCount, m_CurrentFrame;

        public void SetFrameCount(int frameCount)
        {
            m_FrameCount = frameCount;
        }

        private void Awake()
        {
            m_CurrentFrame = 0;
            m_MeasurementStarted = false;
        }

        private void Update()
        {
            const string sampleGroup = "TotalTime";
            const string frameTimeSampleGroup = "FrameTime";
            const string frameNumber = "FrameNumber";
            // The context is set before the lap is recorded, so each sample carries the number of
            // the frame that closes it.
            PerformanceTest.SetContextForTimer(frameTimeSampleGroup, frameNumber, m_CurrentFrame.ToString());
            // With a frame count of 2: Update 0 starts both timers, Updates 1 and 2 record
            // FrameTime samples labeled 1 and 2, and Update 2 also records TotalTime and calls
            // End.
            if (m_CurrentFrame <= m_FrameCount)
            {
                if (!m_MeasurementStarted)
                {
                    PerformanceTest.StartTimer(sampleGroup);
                    PerformanceTest.StartTimer(frameTimeSampleGroup);
                    m_MeasurementStarted = true;
                }
                else
                {
                    PerformanceTest.RecordElapsedTime(frameTimeSampleGroup, 1);
                }

            }
            if (m_CurrentFrame == m_FrameCount)
            {
                PerformanceTest.RecordElapsedTime(sampleGroup, 1);
                PerformanceTest.End();
            }
            m_CurrentFrame++;
        }
    }
}
