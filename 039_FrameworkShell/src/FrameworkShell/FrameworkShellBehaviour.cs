/*
 * Boots the framework once and keeps its object alive across scene loads. Awake runs a fixed
 * sequence: load settings, start the core system, register filter types and the chosen assemblies
 * with AssemblyMgr, load plugin folders on some players, start the UI manager and the module
 * bootstrapper, set up resource loading, then read the launcher file and let the core system build
 * the scene objects from it. Settings come first because the assembly list, the filters and the
 * timing log all read them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using AssemblyManager;
using FrameworkCore;
using FrameworkUI;
using RenleNix;
using RenleNix.TomatoModule;
using RenleNix.UISystem;
using ResTransfer;
using ResTransfer.UserCenter;
using Tomato;
using Tomato.Modularity;
using GarreLor;
using DynamicDepend;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace FrameworkShell
{
    public class FrameworkShellBehaviour : MonoBehaviour
    {
        const string DLLIMPORTNAME = "Launcher.config";
        private const string CONFIG_PATH = "/3DFramework/Config/";

        /// <summary>
        /// The launcher file under Config/ the start reads; the Player's argument names another (MobileLauncher.config: the mobile editor).
        /// </summary>
        public static string LauncherName = DLLIMPORTNAME;

        private string dllImportPath = string.Empty;
        /// <summary>
        /// Times each startup step; it is only started inside LogOutput, so nothing is measured
        /// unless ShowLog is on.
        /// </summary>
        private Stopwatch mStopWatch;

        private void Awake()
        {
            DontDestroyOnLoad(this);
            mStopWatch = new Stopwatch();
            FrameworkSettingMgr.GetInstance().Init();
            LogOutput("SettingConfig文件读取");
            

            FrameworkCoreSystem.Instance.Init();
            LogOutput("FrameworkCoreSystem初始化");

            AddFilterType();
            // The same list goes to AssemblyMgr and later to the bootstrapper, so both see the
            // assemblies chosen by whitelist mode.
            List<Assembly> lstAssembly = FrameworkSettingMgr.GetInstance().GetAssemblyList();
            LogOutput("获取程序集");
            AssemblyMgr.Instance.AddAssembly(lstAssembly);
            LogOutput("程序集管理初始化");

            // Plugin folders are scanned only in built Windows and Android players, never in the
            // editor.
            if (!Application.isEditor)
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer
                    || Application.platform == RuntimePlatform.Android
                )
                {
                    LoadDynamicPluginList();
                    LogOutput("加载动态插件列表");
                }
            }

            FrameworkUIManager.GetInstance().Init();
            LogOutput("FrameworkUIManager初始化");

            // A bootstrapper failure is logged and startup carries on with resources and the
            // launcher file.
            try
            {
                RenleNix.TomatoModule.Bootstrapper.Instance.SetAssemblies(lstAssembly.ToArray());
                RenleNix.TomatoModule.Bootstrapper.Instance.Get().Run();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            LogOutput("Tomato初始化");

            // Resources root at streamingAssets, or at persistentDataPath on Android and iOS.
            string streamingPath = Application.streamingAssetsPath + "/";
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                streamingPath = Application.persistentDataPath + "/";
            }

            ResFactory.Instance.Init(streamingPath, false, "ResManagerCache");
            ResTransferCompontent.Instance.Init(streamingPath);
            LogOutput("资源工厂初始化");

            string path = null;

            string path4Write = null;
            // As with settings, a writable launcher copy under persistentDataPath wins on mobile;
            // that copy is always named Launcher.config, whatever LauncherName holds.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path4Write = Application.persistentDataPath + "/3DFramework/Config/Launcher.config";
                if (File.Exists(path4Write))
                {
                    path = path4Write;
                }
            }

            if (string.IsNullOrEmpty(path))
            {
                path = Application.streamingAssetsPath + CONFIG_PATH + LauncherName;
            }

            VLPrefabDataMgr vlPrefabDataMgr = VLPrefabDataMgr.ReadTemplateFile(path);
            // After a successful read with no persistent copy present, the data is written to
            // path4Write so later starts read that copy.
            if (vlPrefabDataMgr != null 
                && !File.Exists(path4Write))
            {
                vlPrefabDataMgr.WriteFile(path4Write, null);
            }

            LogOutput("Launcher文件读写");

            // May receive null, since the check above allows for a failed read.
            FrameworkCoreSystem.Instance.CreateGameObject(vlPrefabDataMgr);
            LogOutput("节点创建以及各插件模块初始化时间");

            // Plugins imported later rebuild the menus from IModule types through RefreshMenu.
            PluginImportUtil.AfterImportAction += RefreshMenu;
            mStopWatch.Stop();
        }

        private void AddFilterType()
        {
            if (FrameworkSettingMgr.GetInstance().FilterTypeList != null)
            {
                List<Type> filterList = FrameworkSettingMgr.GetInstance().GetFilterList();
                AssemblyMgr.Instance.AddFilterType(filterList);
                LogOutput("过滤类型添加");
            }
        }

        private void LogOutput(string des)
        {
            // Each call logs the milliseconds since the previous call and restarts timing, so the
            // first call, made before the stopwatch ever ran, reports 0 ms; timings go out at
            // error level.
            if (FrameworkSettingMgr.GetInstance().ShowLog && mStopWatch != null)
            {
                mStopWatch.Stop();
                Debug.LogErrorFormat(des + "耗时: {0} 毫秒", mStopWatch.ElapsedMilliseconds);
                mStopWatch.Reset();
                mStopWatch.Start();
            }
        }

        private void RefreshMenu()
        {
            MenuManager.Instance.LoadAllMenus(typeof(IModule));
        }

        private void LoadDynamicPluginList()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Windows players scan Managed/Plugins under the data path; mobile scans Plugins
                // under persistentDataPath.
                AssemblyMgr.Instance.AddAssembly(Application.dataPath + "/Managed/Plugins/");
            }
            else if (Application.platform == RuntimePlatform.Android
                     || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AssemblyMgr.Instance.AddAssembly(Application.persistentDataPath + "/Plugins/");
            }
        }
    }
}
