using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// CMYK to RGB encapsulation
/// </summary>
namespace PriviZo.PPTParseRender
{
    class Mscms
    {
        [DllImport("mscms.dll")]
        internal static extern SafeProfileHandle OpenColorProfile(IntPtr pProfile, uint dwDesiredAccess, uint dwShareMode, uint dwCreationMode);

        [DllImport("mscms.dll")]
        public static extern bool CloseColorProfile(IntPtr hProfile);

        // Get standard color space profiles
        [DllImport("mscms.dll", CharSet = CharSet.Auto)]
        public static extern bool GetStandardColorSpaceProfile(IntPtr pMachineName, uint dwProfileID, StringBuilder pProfileName, out uint pdwSize);

        // We pass in a list of profile handles and array of intents and create a color transform.
        [DllImport("mscms.dll")]
        public static extern ColorTransformHandle CreateMultiProfileTransform(
            IntPtr[] profiles, // array of profile handles
            uint nProfiles,  // count of profiles in the array
            uint[] intents,  // array containing rendering intents - one per profile
            uint nIntents,  // count of intents in the array (at least 1)
            uint flags,      // transform creation flags
            uint indexPreferredCMM);// use specific CMM     

        [DllImport("mscms.dll")]
        public static extern bool DeleteColorTransform(IntPtr hTransform);

        // Translate color using a transform
        [DllImport("mscms.dll")]
        public static extern bool TranslateColors(
            ColorTransformHandle hColorTransform,
            ref MCMYKColor inputColors, // addr of input color structure/array
            uint nColors,  // # of entries in input/output arrays
            uint ctInput,  // input array type; see COLORTYPE in icm.h
            out MRGBColor outputColors,// address of output array
            uint ctOutput);// output array type; see COLORTYPE in icm.h
    }
}
