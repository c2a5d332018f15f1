using UnityEngine;

namespace PriviZo.PPTParse
{
    public static class RGBColorExtend
    {
        /// <summary>
        /// The colour (channels from 0 to 1) as Unity's 8-bit colour, each channel rounded.
        /// </summary>
        public static Color32 ToUnityColor32(this RGBColor color)
        {
            return new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
        }

        private static byte ToByte(float channel)
        {
            return (byte)Mathf.Clamp(Mathf.RoundToInt(channel * 255f), 0, 255);
        }
    }
}
