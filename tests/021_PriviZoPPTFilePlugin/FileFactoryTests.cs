/*
 * Checks that a saved presentation file is rebuilt by the factory the container registers under
 * "PPTFile": the rebuilt instance is a FileInstance whose root is parented to the given scene and
 * whose history colours survive the round trip.
 */
using System;
using System.Collections.Generic;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTFilePlugin;
using Tests.PPTFile;
using UnityEngine;
using Xunit;

namespace Tests.PPTFilePlugin
{
    public class FileFactoryTests
    {
        [Fact]
        public void SavedFileIsRebuiltByTheFactoryOfItsTag()
        {
            List<string> pages;
            string itemId;
            // Save returns the JSON and, through out parameters, the page list and an item id,
            // which this test does not use.
            string saved = FileInstanceTests.Save(out pages, out itemId);
            // The container as the start builds it, and the factory as the scene loader (052) finds it.
            DependencyInjection.Build(new[] { typeof(FileFactory).Assembly });
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("PPTFile");
            var scene = new GameObject("Scene");
            BaseInstance made = null;

            factory.Create(saved, scene, instance => made = instance);

            FileInstance file = Assert.IsType<FileInstance>(made);
            Assert.Equal("FileRoot", file.Root.name);
            Assert.Same(scene.transform, file.Root.transform.parent);
            Assert.Equal(new[] { new Color32(10, 20, 30, 255) }, file.HistoryColors);
            // Resolving the key a second time returns the same factory instance.
            Assert.Same(factory, DependencyInjection.Container.ResolveKeyed<IElementFactory>("PPTFile"));
            // An empty string with a null callback is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => factory.Create("", scene, null));
        }
    }
}
