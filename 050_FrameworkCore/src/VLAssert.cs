/*
 * Logging helpers that append the caller's file, method and line to each Unity log message. There
 * are also checks for a false condition or a null reference, which return a flag so callers can
 * branch on failure.
 */
using UnityEngine;
using System.Diagnostics;

namespace FrameworkCore
{
    public static class VLAssert
    {
        /// <summary>
        /// The caller fields default to empty text and 0 unless filled in; the message comes first,
        /// then file, method and line on a second line, separated by tabs.
        /// </summary>
        static public void Log(string message, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
            UnityEngine.Debug.LogFormat("{0}\nFile:{1}\t Method:{2}\t Line:{3}", message, file, method, line);
        }

        static public void LogWarning(string message, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
            UnityEngine.Debug.LogWarningFormat("{0}\nFile:{1}\t Method:{2}\t Line:{3}", message, file, method, line);
        }

        static public void LogError(string message, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
            UnityEngine.Debug.LogErrorFormat("{0}\nFile:{1}\t Method:{2}\t Line:{3}", message, file, method, line);
        }

        static public void LogAssertion(string message, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
        }

        /// <summary>
        /// Returns true when the condition fails, so the usual use is "if (VLAssert.Assert(ok))
        /// return;"; IfAssertFail behaves the same.
        /// </summary>
        static public bool Assert(bool condition , [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
            if (!condition)
            {
                LogAssertion("condition is false", file, method, line);
            }

            return !condition;
        }

        static public bool IfAssertFail(bool condition, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0)
        {
            if (!condition)
            {
                LogAssertion("condition is false", file, method, line);
            }

            return !condition;
        }

        /// <summary>
        /// Extension method on any reference type: returns true for null after passing the caller
        /// details to LogAssertion, and false otherwise.
        /// </summary>
        static public bool IsNull<T>(this T obj, [CallerFilePath]string file = "", [CallerMemberName]string method = "", [CallerLineNumber]int line = 0) where T : class
        {
            if (obj == null)
            {
                LogAssertion("object is null", file, method, line);
                return true;
            }
            else
            {
                return false;
            }
        }//IsNull
    }
}
