/*
 * The runner is created on the first StartCoroutine and then reused, so coroutines from anywhere
 * share one MonoBehaviour.
 */
using System.Collections;
using UnityEngine;

namespace VLPaint.PelmeNo
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours, on one hidden object kept across
    /// scenes.
    /// </summary>
    public static class VLCoroutineManager
    {
        private class Runner : MonoBehaviour { }

        private static Runner _runner;

        private static Runner GetRunner()
        {
            // Unity's overloaded null check also catches a runner whose object was destroyed, and
            // a new runner is made then.
            if (_runner == null)
            {
                GameObject go = new GameObject("VLCoroutineManager");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            return _runner;
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return GetRunner().StartCoroutine(routine);
        }

        public static void StopCoroutine(IEnumerator routine)
        {
            // Stopping before anything has started does nothing and creates no runner.
            if (_runner != null)
            {
                _runner.StopCoroutine(routine);
            }
        }
    }
}
