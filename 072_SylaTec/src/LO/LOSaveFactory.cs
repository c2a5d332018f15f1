/*
 * Coordinates saving of open presentations, with one factory kept per file id through GetInstance.
 * AddSaveTask records a file id and save path as pending under a lock shared by every factory,
 * isSaving checks for that pair, and SaveCompleted removes it and reports the result. Only the
 * first completion for a pending pair reaches the cache update and the main-thread callbacks.
 * SaveFile clears cached state for an existing target before asking the parse module to write an
 * ODP. ResWrite appends a page's 3D data and resource files to its picture in a length-prefixed
 * layout, and CreateZipFile packs one file into an in-memory zip.
 */
using _3DPPT_IMAGE;
using AIAssistantComponent;
using BasicOperation;
using DisplayTemplate;
using ICSharpCode.SharpZipLib.Zip;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using Svg.Document_Structure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using SylaTec.LO;
using LitJson;

namespace SylaTec.LO
{
    public class LOSaveFactory
    {
        /// <summary>
        /// Outer key is the file id and inner key is the save path. Only whether a path key is
        /// present matters to these methods.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> _saveCompletedDic = new Dictionary<string, Dictionary<string, bool>>();

        /// <summary>
        /// Static, so pending-save changes for every file id share this one lock, although each
        /// factory has its own dictionary.
        /// </summary>
        private static readonly object _locker = new object();

        public static LOSaveFactory GetInstance(string fileId)
        {
            // Double-checked creation: the first request for a file id creates its factory, and
            // later requests return that same object.
            if (!_dic.ContainsKey(fileId))
            {
                lock (_dic)
                {
                    if (!_dic.ContainsKey(fileId))
                    {
                        _dic[fileId] = new LOSaveFactory();
                    }
                }
            }

            return _dic[fileId];
        }

        /// <summary>
        /// Entries are added in GetInstance, and nothing in this class removes them.
        /// </summary>
        private static Dictionary<string, LOSaveFactory> _dic = new Dictionary<string, LOSaveFactory>();

        public void SaveFile(FileInstance fileIns, PPTParseModule.SaveInfo saveInfo, string savePath, bool isbackup)
        {
            // Only a non-backup save to a path that already exists tells the save-file cache about
            // that path before SaveOdp. Backups skip this step.
            if (!isbackup)
            {
                if (!string.IsNullOrEmpty(savePath))
                {
                    if (File.Exists(savePath))
                    {
                        SaveFileCacheManager.Instance.PreDelete(savePath);
                    }
                }
            }

            PPTParseModule.Instance.SaveOdp(saveInfo);
        }

        //文件是否正在保存
        public bool isSaving(FileInstance fileIns, string savePath)
        {
            lock (_locker)
            {
                //检查是否正在保存
                if (_saveCompletedDic.ContainsKey(fileIns.Data.Id))
                {
                    if (_saveCompletedDic[fileIns.Data.Id].ContainsKey(savePath))
                    {
                        //file is saving!
                        return true;
                    }
                }
            }

            return false;
        }

