/*
 * Keeps a persisted list of recently used presentation files and, each time a file is opened or
 * saved successfully, refreshes that file's entry with the current time, a shell icon image and a
 * JPEG of its first page. Init must run first: it loads the list into _recentFiles and subscribes
 * to the FileManager events. Every later call reads that shared field. UnInit drops the list and
 * detaches the handlers. The remaining public methods let the UI query the list for the last
 * month, remove entries, open or play files, and show alert boxes for backup, restore and delete.
 */
using Autofac;
using PriviZo.Components.RecentFileList;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using GalroRo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UnityEngine;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    ///这是最近文件的管理                                      
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    public class RecentlyFileManager
    {
        /// <summary>
        /// Null until Init builds it, and null again after UnInit. The remove and load methods
        /// check for null, but RecentlyTest and the existing-entry branch of RecentlySave call Get
        /// on it directly.
        /// </summary>
        private RecentFiles _recentFiles;

        /// <summary>
        /// JSON file name read by RecentlyTest from the same RecentlyFile folder that holds the
        /// list.
        /// </summary>
        private const string RecentlyFileJson = "RecentlyFile.json";

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // GetRecentlyPath creates the folder if needed and sits outside the try, so any error
            // it raises leaves Init before the event handlers are attached.
            string recent_path = GetRecentlyPath("RecentlyFile");
            try
            {
                string recent_file_path = Path.Combine(recent_path, "RecentFileList.txt");
                int max = 0;
                _recentFiles = new RecentFiles(recent_file_path, max);
                _recentFiles.Load();
            }
            catch (Exception ex)
            {
                Debug.LogError("RecentlyFileManager:" + ex.ToString());
            }

            // These subscriptions come after the try/catch, so the handlers are attached whether
            // or not the list loaded.
            FileManager.Instance.OnFileOpenCompeleted += this.OnFileOpenCompeleted;
            FileManager.Instance.OnFileSaveCompeleted += this.OnFileSaveCompeleted;
        }

        /// <summary>
        /// Only successful saves are recorded. Saving and opening both go through RecentlySave with
        /// the same arguments, so each refreshes an entry the same way.
        /// </summary>
        private void OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            if (!e.Result)
            {
                return;
            }

            RecentlySave(e.File, e.FilePath);
        }

        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (!e.Result)
            {
                return;
            }

            RecentlySave(e.File, e.FilePath);
        }

        /// <summary>
        /// Back-dates the LastModifiedTime of listed entries using offsets read from
        /// RecentlyFile.json, so entries can be moved into earlier time windows. If the JSON file
        /// is missing, nothing changes, and paths that are not in the list are skipped.
        /// </summary>
        public void RecentlyTest()
        {
            string recent_path = GetRecentlyPath("RecentlyFile");
            recent_path = Path.Combine(recent_path, RecentlyFileJson);
            FileInfo file = new FileInfo(recent_path);
            if (!file.Exists)
            {
                return;
            }
            string json = FileIOHelper.FileRead(recent_path);
            List<RecentlyFileModel> list_recently = JsonConvert.DeserializeObject<List<RecentlyFileModel>>(json);
            foreach (var item in list_recently)
            {
                RecentlyFileInfo recentFile = (RecentlyFileInfo)_recentFiles.Get(item.path);
                if (recentFile != null)
                {
                    // Formatting and parsing the date removes the time of day. With month = 1 and
                    // day = 3, the result is midnight today, moved back one month and then three
                    // more days.
                    recentFile.LastModifiedTime = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddMonths(-item.month).AddDays(-item.day);
                }
            }
        }

        /// <summary>
        /// Adds a new entry or refreshes an existing one. Icons and thumbnails are written under
        /// RecentlyFile/&lt;hash of the path&gt;, and every image gets a fresh GUID name, so a new
        /// file is created on each refresh. A null file or an empty path is ignored.
        /// </summary>
        private void RecentlySave(PriviZo.PPTFile.FileInstance file, string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || file == null)
            {
                return;
            }

            string md5 = FileIOHelper.CalculateMD5Hash(filePath);
            string recent_path = GetRecentlyPath("RecentlyFile", md5);
            RecentlyFileInfo recentFile = (RecentlyFileInfo)_recentFiles.Get(filePath);
            if (recentFile != null)
            {
                recentFile.LastModifiedTime = DateTime.Now;
                string fileName = Path.GetFileName(filePath);
                recentFile.Name = fileName;
                // When the earlier snapshot failed, ThumbnailFilePath holds the folder path rather
                // than a .jpg, so this FileInfo reports Exists as false and nothing is deleted.
                FileInfo fi = new FileInfo(recentFile.ThumbnailFilePath);
                if (fi.Exists)
                {
                    fi.Delete();
                }

                string fileIconPath = LoadIconPath(recent_path, filePath);
                recentFile.FileIconPath = fileIconPath;
                // The value is reassigned here, so it becomes the new .jpg path, or stays the
                // folder path when no snapshot was written.
                recent_path = SynSnapshotHomePage(file, recent_path);
                recentFile.ThumbnailFilePath = recent_path;
            }
            else
            {
                string fileIconPath = LoadIconPath(recent_path, filePath);
                recent_path = SynSnapshotHomePage(file, recent_path);
                LogHelper.Log("RecentlySave:" + filePath);

                string fileName = Path.GetFileName(filePath);
                // The FileId taken from the file data is the key that IsBackup, RestoreFile and
                // the backup dialog use later.
                string fileId = file.Data.Id;
                RecentlyFileInfo recentlyfile = new RecentlyFileInfo(filePath)
                {
                    Name = fileName, FileIconPath = fileIconPath, FileId = fileId, LastModifiedTime = DateTime.Now, ThumbnailFilePath = recent_path
                };
                if (this._recentFiles != null)
                {
                    this._recentFiles.Add(recentlyfile);
                }
            }
        }

        /// <summary>
        /// Always returns the .png path it chose, even when no icon was found or saving failed, so
        /// callers cannot tell from the result whether the image exists.
        /// </summary>
        private string LoadIconPath(string basePath, string filePath)
        {
            //改为保存ppt图标作为最近的图标
            string guid = Guid.NewGuid().ToString("N");
            string iconPath = Path.Combine(basePath, $"{guid}.png");
            try
            {
                filePath = filePath.Replace("//", "\\");
                Icon icon = PriviZo.ExtendFileData.FileIconHelper.Instance.GetFileIcon(filePath, true);
                if (icon != null)
                {
                    Bitmap bitmap = icon.ToBitmap();
                    // The Icon is disposed right after the bitmap is built from it, and the bitmap
                    // is disposed after saving, so no GDI+ handles stay open.
                    icon.Dispose();
                    bitmap.MakeTransparent();
                    bitmap.Save(iconPath, ImageFormat.Png);
                    bitmap.Dispose();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

            return iconPath;
        }


        /// <summary>
        /// Renders page 0 with sizes 450 and 250 and writes it as a JPEG named by GUID inside
        /// texturePath. It returns the new file path, or the texturePath passed in when the file
        /// has no pages, page 0 is null, rendering returned null, or an exception was logged.
        /// </summary>
        private string SynSnapshotHomePage(PriviZo.PPTFile.FileInstance file, string texturePath)
        {
            //首页截图
            try
            {
                int pageCount = file.PageCount;
                if (pageCount > 0)
                {
                    var homePage = file.GetPage(0);

                    if (homePage != null)
                    {
                        Texture2D ppt_texture = SnapshotHandler.SynSnapshotPage(homePage, 450, 250);

                        if (ppt_texture != null)
                        {
                            string guid = Guid.NewGuid().ToString("N");
                            texturePath = Path.Combine(texturePath, $"{guid}.jpg");
                            //新建截图
                            Texture2D snapshot = new Texture2D(ppt_texture.width, ppt_texture.height, TextureFormat.ARGB32, false);
                            // GetPixels and SetPixels copy the rendered pixels into a fresh ARGB32
                            // texture without mipmaps, and that copy is what gets encoded.
                            UnityEngine.Color[] color = ppt_texture.GetPixels();
                            snapshot.SetPixels(color);
                            byte[] bytes = snapshot.EncodeToJPG();
                            // The temporary texture is destroyed once its bytes are encoded,
                            // before the file is written.
                            UnityEngine.Object.Destroy(snapshot);
                            File.WriteAllBytes(texturePath, bytes);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

            return texturePath;
        }

        /// <summary>
        /// 获取路径
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="iconPath"></param>
        /// <returns></returns>
        private string GetRecentlyPath(string filePath, string iconPath = "")
        {
            // Resolves to a sibling of the temp directory. With a temp directory of D:\App\Temp
            // and "RecentlyFile", this gives D:\App\Temp\..\RecentlyFile; Path.Combine keeps the
            // ".." as written.
            string recent_path = Path.Combine(PublicSettingManager.Instance.TempDirectory, "../" + filePath);
            if (!Directory.Exists(recent_path))
            {
                Directory.CreateDirectory(recent_path);
            }

            // The second argument names an optional subfolder, such as the hash in RecentlySave.
            // It is created the same way as the parent.
            if (!string.IsNullOrEmpty(iconPath))
            {
                recent_path = Path.Combine(recent_path, $"{iconPath}");
                if (!Directory.Exists(recent_path))
                {
                    Directory.CreateDirectory(recent_path);
                }
            }

            return recent_path;
        }

        #region 自动备份

        //显示自动备份对话框
        public void OpenDlgAutoBackup(string fileId)
        {
            // Reuses an open backup dialog if there is one. The backup type is set before Init, so
            // Init runs in recent-file mode.
            var dlg = UIManager.Instance.GetExistDlg<DlgAutoBackup>();
            if (dlg == null)
            {
                dlg = UIManager.Instance.Open<DlgAutoBackup>();
            }

            dlg.SetBackupType(DlgAutoBackup.BackupType.RECENTLY_FILE);

            dlg.Init(fileId);
        }

        public void RestoreFile(string fileId)
        {
            // Uses only the first record that SelectBackups returns. A null or empty result does
            // nothing.
            var backupModels = SqliteManager.SelectBackups(fileId);
            if (backupModels != null && backupModels.Count > 0)
            {
                var backupModel = backupModels[0];
                if (backupModel != null)
                {
                    backupModel.filePath = backupModel.filePath.Replace("//", "\\");
                    // The calls run in this order: clear the tracked file opens, register the
                    // backup path, then open it.
                    Autofac.DependencyInjection.Container.Resolve<BackupSystem>().ClearFileOpens();
                    Autofac.DependencyInjection.Container.Resolve<BackupSystem>().AddFileOpens(backupModel.filePath);
                    Autofac.DependencyInjection.Container.Resolve<BackupSystem>().OpenBackupFile(backupModel.filePath);
                }
            }
        }

        #endregion

        #region 增删查改

        /// <summary>
        /// 移除文件列表记录
        /// </summary>
        /// <param name="recentFile"></param>
        public void Remove(RecentFile recentFile)
        {
            if (this._recentFiles != null)
            {
                this._recentFiles.Remove(recentFile);
            }
        }

        public void RemoveFailures()
        {
            if (this._recentFiles != null)
            {
                this._recentFiles.RemoveInvalid();
            }
        }

        public void RemoveAll()
        {
            if (this._recentFiles != null)
            {
                this._recentFiles.RemoveAll();
            }
        }

        /// <summary>
        /// 加载文件列表记录
        /// </summary>
        /// <returns></returns>
        public List<RecentFile> LoadByMonth()
        {
            List<RecentFile> recentFiles = null;
            if (this._recentFiles != null)
            {
                // The window runs from midnight tomorrow one month ago up to midnight tomorrow. If
                // today were the 15th, d1 is the 16th of the previous month and d2 is the 16th of
                // this month.
                DateTime now = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddMonths(-1);
                DateTime d1 = now.AddDays(1);
                DateTime d2 = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddDays(1);
                recentFiles = this._recentFiles.AllFiles.GetFiles(new TimeRange(d1, d2));
            }

            // Returns null when the list was never loaded or has been dropped, so callers must
            // handle null.
            return recentFiles;
        }

        /// <summary>
        /// 是否文件加载失败
        /// </summary>
        /// <returns></returns>
        public bool ExistFailure()
        {
            if (this._recentFiles != null)
            {
                DateTime now = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddMonths(-1);
                DateTime d1 = now.AddDays(1);
                DateTime d2 = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddDays(1);
                // Uses the same one-month window as LoadByMonth and returns true at the first
                // entry whose IsReachable is false.
                List<RecentFile> recentFiles = this._recentFiles.AllFiles.GetFiles(new TimeRange(d1, d2));
                foreach (var recent in recentFiles)
                {
                    if (!recent.IsReachable)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        public void ShowBackupBox(string fileId, string content)
        {
            // The left button, labelled "check backup", opens the backup dialog. The right button,
            // labelled "restore", restores the file at once. Both close the alert afterwards, and
            // the close button only closes it.
            System.Action okBtnAction = () =>
            {
                OpenDlgAutoBackup(fileId);
                UIManager.Instance.Close<DlgAlertBox>();
            };
            System.Action cancelBtnAction = () =>
            {
                RestoreFile(fileId);
                UIManager.Instance.Close<DlgAlertBox>();
            };
            System.Action closeAction = () => UIManager.Instance.Close<DlgAlertBox>();
            DlgAlertBox.CustomParam param = new DlgAlertBox.CustomParam()
            {
                buttonArr = new DlgAlertBox.ButtonType[] {DlgAlertBox.ButtonType.Left, DlgAlertBox.ButtonType.Right},
                buttonTextArr = new string[] {MultiLanguageDef.DlgRecentlyFile_CheckBackup, MultiLanguageDef.DlgRecentlyFile_RestoreFile},
                buttonClickActionArr = new System.Action[] {okBtnAction, cancelBtnAction},
                buttonSpacing = 28,
                centerText = content,
                OnCloseButtonClickAction = closeAction,
                titleText = MultiLanguageDef.COMMON_NOTIFY
            };
            DlgAlertBox.CustomShow(param);
        }

        public void ShowDeleteBox(string fileId, string content, System.Action callback = null)
        {
            // The callback runs only on the left Delete button. Cancel and the close button share
            // cancelBtnAction, so dismissing the box never calls the callback.
            System.Action okBtnAction = () =>
            {
                if (callback != null)
                {
                    callback();
                }

                UIManager.Instance.Close<DlgAlertBox>();
            };

            System.Action cancelBtnAction = () => UIManager.Instance.Close<DlgAlertBox>();
            DlgAlertBox.CustomParam param = new DlgAlertBox.CustomParam()
            {
                buttonArr = new DlgAlertBox.ButtonType[] {DlgAlertBox.ButtonType.Left, DlgAlertBox.ButtonType.Right},
                buttonTextArr = new string[] {MultiLanguageDef.Common_Delete, MultiLanguageDef.Common_Cancel},
                buttonClickActionArr = new System.Action[] {okBtnAction, cancelBtnAction},
                buttonSpacing = 28,
                centerText = content,
                OnCloseButtonClickAction = cancelBtnAction,
                titleText = MultiLanguageDef.COMMON_NOTIFY
            };
            DlgAlertBox.CustomShow(param);
        }

        public void FilePlay(string filePath)
        {
            filePath = filePath.Replace("//", "\\");
            //打开的文件是目前打开中的文件
            PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(filePath);
            if (file == null)
            {
                file = PPTFileRecord.Instance.GetFile(filePath);
            }

            if (file == null)
            {
                LogHelper.Log("FilePlay:" + filePath);
                OpenFile.Open(filePath, () =>
                {
                    // In the open callback the current file is switched to null before moving to
                    // the Edit state, while the branch below switches to the file that was found.
                    FileManager.Instance.SwitchCurrentFile(null);
                    SylaTec.PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                });
            }
            else
            {
                FileManager.Instance.SwitchCurrentFile(file);
                SylaTec.PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
            }
        }

        /// <summary>
        /// 打开最近文件
        /// </summary>
        /// <param name="filePath"></param>
        public void OpenRecentlyFile(string filePath)
        {
            // The log records the path as passed in, before the slashes are normalised.
            LogHelper.Log("OpenRecentlyFile:" + filePath);
            filePath = filePath.Replace("//", "\\");
            OpenFile.Open(filePath);
        }

        /// <summary>
        /// 文件存在不存在
        /// </summary>
        /// <param name="recentFile"></param>
        /// <returns></returns>
        public bool Faillure(RecentFile recentFile)
        {
            // Returns true when nothing exists at the recorded path, which is the reverse of what
            // the method name suggests.
            string path = recentFile.FilePath;
            FileInfo file = new FileInfo(path);
            if (file.Exists)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 是否有备份文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool IsBackup(string fileId)
        {
            return SqliteManager.IsBackup(fileId);
        }

        #region 导入本地文件

        /// <summary>
        /// 选项本地文件
        /// </summary>
        public void OpenLocalFile()
        {
            // The statistic is recorded before the picker opens, so it counts the attempt.
            // Whatever the picker returns is passed straight to OpenFile.Open.
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_OpenFile]);
            string sourcePath = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter(), "", "选择文件");
            OpenFile.Open(sourcePath);
        }

        #endregion

        /// <summary>
        /// 销毁处理
        /// </summary>
        public void UnInit()
        {
            // Once the field is cleared, the remove methods, LoadByMonth and ExistFailure turn
            // into no-ops or return null or false until Init runs again.
            this._recentFiles = null;
            FileManager.Instance.OnFileOpenCompeleted -= this.OnFileOpenCompeleted;
            FileManager.Instance.OnFileSaveCompeleted -= this.OnFileSaveCompeleted;
        }
    }

    /// <summary>
    /// One entry of RecentlyFile.json as read by RecentlyTest. The month and day values are
    /// subtracted, so positive values move an entry into the past.
    /// </summary>
    public class RecentlyFileModel
    {
        public string path;
        public int day;
        public int month;
    }
}
