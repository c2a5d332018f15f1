/*
 * Checks that painting a linear gradient into a texture reflects edits to the gradient. A 4 by 4
 * texture is painted from two stops of one colour, both stops are then recoloured, and a second
 * call with the same gradient, index and size must show the new colour.
 */
using PriviZo.FlyingText3D;
using UnityEngine;
using Xunit;

namespace Tests.FlyingText3D
{
    public class GradientColorUtilityTests
    {
        [Fact]
        public void AGradientEditedAfterItWasPaintedIsPaintedAgainInItsNewColours()
        {
            var gradient = new GradientColor();
            gradient.aperture.Add(new GradientAperture { color = new Color32(11, 22, 33, 255), position = 0f });
            gradient.aperture.Add(new GradientAperture { color = new Color32(11, 22, 33, 255), position = 1f });
            // The first painting's texture is discarded; only the second call is checked.
            GradientColorUtility.GetLinearGradientColorTexture(gradient, 0, 4, 4);

            gradient.aperture[0].color = gradient.aperture[1].color = new Color32(44, 55, 66, 255);
            Texture2D texture = GradientColorUtility.GetLinearGradientColorTexture(gradient, 0, 4, 4);

            // Both stops hold the same colour, so every pixel of the gradient is that colour and
            // pixel (1, 1) stands for the whole texture.
            Assert.Equal(new Color32(44, 55, 66, 255), (Color32)texture.GetPixel(1, 1));
        }
    }
}
