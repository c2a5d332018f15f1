/*
 * Drives the PerformanceTest API through one full recorded test and through calls made in the
 * wrong state. Samples are read inside the onTestEnded callback, because once the test ends the
 * recorded samples are empty. The handler is removed in finally so the static event does not keep
 * it for later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.PerformanceTesting;
using Xunit;

namespace Tests.PerformanceTesting
{
    public class PerformanceTestTests
    {
        /// <summary>
        /// Only classes carrying this attribute can be started, and its Category is what
        /// TestCategory reports.
        /// </summary>
        [PerformanceTest(Category = "Frames", Version = "2")]
        private class FrameTest : MonoBehaviour
        {
        }

        private class NoTest : MonoBehaviour
        {
        }

        [Fact]
        public void FrameTimesAreRecordedPerFrameUntilTheTestEnds()
        {
            Dictionary<string, List<PerformanceTestSample>> samples = null;
            PerformanceTest.PerformanceTestCallbackFunction ended = () => samples = PerformanceTest.GetRecordedSamples();
            PerformanceTest.onTestEnded += ended;
            try
            {
                PerformanceTest.Start<FrameTest>();
                Assert.Equal("Frames", PerformanceTest.TestCategory);
                using (PerformanceTest.MeasureTime("Setup", 2))
                {
                    Thread.Sleep(20);
                }
                // Six frames are run, but only the three requested frame times are recorded,
                // numbered 1 to 3 under FrameNumber. After the last one the test ends by itself,
                // its measurement GameObject is gone and the sample store is cleared.
                PerformanceTest.MeasureFrameTime(3);
                for (int i = 0; i < 6; i++)
                {
                    PlayerLoopHost.RunFrame();
                }
            }
            finally
            {
                PerformanceTest.onTestEnded -= ended;
            }

            Assert.NotNull(samples);
            Assert.Equal(new[] { "1", "2", "3" }, samples["FrameTime"].Select(s => s.ContextValue));
            Assert.All(samples["FrameTime"], s => Assert.Equal("FrameNumber", s.ContextName));
            Assert.Single(samples["TotalTime"]);
            // The block sleeps 20 ms with a count of 2, and the expected lower bound of 35 lies
            // under 2 × 20 = 40.
            Assert.InRange(samples["Setup"].Single().Value, 35.0, 10000.0);
            Assert.Null(GameObject.Find("FrameTimeMeasurementGameObject"));
            Assert.Empty(PerformanceTest.GetRecordedSamples());
        }

        [Fact]
        public void WrongUseIsRefused()
        {
            Assert.Throws<NotPerformanceTestException>(() => PerformanceTest.Start<NoTest>());
            Assert.Throws<InvalidPerformanceTestState>(() => PerformanceTest.End());
            Assert.Throws<InvalidPerformanceTestState>(() => PerformanceTest.RecordElapsedTime("never started"));

            PerformanceTest.Start<FrameTest>();
            PerformanceTest.StartTimer("Load");
            // While the Load timer runs, a second StartTimer or MeasureTime with the same name is
            // refused.
            Assert.Throws<InvalidPerformanceTestState>(() => PerformanceTest.StartTimer("Load"));
            Assert.Throws<InvalidPerformanceTestState>(() => PerformanceTest.MeasureTime("Load"));
            // Ending here closes the open test so that later tests can start one.
            PerformanceTest.End();
        }
    }
}
