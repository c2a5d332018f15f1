/*
 * One recorded value, optionally labeled by a context name and value.
 */
using System;

namespace UnityEngine.PerformanceTesting
{
    [Serializable]
    public class PerformanceTestSample
    {
        public double Value { get; set; }
        public string ContextName { get; set; } 
        public string ContextValue { get; set; } 
    }
}
