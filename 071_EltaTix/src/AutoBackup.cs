/*
 * A Unity component that periodically writes backup copies of open documents that have unsaved
 * changes, and tracks each file's changed state by id through FileManager events. Every frame,
 * while backups are enabled and no save or backup is running, it adds the frame time to a timer.
 * Once the timer passes the interval, or a manual key is set, it asks SaveFile for a backup of
 * each dirty file that a status event has marked as changed. When the backup-completed event
 * arrives, it moves the copy into a per-backup folder, records it in SQLite, writes page
 * thumbnails and marks the file as backed up. When every file in the last dirty list is clean, it
 * resets the timer and stores the session id in the backup config. A single busy flag, set and
 * cleared by both the save events and the backup events, decides whether a new pass may start.
 */
using Autofac;
using GalroRo;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UniRx;
using UnityEngine.Serialization;

namespace EltaTix
{
   public  class AutoBackup : MonoBehaviour
    {
        //是否正在保存文件
        private bool whetherItisBeingSaved = false;

        //系统备份时间计时器  单位  s
        private float autoBackupTime=0.0f;

        //文件状态改变
        bool fileStatusChanged = false;

        //文件GUID集合
        Dictionary<string, string> fileGUIDS = new Dictionary<string, string>();

        //文件保存状态
        Dictionary<string, bool> backupStatusDic = new Dictionary<string, bool>();

        //一次性备份的文件个数
        Dictionary<string, int> fileCounts = new Dictionary<string, int>();

        /// <summary>
        /// Resets all tracking state, creates a new session id and clears FocusLeave so the timer
        /// counts again, then subscribes the five FileManager handlers. Each call adds one more
        /// subscription of each handler, and OnDestroy removes one of each.
        /// </summary>
        public void Initialize()
        {
            fileGUIDS.Clear();
            fileCounts.Clear();
            backupStatusDic.Clear();
            whetherItisBeingSaved = false;
            // The "N" format gives 32 hex digits without hyphens. Every backup record written
            // until the next Initialize carries this id as backupFilesId.
            backupGUID = Guid.NewGuid().ToString("N"); ;

            DependencyInjection.Container.Resolve<BackupSystem>().FocusLeave = false;

            LogHelper.Log("backup:Initialize");

            //备份文件保存开始
             GalroRo.FileManager.Instance.OnFileBackupStart+=OnBackupFileSaveStart;


            //备份文件保存完毕后截图操作
            GalroRo.FileManager.Instance.OnFileBackupCompeleted+=OnBackupFileCompeleted;


            //保存开始状态
             GalroRo.FileManager.Instance.OnFileSaveStart+=OnFileSaveStart;

            //状态保存完毕
              GalroRo.FileManager.Instance.OnFileSaveCompeleted+=OnFileSaveCompeleted;

            //文件状态改变通知
              GalroRo.FileManager.Instance.OnFileStatusChanged+=OnFileStatusChanged;
        }

        /// <summary>
        /// The config is resolved from the container on every frame, so a change to isSysEnable is
        /// seen on the next frame.
        /// </summary>
        void Update()
        {
            AutoBackupConfig autoBackupConfig = DependencyInjection.Container.Resolve<BackupSystem>().AutoBackupConfig;

            // BackupRun is the only place where the timer grows, so the timer is also frozen while
            // a save or backup is in progress.
            if (autoBackupConfig.isSysEnable && !whetherItisBeingSaved)
            {
                BackupRun();
            }
        }

        private void BackupRun()
        {
            bool focusLeave = DependencyInjection.Container.Resolve<BackupSystem>().FocusLeave;

            // While FocusLeave is true, the timer keeps its value, so time spent with focus away
            // does not count toward the interval.
            if (!focusLeave)
            {
                autoBackupTime += Time.deltaTime;
            }

            float TimeInterval = DependencyInjection.Container.Resolve<BackupSystem>().TimeInterval;

            bool autoBackupKey = DependencyInjection.Container.Resolve<BackupSystem>().autoBackupKey;

            // Either condition starts a pass. Both operands are plain bools, so the
            // non-short-circuit | gives the same result as ||. The timer is not reset until every
            // file is backed up, so it stays above the interval and each non-busy frame retries.
            // For example, with TimeInterval 1200 at 60 frames per second, the first pass comes
            // after about 72000 frames.
            if (autoBackupTime > TimeInterval | autoBackupKey)
            {
                OnDoBackupSave();
            }
        }

