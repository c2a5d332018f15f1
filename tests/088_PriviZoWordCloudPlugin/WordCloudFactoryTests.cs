/*
 * Checks that a word cloud saved as JSON is rebuilt by the element factory registered under its
 * item's tag. The item is serialized with the data-convert utility, the container is built from
 * the plug-in's assembly, and the keyed factory creates the element under a page object. The
 * assertions then read the built hierarchy: its parent, the sphere's mouse component, a collider
 * sized from the radius, and one 3D text per word placed at that radius.
 */
using System.Collections.Generic;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using PriviZo.WordCloud;
using PriviZo.WordCloudPlugin;
using Tests.FlyingText3DPlugin;
using UnityEngine;
using Xunit;

namespace Tests.WordCloudPlugin
{
    public class WordCloudFactoryTests : IClassFixture<TextEngineFixture>
    {
        [Fact]
        public void SavedWordCloudIsRebuiltByTheFactoryOfItsTag()
        {
            // A sphere of radius 2 with three words of different sizes.
            var saved = new ItemDataWordCloud { Id = "w1", Type = WordCloudType.Sphere, Radius = 2, FontName = "DejaVu Sans" };
            saved.Texts.Add(new WordCloudText { text = "alpha", size = 1 });
            saved.Texts.Add(new WordCloudText { text = "beta", size = 3 });
            saved.Texts.Add(new WordCloudText { text = "gamma", size = 2 });
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
            // The container as the start builds it, and the factory as the scene loader (052) finds it.
            DependencyInjection.Build(new[] { typeof(WordCloudFactory).Assembly });
            // The key is the item's tag name. Autofac throws here if Build registered no factory
            // under it.
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemWordCloud");
            var scene = new GameObject("Scene");
            // Puts a camera tagged MainCamera in the scene next to the page; destroying the scene
            // at the end removes both.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(scene.transform);
            var page = new GameObject("Page");
            page.transform.SetParent(scene.transform);
            BaseInstance made = null;
            try
            {
                // The factory hands back its result through the callback. If the callback is never
                // called, made stays null and IsType fails.
                factory.Create(json, page, instance => made = instance);

                ItemWordCloud cloud = Assert.IsType<ItemWordCloud>(made);
                Assert.Same(page.transform, cloud.Root.transform.parent);
                Assert.NotNull(cloud.Root.GetComponent<WordCloudSphereMouse>());
                // Radius 2 gives a box 4 units along each axis, twice the radius.
                Assert.Equal(new Vector3(4, 4, 4), cloud.Root.GetComponent<BoxCollider>().size);
                // Each word a 3D text on the sphere, at the radius from the centre.
                Transform rotate = cloud.Root.transform.Find("Rotate");
                var words = new List<string>();
                foreach (Transform word in rotate)
                {
                    words.Add(word.GetComponentInChildren<TextObjectInfo>().text);
                    // Each word's distance from the Rotate centre equals the radius, to three
                    // decimal places.
                    Assert.Equal(2f, word.localPosition.magnitude, 3);
                }
                // Sorted so the check does not depend on child order.
                words.Sort();
                Assert.Equal(new[] { "alpha", "beta", "gamma" }, words);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }
    }
}
