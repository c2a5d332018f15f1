/*
 * Static logging helpers; LogIdx writes to Unity's error log with a running counter, so the first
 * call prints "0:message" and the next "1:message".
 */
using UnityEngine;

namespace AIAssistant
{
    public class DebugLog
    {
        static int idx = 0;

        public static void LogIdx(string log)
        {
            Debug.LogError(string.Format("{0}:{1}", idx++, log)); 
        }

        public static void Info(string log)
        {
        }
        public static void Error(string log)
        {
        }
        public static void Warning(string log)
        {
        }
    }
}