        private IEnumerator WaitForBackup()
        {
            yield return null;
            OnDoBackupSave();
        }

        private void OnDoBackupSave()
        {
            if (whetherItisBeingSaved) return;
            // The list is kept in a field because BackupCompeletedAllFiles later checks each of
            // these files when a backup completes.
            backupFileInstances = GalroRo.FileManager.Instance.GetDirtyFiles();
            if (backupFileInstances == null || backupFileInstances.Count <= 0) return;

            foreach (var item in backupFileInstances)
            {
                // TryGetValue writes into the shared field fileStatusChanged. For an id that no
                // status event has reported, it writes false, so that file is skipped even though
                // GetDirtyFiles listed it.
                backupStatusDic.TryGetValue(item.Data.Id, out fileStatusChanged);
                
                if (fileStatusChanged==false) continue;

                LogHelper.Log("backup:GetDirtyFiles");
                if (item.CurrentPage == null) continue;
                // If a backup-start event sets the flag while this loop is running, the remaining
                // files wait for a later pass.
                if (whetherItisBeingSaved) continue;

                string fileName = item.FileName;
                // For example, a name "Deck" becomes "Deck_" plus the result of GetRandomStr(6),
                // with ".pptx" appended.
                fileName = UpdateFileName(fileName);
                string backupFilePath = PublicSettingManager.Instance.AutoBackupPath;
                string path = Path.Combine(backupFilePath, fileName);
                // UpdateFileName already ends every non-empty name with .pptx, so this step
                // changes the path only when the file name was empty and the path is just the
                // backup root.
                path = AddDefaultExtension(path);

                LogHelper.Log("Backup:backupFile start id:" + item.Data.Id);

                SaveFile.DoBackupSave(item, path);

            }
        }


        private void OnBackupFileSaveStart(object sender, GalroRo.FileBackupStartEventArgs e)
        {
            // Update stops starting passes until OnBackupFileCompeleted or a save-completed event
            // clears this flag.
            whetherItisBeingSaved = true;
        }

        /// <summary>
        /// Runs when one document's backup save finishes. It moves the copy into its own folder,
        /// records it, stores page thumbnails and clears the busy flag. Failed or pathless results
        /// clear the busy flag and return early; the next try waits a whole interval.
        /// </summary>
        private void OnBackupFileCompeleted(object sender, GalroRo.FileBackupedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.FilePath) || e.Result == false) { whetherItisBeingSaved = false; autoBackupTime = 0; return; }
            // This is a fresh id for this single copy. It names the copy's folder and keys its
            // image rows, and it is separate from the session id backupGUID.
            string backupFileID = Guid.NewGuid().ToString("N");
            //修改文件保存的路径 到 自己写入的路径
            string currFilePath = e.FilePath;

            string fileName = Path.GetFileName(currFilePath);

            string dirPath = Path.GetDirectoryName(currFilePath);

            string backupPath = GetBackupPath(backupFileID);

            // For example, "<root>//<backupFileID>//Deck_x.pptx", where GetBackupPath has already
            // created the folder part.
            backupPath = backupPath + "//" + fileName;

            File.Move(currFilePath, backupPath);

            BackupModel backModel = new BackupModel();
            backModel.backupId = backupFileID;
            backModel.backupFilesId = backupGUID;
            backModel.currentPageId = e.File.CurrentPageIndex;
            backModel.fileName = Path.GetFileNameWithoutExtension(fileName);
            backModel.backupTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The stored path turns each "//" into a backslash, so the example becomes
            // "<root>\<backupFileID>\Deck_x.pptx". Any "//" inside the root setting is converted
            // too.
            backModel.filePath = backupPath.Replace("//", "\\");

