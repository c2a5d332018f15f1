/*
 * Static helpers for the file system, for turning files and asset bundles into Unity textures,
 * sprites and materials, and for small string utilities covering hashes, sizes and random names.
 * The methods share no state. Several of them catch and log their own exceptions, while
 * GetTexture, PngToSprite, SpriteToTexture2D and ScaleTexture let errors reach the caller. The
 * asset bundle loaders read ScreenResolutionHelper settings to pick a variant folder and a
 * manifest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using ND3DPPTCommon;
using System.Drawing;
using SylaTec;
namespace EltaTix
{
    /// <summary>
    /// 文件读写帮助类
    /// </summary>
    public class FileIOHelper
    {
        /// <summary>
        /// 递归删除文件目录及其此目录下的所有文件和文件夹
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="isDeleteDirectory">是否删除目录</param>
        /// <returns></returns>
        public static void DeleteDirectoryContent(string directoryPath, bool isDeleteDirectory = true)
        {
            // A null, empty or missing path does nothing. Files are deleted one at a time, so a
            // failing file is logged and skipped without stopping the rest. Subfolders are then
            // handled by recursion with the same flag.
            if ((null != directoryPath) && (string.Empty != directoryPath) && (true == Directory.Exists(directoryPath)))
            {
                /*删除文件*/
                string[] filePaths = Directory.GetFiles(directoryPath);
                if ((null != filePaths) && (0 < filePaths.Length))
                {
                    foreach (var file in filePaths)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("## Uni Output ## cls:IOHelper func:DeleteDirectoryContent info: delete file exception " + ex.StackTrace);
                        }
                    }
                }
                /*递归删除文件夹*/
                string[] dirPaths = Directory.GetDirectories(directoryPath);
                if ((null != dirPaths) && (0 < dirPaths.Length))
                {
                    for (int i = 0; i < dirPaths.Length; i++)
                    {
                        DeleteDirectoryContent(dirPaths[i], isDeleteDirectory);
                    }
                }
                /*删除目录*/
                if (true == isDeleteDirectory)
                {
                    // With isDeleteDirectory false, only files are removed: for a/b/c.txt the call
                    // deletes c.txt but keeps folders a and b. With true, the recursive
                    // Directory.Delete also sweeps away anything still left.
                    try
                    {
                        Directory.Delete(directoryPath, isDeleteDirectory);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("## Uni Output ## cls:IOHelper func:DeleteDirectoryContent info: delete dir exception " + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        public static void FileWrite(string path, string data)
        {
            Debug.Log("pathasd start:" + path);
            try
            {
                // FileMode.Create truncates an existing file, and WriteLine adds a line terminator
                // after the data. Encoding.UTF8 writes a byte order mark at the start. Errors are
                // logged and not rethrown, so the caller gets no signal of failure.
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.WriteLine(data);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            Debug.Log("pathasd END:" + path);
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string FileRead(string path)
        {
            string result = string.Empty;
            FileInfo file = new FileInfo(path);
            // A missing file returns an empty string, the same result as an empty file.
            if (!file.Exists)
            {
                return string.Empty;
            }
            else
            {
                try
                {
                    FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamReader sr = new StreamReader(fs, Encoding.UTF8);
                    result = sr.ReadToEnd();
                    sr.Close();
                    fs.Close();
                }
                catch (IOException ex)
                {
                    // Only IOException is caught, and result is then still empty. Other failures,
                    // such as missing permissions, propagate to the caller.
                    Debug.LogError("ReadCategorice: " + ex.Message);
                }
                return result;
            }
        }

        /// <summary>
        /// 加载AB包
        /// </summary>
        /// <param name="objPath"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public static Sprite LoadAbresourceForSprite(string objPath, string spriteName)
        {
            Sprite sp = null;
            var extension = ScreenResolutionHelper.AddDirExtension;
            var manifestPath = ScreenResolutionHelper.ManifestPath;

            // The variant suffix is attached to the folder, not the file. For example,
            // "ui/icons/star" with suffix "_hd" becomes "ui/icons_hd/star", with the platform's
            // path separator.
            if (!string.IsNullOrEmpty(extension))
            {
                objPath = Path.Combine(Path.GetDirectoryName(objPath) + extension, Path.GetFileName(objPath));
            }

            // The last argument is the manifest path under StreamingAssets, or empty when no
            // manifest is configured. A null result is logged and returned as is.
            sp = LoadAssetsByAssetBundle.Instance.LoadAsset<Sprite>(objPath, spriteName, true, false, string.IsNullOrEmpty(manifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, manifestPath));
            if (sp == null)
            {
                LogHelper.Log("##  ModelControl 中的_abCache 加载名为" + spriteName + "的预制体失败,sp为null  ##", LogHelper.LogType.Error);
            }
            return sp;
        }

        /// <summary>
        /// 加载AB包
        /// </summary>
        /// <param name="objPath"></param>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public static Material LoadAbresourceForMaterial(string objPath, string spriteName)
        {
            Material sp = null;
            var extension = ScreenResolutionHelper.AddDirExtension;
            var manifestPath = ScreenResolutionHelper.ManifestPath;
            if (!string.IsNullOrEmpty(extension))
            {
                objPath = Path.Combine(Path.GetDirectoryName(objPath) + extension, Path.GetFileName(objPath));
                // Unlike the sprite loader, the material loader also appends the suffix to the
                // asset name, so "Glass" is requested as "Glass_hd".
                spriteName += extension;
            }
            sp = LoadAssetsByAssetBundle.Instance.LoadAsset<Material>(objPath, spriteName, true, false, string.IsNullOrEmpty(manifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, manifestPath));


            if (sp == null)
            {
                LogHelper.Log("##  ModelControl 中的_abCache 加载名为" + spriteName + "的预制体失败,sp为null  ##", LogHelper.LogType.Error);
            }
            return sp;
        }

        /// <summary>
        /// 将Sprite转换为Texture2D
        /// </summary>
        /// <param name="sprite"></param>
        /// <returns></returns>
        public static Texture2D SpriteToTexture2D(Sprite sprite)
        {
            // Pixels are copied from the sprite's region of its source texture, which must be
            // readable for GetPixels to work. The new texture holds its own copy, which Apply
            // uploads.
            Texture2D tex2d = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            UnityEngine.Color[] colors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
            tex2d.SetPixels(colors);
            tex2d.Apply();
            return tex2d;
        }

        /// <summary>
        /// 计算字符串MD5
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string CalculateMD5Hash(string input)
        {
            try
            {
                //入栈为字符串的md5码
                MD5 md5 = MD5.Create();
                // Encoding.ASCII maps each non-ASCII character to '?', so strings that differ only
                // in such characters hash alike. Each of the 16 hash bytes becomes two upper-case
                // hex digits, giving 32 characters.
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // A null input throws inside the try block, so the method logs it and returns an
                // empty string.
                LogHelper.Log("##  CalculateMD5Hash :" + ex.Message, LogHelper.LogType.Error);
            }

            return "";
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="Size"></param>
        /// <returns></return>
        public static string CountSize(long Size)
        {
            string m_strSize = "";
            long FactSize = 0;
            FactSize = Size;
            // Thresholds are powers of 1024, and the value is printed with two decimals. For
            // example, 512 gives "512.00 Byte", 1536 / 1024 gives "1.50 K", and 3221225472 gives
            // "3.00 G". Negative sizes fall into the byte branch.
            if (FactSize < 1024.00)
                m_strSize = FactSize.ToString("F2") + " Byte";
            else if (FactSize >= 1024.00 && FactSize < 1048576)
                m_strSize = (FactSize / 1024.00).ToString("F2") + " K";
            else if (FactSize >= 1048576 && FactSize < 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00).ToString("F2") + " M";
            else if (FactSize >= 1073741824)
                m_strSize = (FactSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";

            return m_strSize;
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="sFullName"></param>
        /// <returns></return>
        public static long GetFileSize(string sFullName)
        {
            // A missing file reports 0, the same as an empty file.
            long lSize = 0;
            if (File.Exists(sFullName))
                lSize = new FileInfo(sFullName).Length;
            return lSize;
        }

        /// <summary>
        /// 图片读取  图片压缩
        /// </summary>
        /// <param name="path"></param>
        /// <return></return>
        public static Texture2D GetTexture(string path)
        {

            // The whole file is read into memory first. System.Drawing's Image is used only to get
            // the width and height for the initial texture.
            FileStream files = new FileStream(path, FileMode.Open, FileAccess.Read);
            int byteLength = (int)files.Length;
            byte[] imgBytes = new byte[byteLength];
            files.Seek(0, SeekOrigin.Begin);
            files.Read(imgBytes, 0, byteLength);
            files.Close();
            files.Dispose();

            Image image = Image.FromStream(new MemoryStream(imgBytes));
            Texture2D texture = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false);
            image.Dispose();
            // LoadImage decodes the bytes and resizes the texture to the image's own size. The
            // following Compress(true) converts it to a compressed format, and Apply uploads it.
            texture.LoadImage(imgBytes);
            //压缩
            texture.Compress(true);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// 加载png转sprite
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Sprite PngToSprite(string fullPath, int x = 0, int y = 0)
        {
            using (FileStream file = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                file.Seek(0, SeekOrigin.Begin);
                byte[] data = new byte[file.Length];
                file.Read(data, 0, (int)file.Length);
                // The x and y sizes are only initial values, because LoadImage replaces them with
                // the image's size. Passing true marks the texture non-readable after upload, so
                // its pixels cannot be read back later. The sprite covers the whole texture and
                // has its pivot at the centre.
                Texture2D tex2d = new Texture2D(x, y, TextureFormat.ARGB32, false);
                tex2d.LoadImage(data, true);
                return Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one / 2);
            }

        }

        public static void DeleteDir(string file, bool delDir = true)
        {
            try
            {
                //去除文件夹和子文件的只读属性 
                //去除文件夹的只读属性 
                System.IO.DirectoryInfo fileInfo = new DirectoryInfo(file);
                // Any exception ends the call at the current folder level and is logged once. A
                // failure inside a subfolder is caught by that recursive call, so the parent goes
                // on with its next entry.
                fileInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                //去除文件的只读属性 
                File.SetAttributes(file, FileAttributes.Normal);
                //判断文件夹是否还存在 
                if (Directory.Exists(file))
                {
                    foreach (string f in Directory.GetFileSystemEntries(file)) //获取所有的子文件和文件夹
                    {
                        if (File.Exists(f))   
                        {
                            File.Delete(f);  //删除文件
                        }
                        else
                        {
                            // Subfolders are always removed, because the recursive call uses the
                            // default delDir of true. The flag decides only whether the top folder
                            // itself is deleted.
                            DeleteDir(f);  //递归调用
                        }
                    }
                    if (delDir)
                        Directory.Delete(file);//删除文件件  
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message.ToString());
            }
        }

        //等比缩图
        public static Texture2D ScaleTexture(Texture2D source, float targetWidth, float targetHeight)
        {
            Texture2D result = new Texture2D((int)targetWidth, (int)targetHeight, source.format, false);

            float incX = (1.0f / targetWidth);
            float incY = (1.0f / targetHeight);

            // Each target pixel samples the source bilinearly at its normalized coordinates
            // j/width and i/height. The two axes are scaled independently, so the aspect ratio
            // depends on the sizes the caller passes, and the source must be readable. For a
            // target 4 pixels wide, the columns sample at 0, 0.25, 0.5 and 0.75.
            for (int i = 0; i < result.height; ++i)
            {
                for (int j = 0; j < result.width; ++j)
                {
                    UnityEngine.Color newColor = source.GetPixelBilinear((float)j / (float)result.width, (float)i / (float)result.height);
                    result.SetPixel(j, i, newColor);
                }
            }

            result.Compress(true);
            result.Apply();
            return result;
        }

        public static string GetRandomStr(int length)
        {
            // Each of the length characters is drawn independently from the 62 letters and digits.
            // A length of zero or less returns an empty string.
            string range = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            StringBuilder sb = new StringBuilder();
            System.Random rd = new System.Random();
            var len = range.Length;
            for (int i = 0; i < length; i++)
            {
                sb.Append(range.Substring(rd.Next(len), 1));
            }
            return sb.ToString();
        }

    }
}
