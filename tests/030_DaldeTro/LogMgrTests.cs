/*
 * Tests LogMgr's callback conditions. A condition's log type and text decide which Unity log
 * messages reach its callback, and its file name travels on each LogInfo. A callback whose
 * MonoBehaviour has been destroyed no longer runs. Conditions are held globally by the singleton,
 * so each test removes its own.
 */
using System.Collections.Generic;
using DaldeTro;
using UnityEngine;
using Xunit;

namespace Tests.DaldeTro
{
    public class LogMgrTests
    {
        /// <summary>
        /// A MonoBehaviour, so that the object owning the Hear callback can be destroyed partway
        /// through a test.
        /// </summary>
        private class Listener : MonoBehaviour
        {
            public readonly List<LogMgr.LogInfo> Heard = new List<LogMgr.LogInfo>();

            public void Hear(LogMgr.LogInfo info)
            {
                Heard.Add(info);
            }
        }

        [Fact]
        public void ConditionCallsBackOnlyForMatchingLogsAndNamesItsFile()
        {
            var heard = new List<LogMgr.LogInfo>();
            var condition = new LogMgr.ConditionAndCallBack();
            condition.objCondition.eType = LogType.Warning;
            condition.objCondition.strLogString = "disk";
            condition.objCondition.strLogFile = "Disk";
            condition.pCallBack = heard.Add;
            LogMgr.Instance.AddCallBackCondition(condition);
            try
            {
                // Only the first of these has both the warning type and the condition's text; the
                // error differs in type, the last in text.
                Debug.LogWarning("disk full");
                Debug.LogError("disk full");
                Debug.LogWarning("network down");
            }
            finally
            {
                LogMgr.Instance.DelCallBackCondition(condition);
            }
            // Logged after the condition was removed, so it must not be heard.
            Debug.LogWarning("disk full again");

            LogMgr.LogInfo info = Assert.Single(heard);
            Assert.Equal("disk full", info.strLogString);
            Assert.Equal("Disk", info.strLogFile);
            // ParseLines must run before GetLines. It frames the entry as a begin marker, a header
            // with the type and message, the stack, and an end marker that keeps its newline.
            info.ParseLines();
            List<string> lines = info.GetLines();
            Assert.Equal("-------Log Begin-------", lines[0]);
            Assert.StartsWith("===  Warning at [", lines[1]);
            Assert.EndsWith("]===: disk full", lines[1]);
            Assert.StartsWith("===Stack===:", lines[2]);
            Assert.Equal("------- Log End -------\n", lines[lines.Count - 1]);
        }

        [Fact]
        public void CallbackOfDestroyedObjectIsDropped()
        {
            var listener = new GameObject("Listener").AddComponent<Listener>();
            var condition = new LogMgr.ConditionAndCallBack();
            condition.objCondition.strLogString = "listener test";
            condition.pCallBack = listener.Hear;
            LogMgr.Instance.AddCallBackCondition(condition);

            Debug.Log("listener test 1");
            // DestroyImmediate destroys the object at once, so the second log arrives after the
            // listener is gone and its callback is skipped.
            Object.DestroyImmediate(listener.gameObject);
            Debug.Log("listener test 2");

            Assert.Single(listener.Heard);
            LogMgr.Instance.DelCallBackCondition(condition);
        }
    }
}
