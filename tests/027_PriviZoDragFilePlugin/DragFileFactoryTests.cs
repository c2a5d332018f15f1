/*
 * Checks that a dropped-file element saved in a scene is rebuilt from its JSON. The file is first
 * put in the resource cache through the shared ResFactory fixture. The element is then loaded
 * through CalsaVo by its tag, and its path is taken from the cache entry rather than the saved
 * absolute path.
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DragFilePlugin;
using PriviZo.ExtendFileData;
using Tests.Resources;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.DragFilePlugin
{
    public class DragFileFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public DragFileFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedFileItemIsRebuiltWithItsFileFoundInTheCache()
        {
            // The dropped file kept in the resource cache under its id, as a saved scene refers to it.
            string file = Path.Combine(resources.Platform.Folder, "notes.txt");
            File.WriteAllText(file, "text");
            Dictionary<string, string> saved = null;
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            // Saving to the cache is asynchronous; frames are pumped until the callback delivers
            // the map of cache id to local path.
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string id = Assert.Single(saved).Key;
            ExtendFileDataModule.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DragFile/dragfile.ab"));
            // AbsolutePath names a file that does not exist, so the assertion below shows the path
            // is looked up by ResFile in the cache.
            string json = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataExtendFile { fileName = "notes.txt", ResFile = id, AbsolutePath = "C:/gone/notes.txt" });
            // Registers the plug-in's factories in the container that both the load below and the
            // keyed resolve at the end rely on.
            DependencyInjection.Build(new[] { typeof(DragFileFactory).Assembly });
            bool loaded = false;
            GameObject node = null;

            // The load string is the element tag, a bar and the element's JSON. The assertions
            // follow with no frames pumped, so the callback has run before Load returns.
            CalsaVo.CalsaVo.Instance.Load("ItemExtendFile|" + json, (ok, go) => { loaded = ok; node = go; }, null, null);

            Assert.True(loaded);
            var item = (ItemExtendFile)node.GetComponent<CalsaVo.SceneNodeDataComponent>().Instance;
            Assert.Equal(saved[id], item.Data.AbsolutePath);
            Assert.Same(node.transform, item.Root.transform.parent);
            Assert.Equal("notes.txt", item.Root.transform.Find("FileName").GetComponent<Text>().text);
            BaseInstance none = item;
            // Created with a null parent, the factory passes null to its callback, replacing the
            // non-null starting value.
            DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemExtendFile").Create(json, null, made => none = made);
            Assert.Null(none);
        }
    }
}
