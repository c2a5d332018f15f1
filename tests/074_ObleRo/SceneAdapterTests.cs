/*
 * Resolves ND3DPAdapter from the Autofac container once its assembly is registered, and drives it
 * through events that are polled by running frames. AddFile and AddPage hand back a GameObject and
 * an id, which the callbacks store on the instances. Save reports its result together with the
 * caller's tag. Load reports each page index in order and then the open, and a Load stopped right
 * away reports a cancel with its path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObleRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using UnityEngine;
using Xunit;

namespace Tests.ObleRoParts
{
    // The scene adapter (ND3DPAdapter, from the program's container) between the deck's instances and the scene packages:
    // a file and its pages made as scenes, saved as one package (the caller's tag handed back), loaded page by page,
    // and a load stopped before it ends.
    public class SceneAdapterTests : IClassFixture<Tests.Resources.ResFactoryFixture>
    {
        /// <summary>
        /// Runs frames until done, then asserts it, so a wait that ran out fails here.
        /// </summary>
        private static void RunFramesUntil(Func<bool> done)
        {
            Tests.Resources.ResourceServerFixture.RunFramesUntil(done);
            Assert.True(done());
        }

        [Fact]
        public void AFileAndItsPagesAreSavedAndLoadedPageByPage()
        {
            // The assembly is added before Init so the container can build the adapter.
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(ND3DPAdapter).Assembly);
            Autofac.DependencyInjection.Init();
            var adapter = Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container);
            string path = Path.Combine(Path.GetTempPath(), "adapter074_" + Guid.NewGuid().ToString("N") + ".3dpp");
            var file = new FileInstance();
            var pages = new List<BaseInstance> { new PageInstance(), new PageInstance() };
            adapter.AddFile(file, (obj, id) => { file.Root = obj; file.Data.Id = id; });
            // The foreach variable is new on each pass, so each callback writes to its own page.
            foreach (BaseInstance page in pages)
                adapter.AddPage(file, page, (obj, id) => { page.Root = obj; page.Data.Id = id; });
            // The root is set right away, so AddFile calls its callback before it returns.
            Assert.NotNull(file.Root);

            FileSaveCompeletedEventArgs saved = null;
            adapter.FileSaveCompeleted += (s, e) => saved = e;
            adapter.Save(file, pages, null, path, "backup");
            RunFramesUntil(() => saved != null);
            Assert.True(saved.Result);
            Assert.Equal("backup", saved.Tag);

            var pageIndexes = new List<int>();
            FileOpenCompeletedEventArgs opened = null;
            adapter.PageLoadCompeleted += (s, e) => pageIndexes.Add(e.PageIndex);
            adapter.FileOpenCompeleted += (s, e) => opened = e;
            adapter.Load(path);
            RunFramesUntil(() => opened != null);
            Assert.True(opened.Result);
            Assert.Equal(new List<int> { 0, 1 }, pageIndexes);

            string cancelled = null;
            adapter.FileOpenCancel += (s, e) => cancelled = e.FilePath;
            adapter.Load(path);
            // Stopped straight after starting, so the load ends in a cancel instead of an open.
            adapter.StopLoad(path);
            RunFramesUntil(() => cancelled != null);
            Assert.Equal(path, cancelled);
            File.Delete(path);
        }
    }
}
