/*
 * Reads a whole text file holding a page count and hands the number to a callback. Leading and
 * trailing whitespace is trimmed before the text is parsed.
 */
using System;
using System.IO;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Reads the page count the Android engine writes (LoPageNum: the number as text).
    /// </summary>
    public static class PageNumReader
    {
        public static void Read(string path, Action<int> callback)
        {
            try
            {
                int pageNum;
                if (int.TryParse(File.ReadAllText(path).Trim(), out pageNum))
                {
                    // The callback may be null, and it is never called when the file is missing or
                    // does not hold an integer.
                    callback?.Invoke(pageNum);
                }
                else
                {
                    PLog.LogErrorFormat("## Uni Error ## Cls:PageNumReader Func:Read Path:{0} Info:not a page count", path);
                }
            }
            catch (Exception e)
            {
                // Read and parse failures are caught and logged here, and so is any exception
                // thrown by the callback itself.
                PLog.LogErrorFormat("## Uni Error ## Cls:PageNumReader Func:Read Path:{0} Info:{1}", path, e);
            }
        }
    }
}
