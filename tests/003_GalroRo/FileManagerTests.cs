using System;
using System.IO;
using GalroRo;
using PriviZo.PPTFile;
using UnityEngine;
using Xunit;

namespace Tests.GalroRoParts
{
    // The file manager as the editor starts it (the program's start has built the container and registered the
    // assemblies): a deck made new, saved, saved as, closed and opened again through the scene adapter (074) and the
    // scene manager (022), with its events.
    public class FileManagerTests : IClassFixture<Tests.Resources.ResFactoryFixture>, IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "deck003_" + Guid.NewGuid().ToString("N"));

        public FileManagerTests()
        {
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            FileManager.Instance.Initialize("");
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            FileManager.Instance.CloseFile(FileManager.Instance.CurrentFile);
            PlayerLoopHost.RunFrame();
            Directory.Delete(dir, true);
        }

        private static void RunFramesUntil(Func<bool> done)
        {
            Tests.Resources.ResourceServerFixture.RunFramesUntil(done);
            Assert.True(done());
        }

        [Fact]
        public void ADeckIsMadeSavedClosedAndOpenedAgain()
        {
            FileManager files = FileManager.Instance;
            FileInstance created = null;
            files.OnFileCreateCompeleted += (s, e) => created = e.File;
            files.Create(true);
            files.CreateBlankPage(created);
            Assert.Same(created, files.CurrentFile);
            Assert.Equal(2, created.PageCount);

            string path = Path.Combine(dir, "deck.3dpp"), copy = Path.Combine(dir, "copy.3dpp");
            bool? saved = null;
            files.OnFileSaveCompeleted += (s, e) => saved = e.Result;
            files.SetFileIsDirty(created, true);
            files.Save(created, path);
            RunFramesUntil(() => saved != null);
            Assert.True(saved);
            Assert.False(files.GetFileIsDirty(created));
            saved = null;
            files.Save(created, copy);
            RunFramesUntil(() => saved != null);
            Assert.True(File.Exists(copy));

            FileInstance closed = null;
            files.OnFileCloseCompeleted += (s, e) => closed = e.File;
            files.CloseFile(created);
            Assert.Same(created, closed);
            Assert.Null(files.CurrentFile);

            FileInstance opened = null;
            files.OnFileOpenCompeleted += (s, e) => opened = e.Result ? e.File : null;
            files.Open(Path.Combine(dir, "missing.3dpp"));
            Assert.Equal(0, files.FileCount);
            files.Open(path);
            RunFramesUntil(() => opened != null);
            Assert.Equal(path, opened.FilePath);
            Assert.Equal(2, opened.PageCount);
            Assert.Same(opened, files.GetFile(path));
        }
    }
}
