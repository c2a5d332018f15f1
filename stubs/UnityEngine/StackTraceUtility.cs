// Stands in for Unity's UnityEngine.StackTraceUtility: the current call stack as text.
namespace UnityEngine
{
    public static class StackTraceUtility
    {
        /// <summary>The caller's stack, one frame a line, this call left out.</summary>
        public static string ExtractStackTrace()
        {
            return new System.Diagnostics.StackTrace(1, true).ToString();
        }
    }
}
