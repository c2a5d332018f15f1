/*
 * Exercises the localization manager through temporary CSV files. Each test registers a module
 * from a file, switches the shared, static current language by code, and reads terms back through
 * the module or through the manager by module name. The last test checks that a data object
 * nothing refers to any more is collected and then skipped by the data manager's update passes.
 */
using System;
using System.IO;
using System.Threading;
using Localization;
using Localization.Loc;
using Xunit;

namespace Tests.Localization
{
    public class LocalizationTests
    {
        /// <summary>
        /// Writes the text to a uniquely named file in the temp folder and returns its path; these
        /// tests never delete the files.
        /// </summary>
        private static string WriteCsv(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RegisteredModuleTranslatesInTheLanguageSetByCode()
        {
            // The Quote row shows CSV quoting: doubled quotes inside a quoted field become one
            // quote, and a quoted field can hold a line break, as the English and Chinese
            // assertions below expect.
            string path = WriteCsv("Key,Type,Desc,English [en],Chinese [zh-CN]\nSave,Text,,Save,保存\nQuote,Text,,\"Yes, \"\"now\"\"\",\"是\n现在\"\n");
            LocalizationInstance module = LocalizationManager.RegisterModule("TestModule", path);

            LocalizationManager.SetLanguageByCode("en");
            Assert.Equal("Save", module.Get("Save"));
            Assert.Equal("Yes, \"now\"", LocalizationManager.Get("TestModule", "Quote"));
            Assert.Equal("English", LocalizationManager.GetLanguage());

            LocalizationManager.SetLanguageByCode("zh-CN");
            Assert.Equal("保存", module.Get("Save"));
            Assert.Equal("是\n现在", module.Get("Quote"));
            // A key absent from the module and a module never registered both give an empty string
            // rather than an error.
            Assert.Equal("", module.Get("Missing"));
            Assert.Equal("", LocalizationManager.Get("NotRegistered", "Save"));
        }

        [Fact]
        public void RightToLeftTextIsWrappedAndReversedOnlyWhenAsked()
        {
            string path = WriteCsv("Key,Arabic [ar]\nHello,ab cd ef\n");
            LocalizationInstance module = LocalizationManager.RegisterModule("RtlModule", path);
            LocalizationManager.SetLanguageByCode("ar");

            Assert.True(LocalizationManager.IsRight2Left);
            Assert.Equal("ab cd ef", module.GetTermTranslation("Hello", false));
            // With a width of 5, "ab cd ef" wraps to "ab cd" and "ef", and each line is reversed
            // character by character, giving "dc ba" and "fe".
            Assert.Equal("dc ba\nfe", module.GetTermTranslation("Hello", true, 5));
            // Put back to English, because the current language is shared by every later test.
            LocalizationManager.SetLanguageByCode("en");
        }

        private class Ticked : DataBase
        {
            public static int Updates;

            public override void Update()
            {
                Updates++;
            }
        }

        [Fact]
        public void ADataObjectThatGameCodeDropsIsFreedAndNoLongerUpdated()
        {
            // Made and dropped on another thread, so no reference to it is left on this thread's stack.
            WeakReference dropped = null;
            var maker = new Thread(() => dropped = new WeakReference(new Ticked()));
            maker.Start();
            maker.Join();
            DataMgr.GetInstance().LateUpdate();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The second collection frees objects whose finalizers ran after the first.
            GC.Collect();
            // Updates is static, so this snapshot must stay unchanged through the update passes
            // below.
            int updates = Ticked.Updates;
            DataMgr.GetInstance().Update();
            DataMgr.GetInstance().LateUpdate();

            Assert.False(dropped.IsAlive);
            Assert.Equal(updates, Ticked.Updates);
        }
    }
}
