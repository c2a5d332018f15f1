/*
 * Tests the template manager. Boards are grouped under integer keys; the default board is built
 * from its bundle under a shared parent object, and loading another board of the same key hides
 * it. The preview is read from a PNG named after the thumbnail id and cached. Each test writes its
 * bundles or PNGs to a fresh temporary folder. Init points the manager at that folder before
 * LoadTemplateInfos. Release, destroying the parent and deleting the folder leave the singleton
 * clean for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DisplayTemplate;
using UnityEngine;
using Xunit;

namespace Tests.DisplayTemplate
{
    public class DisplayTemplateTests
    {
        private static TemplateInfo Board(string resId, bool isDefault, Vector3 position)
        {
            // All boards share the same rotation and a scale of 2; the thumbnail id appends
            // _thumb, which is the name the preview tests give their PNG.
            return new TemplateInfo { ResId = resId, ThumbnailResId = resId + "_thumb", IsDefault = isDefault, TemplatePosition = position, TemplateRotation = new Vector3(0f, 90f, 0f), TemplateScale = new Vector3(2f, 2f, 2f) };
        }

        [Fact]
        public void TheTracksDefaultBoardIsBuiltFromItsBundleAndAnotherBoardHidesIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // boardA's bundle declares a child named Screen, which must appear under the built
            // object.
            File.WriteAllText(Path.Combine(folder, "boardA.assetbundle"), "{\"BoardA\": {\"children\": [{\"name\": \"Screen\"}]}}");
            File.WriteAllText(Path.Combine(folder, "boardB.assetbundle"), "{\"BoardB\": {}}");
            TemplateManager manager = TemplateManager.Instance;
            // The shared parent is looked up before Init and destroyed after Release, so each test
            // starts without it.
            GameObject parent = GameObject.Find("DisplayTemplate");
            var loaded = new List<string>();
            TemplateManager.TemplateLoadedDelegate onLoaded = info => loaded.Add(info.ResId);
            manager.TemplateLoaded += onLoaded;
            try
            {
                manager.Init(folder, folder);
                TemplateInfo a = Board("boardA", true, new Vector3(1f, 2f, 3f));
                TemplateInfo b = Board("boardB", false, Vector3.zero);
                // b is listed first, so the default board a sits at index 1.
                manager.LoadTemplateInfos(new Dictionary<int, List<TemplateInfo>> { { 0, new List<TemplateInfo> { b, a } } });

                // The default is picked by IsDefault, not by list position.
                TemplateInfo chosen = manager.GetDefaultTemplateInfo(0);
                Assert.Same(a, chosen);
                Assert.Equal(1, manager.GetTemplateInfoIndex(chosen));
                manager.LoadTemplate(chosen);

                GameObject boardA = manager.GetTemplateGameObject(a);
                Assert.NotNull(boardA);
                Assert.Equal("boardA", boardA.name);
                Assert.Same(parent.transform, boardA.transform.parent);
                Assert.NotNull(boardA.transform.Find("Screen"));
                // Positions and scales are compared within a tolerance because they are floats.
                Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), boardA.transform.position) < 0.001f);
                Assert.True(Vector3.Distance(new Vector3(2f, 2f, 2f), boardA.transform.localScale) < 0.001f);

                // Index 0 under key 0 is b; loading it hides a, and loading a again hides b, so
                // only one board of the key is active at a time.
                manager.LoadTemplate(manager.GetTemplateInfo(0, 0));
                Assert.False(boardA.activeSelf);
                Assert.True(manager.GetTemplateGameObject(b).activeSelf);
                manager.LoadTemplate(a);
                Assert.True(boardA.activeSelf);
                Assert.False(manager.GetTemplateGameObject(b).activeSelf);
                // The event fires on every load, including re-showing a board already built.
                Assert.Equal(new[] { "boardA", "boardB", "boardA" }, loaded);
            }
            finally
            {
                manager.TemplateLoaded -= onLoaded;
                manager.Release();
                UnityEngine.Object.DestroyImmediate(parent);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ThePreviewIsReadFromTheThumbnailPngInThePreviewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var png = new Texture2D(16, 10);
            File.WriteAllBytes(Path.Combine(folder, "boardA_thumb.png"), png.EncodeToPNG());
            TemplateManager manager = TemplateManager.Instance;
            GameObject parent = GameObject.Find("DisplayTemplate");
            try
            {
                manager.Init(folder, folder);
                manager.LoadTemplateInfos(new Dictionary<int, List<TemplateInfo>> { { 3, new List<TemplateInfo> { Board("boardA", true, Vector3.zero) } } });
                Texture preview = null;
                // The checks run right after the call, so the callback has already run by then.
                manager.GetPreview(3, 0, t => preview = t);

                Assert.NotNull(preview);
                Assert.Equal(16, preview.width);
                Assert.Equal(10, preview.height);
            }
            finally
            {
                manager.Release();
                UnityEngine.Object.DestroyImmediate(parent);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ALoadedPreviewIsServedFromTheCacheAfterwards()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string png = Path.Combine(folder, "boardA_thumb.png");
            File.WriteAllBytes(png, new Texture2D(16, 10).EncodeToPNG());
            TemplateManager manager = TemplateManager.Instance;
            GameObject parent = GameObject.Find("DisplayTemplate");
            try
            {
                manager.Init(folder, folder);
                manager.LoadTemplateInfos(new Dictionary<int, List<TemplateInfo>> { { 3, new List<TemplateInfo> { Board("boardA", true, Vector3.zero) } } });
                Texture first = null, second = null;
                manager.GetPreview(3, 0, t => first = t);
                // With the PNG deleted between the calls, the second result can only come from the
                // cache.
                File.Delete(png);
                manager.GetPreview(3, 0, t => second = t);

                Assert.NotNull(first);
                // The cache returns the same texture object, not a new load of equal size.
                Assert.Same(first, second);
            }
            finally
            {
                manager.Release();
                UnityEngine.Object.DestroyImmediate(parent);
                Directory.Delete(folder, true);
            }
        }
    }
}
