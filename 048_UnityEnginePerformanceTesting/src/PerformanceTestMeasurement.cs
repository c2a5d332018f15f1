/*
 * Holds the state of one performance test at a time: attribute settings, per-group TimeWatches and
 * per-group sample lists. InitializeMeasurements moves the state from Finished to Started. Timers,
 * frame measurement and RecordSample then fill Samples. FinishMeasurements optionally prints, then
 * swaps in empty collections, returns to Finished and destroys any frame-measurement object.
 * Timers and samples share group names, so RecordElapsedTime for "FrameTime" adds to the
 * "FrameTime" sample list. Out-of-order calls raise InvalidPerformanceTestState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Scripting;

namespace UnityEngine.PerformanceTesting
{
    class PerformanceTestMeasurement
    {
        GameObject m_MeasurementGameObject;

        public string TestCategory;
        public string TestVersion;

        /// <summary>
        /// Keyed by sample group name, with each list in recording order. FinishMeasurements
        /// replaces it rather than clearing it.
        /// </summary>
        public Dictionary<string, List<PerformanceTestSample>> Samples { get; private set; }

        /// <summary>
        /// Holds one TimeWatch per sample group, created on first use by
        /// GetTimeWatchForSampleGroup.
        /// </summary>
        Dictionary<string, TimeWatch> m_TimeWatches;

        bool m_PrintSamples;

        enum State { Started, Finished }
        /// <summary>
        /// Starts as Finished, so FinishMeasurements and PrintSamples throw until
        /// InitializeMeasurements has run.
        /// </summary>
        State m_MeasurementState;

        public PerformanceTestMeasurement()
        {
            m_MeasurementState = State.Finished;
            m_PrintSamples = false;
            m_TimeWatches = new Dictionary<string, TimeWatch>();
            Samples = new Dictionary<string, List<PerformanceTestSample>>();
        }

        public void InitializeMeasurements<T>() where T : MonoBehaviour
        {
            // A repeated start while a test runs returns early and keeps the first test's
            // attribute values.
            if (m_MeasurementState != State.Finished)
                return;

            var type = typeof (T);
            var testAttribute = Attribute.GetCustomAttribute(type, typeof (PerformanceTestAttribute)) as PerformanceTestAttribute;
            // A type without the attribute throws here and leaves the state Finished.
            if (testAttribute == null)
            {
                throw new NotPerformanceTestException(type);
            }
            TestCategory = testAttribute.Category;
            TestVersion = testAttribute.Version;
            m_PrintSamples = testAttribute.PrintSamples;
            m_MeasurementState = State.Started;
        }

        public void FinishMeasurements()
        {
            if (m_MeasurementState == State.Finished)
            {
                throw new InvalidPerformanceTestState("PerformanceTest measurements not started");
            }
            // Printing must come before the reset, because PrintSamples throws once the state is
            // Finished.
            if (m_PrintSamples)
            {
                PrintSamples();
            }
            Samples = new Dictionary<string, List<PerformanceTestSample>>();
            m_TimeWatches = new Dictionary<string, TimeWatch>();
            m_MeasurementState = State.Finished;

            // Only MeasureFrameTime sets this field, so a test that never measured frames has
            // nothing to destroy.
            if (m_MeasurementGameObject == null)
                return;

            MonoBehaviour.Destroy(m_MeasurementGameObject);
        }

        public void MeasureFrameTime(int frameCount)
        {
            // The added script drives the timing from its Update calls and calls
            // PerformanceTest.End itself when it reaches the frame count.
            m_MeasurementGameObject = new GameObject("FrameTimeMeasurementGameObject");
            var measurementScript = m_MeasurementGameObject.AddComponent<TimeMeasurementScript>();
            measurementScript.SetFrameCount(frameCount);
        }

        public void StartTimer(string sampleGroup)
        {
            TimeWatch timer = GetTimeWatchForSampleGroup(sampleGroup);
            if (timer.IsRunning)
            {
                throw new InvalidPerformanceTestState("PerformanceTest timer already started for: " + sampleGroup);
            }
            timer.Start();
        }

        public void RecordElapsedTime(string sampleGroup, float multiplier)
        {
            // Both checks give the same error: either the group has no watch or its watch is
            // stopped.
            if (!m_TimeWatches.ContainsKey(sampleGroup))
            {
                throw new InvalidPerformanceTestState("PerformanceTest timer not started for: " + sampleGroup);
            }
            TimeWatch timer = m_TimeWatches[sampleGroup];
            if (!timer.IsRunning)
            {
                throw new InvalidPerformanceTestState("PerformanceTest timer not started for: " + sampleGroup);
            }
            timer.Stop();
            // Context is attached only when both name and value are set. Otherwise the sample is
            // recorded without context.
            if (timer.ContextName != null && timer.ContextValue != null)
            {
                RecordSample(sampleGroup, timer.Delta * multiplier, timer.ContextName, timer.ContextValue);
            }
            else
            {
                RecordSample(sampleGroup, timer.Delta * multiplier);
            }
            timer.Start();
        }

        public void SetContextForTimer(string sampleGroup, string context, string contextValue)
        {
            // Creates the watch if needed, so context can be set before the timer starts. It stays
            // on the watch across laps until it is changed.
            var timer = GetTimeWatchForSampleGroup(sampleGroup);
            timer.ContextName = context;
            timer.ContextValue = contextValue;
        }

        public void RecordSample(string sampleGroup, double value)
        {
            // Groups are created with their first sample, so recording needs no timer or earlier
            // registration.
            if (!Samples.ContainsKey(sampleGroup))
            {
                Samples.Add(sampleGroup, new List<PerformanceTestSample>());
            }
            List<PerformanceTestSample> samples = Samples[sampleGroup];
            var perfSample = new PerformanceTestSample();
            perfSample.Value = value;
            samples.Add(perfSample);
        }

        public void RecordSample(string sampleGroup, double value, string context, string contextValue)
        {
            if (!Samples.ContainsKey(sampleGroup))
            {
                Samples.Add(sampleGroup, new List<PerformanceTestSample>());
            }
            List<PerformanceTestSample> samples = Samples[sampleGroup];
            var perfSample = new PerformanceTestSample();
            perfSample.Value = value;
            perfSample.ContextName = context;
            perfSample.ContextValue = contextValue;
            samples.Add(perfSample);
        }

        public string GetTestCategory()
        {
            return TestCategory;
        }

        public void SetTestCategory(string category)
        {
            TestCategory = category;
        }

        public string GetTestVersion()
        {
            return TestVersion;
        }

        public void SetTestVersion(string version)
        {
            TestVersion = version;
        }

        public void PrintSamples()
        {
            // Printing is allowed only while a test is started, which is why FinishMeasurements
            // prints before resetting.
            if (m_MeasurementState == State.Finished)
            {
                throw new InvalidPerformanceTestState("PerformanceTest measurements not started");
            }

            string messageText = "";

            foreach (string sampleGroup in Samples.Keys)
            {
                if (Samples[sampleGroup].Count == 0)
                {
                    continue;
                }
                // The header shows the first sample's context name for the whole group.
                var contextName = Samples[sampleGroup].ToArray()[0].ContextName;
                if (contextName != null)
                {
                    // For example, the group FrameTime with context FrameNumber produces:
                    // FrameTime [FrameNumber: value]: [1:16.7], [2:16.5].
                    messageText += sampleGroup + " [" + contextName + ": value]: ";
                }
                else
                {
                    messageText += sampleGroup + ": ";
                }

                foreach (var sample in Samples[sampleGroup])
                {
                    if (sample.ContextValue != null)
                    {
                        messageText += "[" + sample.ContextValue + ":" + sample.Value.ToString("F1") + "], ";
                    }
                    else
                    {
                        messageText += sample.Value.ToString("F1") + ", ";
                    }
                }
                // Removes the separator after the last value. Values are shown with one decimal.
                messageText = messageText.TrimEnd(',', ' ');
                messageText += "\n";
            }
            #pragma warning disable HAA0603
            Debug.Log(messageText);
            #pragma warning restore HAA0603
        }

        public TimeWatch GetTimeWatchForSampleGroup(string sampleGroup)
        {
            TimeWatch timeWatch;
            // Creates a watch on first request, backed by real time since startup.
            if (!m_TimeWatches.ContainsKey(sampleGroup))
            {
                timeWatch = new TimeWatch(new UnityTimeProvider());
                m_TimeWatches.Add(sampleGroup, timeWatch);
            }
            else
            {
                timeWatch = m_TimeWatches[sampleGroup];
            }
            return timeWatch;
        }
    }

    /// <summary>
    /// Thrown by InitializeMeasurements when T lacks PerformanceTestAttribute.
    /// </summary>
    public class NotPerformanceTestException : Exception
    {
        public NotPerformanceTestException(System.Type type) :
            base(string.Concat(type.FullName, " does not have PerformanceTest attribute"))
        {
        }
    }

    /// <summary>
    /// Thrown for out-of-order calls: finishing or printing with no start, starting a running
    /// timer, or recording from a stopped or unknown timer.
    /// </summary>
    public class InvalidPerformanceTestState : Exception
    {
        public InvalidPerformanceTestState(string message) :
            base(message)
        {
            
        }
    }
}
