using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTParse;
using SylaTec.LO;
using UnityEngine;
using Xunit;

namespace Tests.SylaTec
{
    // The LO parse manager as the editor starts it (LOParseManager.Initialize with its temp folder): a two-page deck
    // saved to .pptx (the pages' pictures and notes in an ODP that the LO SDK has LibreOffice convert), then read back
    // page by page through 093's import.
    public class LOSaveTests : IClassFixture<Tests.Resources.ResFactoryFixture>
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "losave_" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ADeckSavedAsPptxIsReadBackPageByPage()
        {
            FileInstance deck = NewDeck(out GameObject camera);
            FileManager files = FileManager.Instance;
            files.CreateBlankPage(deck);
            deck.GetPage(0).NoteContent = "First page notes";
            bool? saved = null;
            files.OnFileSaveCompeleted += (s, e) => saved = e.Result;
            string path = Path.Combine(dir, "deck.pptx");

            LOParseManager.Instance.SaveStart(deck, path);
            RunFramesUntil(() => saved != null, 3);
            var ids = new[] { deck.GetPage(0).PageID, deck.GetPage(1).PageID };
            files.CloseFile(deck);
            UnityEngine.Object.DestroyImmediate(camera);
            PlayerLoopHost.RunFrame();

            Assert.True(saved);
            var pages = new List<ParsePageCompeletedEventArgs>();
            var done = new ManualResetEvent(false);
            var parser = new LOPPTParser("{\"log_path\":\"" + dir + "/Log/\",\"cache_dir\":\"" + dir + "/lo_cache/\"}", Path.Combine(dir, "PPTEditor"), Path.Combine(dir, "Read"), Path.Combine(dir, "pp"), Path.Combine(dir, "Log"));
            var client = new LOParseClient(Path.Combine(dir, "PPTEditor"), Path.Combine(dir, "Read"), null);
            client.OnParsePageCompletedEvent += (s, e) => { lock (pages) pages.Add(e); };
            client.OnParseCompletedEvent += (s, e) => done.Set();
            parser.FileCreator = new LOFileCreator();
            parser.ParseClient = client;
            parser.Initialize();
            parser.ParseStart(path, -1);
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)));
            Assert.Equal(2, pages.Count);
            // Each page comes back with the editor's own data of it (nd:e3d, the page picture's appended copy that the SDK keeps).
            Assert.Equal(ids, pages.OrderBy(p => p.PageIndex).Select(p => LOParseManager.Instance.ConvertStr2PageData(((LOSlidePageData)p.SlidePageData).NdE3dStr).PageID));
            Directory.Delete(dir, true);
        }

        // A backup of the deck (071's AutoBackup) started while its save is still under way: both report their end.
        [Fact]
        public void ASaveAndABackupUnderWayTogetherBothReportTheirEnd()
        {
            FileInstance deck = NewDeck(out GameObject camera);
            FileManager files = FileManager.Instance;
            bool? saved = null, backedUp = null;
            EventHandler<FileSavedEventArgs> save = (s, e) => saved = e.Result;
            EventHandler<FileBackupedEventArgs> backup = (s, e) => backedUp = e.Result;
            files.OnFileSaveCompeleted += save;
            files.OnFileBackupCompeleted += backup;

            LOParseManager.Instance.SaveStart(deck, Path.Combine(dir, "deck.pptx"));
            LOParseManager.Instance.SaveStart(deck, Path.Combine(dir, "backup.pptx"), true);
            RunFramesUntil(() => saved != null && backedUp != null, 1);
            files.OnFileSaveCompeleted -= save;
            files.OnFileBackupCompeleted -= backup;
            files.CloseFile(deck);
            UnityEngine.Object.DestroyImmediate(camera);
            PlayerLoopHost.RunFrame();

            Assert.True(saved);
            Assert.True(backedUp);
            Directory.Delete(dir, true);
        }

        /// <summary>The editor's file and LO parse managers as its start makes them, with the scene's main camera; then a new deck.</summary>
        private FileInstance NewDeck(out GameObject camera)
        {
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            // The editor's start (071 AppManager) reads Loom.Current, which makes the main-thread dispatcher.
            Assert.NotNull(ND3DPPTCommon.Loom.Current);
            // The editor scene's main camera, which the page pictures are taken through.
            camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            FileManager files = FileManager.Instance;
            files.Initialize("");
            LOParseManager.Instance.Initialize(Path.Combine(dir, "Temp"));
            FileInstance deck = null;
            files.OnFileCreateCompeleted += (s, e) => deck = e.File;
            files.Create(true);
            return deck;
        }

        /// <summary>Frames until done, for the given minutes at most.</summary>
        private static void RunFramesUntil(Func<bool> done, int minutes)
        {
            DateTime end = DateTime.Now.AddMinutes(minutes);
            while (!done() && DateTime.Now < end)
            {
                PlayerLoopHost.RunFrame();
                Thread.Sleep(5);
            }
        }
    }
}