        //添加保存任务
        public bool AddSaveTask(FileInstance fileIns, string savePath)
        {
            // Returns false when the same file and path are already pending, and otherwise records
            // the pair. Example: (f, p1) gives true, (f, p1) again gives false, and (f, p2) gives
            // true.
            bool isAdded = true;
            lock (_locker)
            {
                if (!_saveCompletedDic.ContainsKey(fileIns.Data.Id))
                {
                    var dic = new Dictionary<string, bool>();
                    dic.Add(savePath, false);
                    _saveCompletedDic.Add(fileIns.Data.Id, dic);
                }
                else
                {
                    if (_saveCompletedDic[fileIns.Data.Id].ContainsKey(savePath))
                    {
                        isAdded = false;
                    }
                    else
                    {
                        _saveCompletedDic[fileIns.Data.Id].Add(savePath, false);
                    }
                }
            }

            return isAdded;
        }
        /// <summary>
        /// Returns true when this save path was pending and is now removed, even if the file has
        /// other paths still pending; the file's entry goes with its last path.
        /// </summary>
        private bool RemoveSaveTask(string fileId, string savePath)
        {
            bool isFileCompleted = false;

            lock (_locker)
            {
                if (_saveCompletedDic.ContainsKey(fileId))
                {
                    Dictionary<string, bool> keyValuePairs;
                    if (_saveCompletedDic.TryGetValue(fileId, out keyValuePairs))
                    {
                        if (keyValuePairs.ContainsKey(savePath))
                        {
                            _saveCompletedDic[fileId].Remove(savePath);
                            isFileCompleted = true;
                            if (_saveCompletedDic[fileId].Count == 0)
                            {
                                _saveCompletedDic.Remove(fileId);
                            }
                        }
                        else
                        {
                            LogHelper.Log(string.Format("## Uni Log ## Cls:LOSaveFactory Func:OnPPTSaveCompletedEvent error:savePath {0} arg error ", savePath), LogHelper.LogType.Warning);
                        }
                    }
                    else
                    {
                        LogHelper.Log("## Uni Log ## Cls:LOSaveFactory Func:OnPPTSaveCompletedEvent Info:try to get value in dic failed", LogHelper.LogType.Warning);
                    }
                }
                else
                {
                    LogHelper.Log("## Uni Log ## Cls:LOSaveFactory Func:OnPPTSaveCompletedEvent Info:fileId is not in dic", LogHelper.LogType.Warning);
                }
            }

            return isFileCompleted;
        }
        /// <summary>
        /// Starts a save of fileData, then waits 600 seconds of real time, unaffected by
        /// Time.timeScale. It then reports a failure with an empty savePath, which SaveCompleted
        /// acts on only if an empty path is pending for the file.
        /// </summary>
        private IEnumerator SavePPTX(FileInstance fileIns, string fileData, bool isbackup)
        {
            PPTParseModule.Instance.Save(fileData);

            yield return new WaitForSecondsRealtime(600);
            //超时，
            LOPPTSaver.SaveCompeletedEventArgs arg = new LOPPTSaver.SaveCompeletedEventArgs()
            {
                fileId = fileIns.Data.Id,
                savePath = string.Empty,
                error = "save timeout",
                isBackUp = isbackup,
                result = false
            };
            SaveCompleted(arg);
        }

