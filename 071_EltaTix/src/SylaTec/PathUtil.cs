/*
 * Static helpers that normalize file system paths, join path pieces and turn paths into URIs. The
 * path-returning helpers catch any exception and return an empty string instead, so callers must
 * test for empty; GetURL does not catch and lets Uri throw. GetURL with several pieces joins them
 * through CombinePaths before building the URI.
 */
using System;
using System.IO;
namespace SylaTec
{
    /// <summary>
    /// 解析一些路径的通用方法 为一物体点绑定数据 通用一些的数据 可以作为跨平台的，与  路径上挂载数据 拒耦合
    /// </summary>
    public struct PathUtil
    {
        /// <summary>
        /// 把path 转换 为标准形式的路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFullPath(string path)
        {
            try
            {
                // FileInfo resolves a relative path against the current working directory; an
                // empty or invalid path ends in the catch.
                return new System.IO.FileInfo(path).FullName;
            }
            catch
            {
            }
            return string.Empty;
        }
        public static string CombinePaths(params string[] paths)
        {
            string  combinePath = string.Empty;
            // Path.Combine restarts at any rooted piece, so on Windows ("a", "C:\\b", "c") gives
            // "C:\\b\\c"; an empty array gives an empty string.
            for (int i = 0; i < paths.Length; i++)
            {
                combinePath = System.IO.Path.Combine(combinePath, paths[i]);
            }
            return combinePath;
        }
        /// <summary>
        /// 获取统一资源定位符
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetURL(string path)
        { 
            return new Uri(path).AbsoluteUri;
        }
        public static string GetURL(params string[] paths)
        {
            return GetURL(CombinePaths(paths));
        }

        /// <summary>
        /// 获取文件的上层目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileParentPath(string path)
        {
            try
            {
                // Any exception, including one from a null Directory, makes the method return an
                // empty string.
                return new FileInfo(path).Directory.FullName;
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取目录的上层目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetDirectoryParentPath(string path)
        {
            try
            {
                // Parent is null for a root directory, so a root falls into the catch and returns
                // an empty string.
                return new DirectoryInfo(path).Parent.FullName;
            }
            catch
            { }
            return string.Empty;
        }
    }
}
