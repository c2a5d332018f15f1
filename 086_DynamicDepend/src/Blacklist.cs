/*
 * Keeps a JSON record, for each folder under the application data path, of the dll files that hold
 * types known to AssemblyMgr and when each was last written. CreateBlackList builds the record
 * from the current assemblies and saves it. LoadConfigFile reads the record back into
 * blackListData and a dictionary keyed by Path. AddValidAssembly then registers with AssemblyMgr
 * only the loaded assemblies named under the Managed entry, plus the Plugins folder. ModifyPlugins
 * updates the Plugins entry after an external package import, and SaveConfig writes the record
 * out. RefreshValidDll must run before any step that reads listValidDll, because that list is
 * rebuilt from AssemblyMgr's current types.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using UnityEngine;
using AssemblyManager;
using RenleNix.FrameworkAttribute;

namespace DynamicDepend
{
    public class BlackList
    {
        /// <summary>
        /// LoadConfigFile and SaveConfig both read and write the record under this name inside
        /// configFileDir.
        /// </summary>
        const string CONFIG_FILE_NAME = "WhiteList.json";

        /// <summary>
        /// Set only in the constructor. On any platform other than the Windows player, Android and
        /// iOS it stays null, and the path built from it is then just the file name.
        /// </summary>
        string configFileDir;

        /// <summary>
        /// Path key of the first record entry. RefreshConfig appends it to Application.dataPath to
        /// find dll files, and AddValidAssembly looks assemblies up under it.
        /// </summary>
        public const string MANAGED_FILE_NAME = "Managed/";

		/// <summary>
		/// Path key of the second record entry, which ModifyPlugins creates and edits.
		/// </summary>
		public const string PLUGINS_FILE_NAME = "Managed/Plugins/";

        public const string CONFIG_FILE_PATH = "/3DFramework/Config/";

        /// <summary>
        /// The deserialized or newly built record. Other methods read or replace it, so
        /// LoadConfigFile or CreateBlackList must run first.
        /// </summary>
        BlackListData blackListData;

        /// <summary>
        /// A copy of the loaded entries keyed by Path, filled only by LoadConfigFile.
        /// AddValidAssembly uses it to tell whether any record was loaded.
        /// </summary>
        Dictionary<string, List<DllData>> dictConfigData = new Dictionary<string, List<DllData>>();
        
        /// <summary>
        /// Distinct dll file names, such as Foo.dll, of assemblies that hold at least one type from
        /// AssemblyMgr. RefreshValidDll rebuilds it.
        /// </summary>
        List<string> listValidDll;

        public BlackList()
        {

            // Windows keeps the record under the streaming assets folder, while mobile builds use
            // the persistent data folder.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                configFileDir = Application.streamingAssetsPath + CONFIG_FILE_PATH;
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                configFileDir = Application.persistentDataPath + CONFIG_FILE_PATH;
            }
        }

        /// <summary>
        /// 加载配置表
        /// </summary>
        /// <returns>是否成功</returns>
        public bool LoadConfigFile()
        {
            //清除
            ClearValidDll();

            //获取路径
            string path = configFileDir + CONFIG_FILE_NAME;

            //路径检查
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                // A missing file returns false. By this point listValidDll is already empty, and
                // blackListData is unchanged.
                return false;
            }

            //读取文件
            string jsonContent = File.ReadAllText(path, Encoding.UTF8);

            if (string.IsNullOrEmpty(jsonContent))
            {
                return false;
            }

            //转换格式
            try
            {
                blackListData = JsonConvert.DeserializeObject<BlackListData>(jsonContent);
            }
            catch(Exception e)
            {
                // Malformed JSON is logged and reported as a failure, and the earlier dictionary
                // contents stay as they were.
                Debug.LogError(e.Message);
                return false;
            }
            //保存为字典格式
            if (blackListData == null)
            {
                return false;
            }
            if (dictConfigData == null)
            {
                dictConfigData = new Dictionary<string, List<DllData>>();
            }
            else
            { 
                dictConfigData.Clear();
            }
            // A duplicate Path in the file makes Add throw, because this step is outside the try.
            // Entries that lack a Path or Dlls are skipped.
            foreach (ConfigData data in blackListData.Config)
            {
                if (data != null && data.Path != null && data.Dlls != null)
                {
                    dictConfigData.Add(data.Path,data.Dlls);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取文件最近修改时间
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>最近修改时间</returns>
        string GetDllLastModifyName(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }
            // The time is formatted with the current culture, so the stored text depends on the
            // machine that wrote it. An empty string marks a missing file.
            return new FileInfo(path).LastWriteTime.ToString();
        }

        /// <summary>
        /// 创建配置表
        /// </summary>
        public void CreateBlackList()
        {
            // Starts a fresh record with no entries. RefreshConfig below therefore takes its
            // branch that creates the list with the Managed entry as its only element.
            blackListData = new BlackListData();
            // Registering every assembly loaded in the domain makes all their types count as valid
            // before the folder is scanned.
            AssemblyMgr.Instance.AddAssembly(new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies()));
            RefreshConfig(MANAGED_FILE_NAME);
            SaveConfig();
        }


        /// <summary>
        /// 刷新配置
        /// </summary>
        /// <param name="path">配置模块</param>
        public void RefreshConfig(string path)
        {
            // Rebuilds listValidDll from AssemblyMgr first, so that only dlls whose assemblies are
            // registered are considered.
            RefreshValidDll();

            List<DllData> listDll = new List<DllData>();

            foreach (string dll in listValidDll)
            {
                // A name is kept only if the file exists in the folder. For example, Foo.dll with
                // path Managed/ is checked at Application.dataPath + "/Managed//Foo.dll".
                if (File.Exists(Application.dataPath + "/" + path + "/" + dll))
                {
                    DllData data = new DllData();
                    data.DllName = dll;
                    data.ModifyDate = GetDllLastModifyName(Application.dataPath + "/" + path + "/" + dll);
                    listDll.Add(data);
                }
            }
            //添加新模块记录
            if (blackListData.Config == null)
            {
                // With no list yet, the new entry becomes the first one. ModifyPlugins relies on
                // this Managed entry being at index 0.
                blackListData.Config = new List<ConfigData>();
                ConfigData configData = new ConfigData();
                configData.Path = path;
                configData.Dlls = listDll;
                blackListData.Config.Add(configData);
                return;
            }
            //记录已存在则用新记录覆盖旧纪录
            foreach (ConfigData data in blackListData.Config)
            {
                // An existing entry for the same path is replaced whole. If the list exists but no
                // entry matches, nothing is added.
                if (data.Path.Equals(path))
                {
                    data.Dlls = listDll;
                    return;
                }
            }
        }

        /// <summary>
        /// 外部插件导入重写Dll地址
        /// </summary>
        /// <param name="dllPath">压缩包中dll绝对地址</param>
        /// <param name="dllName">dll名称</param>
        public void ModifyPlugins(string dllPath,string dllName)
        {
            if (string.IsNullOrEmpty(dllPath) || string.IsNullOrEmpty(dllName))
            {
                return;
            }

            // The dll is registered with AssemblyMgr first so that the rescan below sees its
            // types. A null result stops the update.
            if (AssemblyMgr.Instance.AddAssembly(dllPath) == null)
            {
                return;
            }

            RefreshValidDll();

            //检查数据有效性
            if (blackListData == null)
            {
                Debug.LogError("blackListData==null");
                return;
            }
            if (blackListData.Config == null)
            {
                Debug.LogError("blackListData.Config==null");
                return;
            }
            //Plugins未生成

            if (blackListData.Config.Count==1)
            {
                // A record with only the Managed entry gets a new Plugins entry appended at index
                // 1. That entry holds this dll only if one of its types is now known.
                ConfigData data = new ConfigData();
                data.Path = PLUGINS_FILE_NAME;
                data.Dlls = new List<DllData>();

                if (listValidDll.Contains(dllName))
                {
                    DllData d = new DllData();
                    d.DllName = dllName;
                    d.ModifyDate = GetDllLastModifyName(dllPath);
                    data.Dlls.Add(d);
                }
                blackListData.Config.Add(data);
                return;
            }

            //Plugins已生成且对应名称是Plugins，则需要更改
            else if (blackListData.Config.Count == 2 && blackListData.Config[1].Path.Equals(PLUGINS_FILE_NAME))
            {
                // The only other layout handled is a count of 2 with the Plugins entry at index 1.
                // Any other shape leaves the record unchanged.
                DllData data = GetDllData(PLUGINS_FILE_NAME, dllName);
				
                // A newly valid dll that is not yet listed is added with its file time. A listed
                // dll that no longer yields any known type is removed. A listed dll that is still
                // valid keeps its old modify date.
                if (listValidDll.Contains(dllName) && data == null)
                {
                    DllData d = new DllData();
                    d.DllName = dllName;
                    d.ModifyDate = GetDllLastModifyName(dllPath);
                    blackListData.Config[1].Dlls.Add(d);
                    return;
                }
				if(!listValidDll.Contains(dllName) && data != null)
				{
					blackListData.Config[1].Dlls.Remove(data);
				}
            }
        }

        /// <summary>
        /// 清除可用Dll
        /// </summary>
        private void ClearValidDll()
        {
            // Creates the list on first use, so later Contains and Add calls never see null.
            if (listValidDll == null)
            {
                listValidDll = new List<string>();
            }
            else 
            {
                listValidDll.Clear();
            }
        }

        /// <summary>
        /// 保存配置表
        /// </summary>
        /// <returns></returns>
        public bool SaveConfig()
        {
            string path = configFileDir + CONFIG_FILE_NAME;
            if (!Directory.Exists(configFileDir))
            {
                // The target folder is created before writing, because File.WriteAllText throws on
                // a missing directory.
                PluginImportCompare.CreateDirectory(configFileDir, true);
            }
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                string jsonContent = JsonConvert.SerializeObject(blackListData);
                File.WriteAllText(path, jsonContent);
                return true;
            }
            catch (Exception)
            {
                // Any serialization or write error is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// 添加有效程序集，有效程序集指保存在配置表中
        /// </summary>
        public void AddValidAssembly()
        {
            //配置表中无配置
            if (dictConfigData == null || dictConfigData.Count == 0)
            {
                return;
            }
            // Each loaded assembly is registered only if its dll name appears under the record's
            // Managed entry, so dlls absent from the record stay out of AssemblyMgr.
            if (dictConfigData.ContainsKey(MANAGED_FILE_NAME))
            {
                Assembly[] assemblyArray = AppDomain.CurrentDomain.GetAssemblies();

                foreach (Assembly assembly in assemblyArray)
                {
                    string dllName = GetDllName(assembly);
                    if (GetDllData(MANAGED_FILE_NAME,dllName) != null)
                    {
                        AssemblyManager.AssemblyMgr.Instance.AddAssembly(assembly);
                    }
                }
            }

            //添加Plugin下的有效程序集
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // The Plugins folder is passed as a path rather than as Assembly objects. On other
                // platforms this step is skipped.
                AssemblyManager.AssemblyMgr.Instance.AddAssembly(Application.dataPath + "/Managed/Plugins/");
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AssemblyManager.AssemblyMgr.Instance.AddAssembly(Application.persistentDataPath + "/Managed/Plugins/");
            }
            
        }

        /// <summary>
        /// 刷新可用Dll列表
        /// </summary>
        public void RefreshValidDll()
        {
            //获取所有程序集内的类型
            List<Type> typeList = AssemblyMgr.Instance.GetClassTypeList();

            // An empty or missing type list returns early without clearing, so the previous
            // listValidDll stays in effect.
            if (typeList==null || typeList.Count==0)
            {
                return;
            }
            ClearValidDll();
            foreach (Type type in typeList)
            {
                //获取程序集名称
                string dllName = GetDllName(type.Assembly);

                if (string.IsNullOrEmpty(dllName))
                {
                    continue;
                }

                // Many types share one assembly, so the Contains check keeps each name only once.
                if (listValidDll != null && !listValidDll.Contains(dllName))
                {
                    listValidDll.Add(dllName);
                }
            }
        }

        /// <summary>
        /// 获取指定模块中指定程序集Dll
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dllName"></param>
        /// <returns></returns>
        DllData GetDllData(string path, string dllName)
        {
            if (blackListData.Config == null || string.IsNullOrEmpty(path) || string.IsNullOrEmpty(dllName))
            {
                return null;
            }

            foreach (ConfigData data in blackListData.Config)
            {
                // Returns the first match across all entries with this path. Returns null when the
                // record list, path or name is absent.
                if (data != null && data.Path.Equals(path))
                {
                    foreach (DllData dll in data.Dlls)
                    {
                        if (dll != null && dll.DllName.Equals(dllName))
                        {
                            return dll;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取程序集dll名称
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns>dll名称，获取失败则为空</returns>
        string GetDllName(Assembly assembly)
        {
            int index = assembly.FullName.IndexOf(",", StringComparison.Ordinal);
            if (index < 0)
            {
                return string.Empty;
            }
            return assembly.FullName.Remove(index) + ".dll";
        }

        /// <summary>
        /// 获取程序集dll名称
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns>dll名称，获取失败则为空</returns>
        string GetDllName(AssemblyName assemblyName)
        {
            // Same rule as the Assembly overload, applied to an AssemblyName.
            int index = assemblyName.FullName.IndexOf(",", StringComparison.Ordinal);
            if (index < 0)
            {
                return string.Empty;
            }
            return assemblyName.FullName.Remove(index) + ".dll";
        }

    }
}
