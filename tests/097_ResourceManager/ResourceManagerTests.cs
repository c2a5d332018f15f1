/*
 * Exercises two ways resources reach the program. A local loader reads an asset bundle's index of
 * named textures and serves thumbnails by index or keyword. A library lookup loads a published
 * file as the requested type. The loaders answer through UniRx observables, so each step
 * subscribes first and then pumps frames until the value arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUtility;
using ResourceManager;
using Tests.Resources;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests.ResourceManager
{
    public class ResourceManagerTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public ResourceManagerTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void LocalTexturesAreListedWithThumbnailsAndFoundByKeyword()
        {
            string bundle = Path.Combine(resources.Platform.Folder, "textures.assetbundle");
            // In this setup a bundle file is a JSON index of asset names and their types.
            File.WriteAllText(bundle, "{\"OakWood\": {\"type\": \"UnityEngine.Texture2D\"}, \"Leather\": {\"type\": \"UnityEngine.Texture2D\"}}");
            var loader = new LocalLoader(new LocalLoaderSettings("", "", bundle, ""));
            loader.Init(2);
            int count = -1;

            loader.OnLoadAllRes().Subscribe(n => count = n);
            ResourceServerFixture.RunFramesUntil(() => count >= 0);

            Assert.Equal(2, count);
            // The records keep the index's order, so OakWood is index 0 and Leather is index 1.
            Assert.Equal(new[] { "OakWood", "Leather" }, loader.GetAllResRecord().ConvertAll(r => r.name));
            var thumbnails = new List<ThumbnailData>();
            // Asking for index 1 alone must yield exactly one thumbnail, Leather's.
            loader.OnNexAllResPreview(new List<int> { 1 }).Subscribe(thumbnails.Add);
            ResourceServerFixture.RunFramesUntil(() => thumbnails.Count > 0);
            Assert.Equal("Leather", Assert.Single(thumbnails).texture.name);
            // The flag equals the value passed to Init(2).
            Assert.Equal(2, thumbnails[0].flag);
            thumbnails.Clear();
            loader.OnNextResPreviewMatchKeyWord("OakWood").Subscribe(thumbnails.Add);
            ResourceServerFixture.RunFramesUntil(() => thumbnails.Count > 0);
            Assert.Equal("OakWood", Assert.Single(thumbnails).texture.name);
        }

        [Fact]
        public void ALibraryResourceIsDownloadedAndLoadedAsTheTypeAsked()
        {
            // Publish returns the resource id that GetOneResByResId takes; the 6 x 3 size lets the
            // width check tell the loaded picture apart.
            string picture = resources.Platform.Publish("leather", "leather.png", new Texture2D(6, 3).EncodeToPNG());
            string material = resources.Platform.Publish("oak", "oak.assetbundle", Encoding.UTF8.GetBytes("{\"Oak\": {\"type\": \"UnityEngine.Material\"}}"));
            object texture = null;
            object loaded = null;

            NDR_CategoryUtility.GetOneResByResId(picture, LoaderResType.Texture2D).Subscribe(o => texture = o);
            NDR_CategoryUtility.GetOneResByResId(material, LoaderResType.Material).Subscribe(o => loaded = o);
            // Both requests run at the same time, and the wait ends only when both have delivered.
            ResourceServerFixture.RunFramesUntil(() => texture != null && loaded != null);

            Assert.Equal(6, Assert.IsType<Texture2D>(texture).width);
            Assert.Equal("Oak", Assert.IsType<Material>(loaded).name);
        }
    }
}
