// Stands in for AvProVideoCode.IECacheHelper, the Windows helper that finds a URL's file in Internet Explorer's download
// cache (WinINet). This machine has no IE cache: no file is ever found there.
namespace AvProVideoCode
{
    public static class IECacheHelper
    {
        public static string QueryPathForCachedFile(string url)
        {
            return null;
        }
    }
}
