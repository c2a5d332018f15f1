using System;
using GarreLor;

namespace VLHTTPClient
{
    /// <summary>
    /// Reads the parts of a dependency string ("guid_LOD1_Pixar") back into their values.
    /// </summary>
    public static class ConversionString
    {
        public static bool IsLodValue(string text)
        {
            LODValue lod;
            return Enum.TryParse(text, true, out lod) && Enum.IsDefined(typeof(LODValue), lod) && !IsNumber(text);
        }

        /// <summary>
        /// The LOD named by text; LOD0 when it names none.
        /// </summary>
        public static LODValue GetLodValue(string text)
        {
            return IsLodValue(text) ? (LODValue)Enum.Parse(typeof(LODValue), text, true) : LODValue.LOD0;
        }

        /// <summary>
        /// The style named by text; NONE when it names none.
        /// </summary>
        public static ResStyle GetStyleValue(string text)
        {
            ResStyle style;
            return !IsNumber(text) && Enum.TryParse(text, true, out style) ? style : ResStyle.NONE;
        }

        private static bool IsNumber(string text)
        {
            int number;
            return int.TryParse(text, out number);
        }
    }
}
