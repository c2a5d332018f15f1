/*
 * A yield instruction that adds a new T component on its own GameObject. It keeps a coroutine
 * waiting until PerformanceTest.End raises onTestEnded.
 */
using UnityEngine;

namespace UnityEngine.PerformanceTesting
{
    public class MonoBehaviourPerformanceTest<T> : CustomYieldInstruction where T : MonoBehaviour
    {
        private bool m_WaitTestToFinish;

        public MonoBehaviourPerformanceTest()
        {
            var gameObj = new GameObject("MonoBehaviourPerformanceTest: " + typeof(T).FullName);
            gameObj.AddComponent<T>();

            m_WaitTestToFinish = true;
            // The wait ends only through this handler. End invokes it before measurements are
            // finished.
            PerformanceTest.onTestEnded += FinishTest;
        }

        private void FinishTest()
        {
            m_WaitTestToFinish = false;
        }

        public override bool keepWaiting
        {
            get
            {
                return m_WaitTestToFinish;
            }
        }
    }
}