            long size = FileIOHelper.GetFileSize(backupPath);
            // The raw byte count from GetFileSize is stored in the form CountSize returns.
            backModel.fileSize = FileIOHelper.CountSize(size);
            backModel.statusId = 1;
            backModel.fileId = e.File.Data.Id;
            backModel.pageCount = e.File.PageCount;
            // The theme name is taken from the current scene in the current UI language.
            backModel.themeName = SceneDataManager.Instance.CurrentScene.GetSceneName(MultiLanguage.MultiLanguageManager.Instance.CurrentLanguageType);

            SqliteManager.InsertBackup(backModel);

            // Marking the file clean makes the next pass skip it and lets BackupCompeletedAllFiles
            // count it as done. A later dirty event sets it back to true.
            UpdateFileStatus(e.File.Data.Id, false);

            for (int i = 0; i < e.File.PageCount; i++)
            {
                PageInstance pageIns = e.File.GetPage(i);
                if (pageIns != null)
                {
                    try
                    {
                        // Other pages are moved to the no-snapshot layer so only this page is
                        // rendered. AfterSnapshot must run to restore them. If the snapshot throws,
                        // the catch restores them.
                        BeforeSnapshot(pageIns);
                        // Each page is rendered synchronously at 450 by 250. A null result skips
                        // only that page's image.
                        Texture2D texture = SnapshotHandler.SynSnapshotPage(pageIns, 450, 250);
                        AfterSnapshot();
                        if (texture != null)
                        {
                            int pageNum = GalroRo.FileManager.Instance.GetPageIndex(e.File, pageIns);
                            string imagePath = GetBackupPath(backupFileID, "texture");

                            // The image goes to "<root>//<backupFileID>//texture/<PageID>.jpg".
                            // Because the folder is new for each backup, the PageID alone keeps
                            // the files apart.
                            imagePath = Path.Combine(imagePath, $"{pageIns.PageID}.jpg");

                            // The pixels are copied into a new ARGB32 texture without mipmaps, and
                            // that copy is encoded as JPG.
                            Texture2D texture_ = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
                            Color[] pixels = texture.GetPixels();
                            texture_.SetPixels(pixels);

                            byte[] buffer = texture_.EncodeToJPG();

                            File.WriteAllBytes(imagePath, buffer);

                            BackupImageModel backupImage = new BackupImageModel();
                            backupImage.backupId = backupFileID;
                            backupImage.pageId = pageIns.PageID;
                            backupImage.pageNum = pageNum;
                            backupImage.imagePath = imagePath;
                            SqliteManager.InsertBackupImage(backupImage);
                        }
                    }
                    catch (Exception ex) 
                    {
                        LogHelper.LogError("SynSnapshotPage:" + ex.Message);
                        AfterSnapshot();
                    }
                }   
            }

            // The busy flag is cleared only after all thumbnails of this file are written.
            whetherItisBeingSaved = false;

            LogHelper.Log("Backup:backupFile end id:" + e.File.Data.Id);
           
