/*
 * Keeps a scene-side adapter, resolved each time from the Autofac container, in step with file,
 * page and item events raised by FileManager. AddFileOperateListener attaches the handlers and
 * RemoveFileOperateListener detaches them. On creation, the adapter's callback returns a
 * GameObject and an id, which are written back as the instance's Root and Data.Id. On removal or
 * close, the adapter deletes the entry and Root references are set to null. After a successful
 * save or a close, the file's dirty flag is cleared.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using ObleRo;
using UnityEngine;

namespace GalroRo
{
    class FileOeration
    {
        /// <summary>
        /// Lazily creates the single instance. The second null check inside the lock means two
        /// threads racing on first access still create only one object.
        /// </summary>
        public static FileOeration Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileOeration();
                        }
                    }
                }
                return instance;
            }
        }

        private FileOeration()
        {
        }

        /// <summary>
        /// Each call adds another subscription, so calling this twice without
        /// RemoveFileOperateListener runs every handler twice per event.
        /// </summary>
        public void AddFileOperateListener()
        {
            FileManager.Instance.OnFileCreateCompeleted += new EventHandler<FileCreateEventArgs>(Instance_OnFileCreateCompeleted);
            FileManager.Instance.OnFileSaveCompeleted += new EventHandler<FileSavedEventArgs>(Instance_OnFileSaveCompeleted);
            FileManager.Instance.OnFileCloseStart += new EventHandler<FileCloseEventArgs>(Instance_OnFileCloseStart);
            FileManager.Instance.OnFileCloseCompeleted += new EventHandler<FileCloseEventArgs>(Instance_OnFileCloseCompeleted);
            FileManager.Instance.OnPageRemoved += new EventHandler<PageRemoveEventArgs>(Instance_OnPageRemoved);
            FileManager.Instance.OnItemAdded += new EventHandler<ItemAddEventArgs>(Instance_OnItemAdded);
            FileManager.Instance.OnItemRemoved += new EventHandler<ItemRemoveEventArgs>(Instance_OnItemRemoved);
        }

        /// <summary>
        /// Detaching works with freshly built delegates because delegates over the same method and
        /// target compare equal, so these match the ones added earlier.
        /// </summary>
        public void RemoveFileOperateListener()
        {
            FileManager.Instance.OnFileCreateCompeleted -= new EventHandler<FileCreateEventArgs>(Instance_OnFileCreateCompeleted);
            FileManager.Instance.OnFileSaveCompeleted -= new EventHandler<FileSavedEventArgs>(Instance_OnFileSaveCompeleted);
            FileManager.Instance.OnFileCloseStart -= new EventHandler<FileCloseEventArgs>(Instance_OnFileCloseStart);
            FileManager.Instance.OnFileCloseCompeleted -= new EventHandler<FileCloseEventArgs>(Instance_OnFileCloseCompeleted);
            FileManager.Instance.OnPageRemoved -= new EventHandler<PageRemoveEventArgs>(Instance_OnPageRemoved);
            FileManager.Instance.OnItemAdded -= new EventHandler<ItemAddEventArgs>(Instance_OnItemAdded);
            FileManager.Instance.OnItemRemoved -= new EventHandler<ItemRemoveEventArgs>(Instance_OnItemRemoved);
        }

        /// <summary>
        /// Asks the adapter to delete the file, then nulls Root on every item of every page and on
        /// the file itself. Here fileIndex walks pages and pageIndex walks items.
        /// </summary>
        private void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            try
            {
                if (e.File != null)
                {
                    Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container).DeleteFile(e.File);
                    for (int fileIndex = 0; fileIndex < e.File.PageCount; fileIndex++)
                    {
                        var page = e.File.GetPage(fileIndex);
                        if (page != null)
                        {
                            for (int pageIndex = 0; pageIndex < page.ListItems.Count; pageIndex++)
                            {
                                BaseInstance item = page.ListItems[pageIndex];
                                if (item != null)
                                {
                                    if (item.Root != null)
                                    {
                                        item.Root = null;
                                    }
                                }
                            }
                            if (page.Root != null)
                            {
                                page.Root = null;
                            }
                        }
                    }
                    if (e.File.Root != null)
                    {
                        e.File.Root = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the dirty flag below is still cleared even when
                // cleanup failed partway.
                LogHelper.LogError(ex, "");
            }
            // The file is marked clean whether or not e.File was null or cleanup succeeded.
            FileManager.Instance.SetFileIsDirty(e.File, false);
        }

        /// <summary>
        /// Subscribed but empty; all close-time cleanup happens in the completed handler.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {

        }

        private void Instance_OnFileSaveCompeleted(object sender, FileSavedEventArgs e)
        {
            // A failed save leaves the dirty flag set, so the file still counts as modified.
            if (e.Result)
            {
                FileManager.Instance.SetFileIsDirty(e.File, false);
            }
        }

        private void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
            // The adapter supplies the GameObject and id through this callback; the file's Data.Id
            // is overwritten with that id.
            Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container).AddFile(e.File, delegate (GameObject objInstance, string id)
            {
                e.File.Root = objInstance;
                e.File.Data.Id = id;
            });
        }

        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            // The handler does nothing unless the file is present and both Pages and Indexs are
            // non-empty.
            if (e.File != null && e.Pages != null && e.Pages.Count > 0 && e.Indexs != null && e.Indexs.Count > 0)
            {
                for (int index = 0; index < e.Pages.Count; index++)
                {
                    var page = e.Pages[index];
                    Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container).DeletePage(page);
                    page.Root = null;
                }

                // If removal left no current page while pages remain, the first page becomes
                // current; if no pages remain, there is no current page.
                if (e.File.CurrentPage == null)
                {
                    if (e.File.PageCount > 0)
                    {
                        FileManager.Instance.SwitchCurrentPage(e.File, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Uses two passes: every item is first deleted from the adapter with its Root cleared, and
        /// only then is Destroy called on each item.
        /// </summary>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            for (int index = 0; index < e.Items.Count; index++)
            {
                var item = e.Items[index];
                Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container).DeleteItem(e.Page, item);
                item.Root = null;
            }

            for (int index = 0; index < e.Items.Count; index++)
            {
                e.Items[index].Destroy();
            }
        }

        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            // Actions may be null; only file, page and a non-empty item list are required.
            if (e.File != null && e.Page != null && e.Items != null && e.Items.Count > 0)
            {
                CreateItemSceneNode(e.File, e.Page, e.Items, e.Actions);
            }
        }

        /// <summary>
        /// For each non-null item, the adapter creates its scene node and hands back a new id in
        /// the callback. The callback then rewrites matching actions, renames the node and raises
        /// the item-created event for that item alone.
        /// </summary>
        private void CreateItemSceneNode(FileInstance file, PageInstance page, List<BaseInstance> items, List<ActionData> actions = null)
        {
            if (file != null && page != null && items != null && items.Count > 0)
            {
                for (int index = 0; index < items.Count; index++)
                {
                    var item = items[index];
                    if (item != null)
                    {
                        Autofac.ResolutionExtensions.Resolve<ND3DPAdapter>((Autofac.IComponentContext)Autofac.DependencyInjection.Container).AddItem(page, item, delegate (GameObject objInstance, string id)
                        {
                            if (actions != null && actions.Count > 0)
                            {
                                var find = new List<ActionData>();
                                for (int actionIndex = 0; actionIndex < actions.Count; actionIndex++)
                                {
                                    // Matching compares against the item's old Id, so this must
                                    // run before item.Data.Id is replaced below. For example, with
                                    // old Id "a" and new id "b", an action with itemId "a" becomes
                                    // "b".
                                    if (actions[actionIndex].itemId == item.Data.Id)
                                    {
                                        actions[actionIndex].itemId = id;
                                        find.Add(actions[actionIndex]);
                                    }
                                }
                                if (find.Count > 0)
                                {
                                    // The whole actions list is passed, not just the matched
                                    // entries, and this happens once for each item that had a
                                    // match.
                                    FileManager.Instance.AddAction(file, page, actions);
                                }
                            }
                            item.Data.Id = id;
                            // The node name is the item's runtime type name followed directly by
                            // the new id.
                            item.Root.name = item.GetType().Name + id;
                            FileManager.Instance.InvokeItemCreated(file, page, new List<BaseInstance> { item });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Backing field for Instance; it stays null until the first access.
        /// </summary>
        private static FileOeration instance = null;
        /// <summary>
        /// Static and readonly, so every thread locks on the same object.
        /// </summary>
        private static readonly object locker = new object();
    }
}
