/*
 * Builds the starting SlideFileData for a source file; pageNum stays 0 until a PAGENUM message
 * fills it in.
 */
using System.IO;
using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 文件实例化器
    /// </summary>
    public class LOFileCreator : IFileCreator
    {
        public SlideFileData CreateFile(string filePath, int parsePageIndex)
        {
            // The extension comparison ignores case: ".PPTX" gives PPTX, and any other extension,
            // including none, gives PPT.
            SlideFileData fileData = new SlideFileData()
            {
                fileName = Path.GetFileNameWithoutExtension(filePath),
                parseFileType = ".pptx".Equals(Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase)
                    ? ParseFileType.PPTX
                    : ParseFileType.PPT,
                filePath = filePath,
                parsePageIndex = parsePageIndex,
                pageNum = 0,
            };
            return fileData;
        }
    }
}
