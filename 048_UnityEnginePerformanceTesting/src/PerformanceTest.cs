/*
 * A static front end over one shared PerformanceTestMeasurement. Start<T> reads T's test attribute
 * and opens a measurement. Timer and sample calls then add results to it. End notifies onTestEnded
 * subscribers and then finishes, printing if the attribute asked for it and clearing every sample
 * and timer. Because the state is static, a second Start before End is ignored, and samples must
 * be read before End. MeasureTime returns a disposable struct that records one timed sample when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.Scripting;
using Debug = UnityEngine.Debug;

namespace UnityEngine.PerformanceTesting
{
    public class PerformanceTest
    {
        public delegate void PerformanceTestCallbackFunction();

        /// <summary>
        /// Every static member and TimeMeasurement use this single instance, and it is never
        /// replaced.
        /// </summary>
        static readonly PerformanceTestMeasurement m_Measurement = new PerformanceTestMeasurement();

        static PerformanceTest s_CurrentInstance;

        public static string TestCategory
        {
            get { return m_Measurement.GetTestCategory(); }
            set { m_Measurement.SetTestCategory(value); }
        }

        public static string TestVersion
        {
            get { return m_Measurement.GetTestVersion(); }
            set { m_Measurement.SetTestVersion(value); }
        }

        internal static PerformanceTest Current {
            get {
                if (s_CurrentInstance == null)
                    s_CurrentInstance = new PerformanceTest();

                return s_CurrentInstance;
            }
        }

        PerformanceTest() { s_CurrentInstance = this; }

        public static PerformanceTestCallbackFunction onTestEnded;
        public static void Start<T>() where T : MonoBehaviour
        {
            m_Measurement.InitializeMeasurements<T>();
        }

        public static void Start<T>(T scriptInstance) where T : MonoBehaviour
        {
            m_Measurement.InitializeMeasurements<T>();
        }

        public static void End()
        {
            // Subscribers run before FinishMeasurements, so they still see the recorded samples.
            // FinishMeasurements throws if no Start came first.
            if (onTestEnded != null)
            {
                onTestEnded();
            }

            m_Measurement.FinishMeasurements();
        }

        public static void StartTimer(string timerName)
        {
            m_Measurement.StartTimer(timerName);
        }

        /// <summary>
        /// Records the time since StartTimer or the previous call, times the multiplier, then
        /// restarts the timer, so repeated calls give lap times. For example, calls at 10 ms and 25
        /// ms after the start record 10 and 15.
        /// </summary>
        public static void RecordElapsedTime(string timerName, float multiplier = 1)
        {
            m_Measurement.RecordElapsedTime(timerName, multiplier);
        }

        public static void SetContextForTimer(string timerName, string context, string contextValue)
        {
            m_Measurement.SetContextForTimer(timerName, context, contextValue);
        }

        public static void RecordSample(string sampleGroupName, double value)
        {
            m_Measurement.RecordSample(sampleGroupName, value);
        }

        public static void RecordSample(string sampleGroupName, double value, string context, string contextValue)
        {
            m_Measurement.RecordSample(sampleGroupName, value, context, contextValue);
        }

        /// <summary>
        /// Returns the live dictionary. End replaces it with a new empty one, so a reference taken
        /// earlier still holds the old samples.
        /// </summary>
        public static Dictionary<string, List<PerformanceTestSample>> GetRecordedSamples()
        {
            return m_Measurement.Samples;
        }

        /// <summary>
        /// Throws unless a test is started, because PrintSamples rejects the finished state.
        /// </summary>
        public static void PrintRecordedSamples()
        {
            m_Measurement.PrintSamples();
        }

        /// <summary>
        /// Meant for a using block: construction starts the group's TimeWatch, and Dispose stops it
        /// and records Delta times the multiplier.
        /// </summary>
        public struct TimeMeasurement : IDisposable
        {
            string m_SampleGroupName;
            float m_Multiplier;
            TimeWatch m_Timer;

            public TimeMeasurement(string timerName, float multiplier)
            {
                m_Multiplier = multiplier;
                m_SampleGroupName = timerName;
                m_Timer = m_Measurement.GetTimeWatchForSampleGroup(timerName);
                // The watch is the same one StartTimer uses for this name, so overlapping
                // measurements of one group fail here.
                if (m_Timer.IsRunning)
                {
                    throw new InvalidPerformanceTestState("TimeMeasurement already started.");
                }
                m_Timer.Start();
            }

            public void Dispose()
            {
                m_Timer.Stop();
                m_Measurement.RecordSample(m_SampleGroupName, m_Timer.Delta * m_Multiplier);
            }
        }

        /// <summary>
        /// Measures a given number of frames, recording the time of each frame and the total time for the test sample.
        /// </summary>
        public static void MeasureFrameTime(int frameCount)
        {
            m_Measurement.MeasureFrameTime(frameCount);
        }

        public static TimeMeasurement MeasureTime(string timerName, float multiplier = 1)
        {
            return new TimeMeasurement(timerName, multiplier);
        }
    }
}
