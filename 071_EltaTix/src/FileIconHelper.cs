/*
 * Turns a file-system path into a Unity Texture2D icon through Windows and native calls, and also
 * resolves the Downloads known folder. GetIconTex reads the path's attributes with
 * GetFileAttributesW and derives a cache key from them with GetFileKeyByType. When the key is
 * already in the static FileIconMap, it returns that texture. Otherwise it gets an icon handle
 * from the native GetSystemIconByPath, converts it to a bitmap, PNG-encodes it through
 * ImageToByteArray, loads it into a new compressed texture and caches it under any non-empty key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public static class FileIconHelper
{
    [StructLayout(LayoutKind.Sequential)]
    private struct SHFILEINFOW
    {
        public IntPtr hIcon;

        public IntPtr iIcon;

        public uint dwAttributes;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string szTypeName;
    }

    private enum SHGFI
    {
        SHGFI_ICON = 256,
        SHGFI_OPENICON = 2,
        SHGFI_USEFILEATTRIBUTES = 16,
        SHGFI_DISPLAYNAME = 512,
        SHGFI_TYPENAME = 1024,
        SHGFI_LARGEICON = 0,
        SHGFI_SMALLICON = 1,
        SHGFI_SYSICONINDEX = 16384,
        SHGFI_PIDL = 8

    }

    public static uint FILE_ATTRIBUTE_NORMAL = 0x80;
    public static uint LVM_FIRST = 0x1000;      // ListView messages
    public static uint LVM_SETIMAGELIST = (LVM_FIRST + 3);
    public static uint LVSIL_NORMAL = 0;
    public static uint LVSIL_SMALL = 1;
    private static string IID_IImageList = "46EB5926-582E-4017-9FDF-E8998DAA0950";

    [DllImport("shell32.dll")]
    private static extern IntPtr SHGetFileInfoW([MarshalAs(UnmanagedType.LPWStr)] string pszPath, uint dwFileAttributes, ref SHFILEINFOW psfi, uint cbSizeFileInfo, uint uFlags);

    [DllImport("shell32.dll", EntryPoint = "SHGetImageList")]
    public static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

    /// <summary>
    /// c++ : shell32.dll
    /// hResult SHGetKnownFolderPath(
    ///     [in]           REFKNOWNFOLDERID rfid,  // Use FOLDERID_SAMPLE
    ///     [in]           DWORD dwFlags,          // Flags
    ///                                            // KF_FLAG_NORMAL is 0
    ///     [out]          HANDLE hToken,          // access token
    ///                                            // NULL for current user
    ///     [within][out]  PWSTR ppszPath);        // resulting path
    /// </summary>
    /// <param name="rfid">FOLDERID_Downloads</param>

    [DllImport("Shell32.dll")]
    private static extern int SHGetKnownFolderPath(
        [MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
        uint dwFlags,
        IntPtr hToken,
        out IntPtr ppszPath);

    [DllImport("comctl32.dll")]
    public static extern IntPtr ImageList_GetIcon(
    IntPtr himl,
    int i,
    uint fStyle);

    [DllImport("kernel32.dll")]
    public static extern uint GetFileAttributesW([MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern uint GetFileAttributes([MarshalAs(UnmanagedType.LPStr)] string lpFileName);

    [DllImport("user32.dll")]
    public static extern int DestroyIcon(IntPtr hIcon);

    /// <summary>
    /// Native helper that takes a path and its attribute value and returns an icon handle;
    /// GetIconTex treats IntPtr.Zero as failure and destroys any other handle after converting it.
    /// </summary>
    [DllImport("UnityWnd.dll")]
    public static extern IntPtr GetSystemIconByPath([MarshalAs(UnmanagedType.LPWStr)] string path, uint type);

    private static string downloadFolderGuid = "{374DE290-123F-4565-9164-39C4925E467B}";

    /// <summary>
    /// Calls SHGetKnownFolderPath with flag 0x4000 and converts the returned native UTF-16 buffer
    /// to a managed string; the result in code is not consulted before the pointer is read.
    /// </summary>
    public static string GetDownloadDirectoryPath()
    {
        IntPtr pathPtr;
        int code = SHGetKnownFolderPath(new Guid(downloadFolderGuid),
            0x4000,
            new IntPtr(0),
            out pathPtr);

        return Marshal.PtrToStringUni(pathPtr);
    }

    /// <summary>
    /// Shared for the whole process: keys are category names such as dir or sysdisk, or a
    /// lower-case extension, so one texture object serves every path with that key; nothing here
    /// removes entries.
    /// </summary>
    static Dictionary<string, Texture2D> FileIconMap = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Encodes into a MemoryStream over a fixed 1 MB array, which cannot grow, so a PNG that does
    /// not fit makes Save throw; any exception is logged and null is returned.
    /// </summary>
    private static byte[] ImageToByteArray(System.Drawing.Bitmap imageIn) {
        byte[] returnByteArray = null;
        try
        {

            byte[] buffer = new byte[1024 * 1024];
            MemoryStream stream = new MemoryStream(buffer);
            imageIn.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            returnByteArray = stream.ToArray();
        }
        catch (Exception e)
        {
            LogHelper.LogError(e);
        }
        return returnByteArray;

    }

    /// <summary>
    /// Returns null when the native helper gives no handle or any step throws. A path whose
    /// attributes cannot be read still continues with the all-ones value for both the key and the
    /// native lookup.
    /// </summary>
    public static Texture2D GetIconTex(string path)
    {
        System.Drawing.Icon formsIcon = null;

        var tempPath = Environment.ExpandEnvironmentVariables("%SystemDrive%\\");

        Texture2D tex = null;
        try
        {
            uint type = GetFileAttributesW(path);
            // All bits set is what GetFileAttributesW returns when it cannot read the attributes;
            // here it is only logged.
            if (type == (uint)0xffffffff)
            {
                LogHelper.Log("## Uni Output Moss ## cls:FileIconHelper func:GetIconTex info: unknow file tpye " + path, LogHelper.LogType.Info);
            }
            string key = GetFileKeyByType(path, type);
            // An empty key is never stored, so such paths miss here and get a fresh texture on
            // every call. Example: the first .txt file builds and caches a texture, and any later
            // .txt file returns that same object.
            if (FileIconMap != null && FileIconMap.ContainsKey(key))
            {
                tex = FileIconMap[key];
                return tex;
            }

            IntPtr _iconHandle = GetSystemIconByPath(path, type);

            if (_iconHandle != IntPtr.Zero)
            {
                  
                formsIcon = System.Drawing.Icon.FromHandle(_iconHandle);

                Bitmap bitmap = formsIcon.ToBitmap();
                // ToBitmap has already copied the pixels, so the icon wrapper and its handle can be
                // released before the bitmap is used.
                formsIcon.Dispose();
                DestroyIcon(_iconHandle);

                //set this bitmap background to transparent
                bitmap.MakeTransparent();

                // LoadImage replaces the size and format given here with those of the decoded PNG.
                tex = new Texture2D(bitmap.Width, bitmap.Height, TextureFormat.ARGB32, false);

                tex.LoadImage(ImageToByteArray(bitmap));
                
                // 压缩纹理试试效果
                tex.Compress(true);

                tex.Apply();
                if (!String.IsNullOrEmpty(key))
                {
                    if (!FileIconMap.ContainsKey(key))
                    {
                        FileIconMap.Add(key, tex);
                    }
                }

            }
            else
            {
                LogHelper.Log("## Uni Output Moss ## cls:FileIconHelper func:GetIconTex info: Icon Failed : file path " + path, LogHelper.LogType.Info);
            }

        }
        catch (Exception e)
        {
            if (formsIcon != null)
            {
                formsIcon.Dispose();
            }
            LogHelper.Log(string.Format("GetIconTex error, message {0}\r\n{1}", e.Message, e.StackTrace), LogHelper.LogType.Info);
        }

       
        return tex;
    }
    /// <summary>
    /// Only the exact values 16, 17 and 22 get directory or drive keys, and any other attribute
    /// combination falls to the extension branch. With 17, matching is a case-sensitive substring
    /// test, and the first match in the listed order wins.
    /// </summary>
    private static string GetFileKeyByType(string path, uint targetType)
    {
        string key = string.Empty;
        // 返回文件夹是none==》dir
        // 返回文件夹是[directory]==》dir
        // 返回网盘图标是[directory]==》sharedDisk
        // 返回磁盘类型sysdisk

        // FILE_ATTRIBUTE_DIRECTORY 0x00000010
        if (targetType == 16)
        {
            // 可能是网盘
            if (path.Length > 3)
            {
                //等于3是的时候=“C：\”，user文件夹是5
                key = "dir";

            }
            else
            {
                // Reached with value 16 for paths of three characters or fewer, e.g. D:\ ; longer
                // ones such as D:\Work got dir above.
                key = "sharedDisk";
            }
        }
        else if (targetType == 17)
        {
            // A path with value 17 that contains none of these substrings keeps the empty key and
            // is never cached.
            if (path.Contains("desk"))
            {
                key = "dir-desktop";
            }
            else if (path.Contains("My Documents"))
            {
                key = "dir-document";
            }
            else if (path.Contains("Downloads"))
            {
                key = "dir-download";
            }
            else if (path.Contains("Pictures"))
            {
                key = "dir-pics";
            }
            else if (path.Contains("Music"))
            {
                key = "dir-music";
            }

        }
        // FILE_ATTRIBUTE_NORMAL 0x80  FILE_ATTRIBUTE_DEVICE 0x40
        else if (targetType == 22)
        {
            // 判断是否为系统盘
            if (path.Equals(Environment.ExpandEnvironmentVariables("%SystemDrive%\\")))
            {
                // Only an exact, case-sensitive match with the expanded system drive root, such as
                // C:\ when the system drive is C:, gets sysdisk.
                key = "sysdisk";
            }
            else
            {
                key = "disk";
            }
        }
        else
        {
            // 返回普通文件类型
            string targetExtention = Path.GetExtension(path);
            if (!string.IsNullOrEmpty(targetExtention))
            {
                string lowerExtention = targetExtention.ToLower();
                // Lower-casing makes A.TXT and b.txt share .txt; .exe, .lnk and .url files and
                // files without an extension keep the empty key, so GetIconTex never caches them.
                if (!lowerExtention.Equals(".exe") && !lowerExtention.Equals(".lnk") && !lowerExtention.Equals(".url"))
                {
                    key = lowerExtention;
                }
            }
        }
        return key;
    }
}
