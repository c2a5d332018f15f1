/*
 * Saves each drawing board's texture bytes as PNG files in a folder, and reads all PNG files in a
 * folder back into a dictionary. The dictionary key is the file name without its extension. Save
 * writes one file per key with WriteLocal. Load rebuilds the same keys from the file names. Both
 * methods log an error and report failure through the return value instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CYBEVIO.Paint
{
    public class VLGraffitiPaintUtils
    {
        /// <summary>
        /// 保存涂鸦数据
        /// </summary>
        public static bool SaveGraffitiData(Dictionary<string, VLLogicToolKit.Paint.VLTextureDrawingBoard> datas, string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogError("路径不存在");
                    return false;
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Null boards are skipped, so they get no file and no error.
                foreach (var item in datas)
                {
                    if (item.Value != null)
                    {
                        var data = item.Value.GetTextureBytes();
                        WriteLocal(item.Key, path, data);
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 读取涂鸦数据
        /// </summary>
        public static Dictionary<string, byte[]> LoadGraffitiData(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogError("路径错误");
                    return null;
                }

                // Loading from a folder that does not exist creates it, so the result is an empty
                // dictionary rather than null.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Dictionary<string, byte[]> datas = new Dictionary<string, byte[]>();
                DirectoryInfo dir = new DirectoryInfo(path);
                // The search also goes into subfolders, so two files with the same name in
                // different subfolders make Add throw; the catch then returns null for the whole
                // load.
                FileInfo[] item = dir.GetFiles("*.png", SearchOption.AllDirectories);
                for (int i = 0; i < item.Length; i++)
                {
                    var data = File.ReadAllBytes(item[i].FullName);
                    // Replace removes every ".png" in the name, so "a.png" becomes the key "a".
                    var id = item[i].Name.Replace(".png", "");
                    datas.Add(id, data);
                }
                return datas;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
                return null;
            }
        }

        static void WriteLocal(string fileName, string path, byte[] data)
        {
            // An existing file with the same key is overwritten.
            File.WriteAllBytes(path + "/" + fileName + ".png", data);
        }
    }
}
