/*
 * Finds the CEF package folder and this process's Unity window handle, then starts
 * CEF.WebPluginMgr with both. The parameterless overload picks a folder and passes it to the path
 * overload, which builds the CefWebKit and CoursePlayer subpaths from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace EvvoTix.CefHelper
{
    public class CefHelper
    {
        /// <summary>
        /// 默认路径为"StreamingAssets/Package"
        /// 用户可以直接使用这种方式 将  cefRes资源中的CefPackage文件夹拖拽如StreamingAssets中即可
        /// 或者使用带路径的重载形式 加载自定义文件夹路径
        /// </summary>
        public static void InitializeCef()
        {
            // If the StreamingAssets package is absent, this falls back to a CefTools folder
            // beside the data folder without checking that it exists.
            var path = Application.dataPath + "/StreamingAssets/Package/";
            if (!Directory.Exists(path))
            {
                path = Application.dataPath + "/../CefTools/";
            }
            // Passing a string binds this call to the path overload, so there is no recursion. A
            // bare InitializeCef() call binds to the parameterless method.
            InitializeCef(path);
        }

        /// <summary>
        /// 1.将Cef解压的Package放到StreamingAssets文件夹中。目录如下：
        /// ---StreamingAssets
        ///  |----Package
        ///     |-----CefWebKit
        ///         |-----CoursePlayer
        /// </summary>
        /// <param name="cefPath">你的Cef路径SreamingAssets下的Package</param>
        public static void InitializeCef(string cefPath = null)
        {
            try
            {
                // This may be IntPtr.Zero if no window title matches, and it is still passed to
                // Init.
                IntPtr dwHwnd = Win32Helper.FindWindowHandle((UInt32)Process.GetCurrentProcess().Id);
                // A missing folder is only logged, and initialization goes on with the same path.
                if (!Directory.Exists(cefPath))
                {
                    UnityEngine.Debug.LogError("请将Cef相关的Package包以该结构放置于工程更目录下:" + cefPath);
                }

                // cefPath must end with a slash because subfolders are joined by plain
                // concatenation. For example, ".../Package/" gives
                // ".../Package/CefWebKit/CoursePlayer".
                string strPath = cefPath + "CefWebKit/";
                string finalPath = cefPath + "CefWebKit/CoursePlayer";         
                CEF.WebPluginMgr.UninitializeSelf_On_ApplicationQuit = true;
                CEF.WebPluginMgr.Init(dwHwnd, strPath, finalPath, string.Empty);
            }
            catch (Exception ex)
            {
                // Failures from the window search or Init are logged, not rethrown.
                UnityEngine.Debug.LogError(ex);
            }
        }
    }
}
