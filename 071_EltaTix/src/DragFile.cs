/*
 * Routes content dropped onto the main window into the open document. Register attaches three
 * static handlers to DragFileManager and Release detaches them, so the two belong around the
 * window's lifetime. Dropped file lists are capped at LIMIT_FILE_COUNT. Paths whose extension is
 * tagged PPTFILE in _FileNameType are opened as a document through OpenFile, while the rest pass a
 * size filter and go to InsertMultiFiles. Dropped image bytes become a temporary BMP that is
 * cached and inserted as an image item, and dropped text becomes a text item on the current page;
 * both are ignored in NORMALPLAY mode.
 */
using Autofac;
using GalroRo;
using PriviZo.DragFile;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using UnityEngine;
using GarreLor;

namespace EltaTix
{
    /// <summary>
    /// 拖拽文件类
    /// </summary>
    class DragFile
    {
        /// <summary>
        /// 最大制作容量文件数
        /// </summary>
        private const int LIMIT_FILE_COUNT = 20;

        /// <summary>
        /// 最大制作容量文件大小
        /// </summary>
        private const int LIMIT_FILE_SIZE = 10;

        /// <summary>
        /// Maps a lowercased extension without its leading dot (for example "pptx", not ".pptx") to
        /// a type tag. Only the tag "PPTFILE" is checked, and files with that tag are opened
        /// instead of inserted.
        /// </summary>
        private static Dictionary<string, string> _FileNameType = new Dictionary<string, string>();

        /// <summary>
        /// Carries the path from OnDragFile to OpenNewPPTFile. It is set just before the open call
        /// and reset to an empty string right after, so it only holds a value during that call.
        /// </summary>
        private static string _newPPTPath;

        /// <summary>
        /// 注册全局拖拽监听
        /// </summary>
        public static void Register()
        {
            try
            {
                // The window handle is registered before the handlers are attached. If any step
                // throws, the error is logged and the remaining subscriptions in this block are
                // skipped.
                DragFileManager.Instance.Register(AppManager.MainWindowHandle);
                DragFileManager.Instance.OnDragFile += OnDragFile;
                DragFileManager.Instance.OnDragText += Instance_OnDragText;
                DragFileManager.Instance.OnDragImage += Instance_OnDragImage;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return;
            }
        }

        /// <summary>
        /// 移除全局拖拽监听
        /// </summary>
        public static void Release()
        {
            try
            {
                // Handlers are detached before UnRegister, the reverse of Register. An exception
                // is logged and stops the remaining steps.
                DragFileManager.Instance.OnDragFile -= OnDragFile;
                DragFileManager.Instance.OnDragText -= Instance_OnDragText;
                DragFileManager.Instance.OnDragImage -= Instance_OnDragImage;
                DragFileManager.Instance.UnRegister();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return;
            }
        }

