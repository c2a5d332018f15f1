/*
 * Checks the picture adapters by building model objects, passing them to one static adapter call,
 * and reading pixels back from the GDI bitmap behind the returned PImage. Shape tests scale an SVG
 * path from its view box to the shape's real size. The gradient test samples both ends of a
 * generated fill. The clip test crops by insets and then greys the crop in place. Pixel and Near
 * keep each check to one line, with a tolerance for anti-aliased colours.
 */
using System.Collections.Generic;
using System.Drawing;
using PriviZo.PPTParseRender;
using Xunit;
using Vector2 = UnityEngine.Vector2;

namespace Tests.PPTParseRender
{
    public class PPTParseRenderTests
    {
        /// <summary>
        /// Casts GdiImage to Bitmap, so it works only for images whose GDI image is a Bitmap, as
        /// the tested adapters return.
        /// </summary>
        private static Color Pixel(PImage image, int x, int y)
        {
            return ((Bitmap)image.GdiImage).GetPixel(x, y);
        }

        /// <summary>
        /// Each channel, alpha included, may differ by at most 39. For example, expected
        /// (255,255,0,0) against actual (255,230,20,10) passes, while a red of 215 fails because
        /// 255-215 is 40.
        /// </summary>
        private static bool Near(Color expected, Color actual)
        {
            return System.Math.Abs(expected.R - actual.R) < 40 && System.Math.Abs(expected.G - actual.G) < 40 && System.Math.Abs(expected.B - actual.B) < 40 && System.Math.Abs(expected.A - actual.A) < 40;
        }

        [Fact]
        public void AShapesPathIsScaledToItsSizeAndFilledInsideOnly()
        {
            // A right triangle in a 10x10 view box drawn at 200x100: filled below the diagonal, clear above it.
            var shape = new CustomShape
            {
                realSize = new Vector2(200f, 100f),
                svgInfo = new SvgInfo { svgPath = "M 0 0 L 10 10 L 0 10 Z", viewbox = new Vector2(10f, 10f) },
                fillInfo = new FillParam { fillType = FillType.Solid, solidFillParam = new SolidFillParam { solidColor = new PColor(255, 255, 0, 0) } },
            };

            using (PImage image = PImageAdapter.ShapeDrawer.Draw(shape))
            {
                Assert.Equal(200, image.Width);
                Assert.Equal(100, image.Height);
                // Pixel (20,90) maps to view-box point (1,9), from 20/200*10 and 90/100*10. Its y
                // exceeds its x, so it lies inside the triangle. Pixel (180,10) maps to (9,1),
                // outside it, so nothing is drawn there and alpha stays 0.
                Assert.True(Near(Color.FromArgb(255, 255, 0, 0), Pixel(image, 20, 90)));
                Assert.Equal(0, Pixel(image, 180, 10).A);
            }
        }

        [Fact]
        public void AShapeWiderThanTheCapIsDrawnWholeAtTheCappedSize()
        {
            // A triangle filling the lower right half of its 10x10 view box, drawn at 8192x100: the bitmap is capped at 4096x50.
            var shape = new CustomShape
            {
                realSize = new Vector2(8192f, 100f),
                svgInfo = new SvgInfo { svgPath = "M 10 0 L 10 10 L 0 10 Z", viewbox = new Vector2(10f, 10f) },
                fillInfo = new FillParam { fillType = FillType.Solid, solidFillParam = new SolidFillParam { solidColor = new PColor(255, 255, 0, 0) } },
            };

            using (PImage image = PImageAdapter.ShapeDrawer.Draw(shape))
            {
                // Halving 8192x100 gives 4096x50, which keeps the aspect ratio. The pixel checks
                // show that the whole path was scaled down rather than cut off at the cap.
                Assert.Equal(4096, image.Width);
                Assert.Equal(50, image.Height);
                // (4000,45) maps to about (9.77,9) in the view box, where x+y exceeds 10, inside
                // the lower right triangle. (10,5) maps to about (0.02,1), outside it.
                Assert.True(Near(Color.FromArgb(255, 255, 0, 0), Pixel(image, 4000, 45)));
                Assert.Equal(0, Pixel(image, 10, 5).A);
            }
        }

        [Fact]
        public void AGradientFillRunsFromItsFirstStopToItsLast()
        {
            var fill = new FillParam
            {
                fillType = FillType.Gradient,
                gradientFillParam = new GradientFillParam
                {
                    gradientType = GradientType.Linear,
                    angle = 0f,
                    gradientPropList = new List<GradientProp>
                    {
                        new GradientProp { position = 0f, colorInfo = new PColor(255, 255, 0, 0) },
                        new GradientProp { position = 1f, colorInfo = new PColor(255, 0, 0, 255) },
                    },
                },
            };

            // With angle 0 the colours run left to right across the 100x10 fill. The loose limits
            // of 200 and 60 let a pixel one column in from each edge already hold a little of the
            // other colour.
            using (PImage image = PImageAdapter.ImageFillHandler.Generate(fill, 100, 10))
            {
                Color left = Pixel(image, 1, 5);
                Color right = Pixel(image, 98, 5);
                Assert.True(left.R > 200 && left.B < 60, left.ToString());
                Assert.True(right.B > 200 && right.R < 60, right.ToString());
            }
        }

        [Fact]
        public void APictureIsCroppedByItsInsetsThenTurnedGrey()
        {
            PImage picture = PImage.FromColor(new PColor(255, 0, 200, 0), 100, 50);

            // The expected 70x30 follows from 100-10-20 and 50-5-15, so the four values act as
            // left, top, right and bottom insets.
            PImage cropped = PImageAdapter.ImageClipHandler.ClipImageByRect(picture, new RectClipParam(10f, 5f, 20f, 15f));
            // AddGrayscale changes the cropped image itself and returns nothing. Pure green 200
            // must come out with equal channels, darker than 200 and above 0.
            PImageAdapter.ImageColorEditor.AddGrayscale(cropped);

            // The cropped image is disposed only after both the clip and the grey step have run on
            // it.
            using (cropped)
            {
                Assert.Equal(70, cropped.Width);
                Assert.Equal(30, cropped.Height);
                Color grey = Pixel(cropped, 35, 15);
                Assert.True(grey.R == grey.G && grey.G == grey.B && grey.G > 0 && grey.G < 200, grey.ToString());
            }
        }
    }
}