            //在全部文件备份完毕的情况下才修改备份时间
            if (BackupCompeletedAllFiles())
            {
                // The timer resets only after the whole dirty list is clean. Until then, the next
                // non-busy frame backs up the files that remain.
                autoBackupTime = 0;

                DependencyInjection.Container.Resolve<BackupSystem>().AutoBackupConfig.backupGUID = backupGUID;

                DependencyInjection.Container.Resolve<BackupSystem>().SaveBackupConfig();

                // Clearing the key ends a manually forced run, so passes again wait for the
                // interval.
                DependencyInjection.Container.Resolve<BackupSystem>().autoBackupKey = false;

                LogHelper.Log("Backup:backupFile all  end  GUID:" + backupGUID);
            }
        }

        /// <summary>
        /// Holds the original layers of the objects that BeforeSnapshot moved. AfterSnapshot must
        /// empty it between pages so that layers from one page are not restored during another.
        /// </summary>
        Dictionary<GameObject, int> dicPageLayerCache = new Dictionary<GameObject, int>();

        /// <summary>
        /// Walks every page of every open file except the target page. It caches the layers of each
        /// page root and its active descendants, then moves them all to NoSnapshotLayer.
        /// </summary>
        void BeforeSnapshot(PageInstance pageSnapshot)
        {
            //快照全部操作：设置全部图层到指定图层
            for (int j = 0; j < GalroRo.FileManager.Instance.FileCount; j++)
            {
                FileInstance fileIns = GalroRo.FileManager.Instance.GetFile(j);

                if (fileIns == null)
                    continue;

                for (int i = 0; i < fileIns.PageCount; i++)
                {
                    PageInstance pageIns = GalroRo.FileManager.Instance.GetPage(fileIns, i);

                    if (pageIns == pageSnapshot)
                        continue;

                    if (pageIns.Root != null)
                    {
                        Dictionary<GameObject, int> tempDic = GetGameObjectLayer(pageIns.Root);
                        if (tempDic != null)
                        {
                            foreach (var tempDicKey in tempDic.Keys)
                            {
                                // The indexer overwrites earlier entries, so an object met twice
                                // keeps one cached layer.
                                dicPageLayerCache[tempDicKey] = tempDic[tempDicKey];
                            }
                        }
                        SetGameObjectLayer(pageIns.Root, LayerId.NoSnapshotLayer, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the cached layers back and empties the cache, so the next BeforeSnapshot starts
        /// fresh.
        /// </summary>
        void AfterSnapshot()
        {
            //截图完毕后还原图层
            RevertGameObjectLayer(dicPageLayerCache);
            dicPageLayerCache.Clear();
        }
        private void OnFileSaveStart(object sender,FileSaveStartEventArgs e)
        {
            // An ordinary save also blocks automatic backups until its completed event arrives.
            whetherItisBeingSaved = true;
        }

        private void OnFileSaveCompeleted(object sender,FileSavedEventArgs e)
        {
            whetherItisBeingSaved = false;
        }

        private void OnFileStatusChanged(object sender,FileStatusChangedEventArgs e)
        {
            // Records the file's dirty state by id. true makes the file eligible for the next
            // pass, and false removes it, even if it was never backed up. The shared field is also
            // overwritten here.
            fileStatusChanged = e.IsDirty;
            UpdateFileStatus(e.File.Data.Id, fileStatusChanged);
        }

        /// <summary>
        ///判断备份是否全部完成文件
        /// </summary>
        /// <returns></returns>
        private bool BackupCompeletedAllFiles()
        {
            // Only the files from the last GetDirtyFiles call are checked. An id missing from
            // backupStatusDic counts as done, because TryGetValue yields false.
            foreach (var item in backupFileInstances)
            {
                backupStatusDic.TryGetValue(item.Data.Id, out fileStatusChanged);
                if (fileStatusChanged == true)
                {
                   return false;
                }
            }

            return true;
        }



        #region 文件路径处理

        /// <summary>
        /// 给文件添加默认的后缀名
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string AddDefaultExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return filePath;

            // A path that already has any extension is returned unchanged.
            if (!Path.HasExtension(filePath))
            {
                string fileNameExtension = ".pptx";
                filePath += fileNameExtension;
            }
            return filePath;
        }

        /// <summary>
        /// 修改备份的文件名字
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string UpdateFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return fileName;

            string randomStr = FileIOHelper.GetRandomStr(6);

            // A name that already ends in ".pptx" keeps it, for example "Deck.pptx" becomes
            // "Deck.pptx_" plus the random part plus ".pptx".
            fileName = $"{fileName}_{randomStr}";

            return fileName + ".pptx";
        }

        #endregion

        /// <summary>
        /// Removes the same five handlers that Initialize added, so FileManager no longer calls
        /// into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            fileGUIDS.Clear();
            fileCounts.Clear();
            backupStatusDic.Clear();
            GalroRo.FileManager.Instance.OnFileBackupStart -= OnBackupFileSaveStart;
            GalroRo.FileManager.Instance.OnFileBackupCompeleted -= OnBackupFileCompeleted;
            GalroRo.FileManager.Instance.OnFileSaveStart -= OnFileSaveStart;
            GalroRo.FileManager.Instance.OnFileSaveCompeleted -= OnFileSaveCompeleted;
            GalroRo.FileManager.Instance.OnFileStatusChanged -= OnFileStatusChanged;
        }

        #region 多线程

        private string currentFileMd5;
        //进程-备份截图
        Thread threadSnapshot;
        //当进入线程备份截图时获得将需要备份的Files缓存一份
        List<FileInstance> backupFileInstances;

        private FileInstance backupFileInstance;

        string backupGUID;

        void OnThreadSnapshot()
        {
            if (threadSnapshot == null)
            {
                threadSnapshot = new Thread(SnapshotImage);
                threadSnapshot.IsBackground = true;
                threadSnapshot.Start();
            }
        }

        void SnapshotImage()
        {
            if (backupFileInstances == null || backupFileInstances.Count <= 0) return;
            int filePageCount = 0;
            int totalPageCount = 0;

            foreach (FileInstance fileInstance in backupFileInstances)
            {

                string GUID = GetFileGUID(fileInstance.Data.Id);

                if (string.IsNullOrEmpty(GUID))
                {
                    return;
                }

                int pageCount = fileInstance.PageCount;

                totalPageCount += pageCount;

                for (int i = 0; i < pageCount; i++)
                {
                    PageInstance page = fileInstance.GetPage(i);

                    if (page != null)
                    {
                        Observable.Timer(TimeSpan.FromSeconds(2))
                           .Subscribe(_ =>
                           {
                               filePageCount++;

                               Texture2D texture = SnapshotHandler.SynSnapshotPage(page, 400, 300);
                               if (texture == null)
                                   return;
                               int pageNum = GalroRo.FileManager.Instance.GetPageIndex(fileInstance, page);
                               string imagePath = GetBackupPath(GUID, "texture");

                               imagePath = Path.Combine(imagePath, $"{page.PageID}.png");

                               Texture2D texture_ = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
                               Color[] pixels = texture.GetPixels();
                               texture_.SetPixels(pixels);

                               byte[] buffer = texture_.EncodeToPNG();

                               File.WriteAllBytes(imagePath, buffer);

                               BackupImageModel backupImage = new BackupImageModel();
                               backupImage.backupId = GUID;
                               backupImage.pageId = page.PageID;
                               backupImage.pageNum = pageNum;
                               backupImage.imagePath = imagePath;
                               SqliteManager.InsertBackupImage(backupImage);
                           });

                    }
                }

                BackupModel backModel = new BackupModel();
                backModel.backupId = GUID;
                backModel.pageCount = pageCount;
                SqliteManager.UpdateBackup(backModel);
            }

            if (filePageCount == totalPageCount)
            {
                OnThreadDestroy();
                LogHelper.Log("Backup:OnImageThreadDestroy end");
            }

        }

        void OnThreadDestroy()
        {
            if (threadSnapshot != null)
            {
                threadSnapshot.Abort();
                threadSnapshot = null;
            }
        }

        #endregion

        #region 文件夹处理

        /// <summary>
        /// 获取备份的文件夹
        /// </summary>
        /// <param name="md5"></param>
        /// <returns></returns>
        private string GetBackupPath(string md5, string imagePath = "")
        {
            // Callers here pass a backup id, not a hash. The folder "<root>//<id>" is created if
            // missing, and so is the optional subfolder beneath it. The returned path keeps the
            // "//" separators.
            string backupPath = PublicSettingManager.Instance.AutoBackupPath + "//" + md5;

            if (!Directory.Exists(backupPath))
            {
                Directory.CreateDirectory(backupPath);
            }
            if (!string.IsNullOrEmpty(imagePath))
            {
                backupPath = backupPath + "//" + imagePath;
                if (!Directory.Exists(backupPath))
                {
                    Directory.CreateDirectory(backupPath);
                }
            }
            return backupPath;
        }

        #endregion

        #region 文件GUID处理

        private void AddFileGUID(string fileGUID, string backupGUID)
        {
            if (string.IsNullOrEmpty(fileGUID) || string.IsNullOrEmpty(backupGUID)) return;

            string tempGUID;

            if (fileGUIDS.TryGetValue(fileGUID, out tempGUID))
            {
                fileGUIDS[fileGUID] = backupGUID;
            }
            else
            {
                fileGUIDS.Add(fileGUID, backupGUID);
            }
        }

        private void AddFileCount(string backupGUID, int count)
        {
            if (string.IsNullOrEmpty(backupGUID)) return;

            var countTemp = 0;

            if (fileCounts.TryGetValue(backupGUID, out countTemp))
            {
                fileCounts[backupGUID] = count;
            }
            else
            {
                fileCounts.Add(backupGUID, count);
            }
        }


        /// <summary>
        /// Sets or adds the changed flag for a file id, and ignores a null or empty id.
        /// </summary>
        private void UpdateFileStatus(string fileGUID, bool isStatus)
        {
            if (string.IsNullOrEmpty(fileGUID)) return;

            bool tempStatus;

            if (backupStatusDic.TryGetValue(fileGUID, out tempStatus))
            {
                backupStatusDic[fileGUID] = isStatus;
            }
            else
            {
                backupStatusDic.Add(fileGUID, isStatus);
            }
        }

        private string GetFileGUID(string fileGUID)
        {
            string backupGUID;
            fileGUIDS.TryGetValue(fileGUID, out backupGUID);
            return backupGUID;
        }

        #endregion

        #region 文件GameObject的layer图层处理

        /// <summary>
        /// Returns a map from the root and each active descendant to its current layer. If an
        /// exception is thrown, it is logged and the entries collected so far are returned.
        /// </summary>
        private Dictionary<GameObject, int> GetGameObjectLayer(GameObject gameObject)
        {
            Dictionary<GameObject, int> gameObjectUnit = new Dictionary<GameObject, int>();
            try
            {
                if (gameObject != null)
                {
                    int layerId = gameObject.layer;
                    gameObjectUnit.Add(gameObject, layerId);
                    List<GameObject> gameObjectsUnit = GetChildren(gameObject.transform);
                    if (gameObjectsUnit != null && gameObjectsUnit.Count > 0)
                    {
                        for (int i = 0; i < gameObjectsUnit.Count; i++)
                        {
                            gameObjectUnit[gameObjectsUnit[i]] = gameObjectsUnit[i].layer;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
            return gameObjectUnit;
        }
        private List<GameObject> GetChildren(Transform tran)
        {
            List<GameObject> result = null;
            if (tran != null)
            {
                result = new List<GameObject>();

                // GetComponentsInChildren without includeInactive returns only active objects, so
                // inactive descendants are neither cached nor moved to another layer. The root's
                // own Transform is filtered out below.
                Transform[] children = tran.GetComponentsInChildren<Transform>();
                Array.ForEach(children, x =>
                {
                    if (x != tran)
                    {
                        result.Add(x.gameObject);
                    }
                });
            }
            return result;
        }


        /// <summary>
        /// Sets the root's layer and, when containChildren is true, the layer of every active
        /// descendant. A null root does nothing, and an exception is only logged.
        /// </summary>
        private void SetGameObjectLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            try
            {
                if (gameObject != null)
                {
                    gameObject.layer = layerId;
                    if (containChildren)
                    {
                        List<GameObject> gameObjectsUnit = GetChildren(gameObject.transform);
                        if (gameObjectsUnit != null && gameObjectsUnit.Count > 0)
                        {
                            for (int i = 0; i < gameObjectsUnit.Count; i++)
                            {
                                gameObjectsUnit[i].layer = layerId;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }

        /// <summary>
        /// Restores each cached object's layer. An empty or null map does nothing.
        /// </summary>
        private void RevertGameObjectLayer(Dictionary<GameObject, int> dicGameObjectLayer)
        {
            if (dicGameObjectLayer != null && dicGameObjectLayer.Count > 0)
            {
                foreach (var tempDicKey in dicGameObjectLayer.Keys)
                {
                    tempDicKey.layer = dicGameObjectLayer[tempDicKey];
                }
            }
        }

        #endregion
    }
}
