/*
 * Writes a small PNG to a temp file and reads it through ImageLoader both from bytes and from the
 * path. The texture must be 3 by 2 with an opaque red pixel, the size read from the file must
 * match, and four bytes that are no image must give null.
 */
using System;
using System.IO;
using PriviZo.MediaComponent;
using UnityEngine;
using Xunit;

namespace Tests.MediaComponent
{
    public class MediaImageLoaderTests
    {
        // 3 x 2 PNG, every pixel opaque red.
        private const string Picture = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";

        [Fact]
        public void CoverPicturesAreDecodedThroughDevIL()
        {
            byte[] png = Convert.FromBase64String(Picture);
            // Given a .png name, since GetImageSize reads from the path.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            File.WriteAllBytes(file, png);
            try
            {
                Texture2D texture = ImageLoader.Instance.LoadImageFromData(png);

                Assert.Equal(3, texture.width);
                Assert.Equal(2, texture.height);
                Assert.Equal(new Color(1, 0, 0, 1), texture.GetPixel(0, 0));
                Assert.Equal(new Vector2(3, 2), ImageLoader.Instance.GetImageSize(file));
                Assert.Null(ImageLoader.Instance.LoadImageFromData(new byte[] { 1, 2, 3, 4 }));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
