/*
 * Builds the ordered list of font files that LoadFont.Load opens. Bundled .ttf files from
 * StreamingAssets/FreetypeFont come first. Each one is copied into the Windows font folder when it
 * is not already there, and its entry is replaced by the copy's path if the copy succeeds. Then
 * the .ttf, .otf and .ttc files in that font folder are appended, and the project-specific font is
 * removed. Because copies land in the scanned folder, a bundled font can appear twice; duplicate
 * display names are dropped in LoadFont.Load.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PriviZo.FlyingText3D
{
    public class InstallFreetype 
    {
        /// <summary>
        /// 每个Project最后取得的字体，mainPanel格式为：something1111/FlyingText3D/Stuff/StreamingAssets
        /// </summary>
        public static string ProjectSpecificFontFolder { get { return Application.streamingAssetsPath + "/FreetypeFont/Specific"; } }

        /// <summary>
        /// 获取字体的路径，ppt3DFont和system字体。优先加载ppt3DFont字体，所以用此有序的排列方式。
        /// ppt3DFontCount:ppt3DFont字体的个数，systemFontCount:系统字体的个数
        /// </summary>
        public static List<string> GetFontPath(out int ppt3DFontCount, out int systemFontCount)
        {
            List<string> fontPaths = new List<string>();
            ppt3DFontCount = 0;
            systemFontCount = 0;

            try
            {
                string platfromPath = Application.streamingAssetsPath + "/FreetypeFont";

                if (Directory.Exists(platfromPath))
                {
                    // Only .ttf is taken from the bundled folder, so bundled .otf or .ttc files
                    // are not listed.
                    fontPaths.AddRange(Directory.GetFiles(platfromPath, "*.ttf"));
                    for (int i = 0; i < fontPaths.Count; i++)
                    {
                        string toFilePath = null;
                        if (CopyFileToFolder(fontPaths[i], SystemFontFolder, out toFilePath))
                        {
                            fontPaths[i] = toFilePath;
                        }
                    }
                }
                // Counts every bundled entry, copied or not. LoadFont.Load treats list indices
                // below this as bundled and skips its OS font-name checks for them.
                ppt3DFontCount = fontPaths.Count;

                string systemFontPath = SystemFontFolder;
                systemFontPath = systemFontPath.Replace("\\","/");

                if (Directory.Exists(systemFontPath))
                {
                    fontPaths.AddRange(Directory.GetFiles(systemFontPath, "*.ttf"));
                    fontPaths.AddRange(Directory.GetFiles(systemFontPath, "*.otf"));
                    fontPaths.AddRange(Directory.GetFiles(systemFontPath, "*.ttc"));
                }

                // GetSpecificFontPath returns the copied path when its copy works, which is the
                // form the system scan produced, so IndexOf can find it. A null result matches no
                // entry and nothing is removed.
                int indexSpecific = fontPaths.IndexOf(GetSpecificFontPath());
                if (indexSpecific >= 0) fontPaths.RemoveAt(indexSpecific);

                // If an exception is thrown before this line, the catch leaves the counts as far
                // as they were set (systemFontCount stays 0) and returns the partial list.
                systemFontCount = fontPaths.Count - ppt3DFontCount;
            }
            catch(Exception e)
            {
                Log.LogError(e);
            }
            return fontPaths;
        }

        /// <summary>
        /// 每个Projcet最后取得的字体
        /// </summary>
        /// <returns></returns>
        public static string GetSpecificFontPath()
        {
            string specifFolder = ProjectSpecificFontFolder;
            if (Directory.Exists(specifFolder))
            {
                string[] ff = Directory.GetFiles(specifFolder, "*.ttf");
                if (ff.Length > 0)
                {
                    string toFile = null;
                    // Only the first .ttf in the folder is used. If copying it fails, its original
                    // StreamingAssets path is returned instead.
                    if (!CopyFileToFolder(ff[0], SystemFontFolder, out toFile)) return ff[0];
                    return toFile;
                }
            }
            return null;
        }

        /// <summary>
        /// 拷贝暂时文件到系统字体
        /// </summary>
        /// <param name="filePath">原始文件路径</param>
        /// <param name="toFolder">目标文件夹路径</param>
        /// <param name="toFilePath">目标文件路径</param>
        /// <returns></returns>
        private static bool CopyFileToFolder(string filePath, string toFolder, out string toFilePath)
        {
            // Preset to the source path so the out value is assigned even when Path.Combine
            // throws.
            toFilePath = filePath;
            FileInfo file = new FileInfo(filePath);
            try
            {
                toFilePath = Path.Combine(toFolder, file.Name);
                // An existing file with the same name is kept, not overwritten, and the method
                // still reports success with that target path.
                if (!File.Exists(toFilePath))
                      File.Copy(filePath, toFilePath, true);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 系统安装的电脑，android中不会执行
        /// </summary>
        private static string SystemFontFolder
        {
            get
            {
                // Only the Windows player and editor resolve a folder. Elsewhere the empty result
                // makes Directory.Exists fail in GetFontPath, so no system fonts are scanned.
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // Takes the parent of the System special folder and appends /Fonts.
                    DirectoryInfo dir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
                    return dir.FullName + "/Fonts";
                }
                return string.Empty;
            }
        }
    }
}
