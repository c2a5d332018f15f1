using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace EltaTix
{
    /// <summary>
    /// The automatic backup: its settings (AutoBackupConfig.json in the backup folder, the defaults at first),
    /// its database of backups (SqliteManager, in the same folder), whether the last run ended without a normal
    /// close (the exit tag is set at start and cleared on a normal close), and opening a backup again.
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class BackupSystem
    {
        private const string ConfigFileName = "AutoBackupConfig.json";

        private readonly List<string> _fileOpens = new List<string>();

        public AutoBackupConfig AutoBackupConfig { get; private set; }

        /// <summary>
        /// The program is in the background: the backup timer does not run.
        /// </summary>
        public bool FocusLeave { get; set; }

        /// <summary>
        /// A backup is asked for now, whatever the timer says.
        /// </summary>
        public bool autoBackupKey;

        /// <summary>
        /// Seconds between backups.
        /// </summary>
        public float TimeInterval
        {
            get { return AutoBackupConfig.autoBackupTimeInterval; }
        }

        /// <summary>
        /// How the program was started: its own start until Initialize says a file was given.
        /// </summary>
        public SystemOpenType OpenType { get; private set; } = SystemOpenType.Open_3dppt_process;

        /// <summary>
        /// The last run ended without a normal close (read at start, before this run sets its own tag).
        /// </summary>
        public bool AbnormalExit { get; private set; }

        /// <summary>
        /// Reads the saved settings at the first use: the main window (DlgMain.InitBackup) reads the last run's exit
        /// tag and backup round, and sets this run's tag, before the start's thread calls Initialize.
        /// </summary>
        public BackupSystem()
        {
            AutoBackupConfig = AutoBackupConfig.GetDefaultConfig();
            try
            {
                if (File.Exists(ConfigPath))
                {
                    AutoBackupConfig = JsonConvert.DeserializeObject<AutoBackupConfig>(File.ReadAllText(ConfigPath)) ?? AutoBackupConfig.GetDefaultConfig();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                AutoBackupConfig = AutoBackupConfig.GetDefaultConfig();
            }
            AbnormalExit = AutoBackupConfig.abnormalExit;
        }

        private static string ConfigPath
        {
            get { return Path.Combine(PublicSettingManager.Instance.AutoBackupPath, ConfigFileName); }
        }

        public void Initialize(SystemOpenType openType)
        {
            OpenType = openType;
            SqliteManager.InitDB(PublicSettingManager.Instance.AutoBackupPath);
            SqliteManager.CreateBackupTable();
            SqliteManager.CreateBackupImageTable();
        }

        public void UnInit()
        {
            SaveBackupConfig();
            SqliteManager.UnInit();
        }

        public void SaveBackupConfig()
        {
            try
            {
                File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(AutoBackupConfig, Formatting.Indented));
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// true while the program runs (set at start), false after a normal close.
        /// </summary>
        public void SetBackupExitTag(bool running)
        {
            AutoBackupConfig.abnormalExit = running;
            SaveBackupConfig();
        }

        /// <summary>
        /// Records the close: the time of the backups' last state.
        /// </summary>
        public void UpdateBackupStatus()
        {
            AutoBackupConfig.updateStatus = true;
            AutoBackupConfig.backupDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SaveBackupConfig();
        }

        /// <summary>
        /// Whether the backup folder's drive has at least hardDiskMinSpace MB free.
        /// </summary>
        public bool SpaceDisk()
        {
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(PublicSettingManager.Instance.AutoBackupPath));
                return new DriveInfo(root).AvailableFreeSpace >= (long)AutoBackupConfig.hardDiskMinSpace * 1024 * 1024;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return true;
            }
        }

        public void ClearFileOpens()
        {
            _fileOpens.Clear();
        }

        public void AddFileOpens(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && !_fileOpens.Contains(filePath))
            {
                _fileOpens.Add(filePath);
            }
        }

        public void OpenBackupFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                OpenFile.Open(filePath);
            }
        }

        /// <summary>
        /// Restores after an abnormal exit: opens the newest backup of each file of the last backup round.
        /// </summary>
        public void BackupFile()
        {
            List<BackupModel> models = SqliteManager.SelectBackup(AutoBackupConfig.backupGUID);
            ClearFileOpens();
            foreach (BackupModel model in models)
            {
                string path = model.filePath.Replace("//", "\\");
                AddFileOpens(path);
                OpenBackupFile(path);
            }
        }

        /// <summary>
        /// Asks before a deletion: the action runs on confirmation.
        /// </summary>
        public void ShowDelBox(string title, string message, Action confirmAction)
        {
            DlgAlertBox.Show(DlgAlertBox.AlertType.YesNo, title, message, confirmAction, null, null);
        }
    }
}
