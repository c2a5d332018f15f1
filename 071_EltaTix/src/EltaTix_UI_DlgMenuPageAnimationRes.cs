/*
 * Context-menu entries for a page's opening or ending animation. MenuPageAniItemRes loads a
 * three-button prefab for change, close and preview, and relabels it when the animation is not the
 * head one. Change opens the animation resource dialog with the kind, close strips every animation
 * of that kind from the current file while recording undo steps, and preview opens the player. All
 * three actions then close the context menu. The other two items only load a generic prefab.
 */
using GalroRo;
using EltaTix.UndoRedoOperations;
using PriviZo.PPTFile;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.UndoRedo;

namespace EltaTix
{
    class MenuPageAniItemRes : MenuItem
    {
        /// <summary>
        /// Stays 0 until Create runs, then is 1 for a head animation or -1 for an ending one, and
        /// is handed on by ChanegPageAni.
        /// </summary>
        private int setType = 0;

        private PageAnimationItem animationItem;
        public MenuPageAniItemRes(PageAnimationItem pageAni)
        {
            animationItem = pageAni;
        }
        public override GameObject Create()
        {
            base.Create();
            // Replaces whatever base.Create set in obj; each child below is looked up by name, and
            // a missing child makes GetComponent throw.
            this.obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/pageanibuttons.ab"), "PageAniButtons");
            var changeBtn = this.obj.transform.Find("ChangePageAni").GetComponent<Button>();
            changeBtn.onClick.AddListener(ChanegPageAni);
            var closeBtn = this.obj.transform.Find("ClosePageAni").GetComponent<Button>();
            closeBtn.onClick.AddListener(ClosePageAni);
            var previewBtn = this.obj.transform.Find("PageAniPreview").GetComponent<Button>();
            previewBtn.onClick.AddListener(Preview);
            setType = 1;
            // Head items keep the prefab's own labels; only ending items get their three captions
            // rewritten and the -1 kind.
            if (!animationItem.IsHead)
            {
                var changeText = this.obj.transform.Find("ChangePageAni").GetComponentInChildren<Text>();
                changeText.text = "更换结尾效果";
                var closeText = this.obj.transform.Find("ClosePageAni").GetComponentInChildren<Text>();
                closeText.text = "关闭结尾效果  ";
                var previewText = this.obj.transform.Find("PageAniPreview").GetComponentInChildren<Text>();
                previewText.text = "预览结尾效果  ";
                setType = -1;
            }
            return this.obj;
        }
        
        private void ChanegPageAni()
        {
            var changeFile= UIManager.Instance.Open<DlgPageAnimationRes>();
            // The kind is passed to the freshly opened dialog through its GetType(int) overload
            // before the context menu is closed.
            changeFile.GetType(setType);
            UIManager.Instance.Close<DlgContextMenu>();
        }

        private void ClosePageAni()
        {
            if(animationItem.IsHead)
            {
                // The count is read each time round while items are removed inside the loop, so
                // the index steps back after each removal to visit the item that slides into it.
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    var pageAni = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    if (pageAni.isHead)
                    {
                        // The directory keeps, per file, a two-slot array with the head animation
                        // in slot 0 and the ending in slot 1; each match overwrites the slot. For
                        // example, with head animations at indexes 0 and 2 and another kind at 1:
                        // index 0 is removed and i drops to -1, so the loop checks index 0 again
                        // (the former 1) and skips it, then removes the former 2 at index 1,
                        // leaving that one in slot 0.
                        if(PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                        {
                            PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][0]= pageAni;
                        }
                        else
                        {
                            PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2] { pageAni, null });
                        }
                        // Removal from the file happens here; the undo entry built next carries
                        // the same file and single-item list.
                        FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation> { pageAni });
                        UndoRedoPageAnimationDelete delete= new UndoRedoPageAnimationDelete(FileManager.Instance.CurrentFile, new List<PageAnimation> { pageAni });
                        i--;
                        UndoRedoManager.Instance.AddOperation(delete);      
                    }
                    
                }                
            }
            else
            {
                for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                {
                    var pageAni = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                    if (!pageAni.isHead)
                    {
                        if (PageAnimationManager.Instance.directory.ContainsKey(FileManager.Instance.CurrentFile))
                        {
                            PageAnimationManager.Instance.directory[FileManager.Instance.CurrentFile][1] = pageAni;
                        }
                        else
                        {
                            PageAnimationManager.Instance.directory.Add(FileManager.Instance.CurrentFile, new PageAnimation[2] { null, pageAni });
                        }
                        FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation> { pageAni });
                        UndoRedoPageAnimationDelete delete = new UndoRedoPageAnimationDelete(FileManager.Instance.CurrentFile, new List<PageAnimation> { pageAni });
                        // Same step back as in the head branch, so the item shifted into index i
                        // is not skipped.
                        i--;
                        UndoRedoManager.Instance.AddOperation(delete);
                    }
                }
            }
            // Runs even when nothing matched, clearing the current page animation and closing the
            // menu either way.
            PageAnimationManager.Instance.SetCurrentPageAnimation(null);
            UIManager.Instance.Close<DlgContextMenu>();
        }

        private void Preview()
        {
            var res = UIManager.Instance.Open<DlgPageAniPlay>();
            // Open may return null; the context menu is closed whether or not the player opened.
            if (res != null)
            {
                res.SetData(animationItem.SetData);
                // Marks the player as running a preview rather than a normal playback.
                res.GetIsPreview = true;
            }
            UIManager.Instance.Close<DlgContextMenu>();
        }
        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);
            // The three buttons are only clickable while the pointer is over this item; DoExit
            // turns them off again.
            this.obj.transform.Find("ChangePageAni").GetComponent<Button>().interactable = true;
            this.obj.transform.Find("ClosePageAni").GetComponent<Button>().interactable = true;
            this.obj.transform.Find("PageAniPreview").GetComponent<Button>().interactable = true;
        }

        protected override void DoExit(GameObject objLeave, GameObject objEnter)
        {
            base.DoExit(objLeave, objEnter);
            this.obj.transform.Find("ChangePageAni").GetComponent<Button>().interactable = false;
            this.obj.transform.Find("ClosePageAni").GetComponent<Button>().interactable = false;
            this.obj.transform.Find("PageAniPreview").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Only loads the generic menu-item prefab without a child menu; no click handler is wired
    /// here.
    /// </summary>
    class MenuPageAniItemClose : MenuItem
    { 
        public override GameObject Create()
        {
            base.Create();
            this.obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            return this.obj;
        }        
    }

    /// <summary>
    /// Same generic prefab as the close item, with no handler attached here.
    /// </summary>
    class MenuPageAniItemPreview : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            this.obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            return this.obj;
        }
    }
}
