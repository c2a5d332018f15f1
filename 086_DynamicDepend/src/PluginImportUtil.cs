/*
 * Imports a zip of plugin files into the running project. Import indexes the DLLs under
 * Assets/Plugins by base name, extracts the archive into a folder named after it, and walks the
 * first extracted folder, copying files under Application.dataPath (outside the editor, Plugins
 * content goes to Managed). A DLL on a Plugins path whose base name already exists is held back
 * when its content or its path after "/Plugins/" differs, and otherwise left alone. Held-back
 * files are queued with their old path and destination. A DlgFileManagerTip window then asks about
 * each one from the end of the queue, and its Skip, SkipAll, Cover and CoverAll handlers consume
 * it through leaveCount. All state is static and rebuilt by each Import call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using RenleNix.UISystem;
using UnityEngine.UI;


namespace DynamicDepend
{
    
    public class PluginImportUtil
    {
        /// <summary>
        /// Maps a base name without extension to the full path of a DLL under Assets/Plugins; only
        /// the first file found per base name is kept.
        /// </summary>
        public static Dictionary<string, string> pluginFileDict;
        /// <summary>
        /// Maps each queued conflict file to the path of the existing project DLL it would replace.
        /// </summary>
        public static Dictionary<FileSystemInfo, string> sameFilePathDict;
        /// <summary>
        /// Maps every file CompareFile claimed, including unchanged ones that are never queued, to
        /// the destination folder it would be copied into.
        /// </summary>
        public static Dictionary<FileSystemInfo, string> coverFileDict;
        /// <summary>
        /// Conflict queue. The handlers work from the end, at index leaveCount-1.
        /// </summary>
        public static List<FileSystemInfo> sameFileNameList;
        /// <summary>
        /// Destination paths of .dll files written during the import.
        /// </summary>
        public static List<string> changeFileList;
        public static Action AfterImportAction;
        public static Action importFinish;
        /// <summary>
        /// Count of unanswered conflicts; entries 0 to leaveCount-1 of sameFileNameList are still
        /// pending.
        /// </summary>
        public static int leaveCount;
        public static string folderPath;
        public static Text mTxtContent;

        // 导入插件
        public static void Import(string path)
        {
			var zipFilePath = path;
            pluginFileDict = new Dictionary<string, string>();
            sameFilePathDict = new Dictionary<FileSystemInfo, string>();
            coverFileDict = new Dictionary<FileSystemInfo, string>();
            sameFileNameList = new List<FileSystemInfo>();
            changeFileList = new List<string>(); //记录dll修改的文件夹

            // The index has to exist before the walk below, because CompareFile looks every
            // extracted DLL up in it.
            GetAllFileName(Application.dataPath + "/Plugins", pluginFileDict);
            // A path without a ":/" drive marker is treated as relative to the project folder, one
            // level above Assets.
            if (zipFilePath.Contains(":/") == false)
            {
                zipFilePath = Application.dataPath + "/../" + zipFilePath;
            }
            // Drops the last four characters, the extension, so "C:/x/pkg.zip" gives the
            // extraction folder "C:/x/pkg".
            folderPath = zipFilePath.Substring(0, zipFilePath.Length - 4);
            int index = folderPath.LastIndexOf("/");
            if (index < 0) return;
            // The archive is handed to lzip.decompress_File with folderPath as its target;
            // everything after this reads from folderPath.
            lzip.decompress_File(zipFilePath, folderPath, new int[1], null);
            
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo dir = new DirectoryInfo(folderPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                // Only the first subfolder returned is walked, and loose files at the top of the
                // extracted folder are ignored.
                foreach (FileSystemInfo fsInfo in fileinfo)
                {
                    if (fsInfo is DirectoryInfo)
                    {
                        string directoryName = fsInfo.Name;
                        OverlayFileToDestination(folderPath + "/" + directoryName, Application.dataPath, false);
                        break;
                    }
                }
            }
            else
            {
                return;
            }

            // With pending conflicts the extracted folder must survive until the dialog handlers
            // have copied from it. With none, it is deleted at once and importFinish fires. The
            // dialog opens on the last queued file.
            leaveCount = sameFilePathDict.Count;
            if (leaveCount > 0)
            {
                //弹出提示窗口，让玩家选择是覆盖还是略过
                DlgFileManagerTip tip = (DlgFileManagerTip)FrameworkUIManager.GetInstance().OpenWnd<DlgFileManagerTip>(false);
                mTxtContent = tip.mTxtContent;
                mTxtContent.text = DlgFileManagerTip.CONTENT_TIP + "文件名为：" + sameFileNameList[leaveCount-1].Name;
                tip.Skip += Skip;
                tip.SkipAll += SkipAll;
                tip.Cover += Cover;
                tip.CoverAll += CoverAll;
            }
            else
            {
                //相同文件数量为零则删除temp文件
                Directory.Delete(folderPath, true); //删除temp文件
                if (importFinish != null)
                {
                    importFinish();
                }
            }
        }


        /// <summary>
        /// Leaves the current conflict untouched and moves to the previous queue entry. After the
        /// last answer the extracted folder is deleted and the tip window is swapped for
        /// DlgCommonTip.
        /// </summary>
        public static void Skip()
        {
            leaveCount--;
            if (leaveCount > 0)
            {
                mTxtContent.text = DlgFileManagerTip.CONTENT_TIP + "文件名为：" + sameFileNameList[leaveCount - 1].Name;
            }
            else
            {
                Directory.Delete(folderPath, true);
                FrameworkUIManager.GetInstance().CloseWnd<DlgFileManagerTip>();
                FrameworkUIManager.GetInstance().OpenWnd<DlgCommonTip>(false);
            }
        }

       
        /// <summary>
        /// Drops every pending conflict without copying anything and deletes the extracted folder.
        /// </summary>
        public static void SkipAll()
        {
            FrameworkUIManager.GetInstance().CloseWnd<DlgFileManagerTip>();
            Directory.Delete(folderPath, true);
            FrameworkUIManager.GetInstance().OpenWnd<DlgCommonTip>(false);
        }

        /// <summary>
        /// Deletes the existing DLL at its old location, then copies the new file into the
        /// destination folder recorded during the walk, so the DLL may end up in a different folder
        /// than before.
        /// </summary>
        public static void Cover()
        {
            FileSystemInfo temp = sameFileNameList[leaveCount - 1];
            File.Delete(sameFilePathDict[temp]);
            string store = coverFileDict[temp];
            CreateDirectory(store, true);



            // Only files whose names end in ".dll" are recorded as changed.
            if (temp.Name.EndsWith(".dll") && !temp.Name.EndsWith(".meta") && !temp.Name.EndsWith(".pdb") && !temp.Name.EndsWith(".mdb"))
            {
                changeFileList.Add(store + "/" + temp.Name);
            }

            File.Copy(temp.FullName, store + "/" + temp.Name, true);
            leaveCount--;
            if (leaveCount > 0)
            {
                mTxtContent.text = DlgFileManagerTip.CONTENT_TIP + "文件名为：" + sameFileNameList[leaveCount-1].Name;
            }
            else
            {
                FrameworkUIManager.GetInstance().CloseWnd<DlgFileManagerTip>();
                Directory.Delete(folderPath, true);
                FrameworkUIManager.GetInstance().OpenWnd<DlgCommonTip>(false);
            }

        }
        public static void CoverAll()
        {
            // Goes through the conflicts not yet answered and overwrites them without asking again.
            for (int i = 0; i < leaveCount; i++)
            {
                // The loop runs i from 0 to leaveCount-1, which are exactly the entries Skip and
                // Cover have not consumed, since they take entries from the end.
                FileSystemInfo temp = sameFileNameList[i];
                File.Delete(sameFilePathDict[temp]);
                string store = coverFileDict[temp];
                CreateDirectory(store, true);
            

                if (temp.Name.EndsWith(".dll") && !temp.Name.EndsWith(".meta") && !temp.Name.EndsWith(".pdb") && !temp.Name.EndsWith(".mdb"))
                {
                    changeFileList.Add(store + "/" + temp.Name);
                }

                File.Copy(temp.FullName, store + "/" + temp.Name, true);
            }
            // Same ending as the last Skip or Cover: close the tip window, delete the extracted
            // folder, and show DlgCommonTip.
            FrameworkUIManager.GetInstance().CloseWnd<DlgFileManagerTip>();
            Directory.Delete(folderPath, true);
            FrameworkUIManager.GetInstance().OpenWnd<DlgCommonTip>(false);
        }

        //比较相同文件名是否相同
        public static bool CompareFile(FileSystemInfo fileInfo, Dictionary<string,string> pluginsDict, Dictionary
            <FileSystemInfo,string> sameFilePathDict)
        {
            // Returns true when the project already has a DLL with this base name and the file
            // lies on a "/Plugins/" path, which makes the caller record its destination instead of
            // copying it. The file is also queued as a conflict, but only when the MD5 or the path
            // tail differs.
            if (fileInfo.FullName.EndsWith(".dll") == false)
            {
                return false;
            }
            string fileName = Path.GetFileNameWithoutExtension(fileInfo.FullName);
            string fileFullName = fileInfo.FullName.Replace("\\", "/");
            string fileRelativePath = "/Plugins/";
            if (pluginsDict.ContainsKey(fileName) && fileFullName.Contains(fileRelativePath))
            {
                // MD5码和相对位置都相同的话才不进行覆盖
                string newFileCode = GetMD5HashFromFile(fileInfo.FullName);
                string originCode = GetMD5HashFromFile(pluginsDict[fileName]);
                string originFullName = pluginsDict[fileName].Replace("\\", "/");
                int index1 = 0, index2 = 0;
                string newRelativePath = null;
                string originRelativePath = null;
                // The path from the last "/Plugins/" onward is compared;
                // "C:/t/pkg/Assets/Plugins/x/a.dll" gives "/Plugins/x/a.dll". A tail that is not
                // found, or that starts at index 0, stays null.
                index1 = fileFullName.LastIndexOf(fileRelativePath);
                index2 = originFullName.LastIndexOf(fileRelativePath);
                if (index1 > 0)
                {
                    newRelativePath = fileFullName.Substring(index1);
                }
                if (index2 > 0)
                {
                    originRelativePath = originFullName.Substring(index2);
                }
                if ((newFileCode != originCode) || (newRelativePath != originRelativePath))
                {
                    sameFilePathDict.Add(fileInfo, pluginsDict[fileName]);
                    sameFileNameList.Add(fileInfo);
                    return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        //获取指定目录下的所有文件
        public static void GetAllFileName(string path,Dictionary<string,string> dict)
        {
            //存储文件夹下的文件
            string[] files = Directory.GetFiles(path, "*.dll", SearchOption.AllDirectories);
           
            // The search is recursive over every *.dll under path, and Directory.GetFiles throws
            // if the folder is missing. The first file per base name wins, and paths containing
            // ".meta", ".mdb" or ".pdb" anywhere are skipped.
            foreach (string file in files)
            {
                //是否存在相同的文件
               if(!dict.ContainsKey(Path.GetFileNameWithoutExtension(file)) && !file.Contains(".meta") && !file.Contains(".mdb") && !file.Contains(".pdb") )
                {
                    string fileSystem = Path.GetFileNameWithoutExtension(file);
                    Debug.Log(fileSystem);
                    dict.Add(fileSystem, file);
                }
            }
        }

     
       
        //使用MD5求文件哈希
        public static string GetMD5HashFromFile(string filePath)
        {
           
           // The MD5 digest is hex-encoded as 32 lowercase characters so two files compare as
           // strings. Errors are rethrown wrapped; during a walk, the catch in
           // OverlayFileToDestination logs them and ends that folder.
           try
            {
                FileStream file = new FileStream(filePath, FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();

       
               byte[] retVal =md5.ComputeHash(file);
                file.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                    sb.Append(retVal[i].ToString("x2"));
                }
            return sb.ToString();
            }
           catch (Exception ex)
{
               throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
           }
           
        }

        //移动文件夹下的文件到另一个文件夹
        private static void OverlayFileToDestination(string srcPath, string destPath,bool forcePath=false)
        {
            if (string.IsNullOrEmpty(srcPath) || string.IsNullOrEmpty(destPath))
            {
                return;
            }
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                foreach (FileSystemInfo fsInfo in fileinfo)
                {
                    if (fsInfo is DirectoryInfo)
                    {
                        // In the editor the extracted tree is mirrored folder for folder under
                        // destPath.
                        if (Application.isEditor == true)
                        {
                            //编辑器内的文件夹全部不变
                            CreateDirectory(destPath + "/" + fsInfo.Name,true);
                            OverlayFileToDestination(fsInfo.FullName, destPath + "/" + fsInfo.Name, false);
                        }
                        else
                        {
                            // Outside the editor, a Plugins folder's whole subtree is flattened
                            // into Application.dataPath/Managed, and forcePath keeps that
                            // flattening for deeper folders. Other folders are mirrored by name.
                            if (fsInfo.Name == "Plugins")
                            {
                                //放到Managed
                                OverlayFileToDestination(fsInfo.FullName, Application.dataPath + "/Managed", true);
                            }
                            else if (forcePath == true)
                            {
                                OverlayFileToDestination(fsInfo.FullName, destPath, true);
                            }
                            else
                            {
                                OverlayFileToDestination(fsInfo.FullName, destPath + "/" + fsInfo.Name, false);
                            }
                        }
                       
                        continue;
                    }
                    // Files claimed by CompareFile only have their destination recorded and wait
                    // for the dialog or stay as they are. All other files are copied now,
                    // overwriting any existing file.
                    if (CompareFile(fsInfo,pluginFileDict,sameFilePathDict))
                    {
                        coverFileDict.Add(fsInfo, destPath);
                    }
                    else
                    {
                        CreateDirectory(destPath, true);

                       if (fsInfo.Name.EndsWith(".dll") && !fsInfo.Name.EndsWith(".meta") && !fsInfo.Name.EndsWith(".pdb") && !fsInfo.Name.EndsWith(".mdb"))
                        {
                            changeFileList.Add(destPath + "/" + fsInfo.Name);
                        }

                        File.Copy(fsInfo.FullName, destPath + "/" + fsInfo.Name, true);
                    }
                }
            }
            catch (Exception err)
            {
                // An error ends the walk of this folder only; the parent level goes on with its
                // next entry.
                Debug.LogError(err.Message);
            }
        }

        /// <summary>
        /// With isDirectory false the part after the last "/" is dropped before the folder is
        /// created; every caller in this class passes true.
        /// </summary>
        private static void CreateDirectory(string path, bool isDirectory = true)
        {
            string directoryPath = path;
            if (isDirectory == false)
            {
                int idx = path.LastIndexOf("/");
                if (idx < 0) return;
                directoryPath = path.Substring(0, (idx + 1));
            }
            if (Directory.Exists(directoryPath) == false)
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
