/*
 * Decodes one small PNG through the image loader, both from bytes and from a file written to the
 * temp folder, checking its size, a pixel and CanLoad. Four arbitrary bytes must fail:
 * LoadImageFromData returns null and reports ErrorType.Other through its failure callback, and
 * CanLoad returns false.
 */
using System;
using System.IO;
using _3DPPT_IMAGE;
using UnityEngine;
using Xunit;

namespace Tests.ImagePlugin
{
    public class ImageLoaderTests
    {
        // 3 x 2 PNG, every pixel opaque red.
        private const string Picture = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";

        [Fact]
        public void PicturesAreDecodedThroughDevILAndWhatItCannotReadIsReported()
        {
            byte[] png = Convert.FromBase64String(Picture);
            // A random file name in the temp folder, deleted in finally, so the file-based
            // GetImageSize and CanLoad can be checked.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            File.WriteAllBytes(file, png);
            try
            {
                Texture2D texture = ImageLoader.Instance.LoadImageFromData(png, false, false, true);

                Assert.Equal(3, texture.width);
                Assert.Equal(2, texture.height);
                // GetPixel(2, 1) is the last column of the top row, since Unity counts pixel rows
                // from the bottom.
                Assert.Equal(new Color(1, 0, 0, 1), texture.GetPixel(2, 1));
                Assert.Equal(new Vector2(3, 2), ImageLoader.Instance.GetImageSize(file));
                Assert.True(ImageLoader.Instance.CanLoad(file));

                ErrorType? error = null;
                // Only the failure callback is passed by name, so the other parameters keep their
                // defaults.
                Assert.Null(ImageLoader.Instance.LoadImageFromData(new byte[] { 1, 2, 3, 4 }, failedCallback: e => error = e));
                Assert.Equal(ErrorType.Other, error);
                Assert.False(ImageLoader.Instance.CanLoad(new byte[] { 1, 2, 3, 4 }));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
