/*
 * Covers the Common helpers: log lines filtered by a minimum level and appended to a file named by
 * the date, the coroutine helper's end-of-frame actions and frame waits, JSON readers that fall
 * back to defaults, and fields set from JSON by their names.
 */
using System;
using System.IO;
using Common;
using CommonLog = Common.LogHelper;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Common
{
    public class CommonTests
    {
        [Fact]
        public void LogHelperAppendsLevelsFromTheMinimumToTheDatedFile()
        {
            // The log file is named after today's date as yyyyMMdd, and the file is appended to,
            // so a fresh GUID marker keeps this run's lines apart from earlier runs.
            string path = Path.Combine(CommonLog.fileFolderPath, DateTime.Now.ToString("yyyyMMdd") + ".log");
            string marker = Guid.NewGuid().ToString();
            // With Warning as the minimum, the Info line is dropped and the Warning line is
            // written; the level is set back to Info afterwards.
            CommonLog._logType = CommonLog.LogType.Warning;

            CommonLog.Info(this, "info " + marker);
            CommonLog.Warning(this, "warn {0} " + marker, 1);
            CommonLog._logType = CommonLog.LogType.Info;

            string text = File.ReadAllText(path);
            Assert.DoesNotContain("info " + marker, text);
            // The written line carries the level, the caller's type taken from the object passed,
            // and the format text as given, with "{0}" still in it.
            Assert.Contains("  Warning -- [Object:Tests.Common.CommonTests] : warn {0} " + marker, text);
        }

        [Fact]
        public void MyCoroutineRunsLateActionsAtTheFrameEndAndWaitsFrames()
        {
            int late = 0;
            bool waited = false;
            MyCoroutine.Instance.DoAtLastInThisFrame(() => late++);
            MovementEffects.Timing.RunCoroutine(MyCoroutine.Instance.WaitFrame(3, () => waited = true));

            // After one frame the late action has run once; the three-frame wait has not finished
            // after the second frame but has after the fifth, and the late action is still at 1,
            // so it runs only once.
            PlayerLoopHost.RunFrame();
            Assert.Equal(1, late);
            PlayerLoopHost.RunFrame();
            Assert.False(waited);
            for (int i = 0; i < 3; i++)
            {
                PlayerLoopHost.RunFrame();
            }
            Assert.True(waited);
            Assert.Equal(1, late);
        }

        [Fact]
        public void JsonReadsGiveDefaultsForMissingKeysAndFieldsAreSetByName()
        {
            // "count" holds "x", which is not a number, so the int reader gives 0; a missing key
            // gives an empty string from the string reader and null from the array reader.
            JObject obj = JObject.Parse("{\"name\":\"a\",\"count\":\"x\",\"list\":[1,2]}");
            Assert.Equal("a", JsonHelperUtility.GetJObjStrValByKey(obj, "name"));
            Assert.Equal(string.Empty, JsonHelperUtility.GetJObjStrValByKey(obj, "none"));
            Assert.Equal(0, JsonHelperUtility.GetJObjIntValByKey(obj, "count"));
            Assert.Equal(2, JsonHelperUtility.GetJArrayByKey(obj, "list").Count);
            Assert.Null(JsonHelperUtility.GetJArrayByKey(obj, "none"));

            // Keys are matched to private fields by name: "Right" is parsed into the enum, the
            // string "3" into an int, and "other", which has no field, is passed over without
            // error.
            Settings settings = SerializeUtility.SetClassFiledFromJson("{\"kind\":\"Right\",\"size\":\"3\",\"other\":1}", new Settings());
            Assert.Equal(Side.Right, settings.Kind);
            Assert.Equal(3, settings.Size);
        }

        public enum Side
        {
            Left,
            Right,
        }

        /// <summary>
        /// Settings exposes only getters, so its fields can be set only by the name-based setter.
        /// </summary>
        private class Settings
        {
            private Side kind = Side.Left;
            private int size;

            public Side Kind { get { return kind; } }
            public int Size { get { return size; } }
        }
    }
}