        /// <summary>
        /// 拖拽文件回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static private void OnDragFile(object sender, DragFileEventArgs args)
        {
            try
            {
                if (args == null || args.DragFiles == null)
                {
                    return;
                }

                // This is the event's own list, not a copy, so the removals of PPT and oversized
                // paths below change args.DragFiles itself.
                List<string> paths = args.DragFiles;

                //容量属性先走判断，如果拖拽大批量文件只弹出容量提示
                if (paths.Count > LIMIT_FILE_COUNT)
                {
                    DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, SylaTec.MultiLanguageDef.COMMON_NOTIFY, SylaTec.MultiLanguageDef.DragFile_Notice_MaxNum);
                    return;
                }

                if(paths.Count == 1)
                {
                    if (Path.HasExtension(paths[0]))
                    {
                        // GetExtension returns the dot plus the extension, and Substring(1) strips
                        // the dot: "C:/a/Deck.PPTX" gives ".PPTX", then "PPTX", then "pptx", which
                        // is the key form of _FileNameType. HasExtension guards the Substring
                        // call.
                        string extension = Path.GetExtension(paths[0]).Substring(1);
                        extension = extension.ToLower();

                        // A single file without the PPT tag falls through to the size check and
                        // insertion below.
                        if (_FileNameType.ContainsKey(extension) &&  _FileNameType[extension] == "PPTFILE")
                        {
                            _newPPTPath = paths[0];
                            OpenNewPPTFile();
                            return;
                        }

                    }
                }
                else
                {
                    // With more than one path, count the PPT-tagged ones and keep them in drop
                    // order.
                    int pptCount = 0;
                    var realPPTPath = new List<string>();
                    for (int i = 0; i < paths.Count; i++)
                    {
                        if (Path.HasExtension(paths[i]))
                        {
                            string extension = Path.GetExtension(paths[i]).Substring(1);
                            extension = extension.ToLower();

                            if (_FileNameType.ContainsKey(extension) && _FileNameType[extension] == "PPTFILE")
                            {
                                pptCount++;
                                realPPTPath.Add(paths[i]);
                            }
                        }
                    }

                    // A file is opened only when every dropped path is PPT-tagged, and it is the
                    // last one in the list: with three such files, realPPTPath[2] opens and the
                    // other two are ignored.
                    if(pptCount == paths.Count)
                    {
                        _newPPTPath = realPPTPath[pptCount - 1];
                        OpenNewPPTFile();
                        return;
                    }
                    
                    // In a mixed drop the PPT paths are discarded rather than opened. With two
                    // decks and one image, pptCount is 2, not 3, so both decks are removed and
                    // only the image continues.
                    for(int i=0;i< realPPTPath.Count; i++)
                    {
                        paths.Remove(realPPTPath[i]);
                    }
                }

                // IsAllFileReachSize shows its own alert for oversized files and removes them from
                // paths. A true result means nothing is left to insert.
                if (IsAllFileReachSize(paths))
                {
                    return;
                }

                // Paths that are not existing files, such as folders, were skipped by the size
                // check and are still included here.
                List<string> list = new List<string>();
                foreach (var p in paths)
                {
                    list.Add(p);
                }

                InsertMultiFiles.Instance.Insert(list);

                return;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        static void OpenNewPPTFile()
        {
            // OnBeforeOpenFile is handed to Open as a callback rather than run here, and the field
            // is cleared as soon as Open returns.
            OpenFile.Open(_newPPTPath ,OnBeforeOpenFile);
            _newPPTPath = string.Empty;
        }

        static void OnBeforeOpenFile()
        {
            // Only in NORMALPLAY mode is the already open file closed through CloseFile; in other
            // modes the current file stays open.
            if (SylaTec.RunEnvironment.Instance.PlayModeType == SylaTec.PlayModeType.NORMALPLAY)
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(FileManager.Instance.CurrentFile);
                }
            }
        }


