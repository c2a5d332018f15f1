/*
 * Keeps the application-wide settings model, loads and saves it as PublicSetting.json, and
 * provides the application's working folders. LoadConfig reads the JSON (from disk on Windows,
 * through WWWUtility elsewhere) and falls back to defaults, saved at once, when nothing usable is
 * read. It then forces Simplified Chinese when the multilanguage UI item is inactive, repairs the
 * download folder and raises OnLoadCompletedEvent. SaveConfig writes the file and raises
 * OnApplyProcessEvent. Each folder property is a sibling of TempDirectory and is created on
 * access; all except ConfigPath need TempDirectory to be set already.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SylaTec;
using System;
using System.Linq;

namespace EltaTix
{
    /// <summary>
    /// 公共设置管理器
    /// </summary>
    public class PublicSettingManager
    {
        private static PublicSettingManager _instance;

        public static PublicSettingManager Instance
        {
            get
            {
                // The manager is created once, on first use. The inner null check inside the lock
                // stops two threads that both passed the outer check from each creating a manager.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PublicSettingManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private static object _locker = new object();

        /// <summary>
        /// Root for all derived folders: each folder path resolves to TempDirectory/../Name. It is
        /// set from outside, or filled in by ConfigPath with RoamingDirctory/temp while it is still
        /// null.
        /// </summary>
        public string TempDirectory { get; set; }

        private PublicSettingManager()
        {
            _publicSettingModel = new PublicSettingModel();
        }

        private PublicSettingModel _publicSettingModel;
        /// <summary>
        /// 公共设置模型
        /// </summary>
        public PublicSettingModel PublicSettingModel
        {
            get { return _publicSettingModel; }
        }

        /// <summary>
        /// 取得公共设置文件路径
        /// </summary>
        public string PublicSettingConfigPath
        {
            get
            {
                return Path.Combine(ConfigPath, "PublicSetting.json");
            }
        }

        /// <summary>
        /// 应用设置
        /// </summary>
        public event EventHandler<PublicSettingArgs> OnApplyProcessEvent;

        /// <summary>
        /// 公共设置加载完毕事件
        /// </summary>
        public event EventHandler<PublicSettingArgs> OnLoadCompletedEvent;

        /// <summary>
        /// 加载配置
        /// </summary>
        public void LoadConfig()
        {
            if (_publicSettingModel == null)
            {
                _publicSettingModel = new PublicSettingModel();
            }

            // Stays false when the text is empty, when parsing throws, or when the JSON
            // deserializes to null (for example, the literal null). In each case the defaults
            // below replace the model.
            bool loadSucceed = false;

            string configContent = string.Empty;
            if (PlatformUtility.IsWindows)
            {
                // A missing file leaves configContent empty, which leads to the defaults path.
                if (File.Exists(PublicSettingConfigPath))
                {
                    configContent = File.ReadAllText(PublicSettingConfigPath).Trim();
                }
            }
            else
            {
                configContent = WWWUtility.LoadTextSync(PublicSettingConfigPath);
            }

            if (!string.IsNullOrEmpty(configContent))
            {
                try
                {
                    // A successful parse replaces the whole model, so settings missing from the
                    // JSON take PublicSettingModel's field initializers, not the earlier in-memory
                    // values.
                    _publicSettingModel = JsonConvert.DeserializeObject<PublicSettingModel>(configContent);
                    if (_publicSettingModel != null)
                    {
                        loadSucceed = true;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex,"");
                }
            }

            // 禁用多语言后,强制语言为简体中文
            if (!ModuleUIManager.Instance.IsItemActive("MultilanguageSetModel"))
            {
                // The forced language exists only in memory. It reaches the file only if a later
                // save in this call writes the model, either from the defaults path or from a
                // download-folder reset.
                if (_publicSettingModel != null)
                {
                    _publicSettingModel.language = LanguageType.SimplifiedChinese;
                }
            }

            // SetDefaultSetting also saves, so an empty or unparsable file is replaced by the
            // defaults on disk.
            if (!loadSucceed)
            {
                // 设置默认设置值
                SetDefaultSetting();
            }

            // Runs after the defaults are applied, so the model is not null when FixDownloadDir
            // uses it.
            FixDownloadDir();

            // Raised only by LoadConfig, with the final model after defaults and folder repair.
            if (OnLoadCompletedEvent != null)
            {
                PublicSettingArgs args = new PublicSettingArgs();
                args.Model = this.PublicSettingModel;
                OnLoadCompletedEvent(this, args);
            }
        }

        /// <summary>
        /// 设置默认设置值
        /// </summary>
        private void SetDefaultSetting()
        {
            _publicSettingModel = GetDefaultModel();

            SaveConfigToFile();
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveConfig()
        {
            // The file is written before OnApplyProcessEvent is raised, so handlers that read the
            // file see the saved state.
            SaveConfigToFile();

            if (OnApplyProcessEvent != null)
            {
                PublicSettingArgs args = new PublicSettingArgs();
                args.Model = this.PublicSettingModel;
                OnApplyProcessEvent(this, args);
            }
        }

        /// <summary>
        /// 保存公共设置配置文件
        /// </summary>
        public void SaveConfigToFile()
        {
            if (this.PublicSettingModel != null)
            {
                // Serializing and re-parsing as a JObject only reformats the text, because
                // JObject.ToString() emits indented JSON. The file is overwritten in full; a null
                // model writes nothing.
                var str = JsonConvert.SerializeObject(this.PublicSettingModel);
                JObject jObj = JObject.Parse(str);
                str = jObj.ToString();
                File.WriteAllText(PublicSettingConfigPath, str);
            }
        }

        /// <summary>
        /// 获取默认的基础设置模型
        /// </summary>
        /// <returns></returns>
        private PublicSettingModel GetDefaultModel()
        {
            // Starts from the constructor's values and changes only the fields set below.
            // Untouched fields, such as IsDefaultOpenExe=2, keep their initializers.
            PublicSettingModel model = new PublicSettingModel();
            model.EnableShortcutToolBySelect = true;
            model.EnableShortcutToolByRightMenu = true;

            model.autoBackupConfig = AutoBackupConfig.GetDefaultConfig();

            // On Android, downloads go under the app's temporary cache path; other platforms use
            // the folder returned by ApplicationEnviromentHelper.GetMaxHardDiskFreeSpace().
            if (PlatformUtility.IsAndroid)
            {
                model.downloadDirectory = Path.Combine(Application.temporaryCachePath, "LanveTia\\");
            }
            else
            {
                model.downloadDirectory = Path.Combine(ApplicationEnviromentHelper.GetMaxHardDiskFreeSpace(), "LanveTia\\");
            }
            model.saveThemeFlag = true;
            model.language = LanguageType.SimplifiedChinese;
            model.resourceRegion = ResourceType.China;
            model.FrameRate = 30;
            model.recorderResolutionLevel = 0;

            model.intelligentSwitch = true;
            return model;
        }

        /// <summary>
        /// 修正下载目录，如果目录不合理，就修改目录
        /// </summary>
        public void FixDownloadDir()
        {
            // The folder is reset when it is empty, when checking it throws, or when it is missing
            // and its drive root is not a logical drive. E.g. "Z:\LanveTia\" with no Z: drive is
            // reset; a missing folder on an existing drive is kept and created below.
            bool isPublicSettingDirChanged = false;
            try
            {
                //去掉空，去掉不存在的磁盘
                if (_publicSettingModel != null)
                {
                    if (string.IsNullOrEmpty(_publicSettingModel.downloadDirectory))
                    {
                        isPublicSettingDirChanged = true;
                    }
                    else
                    {
                        if (!Directory.Exists(_publicSettingModel.downloadDirectory))
                        {
                            // Reached only when the folder is missing. On Windows, Root.Name has
                            // the form "D:\", which matches the format of the
                            // Directory.GetLogicalDrives entries; the comparison is an exact
                            // string match.
                            DirectoryInfo dInfo = new DirectoryInfo(_publicSettingModel.downloadDirectory);
                            if (null != dInfo && null != dInfo.Root)
                            {
                                var drive = dInfo.Root.Name;
                                var rootDrives = Directory.GetLogicalDrives();
                                if (null != rootDrives && !rootDrives.Contains(drive))
                                {
                                    isPublicSettingDirChanged = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isPublicSettingDirChanged = true;
                LogHelper.LogError(ex, "");
            }

            // Uses the same fallback as GetDefaultModel, and the corrected folder is saved at once
            // so the next load starts from it.
            if (isPublicSettingDirChanged)
            {
                if (PlatformUtility.IsAndroid)
                {
                    _publicSettingModel.downloadDirectory = Path.Combine(Application.temporaryCachePath, "LanveTia\\");
                }
                else
                {
                    _publicSettingModel.downloadDirectory = Path.Combine(ApplicationEnviromentHelper.GetMaxHardDiskFreeSpace(), "LanveTia\\");
                }
                SaveConfigToFile();
            }

            // Reached for both a kept and a reset folder, so after this call the download folder
            // exists unless creation throws, which is not caught here. The check inside the lock
            // lets a caller that waited skip creating the folder.
            if (!Directory.Exists(_publicSettingModel.downloadDirectory))
            {
                lock (_publicSettingModel.downloadDirectory)
                {
                    if (!Directory.Exists(_publicSettingModel.downloadDirectory))
                    {
                        Directory.CreateDirectory(_publicSettingModel.downloadDirectory);
                    }
                }
            }
        }

        /// <summary>
        /// 配置目录
        /// </summary>
        public string ConfigPath
        {
            get
            {
                // TempDirectory is filled in on first access; this is the only place the manager
                // sets it itself.
                if (TempDirectory == null)
                {
                    TempDirectory = Path.Combine(AppManager.Instance.RoamingDirctory, "temp");
                }
                // GetFullPath resolves the "..", so Config becomes a sibling of temp: for a
                // TempDirectory of R/temp, the result is R/Config.
                string settingPath = Path.GetFullPath(Path.Combine(TempDirectory, "../Config"));
                if (!Directory.Exists(settingPath))
                {
                    lock (settingPath)
                    {
                        if (!Directory.Exists(settingPath))
                        {
                            Directory.CreateDirectory(settingPath);
                        }
                    }

                }
                return settingPath;
            }
        }

        /// <summary>
        /// 取得设置目录
        /// </summary>
        public string SettingPath
        {
            get
            {
                // Sibling Setting folder. Unlike ConfigPath, this does not fill in TempDirectory,
                // and Path.Combine throws ArgumentNullException while TempDirectory is still null.
                string settingPath = Path.GetFullPath(Path.Combine(TempDirectory, "../Setting"));
                if (!Directory.Exists(settingPath))
                {
                    lock (settingPath)
                    {
                        if (!Directory.Exists(settingPath))
                        {
                            Directory.CreateDirectory(settingPath);
                        }
                    }

                }
                return settingPath;
            }
        }

        /// <summary>
        /// 自动备份目录
        /// </summary>
        public string AutoBackupPath
        {
            get
            {
                // AutoBackup, AutoBackupTemp and Log follow the same pattern: a sibling of the
                // temp folder, created when missing and returned as a full path.
                string autoBackupPath = Path.GetFullPath(Path.Combine(TempDirectory, "../AutoBackup"));
                if (!Directory.Exists(autoBackupPath))
                {
                    lock (autoBackupPath)
                    {
                        if (!Directory.Exists(autoBackupPath))
                        {
                            Directory.CreateDirectory(autoBackupPath);
                        }
                    }
                }
                return autoBackupPath;
            }
        }

        /// <summary>
        /// 自动备份的临时目录
        /// </summary>
        public string AutoBackupTempPath
        {
            get
            {
                string autoBackupPath = Path.GetFullPath(Path.Combine(TempDirectory, "../AutoBackupTemp"));
                if (!Directory.Exists(autoBackupPath))
                {
                    lock (autoBackupPath)
                    {
                        if (!Directory.Exists(autoBackupPath))
                        {
                            Directory.CreateDirectory(autoBackupPath);
                        }
                    }
                }
                return autoBackupPath;
            }
        }

        /// <summary>
        /// 取得日志路径
        /// </summary>
        public string LogPath
        {
            get
            {
                string logPath = Path.GetFullPath(Path.Combine(TempDirectory, "../Log"));
                if (!Directory.Exists(logPath))
                {
                    lock (logPath)
                    {
                        if (!Directory.Exists(logPath))
                        {
                            Directory.CreateDirectory(logPath);
                        }
                    }
                }
                return logPath;
            }
        }
    }

    /// <summary>
    /// 公共设置事件参数
    /// </summary>
    public class PublicSettingArgs : EventArgs
    {
        /// <summary>
        /// Holds a reference to the manager's current model, not a copy, so a handler that changes
        /// it changes the live settings.
        /// </summary>
        private PublicSettingModel _model;

        public PublicSettingModel Model
        {
            get { return _model; }
            set { _model = value; }
        }
    }
}
