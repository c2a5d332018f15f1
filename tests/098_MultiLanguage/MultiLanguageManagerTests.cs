/*
 * Checks that the language manager reads key=value lines from the chosen language's GB2312 ini
 * file and raises its change event. Loading finishes over several frames, so the test pumps frames
 * until the event count reaches its target. The handler is removed and the singleton released
 * afterwards.
 */
using System;
using System.IO;
using System.Text;
using MultiLanguage;
using UnityEngine;
using Xunit;

namespace Tests.Language
{
    public class MultiLanguageManagerTests
    {
        [Fact]
        public void TextsOfTheChosenLanguageAreReadFromItsIniFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "language-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The file holds a comment line, a normal entry, a value containing '=' and a line
            // with no separator, so each parsing case is covered.
            File.WriteAllText(Path.Combine(folder, "zh.ini"), "#comment=skip\nFILE_OPEN=打开\nFORMULA=a=b\nno separator\n", Encoding.GetEncoding("GB2312"));
            File.WriteAllText(Path.Combine(folder, "en.ini"), "FILE_OPEN=Open\n", Encoding.GetEncoding("GB2312"));
            MultiLanguageManager manager = MultiLanguageManager.Instance;
            int changed = 0;
            EventHandler onChanged = (s, e) => changed++;
            manager.OnLanguageChanged += onChanged;
            try
            {
                manager.Initialize(folder);
                manager.SetLanguage("zh");
                // A first load raises the event three times; the loop waits for three events, for
                // at most about 3 s.
                for (int i = 0; i < 300 && changed < 3; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    PlayerLoopHost.RunFrame();
                }

                Assert.Equal(3, changed);
                Assert.Equal("zh", manager.CurrentLanguageType);
                Assert.Equal("打开", manager.GetStringByID("FILE_OPEN"));
                // Only the first '=' splits a line, so the value keeps the rest.
                Assert.Equal("a=b", manager.GetStringByID("FORMULA"));
                // The '#' line is not loaded, so its id comes back unchanged, as for any unknown
                // id.
                Assert.Equal("#comment", manager.GetStringByID("#comment"));
                string missing;
                Assert.False(manager.TryGetStringByID("no separator", out missing));

                // Asking again for the current language raises no event.
                manager.SetLanguage("zh");
                Assert.Equal(3, changed);
                manager.SetLanguage("en");
                for (int i = 0; i < 300 && changed < 5; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    PlayerLoopHost.RunFrame();
                }
                Assert.Equal("Open", manager.GetStringByID("FILE_OPEN"));
                // en has no FORMULA entry, so the zh value is gone and the id itself comes back.
                Assert.Equal("FORMULA", manager.GetStringByID("FORMULA"));
            }
            finally
            {
                manager.OnLanguageChanged -= onChanged;
                manager.Release();
                Directory.Delete(folder, true);
            }
        }
    }
}
