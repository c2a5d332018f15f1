/*
 * Indexes the files whose names end in "dll" under two folders and copies DLLs from the import
 * tree into the project tree. Names from the first folder get paths relative to
 * Application.dataPath, and names from the second get paths relative to the import path given to
 * the constructor. Init must run first, because it fills the parallel name and relative-path lists
 * that FindCommonDll, OverlayDll, CopyDifferentDll and both GetDllPathFrom lookups read.
 * FindCommonDll collects names present in both trees whose location or MD5 differs, and
 * CopyDifferentDll overlays every other new DLL. Two helpers copy a resource tree while skipping a
 * named folder, and delete the folder above the import path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


namespace DynamicDepend
{
    public class PluginImportCompare
    {
        /// <summary>
        /// Parallel lists: originDllName[i] is a file name and originDllFullName[i] is that file's
        /// path relative to Application.dataPath. A repeated name keeps every entry, but the
        /// lookups only ever return the first one.
        /// </summary>
        private List<string> originDllName;
        private List<string> newDllName;

        private List<string> originDllFullName;
        private List<string> newDllFullName;

        /// <summary>
        /// Filled by FindCommonDll with names found in both trees whose relative path or file
        /// content differs. It is null until Init has run.
        /// </summary>
        public List<string> comonDllName;
        /// <summary>
        /// Root of the import tree. New-side relative paths are cut against it, then joined back
        /// onto it with "/" when files are hashed or copied.
        /// </summary>
        private string mImportPluginPath;

        public PluginImportCompare(string importPath)
        {
            mImportPluginPath = importPath;
        }
        /// <summary>
        /// Order matters: both lists must be filled before FindCommonDll compares them. Each step
        /// clears its own earlier results, so Init can be called again with other folders.
        /// </summary>
        public void Init(string originPath,string newPath)
        {
            InitOriginDllInfo(originPath);
            InitNewDllInfo(newPath);
            FindCommonDll();
        }
        /// <summary>
        /// With isDirectory false the path is treated as a file path and cut after its last "/", so
        /// "A/B/c.dll" creates "A/B/". A null path, or a file path without "/", does nothing.
        /// </summary>
        public static void CreateDirectory(string path, bool isDirectory = true)
        {
            if (path == null)
            {
                return;
            }
            string directoryPath = path;
            if (isDirectory == false)
            {
                int idx = path.LastIndexOf("/");
                if (idx < 0) return;
                directoryPath = path.Substring(0, (idx + 1));
            }
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
        private void InitOriginDllInfo(string folder)
        {
            ClearOriginDllList();
            DirectoryInfo dir = new DirectoryInfo(folder);
            // Relative paths are cut by the length of Application.dataPath, so the scanned folder
            // is expected to lie under it.
            GetAllDllPath(dir, Application.dataPath);
        }

        private void InitNewDllInfo(string folder)
        {
            ClearNewDllList();
            DirectoryInfo dir = new DirectoryInfo(folder);
            GetAllDllPath(dir, mImportPluginPath, true);
        }

        /// <summary>
        /// Depth-first walk. A file counts when its name ends in "dll"; a directory is expanded
        /// into its entries.
        /// </summary>
        private void GetAllDllPath(FileSystemInfo file,string pathPrefix,bool isNew = false)
        {
            if (file == null)
            {
                return;
            }
            if (file is FileInfo && file.Name.EndsWith("dll")) //dll文件
            {
                int idx = pathPrefix.Length;
                if (idx < 0) return;
                // Removes the prefix plus one separator character. With prefix "C:/P/Assets" and
                // file "C:/P/Assets/Plugins/a.dll" this leaves "Plugins/a.dll". Backslashes then
                // become "/" so both trees compare with one separator.
                string dllPath = file.FullName.Remove(0, idx+1);
                dllPath = dllPath.Replace("\\","/");
                if (isNew == true)
                {
                    newDllName.Add(file.Name);
                    newDllFullName.Add(dllPath);
                }
                else
                {
                    originDllName.Add(file.Name);
                    originDllFullName.Add(dllPath);
                }
               
                return;
            }
            if (file is DirectoryInfo)
            {
                DirectoryInfo dirinfo = new DirectoryInfo(file.FullName);
                FileSystemInfo[] fs = dirinfo.GetFileSystemInfos();
                foreach (var item in fs)
                {
                    GetAllDllPath(item, pathPrefix, isNew);
                }
            }
        }

        /// <summary>
        /// Only names present in both trees are checked. Both files are hashed from their roots,
        /// and the name is kept when either the relative location or the MD5 differs, so identical
        /// files at the same place are left out. Names found only in the new tree are never added
        /// here.
        /// </summary>
        private void FindCommonDll()
        {
            ClearCommonDllList();
            foreach (var item in newDllName)
            {
                if (originDllName.Contains(item))
                {
                    string originPath = GetDllPathFromOrigin(item);
                    string originHashCode = GetMD5HashFromFile(Application.dataPath + "/" + originPath);
                    string newPath = GetDllPathFromNew(item);
                    string newHashCode = GetMD5HashFromFile(mImportPluginPath + "/" + newPath);
                    if ((originPath.Equals(newPath) == false) || (originHashCode.Equals(newHashCode) == false))
                    {
                        comonDllName.Add(item);
                    }
                }
            }
        }

        private void ClearOriginDllList()
        {
            if (originDllName == null)
            {
                originDllName = new List<string>();
            }
            else
            {
                originDllName.Clear();
            }
            if (originDllFullName == null)
            {
                originDllFullName = new List<string>();
            }
            else
            {
                originDllFullName.Clear();
            }
        }

        private void ClearNewDllList()
        {
            if (newDllName == null)
            {
                newDllName = new List<string>();
            }
            else
            {
                newDllName.Clear();
            }
            if (newDllFullName == null)
            {
                newDllFullName = new List<string>();
            }
            else
            {
                newDllFullName.Clear();
            }
        }

        private void ClearCommonDllList()
        {
            if (comonDllName == null)
            {
                comonDllName = new List<string>();
            }
            else
            {
                comonDllName.Clear();
            }
        }

        /// <summary>
        /// Three-way result used by OverlayDll: -1 when either tree lacks the name, 1 when both
        /// relative paths match, and 0 otherwise.
        /// </summary>
        private int IsSamePath(string dllName)
        {
            string originPath = GetDllPathFromOrigin(dllName);
            string newPath = GetDllPathFromNew(dllName);
            if (originPath.Equals(String.Empty) || newPath.Equals(String.Empty))
            {
                return -1;
            }
            if (originPath.Equals(newPath))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The existing project copy, if any, is deleted first; a failed delete is only logged. The
        /// new file is then copied onto the old location when the paths matched, or else under
        /// newOriginDir, which is joined without a separator and so needs a trailing "/" when
        /// non-empty.
        /// </summary>
        public void OverlayDll(string dllName,string newOriginDir,bool hasLevel)
        {
            int samePath = IsSamePath(dllName);
            string originPath = GetDllPathFromOrigin(dllName);
            string newPath = GetDllPathFromNew(dllName);
            if (newPath.Equals(String.Empty))
            {
                return;
            }
            if (originPath.Equals(String.Empty) == false)
            {
                try
                {
                    File.Delete(Application.dataPath + "/" + originPath);
                }
                catch(Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
            if (samePath == 1)
            {
                File.Copy(mImportPluginPath + "/" + newPath, Application.dataPath + "/" + originPath, true);
            }
            else
            {
                // Example: for "X/Y/a.dll", levels is {X, Y, a.dll} and prefix becomes "X/Y/".
                // With hasLevel true, newOriginDir also gains "X/Y/" so the subfolders are
                // recreated under it. With hasLevel false the file lands directly in newOriginDir.
                string[] levels = newPath.Split('/');
                string prefix = String.Empty;
                for (int i = 0; i < levels.Length - 1; i++)
                {
                    if (hasLevel == true)
                    {
                        newOriginDir += levels[i] + "/";
                    }
                    prefix += levels[i] + "/";
                    bool isExist = Directory.Exists(Application.dataPath + "/" + newOriginDir);
                    if (isExist == false)
                    {
                        CreateDirectory(Application.dataPath + "/" + newOriginDir,true);
                    }
                }
                // Also covers a file at the import root, where the loop body never runs and the
                // target folder would otherwise not be created.
                CreateDirectory(Application.dataPath + "/" + newOriginDir, true);
                File.Copy(mImportPluginPath + "/" + prefix + levels[levels.Length-1], Application.dataPath + "/" + newOriginDir + levels[levels.Length-1],true);
            }
        }


        /// <summary>
        /// Returns the first recorded relative path for the name, or String.Empty when it is
        /// absent; OverlayDll and IsSamePath treat the empty string as not found.
        /// </summary>
        public string GetDllPathFromOrigin(string dllName)
        {
            if (originDllName.Contains(dllName) == false)
            {
                return String.Empty;
            }
            int i = originDllName.IndexOf(dllName);
            if (i < 0) return String.Empty;
            return originDllFullName[i];
        }

        public string GetDllPathFromNew(string dllName)
        {
            if (newDllName.Contains(dllName) == false)
            {
                return String.Empty;
            }
            int i = newDllName.IndexOf(dllName);
            if (i < 0) return String.Empty;
            return newDllFullName[i];
        }

        //删除临时文件夹
        public void DeleteImportPluginFile()
        {
            // Deletes the folder one level above mImportPluginPath together with all its contents,
            // so "Temp/Pkg/Assets" removes "Temp/Pkg". A path without "/" is left alone, and
            // failures are only logged.
            if (mImportPluginPath == string.Empty)
                return;
            int idx = mImportPluginPath.LastIndexOf('/');
            if (idx < 0) return;
            try
            {
                Directory.Delete(mImportPluginPath.Remove(idx), true);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Overlays each new DLL missing from comonDllName: names absent from the project, and
        /// names whose project copy matched in both path and content. The returned list holds those
        /// names in scan order.
        /// </summary>
        public List<string> CopyDifferentDll(string newOriginDir,bool hasLevel)
        {
            List<string> diffList = new List<string>();
            foreach (var item in newDllName)
            {
                if (comonDllName.Contains(item) == false)
                {
                    diffList.Add(item);
                    OverlayDll(item,newOriginDir,hasLevel);
                }
            }
            return diffList;
        }


        //HashCode
        private string GetMD5HashFromFile(string fileName)
        {
            // Produces the 16-byte MD5 as 32 lowercase hex characters. Any failure is rethrown as
            // a plain Exception with the original message, and FindCommonDll does not catch it.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                FileStream file = new FileStream(fileName, FileMode.Open);
               HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();

                byte[] retVal = hashAlgorithm.ComputeHash(file);
                file.Close();
               for (int i = 0; i < retVal.Length; i++)
               {
                    sb.Append(retVal[i].ToString("x2"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
            return sb.ToString();
        }



        //覆盖非Plugin文件夹的文件
        public void CopyResToDestinationExceptPlugins(string srcPath, string destPath, string filterFileName, bool isAlwaysFilter)
        {
            // Recursively mirrors srcPath into destPath, overwriting existing files. A folder
            // named filterFileName is skipped. When isAlwaysFilter is false the filter is cleared
            // after that skip, so folders visited later in this loop, and their subtrees, are
            // copied even if they carry the same name.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                foreach (FileSystemInfo fsInfo in fileinfo)
                {
                    if (fsInfo is DirectoryInfo)
                    {
                        if (fsInfo.Name.Equals(filterFileName))
                        {
                            if (isAlwaysFilter == false)
                            {
                                filterFileName = String.Empty;
                            }
                            continue;
                        }
                        CreateDirectory(destPath + "/" + fsInfo.Name, true);
                        CopyResToDestinationExceptPlugins(fsInfo.FullName, destPath + "/" + fsInfo.Name, filterFileName, isAlwaysFilter);
                    }
                    else
                    {
                        CreateDirectory(destPath, true);
                        File.Copy(fsInfo.FullName, destPath + "/" + fsInfo.Name, true);
                    }
                }
            }
            catch (Exception err)
            {
                // An error stops only the remaining entries of this level and is logged; callers
                // above continue with their next entry.
                Debug.LogError(err.Message);
            }
        }

    }
}
