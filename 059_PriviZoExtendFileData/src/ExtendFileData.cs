/*
 * Loads one item prefab from an asset bundle into a shared pool, shortens file names for display,
 * and turns Windows shell icons into Unity textures. Initialize must store the bundle path before
 * LoadObjects runs. LoadObjects then reads the bundle once and stores the prefab in ObjectPool
 * under StringDefine.ITEM_PREFAB. FileIconHelper is a lazily created singleton that asks Shell32
 * for a file's icon, converts it through a PNG byte stream into a Texture2D, and caches the result
 * per lower-cased extension.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using PriviZo.DataProvider;
using System.Runtime.InteropServices;
using System.Drawing;
using System;
using UnityEngine;
using PriviZo.DataProvider.BaseData;


namespace PriviZo.ExtendFileData
{
    public class ExtendFileDataModule
    {
        /// <summary>
        /// Set only after a bundle has loaded, so a missing path or a failed load leaves it false
        /// and the next LoadObjects call tries again.
        /// </summary>
        private static bool _isLoadAB = false;

        /// <summary>
        /// Bundle file path given to Initialize; LoadObjects reads it, so Initialize must be called
        /// first.
        /// </summary>
        private static string _abPath;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="assetBundlePath">必须传资源路径</param>
        public static void Initialize(string assetBundlePath)
        {
            _abPath = assetBundlePath;
        }

        /// <summary>
        /// 加载预制
        /// </summary>
        internal static void LoadObjects()
        {
            if (!_isLoadAB)
            {
                if (!string.IsNullOrEmpty(_abPath))
                {
                    var ab = AssetBundle.LoadFromFile(_abPath);
                    if (ab != null)
                    {
                        _isLoadAB = true;
                        // The same string is both the asset name inside the bundle and the pool
                        // key that ItemExtendFile.Create reads back.
                        ObjectPool<GameObject>.Add(StringDefine.ITEM_PREFAB, ab.LoadAsset<GameObject>(StringDefine.ITEM_PREFAB));
                        // Passing false releases the bundle's file data but keeps the already
                        // loaded prefab alive, so the pooled reference stays usable.
                        ab.Unload(false);
                    }
                    else
                    {
                        Debug.LogError(string.Format("ExtendFileDataModule Initialize AssetBundle load fail"));
                    }
                }
                else
                {
                    Debug.LogError(string.Format("ExtendFileDataModule Initialize assetBundlePath is null"));
                }
            }
        }

        /// <summary>
        /// 缩略文件名
        /// </summary>
        public static string OmitFileName(string fileName)
        {
            // The extension is split off first so each part gets its own limit; Path.GetExtension
            // includes the dot.
            var newName = fileName.Substring(0, fileName.Length - Path.GetExtension(fileName).Length);
            // A base name over 16 characters keeps its first 10 and last 3 characters around the
            // ellipsis, e.g. "averyverylongname.txt" gives "averyveryl...ame" plus ".txt".
            newName = OmitFileNameByType(10, "...", 3, newName);
            var suffix = Path.GetExtension(fileName);
            // With right set to 0, an extension over 12 characters (dot included) keeps only its
            // first 9 characters followed by the ellipsis.
            suffix = OmitFileNameByType(9, "...", 0, suffix);
            fileName = newName + suffix;
            return fileName;
        }

        private static string OmitFileNameByType(int left, string omitString, int right, string fileName)
        {
            // Names up to left plus ellipsis plus right characters are returned unchanged, so
            // shortening never makes a string longer.
            int upperLimit = left + omitString.Length + right;
            if (fileName.Length > upperLimit)
            {
                // Substring(Length - 0) is empty, which is how a right of 0 drops the tail
                // entirely.
                fileName = fileName.Substring(0, left) + omitString + fileName.Substring(fileName.Length - right);
            }
            return fileName;
        }


        private static Dictionary<string, string> ReadDragFileIcon(string str)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Carriage returns are removed so CRLF and LF input split the same way on newline.
            str = str.Replace("\r", "");
            string[] tempArray = str.Split('\n');
            for (int i = 0; i < tempArray.Length; i++)
            {
                // Lines starting with '#' are treated as comments; blank lines give a single field
                // and are dropped by the length check.
                if (!tempArray[i].StartsWith("#"))
                {
                    string[] s = tempArray[i].Split('|');
                    // Only lines with exactly one '|' are kept; a repeated key overwrites the
                    // earlier value.
                    if (s.Length == 2)
                    {
                        dic[s[0]] = s[1];
                    }
                }
            }
            return dic;
        }


    }

    /// <summary>
    /// 获取图标
    /// </summary>
    class FileIconHelper
    {
        /// <summary>
        /// Sequential layout with fixed-length string buffers of 260 and 80 characters lets the
        /// marshaller copy this struct to and from Shell32's native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;

            /// <summary>
            /// The bool parameter is unused; the constructor only sets every field to empty or
            /// zero.
            /// </summary>
            public SHFILEINFO(bool b)
            {
                hIcon = IntPtr.Zero;
                iIcon = 0;
                dwAttributes = 0;
                szDisplayName = "";
                szTypeName = "";
            }
        };

        private enum SHGFI
        {
            SmallIcon = 0x00000001,
            LargeIcon = 0x00000000,
            Icon = 0x00000100,
            DisplayName = 0x00000200,
            Typename = 0x00000400,
            SysIconIndex = 0x00004000,
            UseFileAttributes = 0x00000010
        }

        /// <summary>
        /// The caller ignores the return value and reads the icon handle from the out struct
        /// instead.
        /// </summary>
        [DllImport("Shell32.dll")]
        private static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbfileInfo, SHGFI uFlags);


        private static FileIconHelper instance = null;

        private static object locker = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        internal static FileIconHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileIconHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Keyed by lower-cased extension, so all files sharing an extension, such as "a.TXT" and
        /// "b.txt", get the same texture.
        /// </summary>
        private Dictionary<string, Texture2D> dicIcons = new Dictionary<string, Texture2D>();

        private FileIconHelper()
        {

        }

        /// <summary>
        /// 根据文件路径获取对应的系统文件图标
        /// </summary>
        public Texture2D GetFileIcon(string filePath)
        {
            Texture2D texture = null;
            // A null, empty or nonexistent path returns null without touching the cache.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                // Locking the dictionary serialises lookups and shell calls, so two threads cannot
                // fill the same extension at once.
                lock (dicIcons)
                {
                    bool needFetch = true;
                    var extension = Path.GetExtension(filePath).ToLower();
                    if (dicIcons.ContainsKey(extension))
                    {
                        // A null cached entry counts as a miss and triggers a fresh fetch.
                        if (dicIcons[extension] != null)
                        {
                            needFetch = false;
                            texture = dicIcons[extension];
                        }
                    }
                    if (needFetch)
                    {
                        try
                        {
                            // Always asks for the large icon.
                            var icon = GetFileIcon(filePath, true);
                            if (icon != null)
                            {
                                System.Drawing.Bitmap b = icon.ToBitmap();
                                icon.Dispose();
                                b.MakeTransparent();
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // Encoding to PNG gives bytes that Texture2D.LoadImage can
                                    // decode; LoadImage resizes the texture to the decoded image.
                                    b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                    texture = new Texture2D(b.Width, b.Height);
                                    texture.LoadImage(ms.ToArray());
                                    // The texture is compressed after loading, with true
                                    // requesting high quality, and Apply then uploads the result.
                                    texture.Compress(true);
                                    texture.Apply();
                                }
                                // Only a converted icon is cached; an exception in this block is
                                // swallowed, so that extension is fetched again on the next call.
                                dicIcons[extension] = texture;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            return texture;
        }

        public System.Drawing.Icon GetFileIcon(string fileName, bool largeIcon)
        {
            // All fields start empty; cbFileInfo tells Shell32 the marshalled size of the struct.
            SHFILEINFO info = new SHFILEINFO(true);
            int cbFileInfo = Marshal.SizeOf(info);
            SHGFI flags;
            if (largeIcon)
            {
                // UseFileAttributes makes the shell answer from the name and the attribute value
                // passed in, rather than by opening the file.
                flags = SHGFI.Icon | SHGFI.LargeIcon | SHGFI.UseFileAttributes;
            }
            else
            {
                flags = SHGFI.Icon | SHGFI.SmallIcon | SHGFI.UseFileAttributes;
            }
            SHGetFileInfo(fileName, 256, out info, (uint)cbFileInfo, flags);
            // Wraps the native handle as a System.Drawing.Icon for the texture conversion above.
            return System.Drawing.Icon.FromHandle(info.hIcon);
        }
    }
}