        /// <summary>
        /// 判定文件大小是否超出最大制作容量限
        /// </summary>
        /// <param name="infos"></param>
        /// <returns>提示过则返回true，没有任何提示返回false</returns>
        static private bool IsAllFileReachSize(List<string> infos)
        {
            // infos is edited in place, which is how OnDragFile's paths list loses its oversized
            // entries. reachAtom keeps the full paths for that removal, and dictReachFiles maps
            // each bare file name to a display size for the alerts.
            bool isAllReach = false;
            List<string> reachAtom = new List<string>();
            Dictionary<string, string> dictReachFiles = new Dictionary<string, string>();

            foreach (string single in infos)
            {
                int sizeUnit = 1024 * 1024; // 以1M为单位进行转换
                // A dropped folder or a missing file has no length to read, so it is skipped here.
                FileInfo fileInfo = new FileInfo(single);
                if (!fileInfo.Exists)
                {
                    continue;
                }
                // Length / 1024 is in kilobytes, and sizeUnit * LIMIT_FILE_SIZE is 10,485,760, so
                // the limit is 10 GiB. A 12 GiB file (12,884,901,888 bytes) gives 12,582,912 and
                // is rejected. The comparison is done in long, so large sizes do not overflow.
                if ((fileInfo.Length / 1024) >= sizeUnit * LIMIT_FILE_SIZE)
                {
                    reachAtom.Add(single);
                    string sigleName = single.Replace('\\', '/');
                    sigleName = sigleName.Substring(sigleName.LastIndexOf("/") + 1);
                    // The size is shown in whole gigabytes by integer division, so 12.9 GiB shows
                    // as "12G".
                    string sizeShow = string.Format("{0}G", (fileInfo.Length / 1024 / sizeUnit).ToString());
                    // Add throws if two oversized files from different folders share a bare name.
                    // OnDragFile's catch then logs the exception, and nothing is inserted.
                    dictReachFiles.Add(sigleName, sizeShow);
                }
            }

            if (reachAtom.Count > 0)
            {
                //如果只有一个文件
                if (reachAtom.Count == 1)
                {                    
                    var currUploadAtom = dictReachFiles.First();
                    string content = string.Format("{0} \"{1}\" {2}(<color=#fc9c1cff>{3}</color>)\n{4}(<color=#55abf0ff>{5}G</color>)，{6}。", 
                                                    SylaTec.MultiLanguageDef.DragFile_Common, currUploadAtom.Key,
                                                    SylaTec.MultiLanguageDef.DragFile_FileSize, currUploadAtom.Value,
                                                    SylaTec.MultiLanguageDef.DragFile_TipsFileCount, LIMIT_FILE_SIZE,
                                                    SylaTec.MultiLanguageDef.DragFile_CantInsert);
                    DlgAlertBox.Show(DlgAlertBox.AlertType.Yes,SylaTec.MultiLanguageDef.COMMON_NOTIFY, content);
                }
                else
                {
                    var title = SylaTec.MultiLanguageDef.COMMON_NOTIFY;
                    var determin = string.Format("{0}{1}({2}G),{3}。", SylaTec.MultiLanguageDef.DragFile_PartsFile,
                                                        SylaTec.MultiLanguageDef.DragFile_TipsFileCount,
                                                        LIMIT_FILE_SIZE, SylaTec.MultiLanguageDef.DragFile_CantInsert);
                    // When several files are too large, a DlgMsgAlert lists them by name only,
                    // without their sizes.
                    DlgMsgAlert dlg = UIManager.Instance.Open<DlgMsgAlert>();
                    dlg.SetContent(dictReachFiles.Keys.ToList(), null, title, determin);
                }

                for (int i = 0; i < reachAtom.Count; i++)
                {
                    infos.Remove(reachAtom[i]);
                }
            }

            // The result is true only when no path survives. A list that still holds folders or
            // missing files returns false, because the loop above never removes them.
            if (infos.Count == 0)
            {
                isAllReach = true;
            }


            return isAllReach;
        }

