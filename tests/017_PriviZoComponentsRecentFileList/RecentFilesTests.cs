/*
 * Checks the recent file list: pinned files come first, then the newest, cut to a limit. The list
 * is kept in its text file and read back by a new instance, changes are refused until Load has
 * succeeded, and entries for missing files are dropped. Each test works in its own temporary
 * folder, deleted in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using PriviZo.Components.RecentFileList;
using Xunit;

namespace Tests.RecentFileList
{
    public class RecentFilesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "recent-" + Guid.NewGuid().ToString("N"));

        public RecentFilesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void PinnedFirstNewestNextLimitedAndSavedAcrossALoad()
        {
            string listPath = Path.Combine(_dir, "RecentFileList.txt");
            // With a limit of 2, the pinned /a stays first and, of /b and /c, only the newer /c is
            // kept.
            var recent = new RecentFiles(listPath, 2);
            recent.Load();
            recent.Add(new RecentFile("/a.pptx", new DateTime(2020, 1, 1)) { IsPinned = true });
            recent.Add(new RecentFile("/b.pptx", new DateTime(2021, 1, 1)));
            recent.Add(new RecentFile("/c.pptx", new DateTime(2022, 1, 1)));

            Assert.Equal(new[] { "/a.pptx", "/c.pptx" }, recent.AllFiles.Select(f => f.FilePath));

            // A second instance on the same file sees the list without any explicit save, so Add
            // itself writes the file.
            var reloaded = new RecentFiles(listPath, 2);
            reloaded.Load();
            Assert.Equal(new[] { "/a.pptx", "/c.pptx" }, reloaded.AllFiles.Select(f => f.FilePath));
            Assert.True(reloaded.Get("/a.pptx").IsPinned);
        }

        [Fact]
        public void ChangesBeforeLoadAreRefused()
        {
            var recent = new RecentFiles(Path.Combine(_dir, "list.txt"));

            Assert.Throws<ApplicationException>(() => recent.Add(new RecentFile("/a.pptx")));
        }

        [Fact]
        public void AListBusyAtLoadIsNotOverwrittenAndLoadsOnASecondTry()
        {
            string listPath = Path.Combine(_dir, "RecentFileList.txt");
            var first = new RecentFiles(listPath);
            first.Load();
            first.Add(new RecentFile("/a.pptx"));
            var recent = new RecentFiles(listPath);
            // FileShare.None holds the file exclusively, so Load fails with an IOException and the
            // list stays unloaded, which the refused Add below shows; the second Load then reads
            // /a unchanged.
            using (File.Open(listPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.ThrowsAny<IOException>(() => recent.Load());
            }

            Assert.Throws<ApplicationException>(() => recent.Add(new RecentFile("/b.pptx")));
            recent.Load();
            Assert.Equal(new[] { "/a.pptx" }, recent.AllFiles.Select(f => f.FilePath));
        }

        [Fact]
        public void RemoveInvalidDropsFilesThatNoLongerExist()
        {
            string existing = Path.Combine(_dir, "kept.pptx");
            // An empty file is enough, since only its existence counts.
            File.WriteAllText(existing, "");
            var recent = new RecentFiles(Path.Combine(_dir, "list.txt"));
            recent.Load();
            recent.Add(new RecentFile(existing));
            recent.Add(new RecentFile(Path.Combine(_dir, "gone.pptx")));

            recent.RemoveInvalid();

            Assert.Equal(new[] { existing }, recent.AllFiles.Select(f => f.FilePath));
        }
    }
}
