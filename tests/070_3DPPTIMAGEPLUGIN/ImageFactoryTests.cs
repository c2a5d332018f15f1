/*
 * Checks that a saved image element is rebuilt by the scene loader from the resource cache. A
 * picture is first saved to the cache and its id is read back. Then the image plug-in is
 * initialized from its bundle, and the element's JSON is passed to Load with the "ItemImageComp|"
 * prefix. The built node is checked for the cached file path, its parent, its position, the
 * texture size, and the saved width and height on its RectTransform and BoxCollider.
 */
using System.Collections.Generic;
using System.IO;
using _3DPPT_IMAGE;
using _3DPPT_IMAGE_PLUGIN;
using Autofac;
using GarreLor;
using PriviZo.DataProvider.DataConvert;
using Tests.Resources;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ImagePlugin
{
    public class ImageFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public ImageFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedPictureIsRebuiltFromItsCachedFileAtItsSavedSize()
        {
            // A 3 x 2 picture kept in the resource cache under its id, as a saved scene refers to it.
            string file = Path.Combine(resources.Platform.Folder, "photo.png");
            File.WriteAllBytes(file, System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII="));
            Dictionary<string, string> saved = null;
            // Saving to the cache completes through its callback on a later frame, so frames run
            // until the id-to-path dictionary arrives.
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            // Assert.Single also requires that exactly one file was cached.
            string id = Assert.Single(saved).Key;
            // As the editor's start does it.
            Singleton<ImageCompInitialize>.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab"), Path.Combine(Application.streamingAssetsPath, "ThirdPlugins"));
            // AbsolutePath names a file that does not exist, so the picture can only be found
            // through ResFile, the cache id. The ImageFile assertion checks that the cached path
            // was used.
            var data = new ItemDataImage { ResFile = id, AbsolutePath = "C:/gone/photo.png", Width = 300, Height = 200, LocalPosition = new Vector3(1, 2, 3) };
            string json = DataConvertUtility.ConvertInstanceToJsonString(data);
            DependencyInjection.Build(new[] { typeof(ImageFactory).Assembly });
            bool loaded = false;
            GameObject node = null;

            // Load reports success and the node before returning here, since the assertions follow
            // without running any frames.
            CalsaVo.CalsaVo.Instance.Load("ItemImageComp|" + json, (ok, go) => { loaded = ok; node = go; }, null, null);

            Assert.True(loaded);
            var item = (ItemImageComp)node.GetComponent<CalsaVo.SceneNodeDataComponent>().Instance;
            Assert.Equal(saved[id], item.ImageFile);
            Assert.Same(node.transform, item.Root.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), item.Root.transform.localPosition);
            Texture shown = item.Root.GetComponent<RawImage>().texture;
            Assert.Equal(3, shown.width);
            Assert.Equal(2, shown.height);
            // The texture stays 3 x 2 while the element is laid out at the saved 300 x 200. The
            // collider gets the same size with a depth of 1.
            Assert.Equal(new Vector2(300, 200), ((RectTransform)item.Root.transform).sizeDelta);
            Assert.Equal(new Vector3(300, 200, 1), item.Root.GetComponent<BoxCollider>().size);
            Object.DestroyImmediate(node);
        }
    }
}