        #region 拖拽功能互动页面屏蔽
        private static void Instance_OnDragImage(object sender, DragImageEventArgs e)
        {
            if (SylaTec.RunEnvironment.Instance.PlayModeType == SylaTec.PlayModeType.NORMALPLAY )
            {
                return;
            }

            if (e == null || e.ImageData == null || e.ImageData.Length == 0)
            {
                return;
            }

            string filePath = Path.Combine(SelvaNor.Instance.TempDirectory, string.Format("{0}.bmp", Guid.NewGuid().ToString()));

            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(e.ImageData))
            {
                try
                {
                    // Whatever format System.Drawing decodes from the dropped bytes, the file is
                    // written out as BMP. A decode or save failure clears filePath, so the insert
                    // step below is skipped.
                    using (Image image = System.Drawing.Image.FromStream(stream))
                    {
                        image.Save(filePath, System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                }
                catch (Exception ex)
                {
                    filePath = string.Empty;
                    LogHelper.LogError(ex);
                }
            }

            if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
            {

                InsertItemImage insertItemImage = DependencyInjection.Container.Resolve<InsertItemImage>();

                // Insertion needs a valid image and an open file. Otherwise the temporary BMP is
                // left unused.
                if (insertItemImage.IsValid(filePath) && FileManager.Instance.CurrentFile != null)
                {
                    // The resource spot is registered under this GUID before caching starts. The
                    // callback looks it up by the same GUID and clears it straight away, so each
                    // spot is used once.
                    string resspotGuid = System.Guid.NewGuid().ToString();

                    SylaTec.ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { filePath }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                    GarreLor.ResFactory.Instance.SaveLocalResourceToCache(filePath, delegate (Dictionary<string, string> dicRes, string errMsg)
                    {
                        SylaTec.ResSpot resSpot = SylaTec.ResFactorySync.Instance.GetResSpot(resspotGuid);

                        SylaTec.ResFactorySync.Instance.ClearResSpot(resspotGuid);

                        if (resSpot != null)
                        {
                            _3DPPT_IMAGE.ItemDataImage item = null;
                            // Only the first result whose value is an existing file is used: its
                            // key becomes ResFile and its value becomes AbsolutePath. If no result
                            // qualifies, item stays null and nothing is inserted.
                            foreach (string key in dicRes.Keys)
                            {
                                if (!string.IsNullOrEmpty(dicRes[key]) && System.IO.File.Exists(dicRes[key]))
                                {
                                    item = new _3DPPT_IMAGE.ItemDataImage();
                                    item.AbsolutePath = dicRes[key];
                                    item.LocalPosition = new Vector3(0, 0, 0);
                                    item.LocalRotation = Vector3.zero;
                                    item.LocalScale = Vector3.one;
                                    // New image items start at the local origin with no rotation,
                                    // unit scale and a fixed 400 by 400 size.
                                    item.Height = 400;
                                    item.Width = 400;
                                    //新建页面占位符也不应该使用Resource目录下的数据
                                    item.Frameid = string.Empty;
                                    item.ResFile = key;
                                    break;
                                }
                            }

                            if (item != null)
                            {
                                // The insert is queued on the main thread through Loom instead of
                                // running inside the cache callback, and a fresh InsertItemImage
                                // is resolved there.
                                ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                                {
                                    DependencyInjection.Container.Resolve<InsertItemImage>().Insert(item, resSpot);
                                });
                            }
                        }
                    });
                }
            }
        }

        private static void Instance_OnDragText(object sender, DragTextEventArgs e)
        {
            if (SylaTec.RunEnvironment.Instance.PlayModeType == SylaTec.PlayModeType.NORMALPLAY)
            {
                return;
            }

            if (e == null || string.IsNullOrEmpty(e.Text))
            {
                return;
            }

            // Dropped text is ignored when no file or page is open.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                PriviZo.FlyingText3D.TextInfo textInfo = PriviZo.FlyingText3D.TextInfo.DefaultTextInfo();
                textInfo.text = e.Text;

                PriviZo.FlyingText3D.ItemText.ItemDataText itemTextData = new PriviZo.FlyingText3D.ItemText.ItemDataText();
                // The default text settings are copied into the item data, so the new item keeps
                // the default style and only its text is replaced.
                itemTextData.CopyFrom(textInfo);

                PriviZo.FlyingText3D.ItemText.ItemText itemText = new PriviZo.FlyingText3D.ItemText.ItemText(itemTextData);

                // The item is first added to the page and then reported to ArtificialOperationItem
                // as a one-element list. Both calls use the same file and page.
                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);


                ArtificialOperationItem artificialOperationItem = DependencyInjection.Container.Resolve<ArtificialOperationItem>();

                artificialOperationItem.OnAddItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<PriviZo.DataProvider.BaseData.BaseInstance>() { itemText });
            }
        }
        #endregion
    }
}
