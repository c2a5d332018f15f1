/*
 * Reads the core key in the version section of losdk_conf.ini through the Windows
 * GetPrivateProfileString call, returning an empty string when the key is absent and at most 254
 * characters otherwise. profilepath must end with a separator, because the file name is appended
 * directly.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace SylaTec.LO
{
    internal class ProfileReadUtil
    {
        [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retval, int size, string filePath);

        public static string GetLOCoreVersion(string profilepath)
        {
            System.Text.StringBuilder returnValue = new System.Text.StringBuilder(255);
            GetPrivateProfileString("version", "core", "", returnValue, 255, profilepath + "losdk_conf.ini");
            return returnValue.ToString();
        }
    }
}
