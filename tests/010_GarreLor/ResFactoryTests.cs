/*
 * Exercises ResFactory over a replacement resource server. The fixture initialises it once per
 * test class, moves its cache into the server's folder and points both hosts at the server. Each
 * test publishes resources and then downloads, loads, saves, exports or clears them. All
 * ResFactory calls report through callbacks, so the tests run frames until a result is set. The
 * cache is closed and the server disposed after the class's last test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GarreLor;
using ObnoBex;
using UnityEngine;
using Xunit;

namespace Tests.Resources
{
    /// <summary>
    /// ResFactory as the program's start sets it up (ResFactory.Init with the StreamingAssets config), its hosts pointed at the
    /// replacement server and its cache at a new folder.
    /// </summary>
    public sealed class ResFactoryFixture : IDisposable
    {
        public ResFactoryFixture()
        {
            Platform = new ResourceServerFixture();
            // A path already set in the environment is kept; otherwise a folder under the temp
            // path is used.
            if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "resfactory-data"));
            }
            ResFactory.Instance.Init(Application.streamingAssetsPath + "/", false, "ResManagerCache");
            // The trailing slash lets tests build paths by plain concatenation, as in CacheRoot +
            // "cache/file/".
            CacheRoot = Path.Combine(Platform.Folder, "cache-root") + "/";
            ResFactory.Instance.ResetCachePath(CacheRoot);
            // Both the NDR host and the Cs host go to the same local server, so every request the
            // tests cause reaches it.
            ResFactory.Instance.SetNDRHost(Platform.Server.Url);
            ResFactory.Instance.SetCsHost(Platform.Server.Url);
        }

        public ResourceServerFixture Platform { get; }

        public string CacheRoot { get; }

        /// <summary>
        /// Waits on the callback, which also arrives for an id the server does not know (with
        /// ErrorCode and Error set), as the last test shows.
        /// </summary>
        public DownloadData Download(string id)
        {
            DownloadData result = null;
            ResFactory.Instance.GetAssetFile(id, data => result = data);
            ResourceServerFixture.RunFramesUntil(() => result != null);
            return result;
        }

        /// <summary>
        /// Runs once, after all tests of the class that shares this fixture.
        /// </summary>
        public void Dispose()
        {
            ResFactory.Instance.CloseCache();
            Platform.Dispose();
        }
    }

    public class ResFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture fixture;

        public ResFactoryTests(ResFactoryFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AResourceIsDownloadedByIdIntoTheIndexedCache()
        {
            byte[] model = Encoding.UTF8.GetBytes("model data of a chair");
            string id = fixture.Platform.Publish("chair", "chair.bin", model);

            DownloadData data = fixture.Download(id);

            // Success is marked by an empty Error string, not by null.
            Assert.Equal("", data.Error);
            Assert.StartsWith(fixture.CacheRoot + "cache/file/", data.LocalPath);
            Assert.Equal(model, File.ReadAllBytes(data.LocalPath));
            Assert.Equal(data.LocalPath, ResFactory.Instance.GetFilePathByResourceId(id));
            List<FileCacheData> rows = null;
            // The select is repeated every frame until an index row for the id appears.
            ResourceServerFixture.RunFramesUntil(() => (rows = SqlClient.Instance.Select().Where("resource_id='" + id + "'").DoRead<FileCacheData>()).Count > 0);
            Assert.Equal("1700000000000", rows[0].Version);
        }

        [Fact]
        public void ALogoIsFetched()
        {
            byte[] png = PngOf(3, 2);
            // The PNG goes in as the resource's logo, next to a one-byte file.
            string id = fixture.Platform.Publish("lamp", "lamp.bin", new byte[] { 1 }, png);
            DownloadData logo = null;

            ResFactory.Instance.GetLogoFile(id, data => logo = data);
            ResourceServerFixture.RunFramesUntil(() => logo != null);

            Assert.Equal("", logo.Error);
            Assert.Equal(png, File.ReadAllBytes(logo.LocalPath));
            // A LogoModel built on the same id finds the same logo path again.
            Assert.Equal(logo.LocalPath, ResFactory.Instance.GetLogoPathByModel(new LogoModel(id, LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, false)));
        }

        [Fact]
        public void ACachedFileIsLoadedAsATextureAndAsText()
        {
            string image = fixture.Platform.Publish("picture", "picture.png", PngOf(4, 3));
            string text = fixture.Platform.Publish("notes", "notes.txt", Encoding.UTF8.GetBytes("hello cache"));
            // Both files are downloaded first, so LoadRes reads them from the cache.
            fixture.Download(image);
            fixture.Download(text);
            ResLoaderData texture = null;
            ResLoaderData notes = null;

            ResFactory.Instance.LoadRes(LoaderResType.Texture2D, image, data => texture = data);
            ResFactory.Instance.LoadRes(LoaderResType.Text, text, data => notes = data);
            ResourceServerFixture.RunFramesUntil(() => texture != null && notes != null);

            // Get returns an object whose type follows the requested LoaderResType: a Texture2D
            // here and a string for Text.
            Texture2D loaded = (Texture2D)texture.Get();
            Assert.Equal(4, loaded.width);
            Assert.Equal(3, loaded.height);
            Assert.Equal("hello cache", notes.Get());
        }

        [Fact]
        public void ALocalFileIsSavedIntoTheCacheAndExportedBack()
        {
            string source = Path.Combine(fixture.Platform.Folder, "scene.3dp");
            File.WriteAllText(source, "a local scene");
            Dictionary<string, string> saved = null;

            // A local file gets an id of its own, returned as the only key of the map with its
            // cached path as the value.
            ResFactory.Instance.SaveLocalResourceToCache(source, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string id = Assert.Single(saved).Key;
            List<string> exported = null;
            string folder = Path.Combine(fixture.Platform.Folder, "export");
            ResFactory.Instance.ExportResFromCache(new List<string> { id }, folder, (ids, error) => exported = ids, null);
            ResourceServerFixture.RunFramesUntil(() => exported != null);

            Assert.Equal("a local scene", File.ReadAllText(saved[id]));
            Assert.Equal(new List<string> { id }, exported);
            // The export keeps the cache layout: the file lands under cache/localfile/ and its id
            // is listed in ResCacheData.xml.
            Assert.Equal("a local scene", File.ReadAllText(Path.Combine(folder, "cache/localfile/" + Path.GetFileName(saved[id]))));
            Assert.Contains(id, File.ReadAllText(Path.Combine(folder, "ResCacheData.xml")));
        }

        [Fact]
        public void ClearingTheCachesForgetsAndDeletesTheFiles()
        {
            string id = fixture.Platform.Publish("table", "table.bin", new byte[] { 7, 7 });
            string path = fixture.Download(id).LocalPath;

            ResFactory.Instance.ClearCaches();

            // After clearing, the id maps to an empty string rather than null, and the downloaded
            // file is gone from disk.
            Assert.Equal("", ResFactory.Instance.GetFilePathByResourceId(id));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AnIdTheServerDoesNotKnowEndsInTheErrorCallback()
        {
            DownloadData data = fixture.Download(Guid.NewGuid().ToString());

            // An unknown id gives NetError, a message and an empty LocalPath, all through the
            // callback.
            Assert.Equal(ResFactoryErrorCode.NetError, data.ErrorCode);
            Assert.NotEmpty(data.Error);
            Assert.Equal("", data.LocalPath);
        }

        private static byte[] PngOf(int width, int height)
        {
            // A blank texture of the given size, encoded as PNG; the tests only rely on its width
            // and height.
            return new Texture2D(width, height).EncodeToPNG();
        }
    }
}
