/*
 * Covers the ImageScene singleton. After Initialize its backdrop object stays hidden until a page
 * sets a picture; the picture is then loaded into its RawImage and its path recorded on the page.
 * Hiding the page's backdrop clears that record, and a file that doesn't decode as an image leaves
 * the backdrop hidden.
 */
using System;
using System.IO;
using ImageBgComponent;
using PriviZo.PPTPage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ImageBg
{
    public class ImageSceneTests
    {
        [Fact]
        public void PageScenePictureIsShownAsTheBackdropAndHiddenWithThePage()
        {
            string picture = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            File.WriteAllBytes(picture, new Texture2D(16, 10).EncodeToPNG());
            string broken = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            // Text saved under a .png name is the undecodable case.
            File.WriteAllText(broken, "not a picture");
            ImageScene scene = ImageScene.Instance;
            try
            {
                scene.Initialize(IntPtr.Zero);
                Assert.False(scene.GObject.activeSelf);

                var page = new PageInstance();
                scene.SetPageBackdropImage(page, picture);
                Assert.True(scene.GObject.activeSelf);
                Assert.Equal(picture, page.ImageScenePath);
                Assert.Equal(16, scene.GObject.GetComponent<RawImage>().texture.width);

                scene.HidePageBackdropImage(page);
                Assert.False(scene.GObject.activeSelf);
                // HidePageBackdropImage resets the page's path to an empty string, not null.
                Assert.Equal(string.Empty, page.ImageScenePath);

                // A file that is no picture leaves the backdrop hidden.
                scene.SetPageBackdropImage(broken);
                Assert.False(scene.GObject.activeSelf);
            }
            finally
            {
                // Release runs even on failure, because the singleton outlives the test.
                scene.Release();
                File.Delete(picture);
                File.Delete(broken);
            }
        }
    }
}