        public void SaveCompleted(LOPPTSaver.SaveCompeletedEventArgs saveCompeletedEventArgs)
        {
            // A completion whose file and path are not pending, such as a repeated report, returns
            // here without touching the cache or raising callbacks.
            if (!RemoveSaveTask(saveCompeletedEventArgs.fileId, saveCompeletedEventArgs.savePath))
            {
                return;
            }

            if (saveCompeletedEventArgs.result)
            {
                try
                {
                    // The cache update and release are serialized with the bookkeeping lock.
                    // Failures are logged, so the UI callbacks below are still queued.
                    lock (_locker)
                    {
                        SaveFileCacheManager.Instance.Update(saveCompeletedEventArgs.savePath);
                        SaveFileCacheManager.Instance.Release();
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(string.Format("## Uni Log ## Cls:LOSaveFactory Func:SaveCompleted error:{0}", e));
                }
            }

            //调用UI回掉
            Loom.QueueOnMainThread(() =>
            {
                // Runs later on the main thread and looks the file up again there, so a file
                // closed in the meantime only logs a warning.
                FileInstance file = FileManager.Instance.GetFileById(saveCompeletedEventArgs.fileId);
                if (file != null)
                {
                    // A normal save reports progress 1 and then completion, and on success the
                    // file's path moves to the new location. A backup reports through the backup
                    // events and leaves FilePath alone.
                    if (!saveCompeletedEventArgs.isBackUp)
                    {
                        FileManager.Instance.InvokeFileSaveProgressChange(file, saveCompeletedEventArgs.savePath, 1f);
                        FileManager.Instance.InvokeFileSaveCompeleted(file, saveCompeletedEventArgs.savePath, saveCompeletedEventArgs.result);
                        if (saveCompeletedEventArgs.result)
                        {
                            file.FilePath = saveCompeletedEventArgs.savePath;
                        }
                    }
                    else
                    {
                        FileManager.Instance.InvokeFileBackupProgress(file, saveCompeletedEventArgs.savePath, 1f);
                        FileManager.Instance.InvokeFileBackupCompleted(file, saveCompeletedEventArgs.savePath, saveCompeletedEventArgs.result);
                    }

                    LogHelper.Log(string.Format("## Uni Log ## File SaveCompleted! fileId:{0} backUp:{1}", saveCompeletedEventArgs.fileId, saveCompeletedEventArgs.isBackUp), LogHelper.LogType.Info);
                }
                else
                {
                    LogHelper.Log(string.Format("## Uni Log ## Cls:LOSaveFactory Func:SaveCompleted Info:Get FileInstance Failed! fileId:{0} backUp:{1}", saveCompeletedEventArgs.fileId, saveCompeletedEventArgs.isBackUp), LogHelper.LogType.Warning);
                }
            });

            // This runs on the calling thread and can log before the queued callbacks run.
            if (!saveCompeletedEventArgs.result)
            {
                LogHelper.Log(string.Format("## Uni Log ## Cls:LOSaveFactory Func:SaveCompleted error:{0}", saveCompeletedEventArgs.error), LogHelper.LogType.Warning);
            }
        }

        private void DeleteTmpFile(string odpPath, List<string> imageList)
        {
            // Nothing is deleted unless an ODP path and at least one image are given. Missing
            // files are skipped, and the first IO error stops the remaining deletions and is
            // logged as a warning.
            if (string.IsNullOrEmpty(odpPath) || imageList.Count == 0)
            {
                return;
            }

            try
            {
                if (File.Exists(odpPath))
                {
                    File.Delete(odpPath);
                }

                foreach (var image in imageList)
                {
                    if (File.Exists(image))
                    {
                        File.Delete(image);
                    }

                }
            }
            catch (Exception exception)
            {
                LogHelper.Log(string.Format("## Uni Log ## Cls:LOSaveFactory Func:DeleteTmpFile Info:{0}", exception), LogHelper.LogType.Warning);
            }
        }

        /// <summary>
        /// Appended after the page picture: "RESOURCE_TAG ", a 4-byte big-endian JSON length, two spaces, the JSON header,
        /// serializedData, then each resource file in the same order as its header entry. Readers
        /// split the payload using the data_length values in sequence.
        /// </summary>
        public static void ResWrite(PageInstance page, string imagePath, byte[] serializedData)
        {
            try
            {
                // FileMode.Append creates the file if it is absent and otherwise starts writing at
                // its end, so the existing picture bytes stay in front of the payload.
                using (var fs = new FileStream(imagePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var writer = new BinaryWriter(fs))
                    {
                        JsonData jsonData = new JsonData();
                        List<string> listFiles = new List<string>();
                        // The 3D data entry is first in the header, matching the write order,
                        // where serializedData comes before every resource file.
                        Add3DJson(jsonData, serializedData.Length);
                        var pageData = page.Data as PageData;
                        // The page's sound effect, when present on disk, is the first resource
                        // file.
                        if (!string.IsNullOrEmpty(pageData.soundEffectPath) && File.Exists(pageData.soundEffectPath))
                        {
                            AddFileJson(jsonData, pageData.soundEffectPath);
                            listFiles.Add(pageData.soundEffectPath);
                        }
                        foreach (BaseInstance _3DPPTItem in page.ListItems)
                        {
                            var data = _3DPPTItem.Data;
                            // Items whose own file exists are added in ListItems order, and a
                            // video's cover image directly follows the video.
                            if (!string.IsNullOrEmpty(data.AbsolutePath) && File.Exists(data.AbsolutePath))
                            {
                                AddFileJson(jsonData, data.AbsolutePath);
                                listFiles.Add(data.AbsolutePath);
                                if (_3DPPTItem is ItemVideo)
                                {
                                    var cdata = (_3DPPTItem as ItemVideo).Data as ItemDataVideo;
                                    if (cdata != null)
                                    {
                                        var coverImagePath = cdata.coverImagePath;
                                        if (!string.IsNullOrEmpty(coverImagePath) && File.Exists(coverImagePath))
                                        {
                                            AddFileJson(jsonData, coverImagePath);
                                            listFiles.Add(coverImagePath);
                                        }
                                    }
                                }
                            }
                            else if (_3DPPTItem is ItemAIAssistant)
                            {
                                // Reached only when the item's own AbsolutePath is empty or
                                // missing. An AI assistant item then adds its audio file and each
                                // of its resids that exists.
                                var audioItemData = (_3DPPTItem as ItemAIAssistant).itemAIAAssistantData;
                                if (!string.IsNullOrEmpty(audioItemData.AbsolutePath) && File.Exists(audioItemData.AbsolutePath))
                                {
                                    AddFileJson(jsonData, audioItemData.AbsolutePath);
                                    listFiles.Add(audioItemData.AbsolutePath);
                                }
                                var asids = (_3DPPTItem as ItemAIAssistant).itemAIAAssistantData.resids;
                                foreach (var aid in asids)
                                {
                                    if (!string.IsNullOrEmpty(aid) && File.Exists(aid))
                                    {
                                        AddFileJson(jsonData, aid);
                                        listFiles.Add(aid);
                                    }
                                }
                            }
                        }
                        // Header shape example: with 1200 bytes of 3D data and one 5000-byte sound
                        // it reads
                        // {"files":[{"name":"3DData.zip","data_length":1200},{"name":"<sound file
                        // name>","data_length":5000}]}.
                        JsonData headData = new JsonData();
                        headData["files"] = jsonData;
                        string PPTXInfo = headData.ToJson();

                        //按照格式顺序拼装
                        byte[] tagBytes = Encoding.UTF8.GetBytes("RESOURCE_TAG ");
                        byte[] infoBytes = Encoding.UTF8.GetBytes(PPTXInfo);
                        byte[] lenBytes = IntToBytes(infoBytes.Length);
                        byte[] spaceBytes = Encoding.UTF8.GetBytes("  ");

                        // Layout: 13 tag bytes, 4 length bytes, 2 spaces, then the JSON. A reader
                        // finds the header length at a fixed offset after the tag.
                        writer.Write(tagBytes);
                        writer.Write(lenBytes);
                        writer.Write(spaceBytes);
                        writer.Write(infoBytes);
                        writer.Write(serializedData);

                        //读取对应资源文件，依次写入
                        foreach (var file in listFiles)
                        {
                            // Each file is read whole into memory and written in the same order as
                            // its header entry.
                            byte[] resBytes = File.ReadAllBytes(file);
                            writer.Write(resBytes);
                        }
                        writer.Flush();
                        writer.Close();
                        fs.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged as warnings and not rethrown, so the caller gets no signal
                // that the append failed.
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:ResWrite Info:{0}", e), LogHelper.LogType.Warning);
            }
        }
        private static byte[] IntToBytes(int value)
        {
            // Big-endian, most significant byte first: 300 (0x0000012C) becomes 00 00 01 2C.
            byte[] src = new byte[4];
            src[0] = (byte)((value >> 24) & 0xFF);
            src[1] = (byte)((value >> 16) & 0xFF);
            src[2] = (byte)((value >> 8) & 0xFF);
            src[3] = (byte)(value & 0xFF);
            return src;
        }
        private static void AddFileJson(JsonData list, string filePath)
        {
            // The entry stores only the file name without folders, plus the byte length on disk.
            JsonData tmpJsonData = new JsonData();
            tmpJsonData["name"] = Path.GetFileName(filePath);
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(filePath);
            }
            catch (Exception e)
            {
                LogHelper.LogError("## Uni Error ## Cls:LOParseManager Func:AddFileJson GetFileInfo Failed");
            }
            tmpJsonData["data_length"] = fileInfo.Length;
            list.Add(tmpJsonData);
        }

        private static void Add3DJson(JsonData list, int length)
        {
            // Uses a fixed name, 3DData.zip, for the serialized scene bytes.
            JsonData jsonData = new JsonData();
            jsonData["name"] = "3DData.zip";
            jsonData["data_length"] = length;
            list.Add(jsonData);
        }

        public static byte[] CreateZipFile(string file)
        {
            // Returns a zip holding one entry named after the file at compression level 5 on a 0–9
            // scale. If the file does not exist it returns an empty archive, and on an exception
            // it returns null.
            byte[] result = null;

            try
            {
                MemoryStream ms = new MemoryStream();
                using (ZipOutputStream zipStream = new ZipOutputStream(ms))
                {
                    zipStream.SetLevel(5);
                    byte[] buffer = new byte[4096];
                    if (File.Exists(file))
                    {
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        entry.DateTime = DateTime.Now;
                        zipStream.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                // The last read returns 0, and that zero-length write adds
                                // nothing, which ends the loop.
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                            fs.Close();
                            fs.Dispose();
                        }
                    }

                    // Finish writes the zip's central directory. The bytes must be copied out of
                    // ms after that and before zipStream.Close, which by default also closes the
                    // MemoryStream.
                    zipStream.Finish();
                    result = new byte[ms.Length];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(result, 0, result.Length);
                    zipStream.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOParseManager Func:CreateZipFile Exception during processing {0} Exception {1}", "FileToZip", e), LogHelper.LogType.Warning);
            }

            return result;
        }
    }
}
