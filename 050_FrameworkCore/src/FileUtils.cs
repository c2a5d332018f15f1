/*
 * Static file-system helpers for a Unity program: creating the folders of a path, copying and
 * deleting files and folders, reading and writing text, hashing a file with MD5, copying bundled
 * Android assets out through JNI, and mapping paths under StreamingAssets. Most copy helpers first
 * create the destination folders through CheckTargetPath or EnsureDirectoryExists, then overwrite
 * with File.Copy. The only shared state is the cached Android activity used by the asset copier. A
 * few helpers here format numbers or split delimited text instead of touching files.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;

namespace FrameworkCore
{
    public class FileUtils
    {
        /// <summary>
        /// 检查并创建目录
        /// </summary>
        /// <param name="targetPath">路径/文件名 或 路径</param>
        /// <param name="bCheckDot">若为文件名路径需检查[bCheckDot]是否为真</param>
        public static void CheckTargetPath(string targetPath, bool bCheckDot = true)
        {
            // Backslashes become slashes so the LastIndexOf and Split calls below see one
            // separator; "C:\a\b.txt" becomes "C:/a/b.txt".
            targetPath = targetPath.Replace('\\', '/');
            //文件名路径需检查[bCheckDot]是否为真
            int nDotIdx = targetPath.LastIndexOf('.');
            int nLastSlashIdx = targetPath.LastIndexOf('/');
            // A dot after the last slash, and not at index 0, marks the last segment as a file
            // name, so it is cut off: "a/b/c.txt" becomes "a/b", while "a/b.c/d" is kept whole
            // because its dot lies before the last slash.
            if (bCheckDot && nDotIdx > 0 && nLastSlashIdx < nDotIdx)
            {
                targetPath = targetPath.Substring(0, nLastSlashIdx);
            }

            if (!Directory.Exists(targetPath))
            {
                char[] splitChar = { '/' };
                string[] strPathes = targetPath.Split(splitChar);
                string tempStr = string.Empty;
                int nCount = strPathes.Length;
                // Builds the tree one segment at a time, growing the prefix and creating each
                // missing level: "a/b" checks "a/" and then "a/b/".
                for (int i = 0; i < nCount; i++)
                {
                    tempStr += strPathes[i];
                    tempStr += '/';
                    if (!Directory.Exists(tempStr))
                        Directory.CreateDirectory(tempStr);
                }
            }
        }

        /// <summary>
        /// 确保路径中的目标目录存在
        /// </summary>
        public static void EnsureDirectoryExists(string filePath)
        {
            filePath = filePath.Replace('\\', '/');
            // The directory is everything before the last slash, so the path must contain a
            // separator; "x/y/z.txt" gives "x/y".
            int nLastIdx = filePath.LastIndexOf('/');
            string directory = filePath.Substring(0, nLastIdx);

            if (!Directory.Exists(directory))
            {
                // Directory.CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// 打开资源管理器
        /// </summary>
        public static void OpenFolder(string folderPath)
        {
            // The path is handed to Process.Start, which leaves opening it to the operating
            // system's shell.
            System.Diagnostics.Process.Start(folderPath);
        }

        /// <summary>
        /// 复制目录
        /// </summary>
        public static void CopyPathFile(string srcPath, string distPath)
        {
            if (Directory.Exists(srcPath))
            {
                // Passing true means a destination whose last segment holds a dot, such as
                // "out/v1.2", is taken as a file name, and only "out" is created. Only the
                // top-level files of srcPath are copied, overwriting existing ones.
                CheckTargetPath(distPath, true);

                string[] direcories = Directory.GetFiles(srcPath);
                foreach (string t in direcories)
                {
                    File.Copy(t, distPath + "/" + Path.GetFileName(t), true);
                }
            }
        }

        public static void CopyPathFileEx(string srcPath, string distPath)
        {
            if (Directory.Exists(srcPath))
            {
                // Same copy as CopyPathFile, but with bCheckDot false the whole destination path
                // is created even when its last segment contains a dot.
                CheckTargetPath(distPath, false);

                string[] direcories = Directory.GetFiles(srcPath);
                foreach (string t in direcories)
                {
                    File.Copy(t, distPath + "/" + Path.GetFileName(t), true);
                }
            }
        }
        public static void CopyFile(string srcPath, string distPath)
        {
            // A missing source file is skipped silently; otherwise the destination's folder is
            // created and any existing file there is overwritten.
            if (File.Exists(srcPath))
            {
                EnsureDirectoryExists(distPath);

                File.Copy(srcPath, distPath, true);
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static void DeleteFolder(string path)
        {
            // Files are removed first and subfolders recursively, because Directory.Delete without
            // its recursive flag only deletes an empty directory.
            if (Directory.Exists(path))
            {
                Debug.Log("del folder" + path);
                foreach (string strFile in Directory.GetFiles(path))
                {
                    File.Delete(strFile);
                }
                foreach (string strDir in Directory.GetDirectories(path))
                {
                    DeleteFolder(strDir);
                }
                Directory.Delete(path);
            }
        }

        /// <summary>
        /// Reads the whole file as one integer; a missing file, unparsable text or any exception
        /// yields false with retInt set to 0. int.TryParse accepts surrounding whitespace, so
        /// "42\n" gives 42.
        /// </summary>
        public static bool GetFileInt(string path, out int retInt)
        {
            try
            {
                if (!File.Exists(path))
                {
                    retInt = 0;
                    return false;
                }

                FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader reader = new StreamReader(stream);
                string strCount = reader.ReadToEnd();
                reader.Close();
                stream.Close();

                if (!int.TryParse(strCount, out retInt))
                {
                    return false;
                }

                return true;
            }
            catch (Exception err)
            {
                retInt = 0;
                return false;
            }

        }
        /// <summary>
        /// 取出一个数字的一部分,数字从右边开始数：如取7654321的第1到4位是 4321
        /// </summary>
        /// <param name="src">源数字</param>
        /// <param name="start">起始位数（包含）（取值0-9）</param>
        /// <param name="len">长度(取值>=1)</param>
        /// <returns>返回数字的一部分，失败返回-1</returns>
        public static int GetIntNumber(int src, int start, int len)
        {
            if (start < 0 || start > 9)
            {
                return -1;
            }
            if (len < 1)
            {
                return -1;
            }
            // Digit i of the result is digit start+i of src, counted from the right with 0 as the
            // ones digit: src 7654321, start 2, len 3 takes 3, 4 and 5 and returns 543.
            int iReturn = 0;
            for (int i = 0; i < len; i++)
            {
                iReturn = iReturn + ((src / (int)Mathf.Pow(10f, (start + i)) % (10)) * (int)Mathf.Pow(10f, i));
            }
            return iReturn;
        }

        public static string GetTimeDiffFormatString(int timeDiff)
        {
            // Splits seconds into hours, minutes and seconds, each padded to two digits; 3725
            // gives "01:02:05", and hours are not wrapped at 24, so 90000 gives "25:00:00".
            if (timeDiff <= 0) return "00:00:00";
            return string.Format("{0,2:D2}:{1,2:D2}:{2,2:D2}", timeDiff / 3600, (timeDiff % 3600) / 60, timeDiff % 60);
        }

        /// <summary>
        /// Splits str on the separator regix into one slot per entry of nTypeList, which must have
        /// at least as many entries as there are fields; slots for missing fields stay null, and
        /// null or empty input returns null.
        /// </summary>
        public static string[] MySplit(string str, string[] nTypeList, string regix)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            int iType;
            string[] rtn = new string[nTypeList.Length];
            int rIndex = 0;
            for (int startIndex = 0; startIndex <= str.Length; )
            {
                iType = str.IndexOf(regix, startIndex);

                if (iType < 0)
                {
                    string tileStr = str.Substring(startIndex);

                    // An empty last field becomes "--" unless its type is "string" in any letter
                    // case, which keeps the empty text.
                    if (string.IsNullOrEmpty(tileStr) && nTypeList[rIndex].ToLower() != "string")
                    {
                        rtn[rIndex++] = "--";
                        return rtn;
                    }

                    rtn[rIndex++] = tileStr;
                    return rtn;
                }

                // A separator right at startIndex means an empty field: "a,,3" with types string,
                // int, int gives "a", "--", "3".
                if (startIndex == iType)
                {
                    if (nTypeList[rIndex].ToLower() != "string")
                    {
                        rtn[rIndex++] = "--";
                    }
                    else
                    {
                        rtn[rIndex++] = string.Empty;
                    }
                }
                else
                {
                    rtn[rIndex++] = str.Substring(startIndex, iType - startIndex);
                }

                // Resumes one character past the separator, so fields line up only for a
                // one-character separator.
                startIndex = iType + 1;
            }

            return rtn;
        }
        public static bool WriteStringToFile(string path, string text)
        {
            string fullpath = "";
            try
            {
                // The parent folder of the absolute path is created first, so a file in a new
                // folder can be written; the full path is also kept for the error message.
                fullpath = Path.GetFullPath(path);
                string dir = Path.GetDirectoryName(fullpath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, and WriteLine adds a line break
                // after the text.
                FileStream stream = new FileStream(path, FileMode.Create);
                StreamWriter writer = new StreamWriter(stream);
                writer.WriteLine(text);
                writer.Close();
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]",
                   path, fullpath, e.ToString()));
                return false;
            }
        }

        public static void CopyDirFiles(string sourceDir, string destDir, string filterPattern = ".meta")
        {
            try
            {
                // Both folders must already exist; otherwise nothing is copied.
                if (!Directory.Exists(sourceDir) || !Directory.Exists(destDir))
                    return;

                string[] files = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories);
                int len = sourceDir.Length;
                foreach (string srcPath in files)
                {
                    string fileExt = Path.GetExtension(srcPath);
                    // Files whose extension equals filterPattern exactly, dot and letter case
                    // included, are skipped; by default that is ".meta".
                    if (fileExt != null && fileExt.Equals(filterPattern)) continue;

                    // The relative part is whatever follows the first sourceDir.Length characters,
                    // separator included, appended to destDir as is. So with sourceDir "A/src"
                    // everything after those five characters is joined straight onto destDir, and
                    // destDir should not end with a separator.
                    string dbpath = srcPath.Substring(len);
                    string destPath = destDir + dbpath;

                    string dirPath = Path.GetDirectoryName(destPath);
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }

                    // Only the Windows player and editor use File.Copy, and only Android reads
                    // through WWW; on any other platform the folders are created but no file is
                    // copied.
                    switch (Application.platform)
                    {
                        case RuntimePlatform.WindowsPlayer:
                        case RuntimePlatform.WindowsEditor:
                            File.Copy(srcPath, destPath, true);
                            break;
                        case RuntimePlatform.Android:
                            WWW www = new WWW(srcPath);
                            // Spins on the calling thread until the request finishes, with no time
                            // limit.
                            while (!www.isDone) { }

                            if (!string.IsNullOrEmpty(www.error))
                            {
                                Debug.LogErrorFormat("Error:{0}; Path:{1}.", www.error, srcPath);
                            }
                            else
                            {
                                File.WriteAllBytes(destPath, www.bytes);
                            }
                            break;
                    }

                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining files and is reported through
                // VLAssert.LogError.
                VLAssert.LogError(string.Format("CopyDirFiles failed :{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Unity's current Android activity, looked up on the first call and reused by every later
        /// call.
        /// </summary>
        private static AndroidJavaObject javaActivity;
        /// <summary>
        /// Walks an Android asset path recursively. A non-empty listing from AssetManager.list is
        /// treated as a folder, and each child is copied under destDir. An empty listing is treated
        /// as a file, and destDir is the file to write. Does nothing off Android.
        /// </summary>
        public static void CopyAssetsDirFileForAndroid(string assetDir, string destDir)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (javaActivity == null)
                {
                    AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    javaActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
                }

                AndroidJavaObject assetManager = javaActivity.Call<AndroidJavaObject>("getAssets");
                string[] fileList = assetManager.Call<string[]>("list", assetDir);
                if (fileList.Length > 0)
                {
                    if (!Directory.Exists(destDir))
                        Directory.CreateDirectory(destDir);
                    foreach (string tmpFile in fileList)
                    {
                        // At the asset root the child name is used alone, so no leading slash
                        // enters the asset path.
                        if (assetDir == "")
                        {
                            CopyAssetsDirFileForAndroid(tmpFile, destDir + "/" + tmpFile);
                        }
                        else
                        {
                            CopyAssetsDirFileForAndroid(assetDir + "/" + tmpFile, destDir + "/" + tmpFile);
                        }
                    }
                }
                else
                {
                    AndroidJavaObject inputStream = assetManager.Call<AndroidJavaObject>("open", assetDir);
                    // available() sizes the byte array; read is called until the stream ends, as
                    // one read may return fewer bytes than the file holds.
                    int available = inputStream.Call<int>("available");

                    IntPtr mInputStreamClass = AndroidJNI.FindClass("java/io/InputStream");
                    //第三个参数的方法签名  
                    IntPtr method = AndroidJNIHelper.GetMethodID(mInputStreamClass, "read", "([B)I");
                    // The Java array is sized from available and refilled on each read; when
                    // available is 0 the read returns 0 at once and an empty file is written.
                    IntPtr bytes = AndroidJNI.NewByteArray(available);
                    MemoryStream result = new MemoryStream();
                    int count;
                    // FromByteArray copies the whole Java array on each pass, but only the count
                    // bytes just read are appended; read returns -1 at the end of the stream,
                    // which ends the loop.
                    while ((count = AndroidJNI.CallIntMethod(inputStream.GetRawObject(), method, new jvalue[] { new jvalue() { l = bytes } })) > 0)
                        result.Write(AndroidJNI.FromByteArray(bytes), 0, count);
                    // Frees the JNI local reference to the byte array.
                    AndroidJNI.DeleteLocalRef(bytes);

                    inputStream.Call("close", new object[0]);
                    inputStream.Dispose();

                    BinaryWriter writer = new BinaryWriter(File.Open(destDir, FileMode.Create));
                    // GetBuffer may be longer than the data written, so only Length bytes are
                    // saved.
                    writer.Write(result.GetBuffer(), 0, (int)result.Length);
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Returns the MD5 of the file's content as 32 lowercase hex characters; a missing file
        /// throws from the FileStream constructor.
        /// </summary>
        public static string GetFileMD5(string path)
        {
            byte[] computeHash;
            using (FileStream file = new FileStream(path, FileMode.Open))
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                computeHash = md5.ComputeHash(file);
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < computeHash.Length; i++)
            {
                sb.Append(computeHash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the file in the given encoding; any IO error propagates to the caller.
        /// </summary>
        public static string ReadFileToString(string filePath, System.Text.Encoding encoding)
        {
            string text = string.Empty;

            FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(stream, encoding);
            text = reader.ReadToEnd();
            reader.Close();
            stream.Close();

            return text;
        }

        public static string ReadWWWFileToString(string filePath)
        {
            string text = string.Empty;
            
            WWW www = new WWW(filePath);
            // Busy-waits for the WWW request for at most 5 seconds of real time; a timeout or a
            // request error logs and returns null.
            float timeOut = 5.0f;
            float sTime = Time.realtimeSinceStartup;
            while (!www.isDone)
            {
                if (Time.realtimeSinceStartup - sTime > timeOut)
                {
                    Debug.LogError("ReadWWWFileToString TimeOut! File:" + filePath);
                    return null;
                }
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogErrorFormat("Error:{0}; Path:{1}.", www.error, filePath);
                return null;
            }

            return www.text;
        }

        /// <summary>
        /// Writes msg as UTF-8 bytes without a byte order mark, replacing any existing file.
        /// </summary>
        public static void WriteMsgToFile(string path, string msg)
        {
            FileStream stream = new FileStream(path, FileMode.Create);
            if (stream != null)
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(msg);
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
                stream = null;
            }
        }

        /// <summary>
        /// 更改加载路径
        /// </summary>
        public static string ChangeResPath(string path)
        {
            string toPath = "";
            string tag = "/StreamingAssets/";
            if (path.Contains(tag))
            {
                toPath = path.Substring(path.IndexOf(tag) + tag.Length);
                if (Application.platform == RuntimePlatform.Android)
                {
                    return Application.streamingAssetsPath + "/" + toPath;
                }
                else
                {
                    return "file://" + Application.streamingAssetsPath + "/" + toPath;
                }
            }
            else
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    return Application.streamingAssetsPath + "/" + path;
                }
                else
                {
                    return "file://" + Application.streamingAssetsPath + "/" + path;
                }
            }
        }
    }

}
