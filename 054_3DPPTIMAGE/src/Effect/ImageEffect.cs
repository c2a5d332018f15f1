/*
 * Holds a color mode, a luminance and a contrast as public fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE.Effect
{
    public class ImageEffect
    {
        public ImageColorMode colorMode;
        public float luminance;
        public float contrast;
    }
}
