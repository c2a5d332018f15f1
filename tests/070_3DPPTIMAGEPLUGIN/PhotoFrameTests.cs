/*
 * Builds a picture with a saved frame through the image element factory. The frame comes from a
 * catalogue written into a temporary plug-in folder, and the checks run once the frame's resources
 * report loaded. WithFramedPicture does all the setup and teardown. It points the image component
 * at the temp folder, builds the container, creates the picture on a fresh page and runs frames
 * until loading ends. It then hands the folder, the picture and the frame's quad to each test's
 * checks and restores the default plug-in folder afterwards.
 */
using System;
using System.IO;
using _3DPPT_IMAGE;
using _3DPPT_IMAGE_PLUGIN;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;
using Xunit;

namespace Tests.ImagePlugin
{
    public class PhotoFrameTests
    {
        /// <summary>
        /// Base64 PNG data, written both as the frame's border image f1.png and as the picture file
        /// itself.
        /// </summary>
        private const string Picture = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";

        [Fact]
        public void PictureSavedWithAFrameGetsTheFrameOfTheCatalogueWithItsBorderImage()
        {
            WithFramedPicture((plugins, image, quad) =>
            {
                Assert.True(image.Root.transform.Find("frame").gameObject.activeSelf);
                // The saved Framesize of 0.5 becomes the quad border's factor.
                Assert.Equal(0.5f, quad.border.BorderFactor);
                Assert.Equal("f1", image.GetFrameid());
                // Backslashes and doubled slashes are normalised, so the comparison does not
                // depend on the separators Path.Combine or the frame manager produce.
                Assert.Equal(Path.Combine(plugins, "PhotoFrame") + "/f1.png", DependencyInjection.Container.Resolve<PhotoFrameManager>().GetThumbUrlByFrameid("f1").Replace('\\', '/').Replace("//", "/"));
                // The border sprite's texture comes from the f1.png file written by the setup.
                Assert.Equal(3, quad.border.sprite.texture.width);
            });
        }

        [Fact]
        public void AFrameToldToWrapNoBorderKeepsItsOuterRectOnThePicture()
        {
            WithFramedPicture((plugins, image, quad) =>
            {
                // With no border wrapped, three frames are run so the change is applied before the
                // rects are read.
                image.frame.SetBorderWrapper(0f);
                for (int i = 0; i < 3; i++)
                {
                    PlayerLoopHost.RunFrame();
                }

                Rect outer = quad.GetComponentInChildren<UIBorderQuadRect>().cachedRectTransform.rect;
                // Widths and heights are compared to four decimal places.
                Assert.Equal(quad.border.cachedRectTransform.rect.width, outer.width, 4);
                Assert.Equal(quad.border.cachedRectTransform.rect.height, outer.height, 4);
            });
        }

        /// <summary>
        /// A picture saved with frame f1 of a catalogue under the plug-in folder (a quad border drawn with f1.png), made
        /// by the picture factory, checked once the frame's image has loaded (plug-in folder, picture, the frame's quad).
        /// </summary>
        private static void WithFramedPicture(Action<string, ItemImageComp, UIBorderQuadMediator> check)
        {
            string plugins = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(plugins, "PhotoFrame"));
            // A catalogue with one frame, f1, of type UIBorderQuad with left, bottom, right and
            // top values, whose thumbnail and border image are both f1.png in this folder.
            File.WriteAllText(Path.Combine(plugins, "PhotoFrame/pfconfig.json"),
                "[{\"id\":\"f1\",\"name\":\"Wood\",\"thumburl\":\"f1.png\",\"frames\":[{\"type\":\"UIBorderQuad\",\"l\":4,\"b\":5,\"r\":6,\"t\":7,\"borderurl\":\"f1.png\"}]}]");
            File.WriteAllBytes(Path.Combine(plugins, "PhotoFrame/f1.png"), Convert.FromBase64String(Picture));
            string picture = Path.Combine(plugins, "photo.png");
            File.WriteAllBytes(picture, Convert.FromBase64String(Picture));
            // The image component is pointed at the temp plug-in folder before the container is
            // built from the factory's assembly. The finally block points it back at the streaming
            // assets ThirdPlugins folder.
            Singleton<ImageCompInitialize>.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab"), plugins);
            DependencyInjection.Build(new[] { typeof(ImageFactory).Assembly });
            var page = new GameObject("Page");
            // The editor's scene has its main camera (the frame keeps its border behind the picture as seen from it).
            GameObject camera = Camera.main == null ? new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" } : null;
            try
            {
                var data = new ItemDataImage { AbsolutePath = picture, Width = 300, Height = 200, Frameid = "f1", Framesize = 0.5f };
                ItemImageComp image = null;
                // image is read right after Create returns, so the test relies on the factory
                // calling back before returning.
                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemImageComp").Create(DataConvertUtility.ConvertInstanceToJsonString(data), page, made => image = (ItemImageComp)made);

                var quad = image.Root.transform.Find("frame").GetComponent<UIBorderQuadMediator>();
                bool loaded = false;
                // The handler is registered before any frame runs, then frames run until the
                // frame's resources report loaded.
                image.frame.RegisterResLoadedEvent(() => loaded = true);
                Tests.Resources.ResourceServerFixture.RunFramesUntil(() => loaded);
                check(plugins, image, quad);
            }
            finally
            {
                // Teardown runs even when a check fails: the page, a camera made here, the plug-in
                // folder setting and the temp folder.
                UnityEngine.Object.DestroyImmediate(page);
                if (camera != null)
                {
                    UnityEngine.Object.DestroyImmediate(camera);
                }
                Singleton<ImageCompInitialize>.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab"), Path.Combine(Application.streamingAssetsPath, "ThirdPlugins"));
                Directory.Delete(plugins, true);
            }
        }
    }
}
