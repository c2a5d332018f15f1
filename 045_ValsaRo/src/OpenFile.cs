/*
 * Opens a document by path: Open checks the file, its extension and whether it is already loaded,
 * then DoOpen sends .pptx files to the parser and .3dpx files to FileManager. Open returns a
 * message when it refuses or only switches files, and an empty string otherwise.
 */
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.PPTFile;
using System;
using System.IO;

namespace ValsaRo
{
    public class OpenFile
    {
        static object locker = new object();

        public static string Open(string filePath, Action beforeOpenCallBack = null, params object[] args)
        {
            string reason = string.Empty;
            // An empty path or a missing file also returns an empty reason, the same as an open
            // that started.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string extension = Path.GetExtension(filePath);
                bool needParse = false;
                bool canOpen = false;
                if (".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase))
                {
                    needParse = true;
                    canOpen = true;
                }
                else if (extension.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
                {
                    canOpen = true;
                }

                if (canOpen)
                {
                    FileInstance file = FileManager.Instance.GetFile(filePath);
                    if (file != null)
                    {
                        // A loaded file is made current rather than reopened, yet a reason is
                        // still returned, so callers that treat any reason as failure see this
                        // case too.
                        FileManager.Instance.SwitchCurrentFile(file);
                        reason = "已经打开该文档";
                    }
                    else
                    {
                        // Parsing a .pptx needs the parser enabled; .3dpx files skip this check.
                        if (needParse && !LOParseManager.Instance.IsEnable)
                        {
                            canOpen = false;
                        }

                        if (canOpen)
                        {
                            // The callback runs only when an open actually starts, right before
                            // DoOpen.
                            if (beforeOpenCallBack != null)
                            {
                                beforeOpenCallBack();
                            }
                            DoOpen(filePath, args);
                        }
                        else
                        {
                            reason = "不能打开该文档，解析器未初始化";
                        }
                    }
                }
                else
                {
                    reason = "不能打开该文档，未知文件";
                }
            }
            return reason;
        }

        static void DoOpen(string filePath, params object[] args)
        {
            // On mobile the existence check is skipped.
            if (!string.IsNullOrEmpty(filePath) && (File.Exists(filePath) || PlatformUtility.IsMobile))
            {
                string extension = Path.GetExtension(filePath);
                if (".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase))
                {
                    int psIdx = -1;
                    if (args != null && args.Length != 0)
                    {
                        // The page index stays -1 only without arguments; a non-numeric first
                        // argument makes TryParse set it to 0.
                        int.TryParse(args[0].ToString(), out psIdx);
                    }
                    LOParseManager.Instance.StartParse(filePath, false, psIdx);
                }
                else if (extension.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
                {
                    FileManager.Instance.Open(filePath);
                }
                else
                {
                    FileManager.Instance.Create(true);
                }
            }
        }
    }
}
