/*
 * Keeps the set of open presentation files for the whole process, tracks the current file and each
 * file's current page, and republishes every change as an event. Opening, saving and backing up
 * are started here through the adapter resolved from DependencyInjection.Container. The adapter's
 * callbacks, subscribed in the constructor, come back to private handlers that build or finish
 * FileInstance objects, hold a read-write FileStream on the file's path, and raise the completion
 * events. Page, item, action and page-animation edits call into FileInstance or PageInstance, then
 * raise the matching event. listFiles, dicFileRelation and dicFileStatus are each locked on
 * themselves. The container must resolve ND3DPAdapter before Instance is first read, because the
 * constructor subscribes to it before Initialize runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.DataProvider.BaseData;
using PriviZo.ActionComponent;
using UnityEngine;
using ObleRo;
using Autofac;

namespace GalroRo
{
    /// <summary>
    /// Single shared instance reached through Instance; the private constructor means every caller
    /// shares one file list, one current file and one set of event subscribers.
    /// </summary>
    public class FileManager
    {
        #region Property

        /// <summary>
        /// Created on first read of Instance and never replaced or cleared afterwards.
        /// </summary>
        private static FileManager instance = null;

        /// <summary>
        /// Used only to guard creation of the singleton; the collections below lock on themselves
        /// instead.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// The media instances (a document's PDFInstance...) by media instance id, which a
        /// hyperlink to a document page names (AppManager's cursor handler).
        /// </summary>
        public Dictionary<string, object> CachedMediaInstances { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two threads that both passed the outer test from each building
        /// a FileManager and subscribing to the adapter twice.
        /// </summary>
        public static FileManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Re-tested inside the lock because another thread may have finished
                        // creating the instance while this one waited.
                        if (instance == null)
                        {
                            instance = new FileManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Open files in the order they were added; the position matters to CurrentFileIndex,
        /// GetFile(int) and the neighbour CloseFile picks when the current file closes. The list is
        /// also its own lock object.
        /// </summary>
        private List<FileInstance> listFiles = new List<FileInstance>();

        /// <summary>
        /// FileStream kept open on each file's path, opened ReadWrite with FileShare.Read, so other
        /// openers can read but not write while it is held. Save and Backup close it before writing
        /// over the same path. The stored value can be null, since SetFileRelation defaults its
        /// stream to null.
        /// </summary>
        private Dictionary<FileInstance, FileStream> dicFileRelation = new Dictionary<FileInstance, FileStream>();

        /// <summary>
        /// Holds only dirty files, always with value true; marking a file clean removes its key, so
        /// a missing key means clean.
        /// </summary>
        private Dictionary<FileInstance, bool> dicFileStatus = new Dictionary<FileInstance, bool>();

        /// <summary>
        /// Compared against the lower-cased extension in InvokeFileSaveCompeleted, so "Deck.3DPX"
        /// matches too.
        /// </summary>
        public const string File_3DPX_Extension = ".3dpx";

        /// <summary>
        /// Backing field for CurrentFile; null when no file is current, for example after the last
        /// file closes.
        /// </summary>
        private FileInstance currentFile = null;
        /// <summary>
        /// The setter is private and is only called from SwitchCurrentFile, so every change of
        /// current file goes through the switch events.
        /// </summary>
        public FileInstance CurrentFile
        {
            get
            {
                return this.currentFile;
            }
            private set { this.currentFile = value; }
        }

        /// <summary>
        /// Position of the current file in listFiles, or -1 when there is no current file or it is
        /// no longer in the list.
        /// </summary>
        public int CurrentFileIndex
        {
            get
            {
                int re = -1;
                lock (this.listFiles)
                {
                    re = this.listFiles.IndexOf(this.currentFile);
                }
                return re;
            }
        }

        /// <summary>
        /// Number of open files, read under the same lock that AddFile and RemoveFile take.
        /// </summary>
        public int FileCount
        {
            get
            {
                int re = 0;
                lock (this.listFiles)
                {
                    re = this.listFiles.Count;
                }
                return re;
            }
        }

        #region Event_File

        /// <summary>
        /// 文件增加
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileAddEventArgs>> weakOnFileAdd = new ND3DPPTCommon.WeakEvent<EventHandler<FileAddEventArgs>>();
        /// <summary>
        /// Each event below uses add/remove accessors that store the handler in a
        /// ND3DPPTCommon.WeakEvent field instead of a delegate field; the methods of this class
        /// raise them through that field's Raise. Raised by AddFile only when the file was not
        /// already listed.
        /// </summary>
        public event EventHandler<FileAddEventArgs> OnFileAdd
        {
            add { this.weakOnFileAdd.Add(value); }
            remove { this.weakOnFileAdd.Remove(value); }
        }

        /// <summary>
        /// 文件新建开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<EventArgs>> weakOnFileCreateStart = new ND3DPPTCommon.WeakEvent<EventHandler<EventArgs>>();
        /// <summary>
        /// Raised first in Create, before the new FileInstance exists.
        /// </summary>
        public event EventHandler<EventArgs> OnFileCreateStart
        {
            add { this.weakOnFileCreateStart.Add(value); }
            remove { this.weakOnFileCreateStart.Remove(value); }
        }

        /// <summary>
        /// 文件新建完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileCreateEventArgs>> weakOnFileCreateCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileCreateEventArgs>>();
        /// <summary>
        /// Raised by Create after the new file is listed but before it becomes current, so handlers
        /// still see the previous CurrentFile.
        /// </summary>
        public event EventHandler<FileCreateEventArgs> OnFileCreateCompeleted
        {
            add { this.weakOnFileCreateCompeleted.Add(value); }
            remove { this.weakOnFileCreateCompeleted.Remove(value); }
        }

        #region Open

        /// <summary>
        /// 文件打开开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileOpenStartEventArgs>> weakOnFileOpenStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileOpenStartEventArgs>>();
        /// <summary>
        /// Raised by Open only when the path is not already open; the overload with a FileInstance
        /// is public for other callers.
        /// </summary>
        public event EventHandler<FileOpenStartEventArgs> OnFileOpenStart
        {
            add { this.weakOnFileOpenStart.Add(value); }
            remove { this.weakOnFileOpenStart.Remove(value); }
        }

        /// <summary>
        /// 文件打开进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileOpenProgressEventArgs>> weakOnFileOpenProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileOpenProgressEventArgs>>();
        /// <summary>
        /// Fed from the adapter's open-progress callback; the progress value is passed on
        /// unchanged.
        /// </summary>
        public event EventHandler<FileOpenProgressEventArgs> OnFileOpenProgressChanged
        {
            add { this.weakOnFileOpenProgressChanged.Add(value); }
            remove { this.weakOnFileOpenProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件打开加载完一页
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileOpenPagePreparedEventArgs>> weakOnFileOpenPagePrepared = new ND3DPPTCommon.WeakEvent<EventHandler<FileOpenPagePreparedEventArgs>>();
        /// <summary>
        /// Raised once per page the adapter finishes loading, after the page is inserted into the
        /// file and, for the first page, made current.
        /// </summary>
        public event EventHandler<FileOpenPagePreparedEventArgs> OnFileOpenPagePrepared
        {
            add { this.weakOnFileOpenPagePrepared.Add(value); }
            remove { this.weakOnFileOpenPagePrepared.Remove(value); }
        }

        /// <summary>
        /// 文件打开完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileOpenedEventArgs>> weakOnFileOpenCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileOpenedEventArgs>>();
        /// <summary>
        /// Raised when the adapter reports the open finished, and also when Open itself throws; in
        /// that second case File is not set.
        /// </summary>
        public event EventHandler<FileOpenedEventArgs> OnFileOpenCompeleted
        {
            add { this.weakOnFileOpenCompeleted.Add(value); }
            remove { this.weakOnFileOpenCompeleted.Remove(value); }
        }

        /// <summary>
        /// 文件打开被取消
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileOpenCancelEventArgs>> weakOnFileOpenCancel = new ND3DPPTCommon.WeakEvent<EventHandler<FileOpenCancelEventArgs>>();
        /// <summary>
        /// Relays the adapter's cancel callback with only the file path, since no FileInstance may
        /// exist yet.
        /// </summary>
        public event EventHandler<FileOpenCancelEventArgs> OnFileOpenCancel
        {
            add { this.weakOnFileOpenCancel.Add(value); }
            remove { this.weakOnFileOpenCancel.Remove(value); }
        }

        #endregion

        #region Save

        /// <summary>
        /// 文件保存开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileSaveStartEventArgs>> weakOnFileSaveStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileSaveStartEventArgs>>();
        /// <summary>
        /// Raised by Save before the held stream is released and before any data is prepared.
        /// </summary>
        public event EventHandler<FileSaveStartEventArgs> OnFileSaveStart
        {
            add { this.weakOnFileSaveStart.Add(value); }
            remove { this.weakOnFileSaveStart.Remove(value); }
        }

        /// <summary>
        /// 文件保存进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileSaveProgressEventArgs>> weakOnFileSaveProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileSaveProgressEventArgs>>();
        /// <summary>
        /// Fed from the adapter's save-progress callback when its Tag is not a true bool.
        /// </summary>
        public event EventHandler<FileSaveProgressEventArgs> OnFileSaveProgressChanged
        {
            add { this.weakOnFileSaveProgressChanged.Add(value); }
            remove { this.weakOnFileSaveProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件保存完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileSavedEventArgs>> weakOnFileSaveCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileSavedEventArgs>>();
        /// <summary>
        /// Raised from the adapter's save callback, or directly by Save with false when its
        /// arguments are rejected or it throws.
        /// </summary>
        public event EventHandler<FileSavedEventArgs> OnFileSaveCompeleted
        {
            add { this.weakOnFileSaveCompeleted.Add(value); }
            remove { this.weakOnFileSaveCompeleted.Remove(value); }
        }

        #endregion

        #region Backup

        /// <summary>
        /// 文件备份开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileBackupStartEventArgs>>   weakOnFileBackupStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileBackupStartEventArgs>>();
        /// <summary>
        /// Raised by Backup before the stream is released; the adapter save call carries Tag true
        /// so its callbacks route back to the backup events.
        /// </summary>
        public event EventHandler<FileBackupStartEventArgs> OnFileBackupStart
        {
            add { this.weakOnFileBackupStart.Add(value); }
            remove { this.weakOnFileBackupStart.Remove(value); }
        }

        /// <summary>
        /// 文件备份进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileBackupProgressEventArgs>>   weakOnFileBackupProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileBackupProgressEventArgs>>();
        /// <summary>
        /// Fed from the adapter's save-progress callback when its Tag is the bool true.
        /// </summary>
        public event EventHandler<FileBackupProgressEventArgs> OnFileBackupProgressChanged
        {
            add { this.weakOnFileBackupProgressChanged.Add(value); }
            remove { this.weakOnFileBackupProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件备份完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileBackupedEventArgs>>   weakOnFileBackupCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileBackupedEventArgs>>();
        /// <summary>
        /// Raised from the adapter's save callback for backups; unlike a save, a backup never
        /// changes the file's name, path or held stream.
        /// </summary>
        public event EventHandler<FileBackupedEventArgs> OnFileBackupCompeleted
        {
            add { this.weakOnFileBackupCompeleted.Add(value); }
            remove { this.weakOnFileBackupCompeleted.Remove(value); }
        }

        #endregion

        #region Close

        /// <summary>
        /// 文件关闭开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileCloseEventArgs>> weakOnFileCloseStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileCloseEventArgs>>();
        /// <summary>
        /// Raised by CloseFile before any page is removed; the same args object is passed again to
        /// OnFileCloseCompeleted.
        /// </summary>
        public event EventHandler<FileCloseEventArgs> OnFileCloseStart
        {
            add { this.weakOnFileCloseStart.Add(value); }
            remove { this.weakOnFileCloseStart.Remove(value); }
        }

        /// <summary>
        /// 文件关闭进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileCloseProgressEventArgs>> weakOnFileCloseProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileCloseProgressEventArgs>>();
        /// <summary>
        /// Raised after each page DoCloseFile removes.
        /// </summary>
        public event EventHandler<FileCloseProgressEventArgs> OnFileCloseProgressChanged
        {
            add { this.weakOnFileCloseProgressChanged.Add(value); }
            remove { this.weakOnFileCloseProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件关闭完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileCloseEventArgs>> weakOnFileCloseCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileCloseEventArgs>>();
        /// <summary>
        /// Raised after the file is destroyed, removed from the list and its stream closed, but
        /// before the current file is switched to a neighbour.
        /// </summary>
        public event EventHandler<FileCloseEventArgs> OnFileCloseCompeleted
        {
            add { this.weakOnFileCloseCompeleted.Add(value); }
            remove { this.weakOnFileCloseCompeleted.Remove(value); }
        }

        #endregion

        #region Import

        /// <summary>
        /// 文件导入开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileImportStartEventArgs>> weakOnFileImportStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileImportStartEventArgs>>();
        /// <summary>
        /// Raised only through InvokeFileImportStart; no import work happens in this class.
        /// </summary>
        public event EventHandler<FileImportStartEventArgs> OnFileImportStart
        {
            add { this.weakOnFileImportStart.Add(value); }
            remove { this.weakOnFileImportStart.Remove(value); }
        }

        /// <summary>
        /// 文件导入进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileImportProgressChangedEventArgs>> weakOnFileImportProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileImportProgressChangedEventArgs>>();
        /// <summary>
        /// Raised only through InvokeFileImportProgressChanged, which always sends an empty
        /// FilePath.
        /// </summary>
        public event EventHandler<FileImportProgressChangedEventArgs> OnFileImportProgressChanged
        {
            add { this.weakOnFileImportProgressChanged.Add(value); }
            remove { this.weakOnFileImportProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件导入完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileImportCompeletedEventArgs>> weakOnFileImportCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileImportCompeletedEventArgs>>();
        /// <summary>
        /// Raised only through InvokeFileImportCompeleted.
        /// </summary>
        public event EventHandler<FileImportCompeletedEventArgs> OnFileImportCompeleted
        {
            add { this.weakOnFileImportCompeleted.Add(value); }
            remove { this.weakOnFileImportCompeleted.Remove(value); }
        }

        #endregion

        #region Export

        /// <summary>
        /// 文件导出开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileExportStartEventArgs>> weakOnFileExportStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileExportStartEventArgs>>();
        /// <summary>
        /// No method of this class raises the export events; the accessors only store subscribers.
        /// </summary>
        public event EventHandler<FileExportStartEventArgs> OnFileExportStart
        {
            add { this.weakOnFileExportStart.Add(value); }
            remove { this.weakOnFileExportStart.Remove(value); }
        }

        /// <summary>
        /// 文件导出进度发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileExportProgressChangedEventArgs>> weakOnFileExportProgressChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileExportProgressChangedEventArgs>>();
        /// <summary>
        /// Stores subscribers like the other export events; nothing here raises it.
        /// </summary>
        public event EventHandler<FileExportProgressChangedEventArgs> OnFileExportProgressChanged
        {
            add { this.weakOnFileExportProgressChanged.Add(value); }
            remove { this.weakOnFileExportProgressChanged.Remove(value); }
        }

        /// <summary>
        /// 文件导出完成
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileExportCompeletedEventArgs>> weakOnFileExportCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileExportCompeletedEventArgs>>();
        /// <summary>
        /// Stores subscribers like the other export events; nothing here raises it.
        /// </summary>
        public event EventHandler<FileExportCompeletedEventArgs> OnFileExportCompeleted
        {
            add { this.weakOnFileExportCompeleted.Add(value); }
            remove { this.weakOnFileExportCompeleted.Remove(value); }
        }

        #endregion

        /// <summary>
        /// 当前文件发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileSwitchEventArgs>> weakOnFileSwitchStart = new ND3DPPTCommon.WeakEvent<EventHandler<FileSwitchEventArgs>>();
        /// <summary>
        /// Raised before CurrentFile changes, so handlers reading Instance.CurrentFile still get
        /// the old file; OldFile and CurrentFile in the args carry both.
        /// </summary>
        public event EventHandler<FileSwitchEventArgs> OnFileSwitchStart
        {
            add { this.weakOnFileSwitchStart.Add(value); }
            remove { this.weakOnFileSwitchStart.Remove(value); }
        }

        /// <summary>
        /// 当前文件发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileSwitchEventArgs>> weakOnFileSwitchCompeleted = new ND3DPPTCommon.WeakEvent<EventHandler<FileSwitchEventArgs>>();
        /// <summary>
        /// Raised with the same args object as OnFileSwitchStart, after CurrentFile holds the new
        /// value.
        /// </summary>
        public event EventHandler<FileSwitchEventArgs> OnFileSwitchCompeleted
        {
            add { this.weakOnFileSwitchCompeleted.Add(value); }
            remove { this.weakOnFileSwitchCompeleted.Remove(value); }
        }

        /// <summary>
        /// 文件状态发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<FileStatusChangedEventArgs>> weakOnFileStatusChanged = new ND3DPPTCommon.WeakEvent<EventHandler<FileStatusChangedEventArgs>>();
        /// <summary>
        /// Raised on every SetFileIsDirty call with a non-null file, whether or not the stored
        /// state changed.
        /// </summary>
        public event EventHandler<FileStatusChangedEventArgs> OnFileStatusChanged
        {
            add { this.weakOnFileStatusChanged.Add(value); }
            remove { this.weakOnFileStatusChanged.Remove(value); }
        }

        #endregion

        #region Event_Page

        /// <summary>
        /// 新增了页
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageAddEventArgs>>   weakOnPageAdded = new ND3DPPTCommon.WeakEvent<EventHandler<PageAddEventArgs>>();
        /// <summary>
        /// Raised by InvokePageAdd before the adapter is asked to build the pages, so the pages'
        /// Root and id may not be set yet.
        /// </summary>
        public event EventHandler<PageAddEventArgs> OnPageAdded
        {
            add { this.weakOnPageAdded.Add(value); }
            remove { this.weakOnPageAdded.Remove(value); }
        }

        /// <summary>
        /// 移除了页
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageRemoveEventArgs>>   weakOnPageRemoved = new ND3DPPTCommon.WeakEvent<EventHandler<PageRemoveEventArgs>>();
        /// <summary>
        /// Raised only when the file actually removed at least one page; Indexs are the positions
        /// the file reports as removed.
        /// </summary>
        public event EventHandler<PageRemoveEventArgs> OnPageRemoved
        {
            add { this.weakOnPageRemoved.Add(value); }
            remove { this.weakOnPageRemoved.Remove(value); }
        }

        /// <summary>
        /// 页创建
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageCreatedEventArgs>> weakOnPageCreated = new ND3DPPTCommon.WeakEvent<EventHandler<PageCreatedEventArgs>>();
        /// <summary>
        /// Raised after the adapter has built a page's object and set its ids, from InvokePageAdd's
        /// callback and again from the page-load handler.
        /// </summary>
        public event EventHandler<PageCreatedEventArgs> OnPageCreated
        {
            add { this.weakOnPageCreated.Add(value); }
            remove { this.weakOnPageCreated.Remove(value); }
        }

        /// <summary>
        /// 页切换了
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageSwitchEventArgs>>   weakOnSwitchPage = new ND3DPPTCommon.WeakEvent<EventHandler<PageSwitchEventArgs>>();
        /// <summary>
        /// Raised after file.CurrentPage is assigned; CurrentIndex -1 means the file now has no
        /// current page.
        /// </summary>
        public event EventHandler<PageSwitchEventArgs> OnSwitchPage
        {
            add { this.weakOnSwitchPage.Add(value); }
            remove { this.weakOnSwitchPage.Remove(value); }
        }

        /// <summary>
        /// 页切换开始
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageSwitchEventArgs>> weakOnSwitchPageStart = new ND3DPPTCommon.WeakEvent<EventHandler<PageSwitchEventArgs>>();
        /// <summary>
        /// Raised before file.CurrentPage changes, with the same args object that OnSwitchPage
        /// receives afterwards.
        /// </summary>
        public event EventHandler<PageSwitchEventArgs> OnSwitchPageStart
        {
            add { this.weakOnSwitchPageStart.Add(value); }
            remove { this.weakOnSwitchPageStart.Remove(value); }
        }

        /// <summary>
        /// 页移动了
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageMoveEventArgs>> weakOnPageMoved = new ND3DPPTCommon.WeakEvent<EventHandler<PageMoveEventArgs>>();
        /// <summary>
        /// Carries the caller's previous and target indexes, raised only when the file accepted the
        /// move.
        /// </summary>
        public event EventHandler<PageMoveEventArgs> OnPageMoved
        {
            add { this.weakOnPageMoved.Add(value); }
            remove { this.weakOnPageMoved.Remove(value); }
        }

        #endregion

        #region Event_Item

        /// <summary>
        /// 元素添加
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ItemAddEventArgs>>   weakOnItemAdded = new ND3DPPTCommon.WeakEvent<EventHandler<ItemAddEventArgs>>();
        /// <summary>
        /// Raised after items are placed on the page, optionally with the actions the caller
        /// supplied for them.
        /// </summary>
        public event EventHandler<ItemAddEventArgs> OnItemAdded
        {
            add { this.weakOnItemAdded.Add(value); }
            remove { this.weakOnItemAdded.Remove(value); }
        }

        /// <summary>
        /// 元素移除
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ItemRemoveEventArgs>>   weakOnItemRemoved = new ND3DPPTCommon.WeakEvent<EventHandler<ItemRemoveEventArgs>>();
        /// <summary>
        /// Raised after the items are taken off the page, with the same args object
        /// OnItemRemoveStart received.
        /// </summary>
        public event EventHandler<ItemRemoveEventArgs> OnItemRemoved
        {
            add { this.weakOnItemRemoved.Add(value); }
            remove { this.weakOnItemRemoved.Remove(value); }
        }

        /// <summary>
        /// 元素移除开始（Raise元素移除没有完成否则通知）
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ItemRemoveEventArgs>> weakOnItemRemoveStart = new ND3DPPTCommon.WeakEvent<EventHandler<ItemRemoveEventArgs>>();
        /// <summary>
        /// Raised while the items are still on the page, so handlers can still read them from it.
        /// </summary>
        public event EventHandler<ItemRemoveEventArgs> OnItemRemoveStart
        {
            add { this.weakOnItemRemoveStart.Add(value); }
            remove { this.weakOnItemRemoveStart.Remove(value); }
        }

        /// <summary>
        /// 元素创建
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ItemCreatedEventArgs>> weakOnItemCreated = new ND3DPPTCommon.WeakEvent<EventHandler<ItemCreatedEventArgs>>();
        /// <summary>
        /// Raised for items the adapter created while loading, after OnItemAdded for the same
        /// items.
        /// </summary>
        public event EventHandler<ItemCreatedEventArgs> OnItemCreated
        {
            add { this.weakOnItemCreated.Add(value); }
            remove { this.weakOnItemCreated.Remove(value); }
        }

        /// <summary>
        /// 元素属性修改
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ItemModifyEventArgs>> weakOnItemModify = new ND3DPPTCommon.WeakEvent<EventHandler<ItemModifyEventArgs>>();
        /// <summary>
        /// Raised only through InvokeItemModify; this class changes no item properties itself.
        /// </summary>
        public event EventHandler<ItemModifyEventArgs> OnItemModify
        {
            add { this.weakOnItemModify.Add(value); }
            remove { this.weakOnItemModify.Remove(value); }
        }

        #endregion

        #region Event_Action

        /// <summary>
        /// 动效添加成功
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionAddEventArgs>>   weakOnActionAdded = new ND3DPPTCommon.WeakEvent<EventHandler<ActionAddEventArgs>>();
        /// <summary>
        /// Raised after the page accepted at least one of the actions, with the indexes read back
        /// from the page.
        /// </summary>
        public event EventHandler<ActionAddEventArgs> OnActionAdded
        {
            add { this.weakOnActionAdded.Add(value); }
            remove { this.weakOnActionAdded.Remove(value); }
        }

        /// <summary>
        /// 动效删除成功
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionRemovedEventArgs>>   weakOnActionRemoved = new ND3DPPTCommon.WeakEvent<EventHandler<ActionRemovedEventArgs>>();
        /// <summary>
        /// Raised after the actions are gone from the page; shares its args type with
        /// OnActionRemoveStart.
        /// </summary>
        public event EventHandler<ActionRemovedEventArgs> OnActionRemoved
        {
            add { this.weakOnActionRemoved.Add(value); }
            remove { this.weakOnActionRemoved.Remove(value); }
        }

        /// <summary>
        /// 动效删除成功前
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionRemovedEventArgs>> weakOnActionRemoveStart = new ND3DPPTCommon.WeakEvent<EventHandler<ActionRemovedEventArgs>>();
        /// <summary>
        /// Raised while the actions are still on the page.
        /// </summary>
        public event EventHandler<ActionRemovedEventArgs> OnActionRemoveStart
        {
            add { this.weakOnActionRemoveStart.Add(value); }
            remove { this.weakOnActionRemoveStart.Remove(value); }
        }

        /// <summary>
        /// 动效移动成功
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionMoveEventArgs>> weakOnActionMoved = new ND3DPPTCommon.WeakEvent<EventHandler<ActionMoveEventArgs>>();
        /// <summary>
        /// Carries the caller's previous and target indexes, raised only when the page accepted the
        /// move.
        /// </summary>
        public event EventHandler<ActionMoveEventArgs> OnActionMoved
        {
            add { this.weakOnActionMoved.Add(value); }
            remove { this.weakOnActionMoved.Remove(value); }
        }

        /// <summary>
        /// 动效开始播放类型发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionStartTypeChangeEventArgs>> weakOnActionStartTypeChanged = new ND3DPPTCommon.WeakEvent<EventHandler<ActionStartTypeChangeEventArgs>>();
        /// <summary>
        /// Actions in the args lists all actions found on the page; DealActions lists only those
        /// whose start type really changed.
        /// </summary>
        public event EventHandler<ActionStartTypeChangeEventArgs> OnActionStartTypeChanged
        {
            add { this.weakOnActionStartTypeChanged.Add(value); }
            remove { this.weakOnActionStartTypeChanged.Remove(value); }
        }

        /// <summary>
        /// 动效速度类型发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionSpeedTypeChangeEventArgs>> weakOnActionSpeedTypeChanged = new ND3DPPTCommon.WeakEvent<EventHandler<ActionSpeedTypeChangeEventArgs>>();
        /// <summary>
        /// Same Actions/DealActions split as the start-type event, for speed type.
        /// </summary>
        public event EventHandler<ActionSpeedTypeChangeEventArgs> OnActionSpeedTypeChanged
        {
            add { this.weakOnActionSpeedTypeChanged.Add(value); }
            remove { this.weakOnActionSpeedTypeChanged.Remove(value); }
        }

        /// <summary>
        /// 动效语音类型发生变化
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<ActionSoundTypeChangeEventArgs>> weakOnActionSoundTypeChanged = new ND3DPPTCommon.WeakEvent<EventHandler<ActionSoundTypeChangeEventArgs>>();
        /// <summary>
        /// Same Actions/DealActions split, for sound type; raised after the sound resources were
        /// swapped.
        /// </summary>
        public event EventHandler<ActionSoundTypeChangeEventArgs> OnActionSoundTypeChanged
        {
            add { this.weakOnActionSoundTypeChanged.Add(value); }
            remove { this.weakOnActionSoundTypeChanged.Remove(value); }
        }

        #endregion

        #region Event_Scene

        /// <summary>
        /// 场景开始加载
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<LoadSceneEventArgs>> weakLoadSceneEvent = new ND3DPPTCommon.WeakEvent<EventHandler<LoadSceneEventArgs>>();

        /// <summary>
        /// Relays the adapter's start-load-scene callback, passing the adapter's sender rather than
        /// this manager.
        /// </summary>
        public event EventHandler<LoadSceneEventArgs> LoadSceneEventHandler
        {
            add { this.weakLoadSceneEvent.Add(value); }
            remove { this.weakLoadSceneEvent.Remove(value); }
        }

        #endregion

        #region Event_PageAnimation

        /// <summary>
        /// Raised when the file accepted a head or tail page animation.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationAddEventArgs>> weakOnPageAnimationAdded = new ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationAddEventArgs>>();
        public event EventHandler<PageAnimationAddEventArgs> OnPageAnimationAdded
        {
            add { this.weakOnPageAnimationAdded.Add(value); }
            remove { this.weakOnPageAnimationAdded.Remove(value); }
        }

        /// <summary>
        /// Raised when the file reports the animations were removed.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationRemoveEventArgs>> weakOnPageAnimationRemoved = new ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationRemoveEventArgs>>();
        public event EventHandler<PageAnimationRemoveEventArgs> OnPageAnimationRemoved
        {
            add { this.weakOnPageAnimationRemoved.Add(value); }
            remove { this.weakOnPageAnimationRemoved.Remove(value); }
        }

        /// <summary>
        /// Raised once per head or tail animation whose fields were overwritten.
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationChangedEventArgs>> weakOnPageAnimationChanged = new ND3DPPTCommon.WeakEvent<EventHandler<PageAnimationChangedEventArgs>>();
        public event EventHandler<PageAnimationChangedEventArgs> OnPageAnimationChanged
        {
            add { this.weakOnPageAnimationChanged.Add(value); }
            remove { this.weakOnPageAnimationChanged.Remove(value); }
        }
        #endregion

        #region Display Hide

        /// <summary>
        /// 页面状态改变
        /// </summary>
        private ND3DPPTCommon.WeakEvent<EventHandler<PageShowEventArgs>> weakPageDisplayHideEvent = new ND3DPPTCommon.WeakEvent<EventHandler<PageShowEventArgs>>();
        /// <summary>
        /// Raised by both SetPageDisplayHide overloads even when no page changed, in which case
        /// changePages is empty.
        /// </summary>
        public event EventHandler<PageShowEventArgs> OnPageDisplayHideEvent
        {
            add { this.weakPageDisplayHideEvent.Add(value); }
            remove { this.weakPageDisplayHideEvent.Remove(value); }

        }

        #endregion

        #endregion

        #region  Method

        /// <summary>
        /// Runs once, from the first read of Instance; every handler below depends on these
        /// subscriptions.
        /// </summary>
        private FileManager()
        {
            // Each later adapter call resolves the adapter again, so those calls and these
            // subscriptions reach one object only if the container hands out a single instance.
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileOpenCancel += this.FileManager_FileOpenCancel;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileOpenProgressChanged += this.FileManager_FileOpenProgressChanged;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileOpenCompeleted += this.FileManager_FileOpenCompeleted;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileSaveCompeleted += this.FileManager_FileSaveCompeleted;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileSaveProgress += this.FileManager_FileSaveProgress;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().FileLoadCompeleted += this.FileManager_FileLoadCompeleted;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().PageLoadStart += this.FileManager_PageLoadStart;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().PageLoadCompeleted += this.FileManager_PageLoadCompeleted;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().ItemLoadCompeleted += this.FileManager_ItemLoadCompeleted;
            DependencyInjection.Container.Resolve<ND3DPAdapter>().StartLoadSceneHandler += this.OnStartLoadSceneEvent;
        }
        /// <summary>
        /// Prepares the resource cache and then the dependency container and file-operation
        /// listener; a failure while preparing the cache is logged, and the last two steps still
        /// run.
        /// </summary>
        public void Initialize(string resCasheDirctory)
        {
            try
            {
                // Start time kept only for the elapsed-time log line below.
                float s_time = Time.realtimeSinceStartup;
                if (!string.IsNullOrEmpty(resCasheDirctory))
                {
                    // The cache folder is created when missing so ResFactory can write into it.
                    if (!Directory.Exists(resCasheDirctory))
                    {
                        Directory.CreateDirectory(resCasheDirctory);
                    }
                    // A backslash is appended to form the folder path given to ResFactory, for
                    // example "D:\cache" becomes "D:\cache\".
                    GarreLor.ResFactory.Instance.Init(resCasheDirctory + "\\", true, "ResManagerCache", 0);
                    GarreLor.ResFactory.Instance.ResetCachePath(resCasheDirctory + "\\");
                }
                else
                {
                    // With no folder given, ResFactory is not initialised here, but
                    // CleanCacheFiles below still runs.
                    LogHelper.Log(string.Format("FileModule Initialize res direcoty empty"), LogHelper.LogType.Info);
                }
                // Local cached files are cleared on every start, whichever branch ran.
                GarreLor.ResFactory.Instance.CleanCacheFiles(GarreLor.CachePath.LocalFile);
                LogHelper.Log(string.Format("ResFactory Init {0}", Time.realtimeSinceStartup - s_time), LogHelper.LogType.Info);
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

            // Outside the try, so an exception here is not caught by this method.
            DependencyInjection.Init();
            FileOeration.Instance.AddFileOperateListener();
        }

        /// <summary>
        /// Undoes Initialize in reverse order: stop the file-operation listener, release the
        /// adapter, then clear local cache files.
        /// </summary>
        public void Release()
        {
            // One try covers every step, so if one throws, the steps after it are skipped and only
            // the error is logged.
            try
            {
                FileOeration.Instance.RemoveFileOperateListener();
                DependencyInjection.Container.Resolve<ND3DPAdapter>().Release();
                float s_time = Time.realtimeSinceStartup;
                GarreLor.ResFactory.Instance.CleanCacheFiles(GarreLor.CachePath.LocalFile);
                LogHelper.Log(string.Format("ResFactory Clear {0}", Time.realtimeSinceStartup - s_time), LogHelper.LogType.Info);
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

        }

        #region Create

        /// <summary>
        /// Builds a new untitled file, lists it, makes it current and, by default, gives it one
        /// blank page.
        /// </summary>
        public void Create(bool hasDefaultBlankPage = true)
        {
            this.weakOnFileCreateStart.Raise(this, EventArgs.Empty);

            // Unlike AddNewFile, this path does not call the adapter's AddFile, so no adapter
            // callback sets Root or Data.Id here.
            FileInstance newFile = new FileInstance();
            newFile.FileName = "演示文稿";
            // AddFile raises OnFileAdd before OnFileCreateCompeleted.
            this.AddFile(newFile);
            var eventArgs = new FileCreateEventArgs();
            eventArgs.File = newFile;
            this.weakOnFileCreateCompeleted.Raise(this, eventArgs);
            // Switched before the blank page is made, so CreateBlankPage acts on the file that is
            // already current.
            this.SwitchCurrentFile(newFile);

            // Callers that fill pages themselves pass false to start with zero pages.
            if (hasDefaultBlankPage)
                this.CreateBlankPage(newFile);
        }

        /// <summary>
        /// Lists a new untitled file and registers it with the adapter, but does not make it
        /// current and raises no create events.
        /// </summary>
        public FileInstance AddNewFile()
        {
            FileInstance fileInstance = new FileInstance();
            fileInstance.FileName = "演示文稿";
            this.AddFile(fileInstance);
            // The callback stores the adapter's object and id on the file; whether it runs before
            // this method returns depends on the adapter, so Root and Data.Id may still be unset
            // when the file is returned.
            DependencyInjection.Container.Resolve<ND3DPAdapter>().AddFile(fileInstance,
                (objInstance, id) =>
                {
                    fileInstance.Root = objInstance;
                    fileInstance.Data.Id = id;
                });

            return fileInstance;
        }

        #endregion

        #region Open

        /// <summary>
        /// Loads a file by path, or switches to it when it is already open; a null, empty or
        /// missing path returns without any event.
        /// </summary>
        public void Open(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    // isFound means the path is already listed; isExistFile is set only when that
                    // listed file is not the current one.
                    FileInstance isExistFile = null;
                    bool isFound = false;
                    lock (this.listFiles)
                    {
                        for (int i = 0; i < this.listFiles.Count; i++)
                        {
                            FileInstance file = this.listFiles[i];
                            // Plain string equality, so a path spelled with different case or as a
                            // relative path is not recognised as the same file.
                            if (file.FilePath == filePath)
                            {
                                isFound = true;
                                if (file != this.CurrentFile)
                                {
                                    isExistFile = file;
                                }
                                break;
                            }
                        }
                    }

                    // Three outcomes: listed and not current switches to it; listed and already
                    // current does nothing; not listed starts a load.
                    if (isExistFile != null)//文件存在 直接切换
                    {
                        this.SwitchCurrentFile(isExistFile);
                    }
                    else if (!isFound)//文件不存在 直接加载
                    {
                        InvokeFileOpenStart(filePath);
                        LogHelper.Log(string.Format("Open start load {0}", filePath), LogHelper.LogType.Info);
                        // The load runs in the adapter; results come back through
                        // FileManager_FileLoadCompeleted, the page and item handlers, and
                        // FileManager_FileOpenCompeleted.
                        DependencyInjection.Container.Resolve<ND3DPAdapter>().Load(filePath);
                    }
                }
                catch (Exception exp)
                {
                    // Any exception is reported as a finished open carrying only the path; Result
                    // stays at its default and File is not set.
                    LogHelper.LogError(exp);
                    var eventArgs = new FileOpenedEventArgs();
                    eventArgs.FilePath = filePath;
                    this.weakOnFileOpenCompeleted.Raise(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Copies the adapter's cancel args into this namespace's FileOpenCancelEventArgs so
        /// subscribers never see the ObleRo type.
        /// </summary>
        private void FileManager_FileOpenCancel(object sender, ObleRo.FileOpenCancelEventArgs e)
        {
            var eventArgs = new FileOpenCancelEventArgs();
            eventArgs.FilePath = e.FilePath;
            this.weakOnFileOpenCancel.Raise(this, eventArgs);
        }

        private void FileManager_FileOpenProgressChanged(object sender, ObleRo.FileOpenProgeressEventArgs e)
        {
            InvokeFileOpenProgressChanged(e.FilePath, e.Progress);
        }

        /// <summary>
        /// Finishes an open reported by the adapter, building and listing the FileInstance itself
        /// if the adapter supplies none, then raises OnFileOpenCompeleted.
        /// </summary>
        private void FileManager_FileOpenCompeleted(object sender, ObleRo.FileOpenCompeletedEventArgs e)
        {
            bool isOk = e.Result;
            try
            {
                // A zero-length file counts as opened successfully even when the adapter reported
                // failure; if FileInfo throws, for example on a bad path, the adapter's result
                // stands.
                FileInfo fileInfo = new FileInfo(e.FilePath);
                if (fileInfo.Length == 0)
                    isOk = true;
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

            // Normally the FileInstance was made, listed and made current in
            // FileManager_FileLoadCompeleted; the branch below covers an open completed without
            // that step.
            var file = e.FileInstance as FileInstance;
            if (file == null)
            {
                file = new FileInstance() { FileName = Path.GetFileNameWithoutExtension(e.FilePath), FilePath = e.FilePath };
                try
                {
                    if (!string.IsNullOrEmpty(e.FilePath))
                    {
                        // Holds the file open ReadWrite with FileShare.Read; a failure is only
                        // logged, and the file is still listed without a stream.
                        FileStream fileStream = File.Open(e.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                        this.SetFileRelation(file, fileStream);
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.LogError(exp);
                }

                // Registers the fallback file with the adapter, whose callback fills Root and
                // Data.Id.
                DependencyInjection.Container.Resolve<ND3DPAdapter>().AddFile(file,
                    (objInstance, id) =>
                    {
                        file.Root = objInstance;
                        file.Data.Id = id;
                    });

                this.AddFile(file);
                this.SwitchCurrentFile(file);
            }

            // A name is filled from the path when the file still has none.
            if (string.IsNullOrEmpty(file.FileName))
                file.FileName = Path.GetFileNameWithoutExtension(e.FilePath);

            // InvokeFileOpenCompeleted sets the name from the path again before raising the event.
            InvokeFileOpenCompeleted(file, e.FilePath, isOk);
        }

        /// <summary>
        /// Attaches items the adapter created while loading a page, skipping any the page already
        /// holds, then raises OnItemAdded and OnItemCreated for the new ones.
        /// </summary>
        private void FileManager_ItemLoadCompeleted(object sender, ObleRo.ItemLoadCompeletedEventArgs e)
        {
            FileInstance file = e.FileInstance as FileInstance;
            PageInstance page = e.PageInstance as PageInstance;
            List<BaseInstance> listItems = e.Items;
            // Missing file, page or item list, or an empty list, means nothing to do.
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (listItems.Count > 0)
                {
                    List<BaseInstance> listCreatedItems = new List<BaseInstance>();
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        // Skipping items already on the page keeps a repeated callback from adding
                        // them twice; for example three items with one already present leaves two.
                        if (page.ContainItem(listItems[i]))
                            continue;
                        listCreatedItems.Add(listItems[i]);
                    }
                    if (listCreatedItems.Count > 0)
                    {
                        // AddCreatedItem places the items on the page only when the page is in the
                        // file; InvokeItemCreated checks the same, so a page not yet inserted gets
                        // neither event.
                        this.AddCreatedItem(file, page, listCreatedItems);
                        this.InvokeItemCreated(file, page, listCreatedItems);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a page the adapter finished loading at the index it reports, makes the first
        /// page current, and raises prepared and created events; failed loads are ignored.
        /// </summary>
        private void FileManager_PageLoadCompeleted(object sender, ObleRo.PageLoadCompeletedEventArgs e)
        {
            if (e.Result)
            {
                var file = e.FileInstance as FileInstance;
                PageInstance page = e.PageInstance as PageInstance;
                if (file != null && page != null)
                {
                    // A page already in the file is skipped so a repeated callback does not insert
                    // it twice.
                    if (!file.ContainPage(page))
                    {
                        // Page data is adapted before anything reads it.
                        page.Data.BackwardAdapt();

                        //PageData
                        page.pageData.ItemDatas.Clear();

                        // InsertCreatedPage raises OnPageAdded and asks the adapter to build the
                        // page; that callback also raises OnPageCreated, so listeners can get that
                        // event for this page twice.
                        this.InsertCreatedPage(file, new List<PageInstance>() { page }, new List<int>() { e.PageIndex });
                        // The first page to arrive becomes current; index 0 is the only page at
                        // that moment.
                        if (file.PageCount == 1)
                        {
                            this.SwitchCurrentPage(file, 0);
                        }

                        this.InvokeFileOpenPagePrepared(file, page, e.PageIndex);

                        // Only the current page is shown; every other loaded page starts inactive.
                        page.SetActive(page == file.CurrentPage);
                        this.InvokePageCreated(file, new List<PageInstance>() { page });
                    }
                }
            }
        }

        /// <summary>
        /// Only logs when the adapter reports a page start without a FileInstance.
        /// </summary>
        private void FileManager_PageLoadStart(object sender, ObleRo.PageLoadStartEventArgs e)
        {
            FileInstance file = e.FileInstance as FileInstance;
            if (file != null)
            {
                float progress = 1;
                // Progress is (PageIndex + 1) / PageCount, for example index 2 of 5 gives 0.6;
                // with PageCount 0 it stays 1.
                if (e.PageCount > 0)
                {
                    progress = (e.PageIndex + 1) / (float)e.PageCount;
                }
            }
            else
            {
                LogHelper.Log(string.Format("Page Load file is null"), LogHelper.LogType.Info);
            }
        }

        /// <summary>
        /// Receives the loaded file before its pages arrive: creates a FileInstance if the adapter
        /// had none, fills name and path, holds the stream, lists the file and makes it current.
        /// </summary>
        private void FileManager_FileLoadCompeleted(object sender, ObleRo.FileLoadCompeletedEventArgs e)
        {
            var file = e.FileInstance as FileInstance;
            if (file == null)
            {
                file = new FileInstance();
                // Written back into the args so code reading e.FileInstance after this handler,
                // including later adapter events, gets the same object.
                e.FileInstance = file;
            }

            // File data is adapted before the name and path are set from the loaded path.
            file.Data.BackwardAdapt();
            file.FileName = Path.GetFileNameWithoutExtension(e.FilePath);
            file.FilePath = e.FilePath;
            try
            {
                if (!string.IsNullOrEmpty(e.FilePath))
                {
                    // Same sharing as the other opens: ReadWrite for this process, read-only for
                    // other openers; a failure only logs and the file is still listed.
                    FileStream fileStream = File.Open(e.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                    this.SetFileRelation(file, fileStream);
                }
            }
            catch (Exception exp)
            {
                LogHelper.LogError(exp);
            }

            // AddFile ignores a file already listed, so a FileInstance the adapter reuses is not
            // listed twice.
            this.AddFile(file);
            this.SwitchCurrentFile(file);
        }

        /// <summary>
        /// Start event with only the path, used by Open before any FileInstance exists.
        /// </summary>
        public void InvokeFileOpenStart(string filePath)
        {
            var eventArgs = new FileOpenStartEventArgs();
            eventArgs.FilePath = filePath;
            this.weakOnFileOpenStart.Raise(this, eventArgs);
        }

        /// <summary>
        /// Start event that also carries the FileInstance, for callers that already have one.
        /// </summary>
        public void InvokeFileOpenStart(FileInstance file, string filePath)
        {
            var eventArgs = new FileOpenStartEventArgs();
            eventArgs.FilePath = filePath;
            eventArgs.File = file;
            this.weakOnFileOpenStart.Raise(this, eventArgs);
        }

        /// <summary>
        /// Public so other code can report open progress; FileManager_FileOpenProgressChanged
        /// relays the adapter's progress through it.
        /// </summary>
        public void InvokeFileOpenProgressChanged(string filePath, float progress)
        {
            var eventArgs = new FileOpenProgressEventArgs();
            eventArgs.FilePath = filePath;
            eventArgs.Progress = progress;
            this.weakOnFileOpenProgressChanged.Raise(this, eventArgs);
        }

        /// <summary>
        /// Reports one page ready during an open, with its index in the file.
        /// </summary>
        public void InvokeFileOpenPagePrepared(FileInstance file, PageInstance page, int pageIndex)
        {
            var eventArgs = new FileOpenPagePreparedEventArgs();
            eventArgs.File = file;
            eventArgs.PageIndex = pageIndex;
            eventArgs.Page = page;
            this.weakOnFileOpenPagePrepared.Raise(this, eventArgs);
        }

        /// <summary>
        /// The file must be non-null, because its FileName is overwritten from the path before the
        /// event is raised.
        /// </summary>
        public void InvokeFileOpenCompeleted(FileInstance file, string filePath, bool success)
        {
            LogHelper.Log(string.Format("Open compeleted {0}", filePath), LogHelper.LogType.Info);
            var eventArgs = new FileOpenedEventArgs();
            eventArgs.File = file;
            eventArgs.File.FileName = Path.GetFileNameWithoutExtension(filePath);
            eventArgs.FilePath = filePath;
            eventArgs.Result = success;
            this.weakOnFileOpenCompeleted.Raise(this, eventArgs);
        }

        #endregion

        #region Save

        /// <summary>
        /// Starts an asynchronous save of the file to filePath; only a failure found here is
        /// reported at once, and success arrives later through FileManager_FileSaveCompeleted.
        /// </summary>
        public void Save(FileInstance file, string filePath)
        {
            bool isError = false;
            // A null file or an empty path fails at once: OnFileSaveCompeleted is raised with
            // false and no start event.
            if (file != null && !string.IsNullOrEmpty(filePath))
            {
                try
                {
                    InvokeFileSaveStart(file, filePath);

                    // Saving over the file's own path first closes the held stream, which was
                    // opened with FileShare.Read and would otherwise block writing.
                    if (file.FilePath.CompareTo(filePath) == 0)
                        this.RemoveFileRelation(file);

                    // BeforeSave pushes current state into the data objects; it must run before
                    // the adapter receives the pages.
                    List<BaseInstance> listInstances = BeforeSave(file);
                    // The last argument is null here and true in Backup; the save handlers treat a
                    // Tag that is the bool true as a backup and anything else as a save.
                    DependencyInjection.Container.Resolve<ND3DPAdapter>().Save(file, listInstances, file.SceneThemeId, filePath, null);
                }
                catch (Exception exp)
                {
                    isError = true;
                    LogHelper.LogError(exp);
                }
            }
            else
            {
                isError = true;
            }

            // On the error path the held stream may already be closed and is not reopened here.
            if (isError)
            {
                InvokeFileSaveCompeleted(file, filePath, false);
            }
        }

        /// <summary>
        /// Adapts the file's data for writing, syncs and adapts each page, and returns the pages in
        /// file order for the adapter's Save.
        /// </summary>
        private List<BaseInstance> BeforeSave(FileInstance file)
        {
            file.Data.ForwardAdapt();
            List<BaseInstance> listInstances = new List<BaseInstance>();
            for (int i = 0; i < file.PageCount; i++)
            {
                PageInstance page = file.GetPage(i);
                ((BaseInstance)page).SyncData();
                ((BaseInstance)page).Data.ForwardAdapt();
                listInstances.Add(page);
            }

            return listInstances;
        }

        /// <summary>
        /// Finishes a save or backup reported by the adapter; events for a FileInstance of another
        /// type, or with none, are ignored.
        /// </summary>
        private void FileManager_FileSaveCompeleted(object sender, ObleRo.FileSaveCompeletedEventArgs e)
        {
            if (e.FileInstance != null && e.FileInstance is FileInstance)
            {
                FileInstance file = e.FileInstance as FileInstance;
                bool isBackup = false;
                // Only a bool Tag counts; a null or non-bool Tag means an ordinary save.
                if (e.Tag != null && e.Tag is bool)
                {
                    isBackup = (bool)e.Tag;
                }

                // A finished backup only raises its event; name, path and held stream stay as they
                // were.
                if (isBackup)
                {
                    InvokeFileBackupCompleted(file, e.FilePath, e.Result);
                }
                else
                {
                    if (e.Result)
                    {
                        // A successful save renames the file after the new path and points
                        // FilePath at it.
                        file.FileName = Path.GetFileNameWithoutExtension(e.FilePath);
                        file.FilePath = e.FilePath;
                        try
                        {
                            if (!string.IsNullOrEmpty(e.FilePath))
                            {
                                // The old stream is closed before a new one is opened on the saved
                                // path.
                                this.RemoveFileRelation(file);
                                var fileStram = File.Open(e.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                                this.SetFileRelation(file, fileStram);
                            }
                        }
                        catch (Exception exp)
                        {
                            LogHelper.LogError(exp);
                        }
                    }
                    // InvokeFileSaveCompeleted closes the stream opened just above and reopens it
                    // only for a .3dpx path, so after a save to another extension no stream is
                    // held while FilePath still names that path.
                    InvokeFileSaveCompeleted(file, e.FilePath, e.Result);
                }
            }
        }

        /// <summary>
        /// Routes adapter save progress to the backup or save progress event by the same Tag test
        /// as the completion handler.
        /// </summary>
        private void FileManager_FileSaveProgress(object sender, ObleRo.FileSaveProgressEventArgs e)
        {
            if (e.FileInstance != null && e.FileInstance is FileInstance)
            {
                FileInstance file = e.FileInstance as FileInstance;
                bool isBackup = false;
                if (e.Tag != null && e.Tag is bool)
                {
                    isBackup = (bool)e.Tag;
                }

                if (isBackup)
                {
                    InvokeFileBackupProgress(file, e.FilePath, e.Progress);
                }
                else
                {
                    InvokeFileSaveProgressChange(file, e.FilePath, e.Progress);
                }
            }
        }

        /// <summary>
        /// Writes a copy of the file to filePath through the adapter with Tag true; failures found
        /// here raise OnFileBackupCompeleted with false.
        /// </summary>
        public void Backup(FileInstance file, string filePath)
        {
            bool isError = false;
            if (file != null && !string.IsNullOrEmpty(filePath))
            {
                try
                {
                    InvokeFileBackupStart(file, filePath);
                    // Backing up over the file's own path closes the held stream, and a finished
                    // backup does not reopen it, so no stream is held until a later save or open.
                    if (file.FilePath.CompareTo(filePath) == 0)
                        this.RemoveFileRelation(file);

                    // Same preparation as Save, so a backup matches what a save would write.
                    var listInstances = this.BeforeSave(file);
                    DependencyInjection.Container.Resolve<ND3DPAdapter>().Save(file, listInstances, file.SceneThemeId, filePath, true);
                }
                catch (Exception exp)
                {
                    isError = true;
                    LogHelper.LogError(exp);
                }
            }
            else
            {
                isError = true;
            }

            if (isError)
            {
                InvokeFileBackupCompleted(file, filePath, false);
            }
        }

        /// <summary>
        /// Logs the path and raises the save-start event.
        /// </summary>
        public void InvokeFileSaveStart(FileInstance file, string filePath)
        {
            LogHelper.Log(string.Format("Save start {0}", filePath), LogHelper.LogType.Info);
            FileSaveStartEventArgs eventArgs = new FileSaveStartEventArgs();
            eventArgs.File = file;
            eventArgs.FilePath = filePath;
            this.weakOnFileSaveStart.Raise(this, eventArgs);
        }

        /// <summary>
        /// Relays save progress for the given file and path.
        /// </summary>
        public void InvokeFileSaveProgressChange(FileInstance file, string filePath, float progress)
        {
            FileSaveProgressEventArgs eventArgs = new FileSaveProgressEventArgs();
            eventArgs.FilePath = filePath;
            eventArgs.File = file;
            eventArgs.Progress = progress;
            this.weakOnFileSaveProgressChanged.Raise(this, eventArgs);
        }

        /// <summary>
        /// On success renames the file from filePath and reopens the held stream only for a .3dpx
        /// path; on failure the file is left untouched, so Save can pass a null file here.
        /// </summary>
        public void InvokeFileSaveCompeleted(FileInstance file, string filePath, bool bSuccess)
        {
            if (bSuccess)
            {
                file.FileName = Path.GetFileNameWithoutExtension(filePath);
                // The previous stream is closed on every success, whatever the extension.
                RemoveFileRelation(file);
                if (!string.IsNullOrEmpty(filePath))
                {
                    string ext = Path.GetExtension(filePath);
                    // Example: "Deck.3DPX" lower-cases to ".3dpx", so FilePath is updated and a
                    // stream is held; "Deck.pdf" keeps neither change here.
                    if (ext.ToLower() == FileManager.File_3DPX_Extension)
                    {
                        file.FilePath = filePath;
                        try
                        {
                            FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                            this.SetFileRelation(file, fileStream);
                        }
                        catch (Exception exp)
                        {
                            LogHelper.LogError(exp);
                        }
                    }
                }
            }
            // Logged for both results before the event is raised.
            LogHelper.Log(string.Format("Save Compelte result {0} path {1}", bSuccess, filePath), LogHelper.LogType.Info);
            var eventArgs = new FileSavedEventArgs();
            eventArgs.File = file;
            eventArgs.FilePath = filePath;
            eventArgs.Result = bSuccess;
            this.weakOnFileSaveCompeleted.Raise(this, eventArgs);
        }

        /// <summary>
        /// Reports the start of a backup for the given file and target path.
        /// </summary>
        public void InvokeFileBackupStart(FileInstance file, string filePath)
        {
            var eventArgs = new FileBackupStartEventArgs
            {
                File = file,
                FilePath = filePath
            };
            this.weakOnFileBackupStart.Raise(this, eventArgs);
        }

        /// <summary>
        /// Relays backup progress for the given file and target path.
        /// </summary>
        public void InvokeFileBackupProgress(FileInstance file, string filePath, float progress)
        {
            var eventArgs = new FileBackupProgressEventArgs
            {
                File = file,
                FilePath = filePath,
                Progress = progress
            };
            this.weakOnFileBackupProgressChanged.Raise(this, eventArgs);
        }

        /// <summary>
        /// Reports the end of a backup; result false also covers arguments rejected by Backup,
        /// where file may be null.
        /// </summary>
        public void InvokeFileBackupCompleted(FileInstance file, string filePath, bool result)
        {
            var eventArgs = new FileBackupedEventArgs
            {
                File = file,
                FilePath = filePath,
                Result = result
            };
            this.weakOnFileBackupCompeleted.Raise(this, eventArgs);
        }

        #endregion

        #region Close

        /// <summary>
        /// Closes the listed file with this path; when none is listed, the path may still be
        /// loading, so the adapter is told to stop loading it.
        /// </summary>
        public void CloseFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                FileInstance file = this.GetFile(filePath);
                if (file != null)
                {
                    this.CloseFile(file);
                }
                else
                {
                    DependencyInjection.Container.Resolve<ND3DPAdapter>().StopLoad(filePath);
                }
            }
        }

        /// <summary>
        /// Closes one file: raises close start, removes its pages and destroys it, unlists it,
        /// closes its stream, raises close completed, stops any load still running for its path,
        /// and if it was current switches to a neighbour.
        /// </summary>
        public void CloseFile(FileInstance fileInstance)
        {
            if (fileInstance != null)
            {
                int fileIndex = -1;
                // The position is needed only when the closed file is current, since only then is
                // a neighbour chosen.
                if (fileInstance == this.CurrentFile)
                {
                    lock (this.listFiles)
                    {
                        fileIndex = this.listFiles.IndexOf(fileInstance);
                    }
                }

                FileCloseEventArgs eventArgs = new FileCloseEventArgs();
                eventArgs.File = fileInstance;
                this.weakOnFileCloseStart.Raise(this, eventArgs);

                // Pages are removed before the file is unlisted, so page-removal handlers can
                // still find the file through GetFileByPage.
                DoCloseFile(fileInstance);
                this.RemoveFile(fileInstance);
                this.RemoveFileRelation(fileInstance);
                this.weakOnFileCloseCompeleted.Raise(this, eventArgs);
                DependencyInjection.Container.Resolve<ND3DPAdapter>().StopLoad(fileInstance.FilePath);
                // CurrentFile is still the closed file here, so the test holds when the current
                // file was closed.
                if (fileInstance == this.CurrentFile)
                {
                    FileInstance switchTo = null;
                    lock (this.listFiles)
                    {
                        if (this.listFiles.Count > 0)
                        {
                            // Example: files A, B, C with B current at 1; after removal the list
                            // is A, C and C at index 1 becomes current. Closing C at 2 leaves
                            // count 2, so index 1, B, is chosen.
                            if (fileIndex >= 0)
                            {
                                if (fileIndex < this.listFiles.Count)
                                    switchTo = this.listFiles[fileIndex];
                                else if (fileIndex - 1 < this.listFiles.Count)
                                    switchTo = this.listFiles[fileIndex - 1];
                            }
                        }
                    }

                    // With no files left switchTo stays null, so the current file becomes null and
                    // the switch events still fire.
                    this.SwitchCurrentFile(switchTo);
                }
            }
        }

        /// <summary>
        /// Removes the file's pages from the last index toward 0, one per RemovePage call, raising
        /// close progress after each, then destroys the file.
        /// </summary>
        private void DoCloseFile(FileInstance fileInstance)
        {
            int totalCount = fileInstance.PageCount;
            int n_nCurrentIndex = 0;
            // Working from the end means removing a page never shifts the index of a page not yet
            // visited.
            for (int i = totalCount; i >= 0; i--)
            {
                PageInstance page = fileInstance.GetPage(i);
                // Removing the current page first clears the file's current page, so
                // OnSwitchPageStart and OnSwitchPage fire during a close.
                this.RemovePage(fileInstance, new List<PageInstance>() { page });
                FileCloseProgressEventArgs eventArgs = new FileCloseProgressEventArgs();
                eventArgs.File = fileInstance;
                n_nCurrentIndex = n_nCurrentIndex + 1;
                // Progress is the number of steps done divided by the page count read before the
                // loop.
                eventArgs.Progress = (float)n_nCurrentIndex / (float)totalCount;
                this.weakOnFileCloseProgressChanged.Raise(this, eventArgs);
            }

            fileInstance.Destroy();
        }

        #endregion

        #region File Handle

        /// <summary>
        /// Makes fileInstance current, allowing null for none; passing the file that is already
        /// current raises nothing.
        /// </summary>
        public void SwitchCurrentFile(FileInstance fileInstance)
        {
            if (this.CurrentFile != fileInstance)
            {
                FileSwitchEventArgs eventArgs = new FileSwitchEventArgs();
                eventArgs.CurrentFile = fileInstance;
                eventArgs.OldFile = this.CurrentFile;
                // Raised before the assignment so start handlers still see the old file as
                // current.
                this.weakOnFileSwitchStart.Raise(this, eventArgs);

                this.CurrentFile = fileInstance;

                this.weakOnFileSwitchCompeleted.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Lists the file once and raises OnFileAdd only when it was newly added; a file already
        /// listed raises nothing.
        /// </summary>
        private void AddFile(FileInstance fileInstance)
        {
            bool exec = false;
            lock (this.listFiles)
            {
                if (!this.listFiles.Contains(fileInstance))
                {
                    this.listFiles.Add(fileInstance);
                    exec = true;
                }
            }

            // The event is raised after the lock is released, so handlers do not run while
            // listFiles is locked.
            if (exec)
            {
                FileAddEventArgs eventArgs = new FileAddEventArgs();
                eventArgs.File = fileInstance;
                this.weakOnFileAdd.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Unlists the file without raising any event; CloseFile raises the close events around it.
        /// </summary>
        private void RemoveFile(FileInstance fileInstance)
        {
            lock (this.listFiles)
            {
                if (this.listFiles.Contains(fileInstance))
                {
                    this.listFiles.Remove(fileInstance);
                }
            }
        }

        /// <summary>
        /// Stores or replaces the file's stream without closing one already stored; the save paths
        /// close the old one through RemoveFileRelation first.
        /// </summary>
        private void SetFileRelation(FileInstance fileInstance, FileStream fileStream = null)
        {
            if (fileInstance != null)
            {
                lock (this.dicFileRelation)
                {
                    this.dicFileRelation[fileInstance] = fileStream;
                }
            }
        }

        /// <summary>
        /// Closes and forgets the file's held stream; a failing Close is logged and the entry is
        /// still removed.
        /// </summary>
        private void RemoveFileRelation(FileInstance fileInstance)
        {
            if (fileInstance != null)
            {
                lock (this.dicFileRelation)
                {
                    if (this.dicFileRelation.ContainsKey(fileInstance))
                    {
                        try
                        {
                            this.dicFileRelation[fileInstance].Close();
                        }
                        catch (Exception exp)
                        {
                            LogHelper.LogError(exp);
                        }
                        this.dicFileRelation.Remove(fileInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the file at a list position, or null when the index is outside 0 to FileCount -
        /// 1.
        /// </summary>
        public FileInstance GetFile(int index)
        {
            FileInstance re = null;
            lock (this.listFiles)
            {
                if (index >= 0 && index < this.listFiles.Count)
                {
                    re = this.listFiles[index];
                }
            }
            return re;
        }

        /// <summary>
        /// First listed file whose FilePath matches; it uses string.CompareTo, a culture-sensitive
        /// comparison, while Open uses ordinal ==.
        /// </summary>
        public FileInstance GetFile(string filePath)
        {
            FileInstance re = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                lock (this.listFiles)
                {
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        if (this.listFiles[i].FilePath.CompareTo(filePath) == 0)
                        {
                            re = this.listFiles[i];
                            break;
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Matches on fileData.Id rather than Data.Id; null or empty ids return null without
        /// searching.
        /// </summary>
        public FileInstance GetFileById(string fileId)
        {
            FileInstance re = null;
            if (!string.IsNullOrEmpty(fileId))
            {
                lock (this.listFiles)
                {
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        if (this.listFiles[i].fileData.Id.CompareTo(fileId) == 0)
                        {
                            re = this.listFiles[i];
                            break;
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Position of the file in the list, or -1 when it is not listed.
        /// </summary>
        public int GetFileIndex(FileInstance file)
        {
            int index = -1;
            lock (this.listFiles)
            {
                if (this.listFiles.Contains(file))
                {
                    index = this.listFiles.IndexOf(file);
                }
            }
            return index;
        }

        /// <summary>
        /// First listed file that contains the page, or null.
        /// </summary>
        public FileInstance GetFileByPage(PageInstance page)
        {
            FileInstance fileInstance = null;
            if (page != null)
            {
                lock (this.listFiles)
                {
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        if (this.listFiles[i].ContainPage(page))
                        {
                            fileInstance = this.listFiles[i];
                            break;
                        }
                    }
                }
            }
            return fileInstance;
        }

        /// <summary>
        /// Searches every page of every listed file, so the cost grows with files times pages times
        /// the page's item check.
        /// </summary>
        public FileInstance GetFileByItem(BaseInstance item)
        {
            FileInstance fileInstance = null;
            if (item != null)
            {
                lock (this.listFiles)
                {
                    bool isFind = false;
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        for (int j = 0; j < this.listFiles[i].PageCount; j++)
                        {
                            PageInstance page = this.listFiles[i].GetPage(j);
                            if (page != null)
                            {
                                if (page.ContainItem(item))
                                {
                                    fileInstance = this.listFiles[i];
                                    isFind = true;
                                    break;
                                }
                            }
                        }

                        if (isFind)
                            break;
                    }
                }
            }
            return fileInstance;
        }

        /// <summary>
        /// Marks a file dirty or clean in dicFileStatus and raises OnFileStatusChanged with the
        /// value passed in.
        /// </summary>
        public void SetFileIsDirty(FileInstance file, bool isDirty)
        {
            if (file != null)
            {
                bool raise = false;
                lock (this.dicFileStatus)
                {
                    // Dirty is stored as true; clean is stored by removing the key, which keeps
                    // the dictionary to dirty files only.
                    if (isDirty)
                    {
                        if (!this.dicFileStatus.ContainsKey(file) || this.dicFileStatus[file] != isDirty)
                            raise = true;

                        this.dicFileStatus[file] = isDirty;
                    }
                    else
                    {
                        if (this.dicFileStatus.ContainsKey(file))
                        {
                            this.dicFileStatus.Remove(file);
                            raise = true;
                        }
                    }
                }

                // Raised on every call with a non-null file, even when the stored state was
                // already the same.
                FileStatusChangedEventArgs eventArgs = new FileStatusChangedEventArgs();
                eventArgs.File = file;
                eventArgs.IsDirty = isDirty;
                this.weakOnFileStatusChanged.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Missing key, or a null file, reads as clean.
        /// </summary>
        public bool GetFileIsDirty(FileInstance file)
        {
            bool isDirty = false;
            if (file != null)
            {
                lock (this.dicFileStatus)
                {
                    if (this.dicFileStatus.ContainsKey(file))
                    {
                        isDirty = this.dicFileStatus[file];
                    }
                }
            }
            return isDirty;
        }

        /// <summary>
        /// Returns the dirty files in list order, or null rather than an empty list when none are
        /// dirty, so callers must check for null.
        /// </summary>
        public List<FileInstance> GetDirtyFiles()
        {
            List<FileInstance> dirtyFiles = null;
            // GetFileIsDirty takes the dicFileStatus lock while listFiles is held, so the locks
            // are always taken in that order here.
            lock (this.listFiles)
            {
                for (int i = 0; i < this.listFiles.Count; i++)
                {
                    if (this.GetFileIsDirty(this.listFiles[i]))
                    {
                        if (dirtyFiles == null)
                            dirtyFiles = new List<FileInstance>();

                        dirtyFiles.Add(this.listFiles[i]);
                    }
                }
            }
            return dirtyFiles;
        }

        #endregion

        #region Page Handle

        /// <summary>
        /// Appends a blank page at the end of the file and makes it current; a null file returns
        /// null.
        /// </summary>
        public PageInstance CreateBlankPage(FileInstance file)
        {
            PageInstance createdPage = null;
            if (file != null)
            {
                createdPage = this.CreateBlankPage(file, file.PageCount);
            }
            return createdPage;
        }

        /// <summary>
        /// Index may run from 0 to PageCount inclusive, PageCount meaning append; outside that
        /// range nothing is created and null is returned.
        /// </summary>
        public PageInstance CreateBlankPage(FileInstance file, int index)
        {
            PageInstance createdPage = null;
            if (file != null && index >= 0 && index <= file.PageCount)
            {
                createdPage = file.CreateBlankPage(index);
                // InvokePageAdd asks the adapter to build the page; its callback sets the page
                // active only if it is current when the callback runs, which may be before or
                // after the switch below.
                this.InvokePageAdd(file, new List<PageInstance>() { createdPage }, new List<int>() { index });
                this.SwitchCurrentPage(file, createdPage);
            }
            return createdPage;
        }

        /// <summary>
        /// Inserts pages at the paired indexes and reports only those the file accepted; lists of
        /// different lengths insert nothing.
        /// </summary>
        public void InsertPage(FileInstance file, List<PageInstance> listPage, List<int> listPageIndex)
        {
            if (file != null && listPage != null && listPage.Count > 0 && listPageIndex != null && listPageIndex.Count > 0)
            {
                List<PageInstance> listInsertPages = new List<PageInstance>();
                List<int> listInsertPageIndexs = new List<int>();
                if (listPage.Count == listPageIndex.Count)
                {
                    for (int i = 0; i < listPage.Count; i++)
                    {
                        PageInstance page = listPage[i];
                        int index = listPageIndex[i];
                        // The file decides whether each insert succeeds; rejected pages are left
                        // out of the event.
                        if (file.InsertPage(page, index))
                        {
                            listInsertPages.Add(page);
                            listInsertPageIndexs.Add(index);
                        }
                    }
                }

                if (listInsertPages.Count > 0)
                {
                    this.InvokePageAdd(file, listInsertPages, listInsertPageIndexs);
                }
            }
        }

        /// <summary>
        /// Same pairing and filtering as InsertPage, used by the page-load handler for pages the
        /// adapter has loaded.
        /// </summary>
        public void InsertCreatedPage(FileInstance file, List<PageInstance> listPage, List<int> listPageIndex)
        {
            if (file != null && listPage != null && listPage.Count > 0 && listPageIndex != null && listPageIndex.Count > 0)
            {
                if (listPage.Count == listPageIndex.Count)
                {
                    List<PageInstance> listInsertPages = new List<PageInstance>();
                    List<int> listInsertPageIndexs = new List<int>();

                    for (int i = 0; i < listPage.Count; i++)
                    {
                        PageInstance page = listPage[i];
                        int index = listPageIndex[i];
                        if (file.InsertPage(page, index))
                        {
                            listInsertPages.Add(page);
                            listInsertPageIndexs.Add(index);
                        }
                    }

                    if (listInsertPages.Count > 0)
                    {
                        this.InvokePageAdd(file, listInsertPages, listInsertPageIndexs);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one new empty PageInstance at the index through the list overload.
        /// </summary>
        public void InsertPage(FileInstance file, int index)
        {
            this.InsertPage(file, new List<PageInstance>() { new PageInstance() }, new List<int>() { index });
        }

        /// <summary>
        /// Converts pages to their current indexes, skipping pages not in the file, and removes
        /// them through the index overload.
        /// </summary>
        public void RemovePage(FileInstance file, List<PageInstance> listPages)
        {
            if (file != null && listPages != null && listPages.Count > 0)
            {
                List<int> listPageIndexs = new List<int>();
                for (int i = 0; i < listPages.Count; i++)
                {
                    if (this.ContainPage(file, listPages[i]))
                    {
                        int curIndex = this.GetPageIndex(file, listPages[i]);
                        listPageIndexs.Add(curIndex);
                    }
                }

                // An empty index list is stopped by the index overload's own Count check, so
                // nothing is removed or raised.
                if (listPageIndexs.Count >= 0)
                {
                    this.RemovePage(file, listPageIndexs);
                }
            }
        }

        /// <summary>
        /// Removes pages by index; if the current page is among them the file is first left with no
        /// current page, and no page is made current afterwards.
        /// </summary>
        public void RemovePage(FileInstance file, List<int> listPageIndexs)
        {
            if (file != null && listPageIndexs != null && listPageIndexs.Count > 0)
            {
                if (listPageIndexs.Contains(file.CurrentPageIndex))
                {
                    // Clearing first means switch listeners never see a current page that has
                    // already been removed.
                    this.SwitchCurrentPage(file, -1);
                }

                List<PageInstance> listPages = new List<PageInstance>();
                List<int> listRemovedIndexs = new List<int>();
                // The file fills the lists with the pages and indexes it actually removed; only
                // those are reported.
                file.RemovePage(listPageIndexs, ref listPages, ref listRemovedIndexs);

                if (listPages.Count > 0 && listRemovedIndexs.Count > 0)
                {
                    PageRemoveEventArgs eventArgs = new PageRemoveEventArgs();
                    eventArgs.File = file;
                    eventArgs.Pages = listPages;
                    eventArgs.Indexs = listRemovedIndexs;

                    this.weakOnPageRemoved.Raise(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Moves pages to target indexes and raises OnPageMoved with the caller's previous and
        /// target indexes; returns whether the file accepted the move.
        /// </summary>
        public bool MovePage(FileInstance file, List<PageInstance> listPages, List<int> listPreIndexs, List<int> listTargetIndexs)
        {
            bool re = false;
            if (file != null && listPages != null && listPages.Count > 0 && listTargetIndexs != null && listTargetIndexs.Count > 0 && listPreIndexs != null && listPreIndexs.Count > 0)
            {
                // All three lists must be the same length, pairing page, previous index and target
                // index by position.
                if (listPages.Count == listTargetIndexs.Count && listTargetIndexs.Count == listPreIndexs.Count)
                {
                    List<PageMoveInfo> pageMoveInfos = new List<PageMoveInfo>();
                    for (int i = 0; i < listPages.Count; i++)
                    {
                        PageInstance page = listPages[i];
                        int preIndex = listPreIndexs[i];
                        int targetIndex = listTargetIndexs[i];
                        PageMoveInfo info = new PageMoveInfo();
                        info.Page = page;
                        info.PreIndex = preIndex;
                        info.TargetIndex = targetIndex;
                        pageMoveInfos.Add(info);
                    }

                    // The move info is built from the caller's values before the file moves
                    // anything; the file itself checks nothing of it here.
                    if (file.MovePage(listPages, listTargetIndexs))
                    {
                        re = true;
                        PageMoveEventArgs eventArgs = new PageMoveEventArgs();
                        eventArgs.File = file;
                        eventArgs.PageMoveInfos = pageMoveInfos;
                        this.weakOnPageMoved.Raise(this, eventArgs);
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Index of the page in the file, or -1 for a null page, a null file or a page the file
        /// does not contain.
        /// </summary>
        public int GetPageIndex(FileInstance file, PageInstance page)
        {
            int re = -1;
            if (page != null)
            {
                if (this.ContainPage(file, page))
                {
                    re = file.GetPageIndex(page);
                }
            }
            return re;
        }

        /// <summary>
        /// Delegates to the file; a null file returns null.
        /// </summary>
        public PageInstance GetPage(FileInstance file, int pageIndex)
        {
            PageInstance re = null;
            if (file != null)
            {
                re = file.GetPage(pageIndex);
            }
            return re;
        }

        /// <summary>
        /// Looks the page up by id in the given file only.
        /// </summary>
        public PageInstance GetPage(FileInstance file, string pageId)
        {
            PageInstance re = null;
            if (file != null)
            {
                re = file.GetPageById(pageId);
            }
            return re;
        }

        /// <summary>
        /// 根据item查询其属于的page
        /// </summary>
        public PageInstance GetPage(BaseInstance item)
        {
            // First page, in file order then page order, that contains the item; null if none.
            PageInstance re = null;
            if (item != null)
            {
                lock (this.listFiles)
                {
                    bool isFind = false;
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        for (int j = 0; j < this.listFiles[i].PageCount; j++)
                        {
                            PageInstance page = this.listFiles[i].GetPage(j);
                            if (page != null)
                            {
                                if (page.ContainItem(item))
                                {
                                    re = page;
                                    isFind = true;
                                    break;
                                }
                            }
                        }

                        if (isFind)
                            break;
                    }
                }
            }
            return re;
        }

        public PageInstance GetPage(GameObject pageObj)
        {
            // Matches only a page whose Root is the given GameObject itself; a child object of the
            // page finds nothing, unlike GetItem(GameObject).
            PageInstance re = null;
            if (pageObj != null)
            {
                lock (this.listFiles)
                {
                    bool isFind = false;
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        for (int j = 0; j < this.listFiles[i].PageCount; j++)
                        {
                            PageInstance page = this.listFiles[i].GetPage(j);
                            if (page != null && page.Root != null)
                            {
                                if (page.Root == pageObj)
                                {
                                    re = page;
                                    isFind = true;
                                    break;
                                }
                            }
                        }

                        if (isFind)
                            break;
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// False whenever file or page is null, so callers can pass either without checking.
        /// </summary>
        public bool ContainPage(FileInstance file, PageInstance page)
        {
            bool re = false;
            if (file != null && page != null)
            {
                re = file.ContainPage(page);
            }
            return re;
        }

        /// <summary>
        /// Switches by index; RemovePage passes -1, and when GetPage returns null for an index the
        /// page overload clears the current page.
        /// </summary>
        public void SwitchCurrentPage(FileInstance file, int pageIndex)
        {
            if (file != null)
            {
                Debug.Log("SwitchCurrentPage(FileInstance file, int pageIndex) file:" + file + "pageIndex" + pageIndex);
                PageInstance page = this.GetPage(file, pageIndex);
                this.SwitchCurrentPage(file, page);
            }
        }

        /// <summary>
        /// Makes page current in file, raising start and switch events around the assignment; a
        /// page not in the file, or already current, raises nothing.
        /// </summary>
        public void SwitchCurrentPage(FileInstance file, PageInstance page)
        {
            if (file != null)
            {
                if (page != null)
                {
                    if (this.ContainPage(file, page))
                    {
                        if (file.CurrentPage != page)
                        {
                            // Both indexes are read before the assignment so the events report
                            // where the switch came from.
                            int lastIndex = file.CurrentPageIndex;
                            int curIndex = file.GetPageIndex(page);

                            PageSwitchEventArgs eventArgs = new PageSwitchEventArgs();
                            eventArgs.File = file;
                            eventArgs.CurrentIndex = curIndex;
                            eventArgs.LastIndex = lastIndex;
                            this.weakOnSwitchPageStart.Raise(this, eventArgs);

                            file.CurrentPage = page;
                            this.weakOnSwitchPage.Raise(this, eventArgs);
                        }
                    }
                }
                else
                {
                    // A null page clears the current page, reporting CurrentIndex -1; when nothing
                    // is current there is nothing to clear and no event.
                    if (file.CurrentPage != null)
                    {
                        int lastIndex = file.CurrentPageIndex;

                        PageSwitchEventArgs eventArgs = new PageSwitchEventArgs();
                        eventArgs.File = file;
                        eventArgs.CurrentIndex = -1;
                        eventArgs.LastIndex = lastIndex;
                        this.weakOnSwitchPageStart.Raise(this, eventArgs);
                        file.CurrentPage = null;
                        this.weakOnSwitchPage.Raise(this, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Raises both page-switch events with equal indexes and reassigns the current page to
        /// itself, so listeners refresh for the page they already show; unlike the other overloads
        /// it raises even when nothing is current.
        /// </summary>
        public void SwitchCurrentPageToSelf(FileInstance file)
        {
            if (file != null)
            {
                int lastIndex = file.CurrentPageIndex;
                int curIndex = file.CurrentPageIndex;

                PageSwitchEventArgs eventArgs = new PageSwitchEventArgs();
                eventArgs.File = file;
                eventArgs.CurrentIndex = curIndex;
                eventArgs.LastIndex = lastIndex;
                this.weakOnSwitchPageStart.Raise(this, eventArgs);

                file.CurrentPage = file.CurrentPage; 
                this.weakOnSwitchPage.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises OnPageAdded at once, then asks the adapter to build each non-null page; each
        /// build finishes in a callback that fills ids and raises further events.
        /// </summary>
        private void InvokePageAdd(FileInstance file, List<PageInstance> listInsertPages, List<int> listInsertPageIndexs)
        {
            var eventArgs = new PageAddEventArgs();
            eventArgs.File = file;
            eventArgs.Pages = listInsertPages;
            eventArgs.Indexs = listInsertPageIndexs;
            this.weakOnPageAdded.Raise(this, eventArgs);
            for (int i = 0; i < listInsertPages.Count; i++)
            {
                var page = listInsertPages[i];
                if (page != null)
                {
                    DependencyInjection.Container.Resolve<ND3DPAdapter>().AddPage(file, page,
                        (objInstance, id) =>
                        {
                            // Root, Data.Id and PageID all take the adapter's values, so they hold
                            // only after the callback ran.
                            page.Root = objInstance;
                            page.Data.Id = id;
                            page.PageID = id;
                            // Only the page that is current when the callback runs becomes
                            // visible.
                            page.SetActive(page == file.CurrentPage);
                            this.InvokePageCreated(file, new List<PageInstance>() { page });

                            //针对直接添加到非当前页的情况做的特殊处理
                            if (file.CurrentPageIndex < 0)
                            {
                                // If the file still has no current page, a page inserted at index
                                // 0 becomes current; a page inserted elsewhere does not.
                                int index = listInsertPageIndexs[i];
                                if (index == 0)
                                {
                                    this.SwitchCurrentPage(file, page);
                                }
                            }

                            // Items the page already carries, for example on a copied page, are
                            // announced with the page's actions so item listeners learn of them.
                            if (page.ListItems != null && page.ListItems.Count > 0)
                            {
                                InvokeItemAdded(file, page, page.ListItems, page.Actions);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Raises OnPageCreated only for a non-null file and a non-empty page list.
        /// </summary>
        public void InvokePageCreated(FileInstance file, List<PageInstance> listPages)
        {
            if (file != null && listPages != null && listPages.Count > 0)
            {
                PageCreatedEventArgs eventArgs = new PageCreatedEventArgs();
                eventArgs.File = file;
                eventArgs.Pages = listPages;
                this.weakOnPageCreated.Raise(this, eventArgs);
            }
        }

        #endregion

        #region Item Handle

        /// <summary>
        /// False for a null page or item.
        /// </summary>
        public bool ContainItem(PageInstance page, BaseInstance item)
        {
            bool re = false;
            if (page != null && item != null)
            {
                re = page.ContainItem(item);
            }
            return re;
        }

        /// <summary>
        /// Same check by item data instead of instance.
        /// </summary>
        public bool ContainItem(PageInstance page, BaseData itemData)
        {
            bool re = false;
            if (page != null && itemData != null)
            {
                re = page.ContainItem(itemData);
            }
            return re;
        }

        /// <summary>
        /// Wraps a single item in a list and uses the list overload.
        /// </summary>
        public void AddItem(FileInstance file, PageInstance page, BaseInstance item, List<ActionData> listActions = null)
        {
            if (file != null && page != null && item != null)
            {
                this.AddItem(file, page, new List<BaseInstance>() { item }, listActions);
            }
        }

        /// <summary>
        /// Puts items on the page that are not already there and raises OnItemAdded with them and
        /// the given actions; nothing happens when the page is not in the file.
        /// </summary>
        public void AddItem(FileInstance file, PageInstance page, List<BaseInstance> listItems, List<ActionData> listActions = null)
        {
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<BaseInstance> listAddedItems = new List<BaseInstance>();
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        if (this.ContainItem(page, listItems[i]))
                            continue;
                        listAddedItems.Add(listItems[i]);
                    }
                    if (listAddedItems.Count > 0)
                    {
                        // Items are placed on the page only here; the adapter is not called.
                        for (int i = 0; i < listAddedItems.Count; i++)
                            page.AddItem(listAddedItems[i], "");
                        // The actions passed in go to the event as given; this method does not add
                        // them to the page.
                        this.InvokeItemAdded(file, page, listAddedItems, listActions);
                    }
                }
            }
        }

        /// <summary>
        /// Same as AddItem without actions; used for items the adapter created while loading.
        /// </summary>
        public void AddCreatedItem(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<BaseInstance> listAddedItems = new List<BaseInstance>();
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        if (this.ContainItem(page, listItems[i]))
                            continue;
                        listAddedItems.Add(listItems[i]);
                    }
                    if (listAddedItems.Count > 0)
                    {
                        for (int i = 0; i < listAddedItems.Count; i++)
                            page.AddItem(listAddedItems[i], "");
                        this.InvokeItemAdded(file, page, listAddedItems);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single item in a list and uses the list overload.
        /// </summary>
        public void RemoveItem(FileInstance file, PageInstance page, BaseInstance item)
        {
            if (file != null && page != null && item != null)
            {
                this.RemoveItem(file, page, new List<BaseInstance>() { item });
            }
        }

        /// <summary>
        /// Removes the items that are on the page, raising remove start with them still there and
        /// then OnItemRemoved with the same args object.
        /// </summary>
        public void RemoveItem(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<BaseInstance> listRemovedItems = new List<BaseInstance>();
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        // Items not on the page are dropped silently; if none remain, no event is
                        // raised.
                        if (this.ContainItem(page, listItems[i]))
                        {
                            listRemovedItems.Add(listItems[i]);
                        }
                    }
                    if (listRemovedItems.Count > 0)
                    {
                        ItemRemoveEventArgs eventArgsStart = new ItemRemoveEventArgs();
                        eventArgsStart.File = file;
                        eventArgsStart.Page = page;
                        eventArgsStart.Items = listRemovedItems;
                        this.weakOnItemRemoveStart.Raise(this, eventArgsStart);

                        // Actions that target these items are not touched here; RemoveAction with
                        // an item list handles those.
                        for (int i = 0; i < listRemovedItems.Count; i++)
                            page.RemoveItem(listRemovedItems[i]);

                        this.weakOnItemRemoved.Raise(this, eventArgsStart);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the item whose Root is the given object or one of its ancestors, so any child mesh
        /// of an item resolves to that item.
        /// </summary>
        public BaseInstance GetItem(GameObject objItem)
        {
            BaseInstance curItem = null;
            if (objItem != null)
            {
                lock (this.listFiles)
                {
                    bool isFind = false;
                    for (int i = 0; i < this.listFiles.Count; ++i)
                    {
                        for (int j = 0; j < this.listFiles[i].PageCount; j++)
                        {
                            PageInstance curPage = this.listFiles[i].GetPage(j);
                            if (curPage != null)
                            {
                                // Every item on every page of every file may be visited, each with
                                // a recursive search of its object tree.
                                for (int k = 0; k < curPage.ListItems.Count; k++)
                                {
                                    BaseInstance temp = curPage.GetItem(k);
                                    if (temp != null && this.ContainGameObject(temp.Root, objItem))
                                    {
                                        curItem = temp;
                                        isFind = true;
                                        break;
                                    }
                                }
                            }
                            if (isFind)
                                break;
                        }
                        if (isFind)
                            break;
                    }
                }
            }
            return curItem;
        }

        /// <summary>
        /// Looks the id up only when the page belongs to the file.
        /// </summary>
        public BaseInstance GetItem(FileInstance file, PageInstance page, string itemId)
        {
            BaseInstance item = null;
            if (file != null && page != null && !string.IsNullOrEmpty(itemId))
            {
                if (this.ContainPage(file, page))
                {
                    item = page.GetItemByID(itemId);
                }
            }
            return item;
        }

        /// <summary>
        /// Searches the file's pages in order and returns the item from the first page that
        /// contains the id.
        /// </summary>
        public BaseInstance GetItem(FileInstance file, string itemId)
        {
            BaseInstance item = null;
            if (file != null && !string.IsNullOrEmpty(itemId))
            {
                for (int i = 0; i < file.PageCount; i++)
                {
                    PageInstance page = file.GetPage(i);
                    if (page != null)
                    {
                        if (page.ContainItem(itemId))
                        {
                            item = page.GetItemByID(itemId);
                            break;
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Returns a new list of the page's non-null items, or null when the page is not in the
        /// file or has no items.
        /// </summary>
        public List<BaseInstance> GetItems(FileInstance file, PageInstance page)
        {
            List<BaseInstance> listItems = null;
            if (file != null && page != null)
            {
                if (this.ContainPage(file, page))
                {
                    if (page.ListItems != null && page.ListItems.Count > 0)
                    {
                        listItems = new List<BaseInstance>();
                        for (int i = 0; i < page.ListItems.Count; i++)
                        {
                            BaseInstance item = page.GetItem(i);
                            if (item != null)
                            {
                                listItems.Add(item);
                            }
                        }
                    }
                }
            }
            return listItems;
        }

        /// <summary>
        /// True when goB is goA or any descendant of goA, found by depth-first recursion; for
        /// example root R with child C and grandchild G matches G through R, C, G.
        /// </summary>
        private bool ContainGameObject(GameObject goA, GameObject goB)
        {
            bool re = false;
            if (goA != null && goB != null)
            {
                if (goA == goB)
                {
                    re = true;
                }
                else
                {
                    for (int i = 0, n = goA.transform.childCount; i < n; ++i)
                    {
                        re = this.ContainGameObject(goA.transform.GetChild(i).gameObject, goB);
                        if (re)
                            break;
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Raises OnItemAdded without checking its arguments, unlike InvokeItemCreated and
        /// InvokeItemModify.
        /// </summary>
        public void InvokeItemAdded(FileInstance file, PageInstance page, List<BaseInstance> listItems, List<ActionData> listActions = null)
        {
            var eventArgs = new ItemAddEventArgs();
            eventArgs.File = file;
            eventArgs.Page = page;
            eventArgs.Items = listItems;
            eventArgs.Actions = listActions;
            this.weakOnItemAdded.Raise(this, eventArgs);
        }

        /// <summary>
        /// Raised only when the page belongs to the file and the list is not empty.
        /// </summary>
        public void InvokeItemCreated(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    ItemCreatedEventArgs eventArgs = new ItemCreatedEventArgs();
                    eventArgs.File = file;
                    eventArgs.Page = page;
                    eventArgs.Items = listItems;

                    this.weakOnItemCreated.Raise(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Public hook for code that changed item properties; raised under the same checks as
        /// InvokeItemCreated.
        /// </summary>
        public void InvokeItemModify(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    ItemModifyEventArgs eventArgs = new ItemModifyEventArgs();
                    eventArgs.File = file;
                    eventArgs.Page = page;
                    eventArgs.Items = listItems;

                    this.weakOnItemModify.Raise(this, eventArgs);
                }
            }
        }

        #endregion

        #region Action Handle

        /// <summary>
        /// Creates one action of the given type per item on the page and adds them through
        /// AddAction; returns the actions the page accepted, or null.
        /// </summary>
        public List<ActionData> AddAction(FileInstance file, PageInstance page, List<BaseInstance> listItems, ActionTypeID actionTypeID)
        {
            List<ActionData> re = null;
            List<ActionData> listActions = new List<ActionData>();
            // ActionTypeID.None is refused, and so is a page not in the file.
            if (file != null && page != null && listItems != null && listItems.Count > 0 && actionTypeID != ActionTypeID.None)
            {
                if (this.ContainPage(file, page))
                {
                    for (int i = 0; i < listItems.Count; ++i)
                    {
                        if (this.ContainItem(page, listItems[i]))
                        {
                            ActionData action = ActionModule.Instance.CreateAction(listItems[i].Data.Id, actionTypeID);
                            // Example: items A, B, C all on the page give A single-click and B, C
                            // after-previous, so one click plays the chain; if A is not on the
                            // page, B and C are both after-previous.
                            action.startType = i == 0 ? ActionStartType.SingleClick : ActionStartType.AfterPrevious;
                            listActions.Add(action);
                        }
                    }
                }
            }
            if (listActions.Count > 0)
            {
                re = this.AddAction(file, page, listActions);
            }

            return re;
        }

        /// <summary>
        /// Adds actions to the page and raises OnActionAdded with the list passed in and the
        /// indexes of the actions the page accepted; returns the accepted actions.
        /// </summary>
        public List<ActionData> AddAction(FileInstance file, PageInstance page, List<ActionData> listActions)
        {
            List<ActionData> listAddedActions = null;
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    listAddedActions = page.AddAction(listActions);
                    if (listAddedActions != null && listAddedActions.Count > 0)
                    {
                        List<int> listActionIndexs = new List<int>();
                        for (int i = 0; i < listAddedActions.Count; i++)
                        {
                            // Indexes are read back after the add, so they are the actions' final
                            // positions.
                            int index = page.GetActionIndex(listAddedActions[i]);
                            listActionIndexs.Add(index);
                        }
                        this.InvokeActionAdd(file, page, listActions, listActionIndexs);
                    }
                }
            }
            return listAddedActions;
        }

        /// <summary>
        /// Same as the previous overload, but the page inserts the actions at the requested
        /// indexes; the event reports positions read back afterwards.
        /// </summary>
        public List<ActionData> AddAction(FileInstance file, PageInstance page, List<ActionData> listActions, List<int> listAddActionIndexs)
        {
            List<ActionData> listAddedActions = null;
            if (file != null && page != null && listActions != null && listActions.Count > 0 && listAddActionIndexs != null && listAddActionIndexs.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    listAddedActions = page.AddAction(listActions, listAddActionIndexs);
                    if (listAddedActions != null && listAddedActions.Count > 0)
                    {
                        List<int> listActionIndexs = new List<int>();
                        for (int i = 0; i < listAddedActions.Count; i++)
                        {
                            int index = page.GetActionIndex(listAddedActions[i]);
                            listActionIndexs.Add(index);
                        }
                        this.InvokeActionAdd(file, page, listActions, listActionIndexs);
                    }
                }
            }
            return listAddedActions;
        }

        /// <summary>
        /// Removes every action the page holds for the given items, with start and removed events
        /// around the removal; returns an empty list when there were none, null when the arguments
        /// are rejected.
        /// </summary>
        public List<ActionData> RemoveAction(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            List<ActionData> listRemovedActions = null;
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    listRemovedActions = new List<ActionData>();
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        List<ActionData> actions = page.GetActions(listItems[i]);
                        if (actions != null && actions.Count > 0)
                        {
                            listRemovedActions.AddRange(actions);
                        }
                    }

                    if (listRemovedActions != null && listRemovedActions.Count > 0)
                    {
                        this.InvokeActionRemoveStart(file, page, listRemovedActions);
                        page.RemoveAction(listRemovedActions);
                        this.InvokeActionRemoved(file, page, listRemovedActions);
                    }
                }
            }
            return listRemovedActions;
        }

        /// <summary>
        /// Removes only the actions the page holds, with the same start/removed pattern; actions
        /// not on the page are ignored.
        /// </summary>
        public List<ActionData> RemoveAction(FileInstance file, PageInstance page, List<ActionData> listActions)
        {
            List<ActionData> listRemovedActions = null;
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    listRemovedActions = new List<ActionData>();
                    for (int i = 0; i < listActions.Count; i++)
                    {
                        if (page.ContainAction(listActions[i]))
                        {
                            listRemovedActions.Add(listActions[i]);
                        }
                    }

                    if (listRemovedActions != null && listRemovedActions.Count > 0)
                    {
                        this.InvokeActionRemoveStart(file, page, listRemovedActions);
                        page.RemoveAction(listRemovedActions);
                        this.InvokeActionRemoved(file, page, listRemovedActions);
                    }
                }
            }
            return listRemovedActions;
        }

        /// <summary>
        /// Each value pairs a sound type with a (sound id, sound path) pair; only actions on the
        /// page whose sound type differs are changed, and returns true if any was.
        /// </summary>
        public bool SetActionSoundType(FileInstance file, PageInstance page, Dictionary<ActionData, KeyValuePair<ActionSoundType, KeyValuePair<string, string>>> dicActionSoundTypes)
        {
            bool re = false;
            if (file != null && page != null && dicActionSoundTypes != null && dicActionSoundTypes.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<ActionData> listActions = new List<ActionData>();
                    foreach (var item in dicActionSoundTypes)
                    {
                        if (page.ContainAction(item.Key))
                        {
                            listActions.Add(item.Key);
                        }
                    }

                    if (listActions != null && listActions.Count > 0)
                    {
                        List<ActionData> listDealActions = new List<ActionData>();
                        for (int i = 0; i < listActions.Count; i++)
                        {
                            ActionData action = listActions[i];
                            if (action != null)
                            {
                                var dirCur = dicActionSoundTypes[action];
                                // Same type with a new id or path counts as no change, so the
                                // sound id and path are left as they were.
                                if (action.soundType != dirCur.Key)
                                {
                                    action.soundType = dirCur.Key;

                                    // The old sound resource is released before the id changes,
                                    // because RemoveRes needs the old id; both calls do nothing
                                    // while the page has no Root.
                                    this.RemoveRes(page, action.soundId);//先移除之前的动作语音资源
                                    action.soundId = dirCur.Value.Key;
                                    action.soundPath = dirCur.Value.Value;
                                    this.AddRes(page, action.soundId);//后添加当前的动作语音资源
                                    listDealActions.Add(action);
                                }
                            }
                        }

                        if (listDealActions.Count > 0)
                        {
                            re = true;

                            var eventArgs = new ActionSoundTypeChangeEventArgs();
                            // Actions lists every action found on the page, DealActions only those
                            // changed.
                            eventArgs.Actions = listActions;
                            eventArgs.DealActions = listDealActions;
                            eventArgs.File = file;
                            eventArgs.Page = page;
                            this.weakOnActionSoundTypeChanged.Raise(this, eventArgs);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Sets speed types for actions on the page whose speed differs; returns true and raises
        /// the event when any changed.
        /// </summary>
        public bool SetActionSpeedType(FileInstance file, PageInstance page, Dictionary<ActionData, ActionSpeedType> dicActionSpeedTypes)
        {
            bool re = false;
            if (file != null && page != null && dicActionSpeedTypes != null && dicActionSpeedTypes.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<ActionData> listActions = new List<ActionData>();
                    foreach (var item in dicActionSpeedTypes)
                    {
                        if (page.ContainAction(item.Key))
                        {
                            listActions.Add(item.Key);
                        }
                    }

                    if (listActions != null && listActions.Count > 0)
                    {
                        List<ActionData> listDealActions = new List<ActionData>();
                        for (int i = 0; i < listActions.Count; i++)
                        {
                            ActionData action = listActions[i];
                            if (action != null)
                            {
                                if (action.speedType != dicActionSpeedTypes[action])
                                {
                                    action.speedType = dicActionSpeedTypes[action];
                                    listDealActions.Add(action);
                                }
                            }
                        }

                        if (listDealActions.Count > 0)
                        {
                            re = true;

                            var eventArgs = new ActionSpeedTypeChangeEventArgs();
                            eventArgs.Actions = listActions;
                            eventArgs.DealActions = listDealActions;
                            eventArgs.File = file;
                            eventArgs.Page = page;
                            this.weakOnActionSpeedTypeChanged.Raise(this, eventArgs);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Sets start types for actions on the page whose start type differs; returns true and
        /// raises the event when any changed.
        /// </summary>
        public bool SetActionStartType(FileInstance file, PageInstance page, Dictionary<ActionData, ActionStartType> dicActionStartTypes)
        {
            bool re = false;
            if (file != null && page != null && dicActionStartTypes != null && dicActionStartTypes.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    List<ActionData> listActions = new List<ActionData>();
                    foreach (var item in dicActionStartTypes)
                    {
                        if (page.ContainAction(item.Key))
                        {
                            listActions.Add(item.Key);
                        }
                    }

                    if (listActions != null && listActions.Count > 0)
                    {
                        List<ActionData> listDealActions = new List<ActionData>();
                        for (int i = 0; i < listActions.Count; i++)
                        {
                            ActionData action = listActions[i];
                            if (action != null)
                            {
                                if (dicActionStartTypes[action] != action.startType)
                                {
                                    action.startType = dicActionStartTypes[action];
                                    listDealActions.Add(action);
                                }
                            }
                        }

                        if (listDealActions.Count > 0)
                        {
                            re = true;

                            var eventArgs = new ActionStartTypeChangeEventArgs();
                            eventArgs.Actions = listActions;
                            eventArgs.DealActions = listDealActions;
                            eventArgs.File = file;
                            eventArgs.Page = page;
                            this.weakOnActionStartTypeChanged.Raise(this, eventArgs);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Reads straight from pageData.ActionDatas; an index at or past the count, or a negative
        /// one, returns null.
        /// </summary>
        public ActionData GetAction(FileInstance file, PageInstance page, int index)
        {
            ActionData re = null;
            if (file != null && page != null && index >= 0)
            {
                if (this.ContainPage(file, page))
                {
                    if (page.pageData != null)
                    {
                        if (page.pageData.ActionDatas != null && page.pageData.ActionDatas.Count > index)
                        {
                            re = page.pageData.ActionDatas[index];
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Returns the page's own action list, not a copy, so changing the result changes the page.
        /// </summary>
        public List<ActionData> GetActions(FileInstance file, PageInstance page)
        {
            List<ActionData> re = null;
            if (file != null && page != null)
            {
                if (this.ContainPage(file, page))
                {
                    if (page.pageData != null)
                    {
                        re = page.pageData.ActionDatas;
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Union of the items' actions without duplicates, in order of first appearance; never
        /// null, empty when nothing matches.
        /// </summary>
        public List<ActionData> GetActions(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            List<ActionData> re = new List<ActionData>();
            if (file != null && page != null && listItems != null && listItems.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        BaseInstance item = listItems[i];
                        if (item != null)
                        {
                            List<ActionData> curActions = page.GetActions(item);
                            if (curActions != null && curActions.Count > 0)
                            {
                                for (int j = 0; j < curActions.Count; j++)
                                {
                                    // List.Contains is linear, so the work grows with the square
                                    // of the action count.
                                    if (!re.Contains(curActions[j]))
                                        re.Add(curActions[j]);
                                }
                            }
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Actions of one item, copied into a new list; never null.
        /// </summary>
        public List<ActionData> GetActions(FileInstance file, PageInstance page, BaseInstance item)
        {
            List<ActionData> re = new List<ActionData>();
            if (file != null && page != null && item != null)
            {
                if (this.ContainPage(file, page))
                {
                    List<ActionData> curActions = page.GetActions(item);
                    if (curActions != null && curActions.Count > 0)
                    {
                        for (int j = 0; j < curActions.Count; j++)
                        {
                            if (!re.Contains(curActions[j]))
                                re.Add(curActions[j]);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// -1 when any argument is null or the page is not in the file.
        /// </summary>
        public int GetActionIndex(FileInstance file, PageInstance page, ActionData action)
        {
            int re = -1;
            if (file != null && page != null && action != null)
            {
                if (this.ContainPage(file, page))
                {
                    re = page.GetActionIndex(action);
                }
            }
            return re;
        }

        /// <summary>
        /// Same pattern as MovePage: the caller's previous and target indexes go to the event when
        /// the page accepts the move.
        /// </summary>
        public bool MoveAction(FileInstance file, PageInstance page, List<ActionData> listActons, List<int> listPreIndexs, List<int> listTargetIndexs)
        {
            bool re = false;
            if (file != null && page != null && listActons != null && listActons.Count > 0 && listTargetIndexs != null && listTargetIndexs.Count > 0 && listPreIndexs != null && listPreIndexs.Count > 0)
            {
                if (file.ContainPage(page))
                {
                    if (listActons.Count == listTargetIndexs.Count && listTargetIndexs.Count == listPreIndexs.Count)
                    {
                        List<ActionMoveInfo> actionMoveInfos = new List<ActionMoveInfo>();
                        for (int i = 0; i < listActons.Count; i++)
                        {
                            ActionData action = listActons[i];
                            int preIndex = listPreIndexs[i];
                            int targetIndex = listTargetIndexs[i];
                            ActionMoveInfo info = new ActionMoveInfo();
                            info.ActionData = action;
                            info.PreIndex = preIndex;
                            info.TargetIndex = targetIndex;
                            actionMoveInfos.Add(info);
                        }
                        if (page.MoveAction(listActons, listTargetIndexs))
                        {
                            re = true;
                            ActionMoveEventArgs eventArgs = new ActionMoveEventArgs();
                            eventArgs.File = file;
                            eventArgs.Page = page;
                            eventArgs.ActionMoveInfos = actionMoveInfos;
                            this.weakOnActionMoved.Raise(this, eventArgs);
                        }
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Raised only for a non-null file, page and lists, with the page in the file.
        /// </summary>
        public void InvokeActionAdd(FileInstance file, PageInstance page, List<ActionData> listActions, List<int> listActionIndexs)
        {
            if (file != null && page != null && listActions != null && listActions.Count > 0 && listActionIndexs != null && listActionIndexs.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    var eventArgs = new ActionAddEventArgs();
                    eventArgs.File = file;
                    eventArgs.Page = page;
                    eventArgs.Actions = listActions;
                    eventArgs.ActionIndexs = listActionIndexs;
                    this.weakOnActionAdded.Raise(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Raised while the actions are still on the page, under the same checks.
        /// </summary>
        public void InvokeActionRemoveStart(FileInstance file, PageInstance page, List<ActionData> listActions)
        {
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    var eventArgs = new ActionRemovedEventArgs();
                    eventArgs.File = file;
                    eventArgs.Page = page;
                    eventArgs.Actions = listActions;
                    this.weakOnActionRemoveStart.Raise(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Raised after removal, under the same checks.
        /// </summary>
        public void InvokeActionRemoved(FileInstance file, PageInstance page, List<ActionData> listActions)
        {
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                if (this.ContainPage(file, page))
                {
                    var eventArgs = new ActionRemovedEventArgs();
                    eventArgs.File = file;
                    eventArgs.Page = page;
                    eventArgs.Actions = listActions;
                    this.weakOnActionRemoved.Raise(this, eventArgs);
                }
            }
        }

        #endregion

        #region PageAnimation Handle

        /// <summary>
        /// Adds a head page animation only when the file has none yet; a second one is ignored
        /// without any event.
        /// </summary>
        public void AddBeginPageAnimation(FileInstance file, PageAnimation beginPageAnimation)
        {
            if (file != null && beginPageAnimation != null)
            {
                bool isExisted = false;
                for (int i = 0; i < file.PageAnimationCount; i++)
                {
                    PageAnimation pageAnimation = file.GetPageAnimation(i);
                    if (pageAnimation != null)
                    {
                        if (pageAnimation.isHead)
                        {
                            isExisted = true;
                            break;
                        }
                    }
                }

                if (!isExisted)
                {
                    List<PageAnimation> pageAnimations = new List<PageAnimation>() { beginPageAnimation };
                    // The event is raised only if the file accepts the animation.
                    if (file.AddPageAnimation(pageAnimations))
                    {
                        InvokePageAnimationAdd(file, pageAnimations);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a tail page animation only when the file has no non-head animation yet; a second
        /// one is ignored without any event.
        /// </summary>
        public void AddEndPageAnimation(FileInstance file, PageAnimation endPageAnimation)
        {
            if (file != null && endPageAnimation != null)
            {
                bool isExisted = false;
                for (int i = 0; i < file.PageAnimationCount; i++)
                {
                    PageAnimation pageAnimation = file.GetPageAnimation(i);
                    if (pageAnimation != null)
                    {
                        if (!pageAnimation.isHead)
                        {
                            isExisted = true;
                            break;
                        }
                    }
                }

                if (!isExisted)
                {
                    List<PageAnimation> pageAnimations = new List<PageAnimation>() { endPageAnimation };
                    if (file.AddPageAnimation(pageAnimations))
                    {
                        InvokePageAnimationAdd(file, pageAnimations);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the removed event only when the file reports it removed them.
        /// </summary>
        public void RemovePageAnimation(FileInstance file, List<PageAnimation> pageAnimations)
        {
            if (file != null && pageAnimations != null && pageAnimations.Count > 0)
            {
                if (file.RemovePageAnimation(pageAnimations))
                {
                    InvokePageAnimationRemove(file, pageAnimations);
                }
            }
        }

        /// <summary>
        /// Wraps the added animations in one event.
        /// </summary>
        private void InvokePageAnimationAdd(FileInstance file, List<PageAnimation> listPageAnimations)
        {
            if (file != null && listPageAnimations != null && listPageAnimations.Count > 0)
            {
                PageAnimationAddEventArgs eventArgs = new PageAnimationAddEventArgs();
                eventArgs.File = file;
                eventArgs.PageAnimations = listPageAnimations;
                this.weakOnPageAnimationAdded.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Wraps the removed animations in one event.
        /// </summary>
        private void InvokePageAnimationRemove(FileInstance file, List<PageAnimation> listPageAnimations)
        {
            if (file != null && listPageAnimations.Count > 0)
            {
                PageAnimationRemoveEventArgs eventArgs = new PageAnimationRemoveEventArgs();
                eventArgs.File = file;
                eventArgs.PageAnimations = listPageAnimations;
                this.weakOnPageAnimationRemoved.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Copies guid, index, name and cover from pageAnimation onto each head animation whose
        /// fields differ, raising one change event per animation changed.
        /// </summary>
        public void ChangeBeginPageAnimationData(FileInstance file, PageAnimation pageAnimation)
        {
            if (file != null)
            {
                for (int i = 0; i < file.PageAnimationCount; i++)
                {
                    PageAnimation curPageAnimation = file.GetPageAnimation(i);
                    if (curPageAnimation.isHead)
                    {
                        // pageAnimation is dereferenced whenever the file has a head animation, so
                        // it must be non-null then.
                        if (curPageAnimation.guid != pageAnimation.guid || curPageAnimation.index != pageAnimation.index || curPageAnimation.name != pageAnimation.name || curPageAnimation.cover != pageAnimation.cover)
                        {
                            curPageAnimation.guid = pageAnimation.guid;
                            curPageAnimation.index = pageAnimation.index;
                            curPageAnimation.name = pageAnimation.name;
                            curPageAnimation.cover = pageAnimation.cover;

                            PageAnimationChangedEventArgs eventArgs = new PageAnimationChangedEventArgs();
                            eventArgs.File = file;
                            eventArgs.PageAnimation = curPageAnimation;
                            this.weakOnPageAnimationChanged.Raise(this, eventArgs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same copy and event as the head version, applied to non-head animations.
        /// </summary>
        public void ChangeEndPageAnimationData(FileInstance file, PageAnimation pageAnimation)
        {
            if (file != null)
            {
                for (int i = 0; i < file.PageAnimationCount; i++)
                {
                    PageAnimation curPageAnimation = file.GetPageAnimation(i);
                    if (!curPageAnimation.isHead)
                    {
                        if (curPageAnimation.guid != pageAnimation.guid || curPageAnimation.index != pageAnimation.index || curPageAnimation.name != pageAnimation.name || curPageAnimation.cover != pageAnimation.cover)
                        {
                            curPageAnimation.guid = pageAnimation.guid;
                            curPageAnimation.index = pageAnimation.index;
                            curPageAnimation.name = pageAnimation.name;
                            curPageAnimation.cover = pageAnimation.cover;

                            PageAnimationChangedEventArgs eventArgs = new PageAnimationChangedEventArgs();
                            eventArgs.File = file;
                            eventArgs.PageAnimation = curPageAnimation;
                            this.weakOnPageAnimationChanged.Raise(this, eventArgs);
                        }
                    }
                }
            }
        }

        #endregion

        #region Scene Handle

        /// <summary>
        /// Reports the start of an import into file from filePath.
        /// </summary>
        public void InvokeFileImportStart(FileInstance file, string filePath)
        {
            var eventArgs = new FileImportStartEventArgs();
            eventArgs.TargetFile = file;
            eventArgs.FilePath = filePath;
            this.weakOnFileImportStart.Raise(this, eventArgs);
        }

        /// <summary>
        /// Import progress carries an empty FilePath; listeners identify the import by TargetFile.
        /// </summary>
        public void InvokeFileImportProgressChanged(FileInstance file, float progress)
        {
            var eventArgs = new FileImportProgressChangedEventArgs();
            eventArgs.FilePath = string.Empty;
            eventArgs.TargetFile = file;
            eventArgs.Progress = progress;
            this.weakOnFileImportProgressChanged.Raise(this, eventArgs);
        }

        /// <summary>
        /// Reports the end of an import with its result.
        /// </summary>
        public void InvokeFileImportCompeleted(FileInstance file, string filePath, bool success)
        {
            var eventArgs = new FileImportCompeletedEventArgs();
            eventArgs.TargetFile = file;
            eventArgs.FilePath = filePath;
            eventArgs.Result = success;
            this.weakOnFileImportCompeleted.Raise(this, eventArgs);
        }
        #endregion

        #region Resource Handle

        /// <summary>
        /// Releases the instance's resources through the adapter; an instance with no Root yet is
        /// skipped.
        /// </summary>
        public void RemoveRes(BaseInstance instance)
        {
            if (instance != null && instance.Root != null)
            {
                DependencyInjection.Container.Resolve<ND3DPAdapter>().RemoveRes(instance);
            }
        }
        /// <summary>
        /// Releases one resource; an empty id or missing Root skips the call.
        /// </summary>
        public void RemoveRes(BaseInstance instance, string resId)
        {
            if (instance != null && instance.Root != null && !string.IsNullOrEmpty(resId))
            {
                DependencyInjection.Container.Resolve<ND3DPAdapter>().RemoveRes(instance, resId);
            }
        }

        /// <summary>
        /// Releases each id in turn under the single-id checks.
        /// </summary>
        public void RemoveRes(BaseInstance instance, List<string> listResId)
        {
            if (instance != null && instance.Root != null && listResId != null)
            {
                for (int i = 0; i < listResId.Count; i++)
                {
                    this.RemoveRes(instance, listResId[i]);
                }
            }
        }

        /// <summary>
        /// Registers one resource; an empty id or missing Root skips the call.
        /// </summary>
        public void AddRes(BaseInstance instance, string resId)
        {
            if (instance != null && instance.Root != null && !string.IsNullOrEmpty(resId))
            {
                DependencyInjection.Container.Resolve<ND3DPAdapter>().AddRes(instance, resId);
            }
        }

        /// <summary>
        /// Registers each id in turn under the single-id checks.
        /// </summary>
        public void AddRes(BaseInstance instance, List<string> listResId)
        {
            if (instance != null && instance.Root != null && listResId != null)
            {
                for (int i = 0; i < listResId.Count; i++)
                {
                    this.AddRes(instance, listResId[i]);
                }
            }
        }

        #endregion

        #region ND3DPPT


        //加载场景文件
        public void OnStartLoadSceneEvent(object sender, ObleRo.StartLoadSceneEventArgs e)
        {
            // Copies ResID, SceneID and BuildParam into this namespace's args, logging each, and
            // re-raises with the adapter's sender.
            Debug.Log("## Uni Outpu ## module:GalroRo Plugin cls:FileManager func:RegisterStartLoadSceneEvent info: register load scene evt !! ");
            LoadSceneEventArgs args = new LoadSceneEventArgs();
            Debug.Log("## Uni Outpu ## module:GalroRo Plugin cls:FileManager func:OnStartLoadSceneEvent info: arg resID " + e.ResID);
            args.ResID = e.ResID;
            Debug.Log("## Uni Outpu ## module:GalroRo Plugin cls:FileManager func:OnStartLoadSceneEvent info: arg sceneID " + e.SceneID);
            args.SceneID = e.SceneID;
            Debug.Log("## Uni Outpu ## module:GalroRo Plugin cls:FileManager func:OnStartLoadSceneEvent info: arg scene BuildParam " + e.BuildParam);
            args.BuildParam = e.BuildParam;
            weakLoadSceneEvent.Raise(sender, args);
        }




        #endregion


        #region SetPageDisplayHide

        /// <summary>
        /// Sets each page's shown state from the paired flag and raises the event with all pages
        /// and the changed ones; lists of different lengths only log a warning.
        /// </summary>
        public void SetPageDisplayHide(List<PageInstance> pages, List<bool> showing)
        {
            if (pages != null && pages.Count > 0 && showing != null && showing.Count > 0)
            {
                if (pages.Count == showing.Count)
                {
                    List<PageInstance> changePages = new List<PageInstance>();
                    for (var i = 0; i < pages.Count; ++i)
                    {
                        // Example: pages P1, P2 with flags true, false, where P1 is already shown,
                        // gives changePages P2.
                        if (pages[i] != null && pages[i].IsShow != showing[i])
                        {
                            pages[i].IsShow = showing[i];
                            changePages.Add(pages[i]);
                        }
                    }

                    // Raised even when nothing changed; pages is the full input list, changePages
                    // only those whose state was flipped.
                    this.weakPageDisplayHideEvent.Raise(
                    this
                        , new PageShowEventArgs() { pages = pages, changePages = changePages }
                        );
                }
                else
                {
                    LogHelper.Log("Can't set pages show and hide. because pages's length not equal showing's length.", LogHelper.LogType.Warning);
                }
            }
        }

        /// <summary>
        /// Applies one shown state to every page and raises the same event, even when no page
        /// changed.
        /// </summary>
        public void SetPageDisplayHide(List<PageInstance> pages, bool showing)
        {
            if (pages != null && pages.Count > 0)
            {
                List<PageInstance> changePages = new List<PageInstance>();
                for (var i = 0; i < pages.Count; ++i)
                {
                    if (pages[i] != null && pages[i].IsShow != showing)
                    {
                        pages[i].IsShow = showing;
                        changePages.Add(pages[i]);
                    }
                }

                this.weakPageDisplayHideEvent.Raise(
                this
                    , new PageShowEventArgs() { pages = pages, changePages = changePages }
                    );
            }
        }

        #endregion

        #endregion
    }
}
