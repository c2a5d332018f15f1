using System;
using System.IO;
using ImageBgComponent;
using PriviZo.PPTPage;
using UnityEngine;
using Xunit;

namespace Tests.ImageBg
{
    public class ImageSceneTests
    {
        [Fact]
        public void ThePagesPictureShowsOverTheScenesAndHidingItGoesBackToTheScenes()
        {
            string dir = Path.Combine(Path.GetTempPath(), "imagescene_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string scenePng = Path.Combine(dir, "scene.png"), pagePng = Path.Combine(dir, "page.png");
            var red = new Texture2D(2, 1);
            red.SetPixels(new[] { Color.red, Color.red });
            File.WriteAllBytes(scenePng, red.EncodeToPNG());
            var blue = new Texture2D(3, 1);
            blue.SetPixels(new[] { Color.blue, Color.blue, Color.blue });
            File.WriteAllBytes(pagePng, blue.EncodeToPNG());
            var page = new PageInstance();
            try
            {
                ImageScene.Instance.Initialize(IntPtr.Zero);
                GameObject backdrop = ImageScene.Instance.GObject;
                Assert.False(backdrop.activeSelf);

                ImageScene.Instance.SetPageBackdropImage(scenePng);
                Assert.True(backdrop.activeSelf);
                Assert.Equal(2, backdrop.GetComponent<Renderer>().material.mainTexture.width);

                ImageScene.Instance.SetPageBackdropImage(page, pagePng);
                Assert.Equal(3, backdrop.GetComponent<Renderer>().material.mainTexture.width);

                ImageScene.Instance.HidePageBackdropImage(page);
                Assert.Equal(2, backdrop.GetComponent<Renderer>().material.mainTexture.width);

                ImageScene.Instance.SetPageBackdropImage(Path.Combine(dir, "missing.png"));
                Assert.False(backdrop.activeSelf);
            }
            finally
            {
                ImageScene.Instance.Release();
                Directory.Delete(dir, true);
            }
        }
    }
}
