/*
 * Undo record for a file's page animations, which come in two kinds: head (begin) and end. It
 * holds the animation list after the change and the list before it. Redo and Undo first push each
 * stored animation's data into the file, routed by its isHead flag. When the two lists differ in
 * length, they then add or remove whole animations, choosing the kind from a weighted count of
 * matching head/end pairs. Undo also re-adds a missing animation from the before list when the
 * file ends up holding fewer animations than that list. It then replaces the after list with what
 * the file holds, so a later Redo starts from that state.
 */
using System;
using PriviZo.PPTFile;
using PriviZo.UndoRedo;
using GalroRo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    /// <summary>
    /// 页码动画修改操作
    /// </summary>
    class UndoRedoPageAnimationChangeData : UndoRedoOperation
    {
        FileInstance fileInstance;//文件实例
        List<PageAnimation> listPageAnimation = new List<PageAnimation>();//当前PageAnimation
        List<PageAnimation> prePageAnimation = new List<PageAnimation>();//之前PageAnimation
        /// <summary>
        /// Set in the constructor only when the two lists differ in length, so plain data edits
        /// skip the add/remove steps. Undo can set it later.
        /// </summary>
        bool needChange = false;

        public UndoRedoPageAnimationChangeData(FileInstance file, List<PageAnimation> currentPageAnimation, List<PageAnimation> prePageAnimations)
        {
            this.listPageAnimation = currentPageAnimation;
            this.prePageAnimation = prePageAnimations;
            this.fileInstance = file;
            if(prePageAnimation.Count != listPageAnimation.Count)
            {
                needChange = true;
            }
        }

        public override void Redo()
        {
            if (fileInstance != null)
            {
                // The data updates target fileInstance, while the additions below target
                // FileManager's current file.
                for (int i = 0; i < listPageAnimation.Count; i++)
                {
                    if (listPageAnimation[i].isHead)
                    {
                        FileManager.Instance.ChangeBeginPageAnimationData(fileInstance, listPageAnimation[i]);
                    }
                    else
                    {
                        FileManager.Instance.ChangeEndPageAnimationData(fileInstance, listPageAnimation[i]);
                    }
                }
                if (needChange)
                {
                    // j sums over every pair of an after entry and a before entry with the same
                    // isHead flag, adding 1 for a head pair and 2 for an end pair. With
                    // before=[head] and after=[head,end], only the head pair matches, so j=1 and
                    // only the end animation is added. With before=[end] and after=[head,end], j=2
                    // and only the head is added. With an empty before list, j=0 and every after
                    // entry is added.
                    int j = 0;
                    for (int p = 0; p < listPageAnimation.Count; p++)
                    {
                        for (int q = 0; q < prePageAnimation.Count; q++)
                        {
                            if (listPageAnimation[p].isHead == prePageAnimation[q].isHead)
                            {
                                if (prePageAnimation[q].isHead)
                                {
                                    j = j + 1;
                                }
                                else
                                {
                                    j = j + 2;
                                }
                            }
                        }
                    }
                    // Any value other than 1 or 2 falls through to the last branch, which adds
                    // every after entry by its kind.
                    if (j == 1)
                    {
                        for (int p = 0; p < listPageAnimation.Count; p++)
                        {
                            if (!listPageAnimation[p].isHead)
                            {
                                FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation[p]);
                            }
                        }
                    }
                    else if (j == 2)
                    {
                        for (int p = 0; p < listPageAnimation.Count; p++)
                        {
                            if (listPageAnimation[p].isHead)
                            {
                                FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation[p]);
                            }
                        }
                    }
                    else
                    {
                        for (int p = 0; p < listPageAnimation.Count; p++)
                        {
                            if (listPageAnimation[p].isHead)
                            {
                                FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation[p]);
                            }
                            else
                            {
                                FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation[p]);
                            }
                        }
                    }
                }
            }
        }

        public override void Undo()
        {
            if (fileInstance != null)
            {
                // The before data is restored first, using the same head/end routing as Redo.
                for (int i = 0; i < prePageAnimation.Count; i++)
                {
                    if (prePageAnimation[i].isHead)
                    {
                        FileManager.Instance.ChangeBeginPageAnimationData(fileInstance, prePageAnimation[i]);
                    }
                    else
                    {
                        FileManager.Instance.ChangeEndPageAnimationData(fileInstance, prePageAnimation[i]);
                    }
                }
                if (needChange)
                {
                    // This j is computed as in Redo, but here it picks which kind to remove from
                    // the current file. A value of 1 removes end animations, 2 removes head
                    // animations, and any other value removes all of them.
                    int j = 0;
                    for (int p = 0; p < listPageAnimation.Count; p++)
                    {
                        for (int q = 0; q < prePageAnimation.Count; q++)
                        {
                            if (listPageAnimation[p].isHead == prePageAnimation[q].isHead)
                            {
                                if (prePageAnimation[q].isHead)
                                {
                                    j = j + 1;
                                }
                                else
                                {
                                    j = j + 2;
                                }
                            }
                        }
                    }
                    if (j == 1)
                    {
                        // PageAnimationCount and GetPageAnimation are read again on each pass, so
                        // the loop sees the file as it shrinks.
                        for (int p = 0; p < FileManager.Instance.CurrentFile.PageAnimationCount; p++)
                        {
                            if (!FileManager.Instance.CurrentFile.GetPageAnimation(p).isHead)
                            {
                                FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation>() { FileManager.Instance.CurrentFile.GetPageAnimation(p)});
                            }
                        }
                    }
                    else if (j == 2)
                    {
                        for (int p = 0; p < FileManager.Instance.CurrentFile.PageAnimationCount; p++)
                        {
                            if (FileManager.Instance.CurrentFile.GetPageAnimation(p).isHead)
                            {
                                FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation>() { FileManager.Instance.CurrentFile.GetPageAnimation(p) });
                            }
                        }
                    }
                    else
                    {
                        // This branch removes both head and end animations and goes straight through the
                        // file, not through FileManager as the other branches do.
                        for (int p = FileManager.Instance.CurrentFile.PageAnimationCount - 1; p >= 0; p--)
                        {
                            // Counting down from the last index means each removal leaves the
                            // indexes still to be visited unchanged.
                            FileManager.Instance.CurrentFile.RemovePageAnimation(new List<PageAnimation>() { FileManager.Instance.CurrentFile.GetPageAnimation(p) });
                        }
                    }
                }
                // This step runs whenever the file now holds fewer animations than the before
                // list, whether or not needChange was set, to put back the missing kind.
                if(FileManager.Instance.CurrentFile.PageAnimationCount < prePageAnimation.Count)
                {
                    // n encodes the kinds in the after list by adding 1 for a head entry and 2 for
                    // an end entry. So n=1 means only a head, n=2 only an end, and n=3 one of
                    // each.
                    int n = 0;
                    // Ends up holding the kind of the last animation left in the file (1 for head,
                    // 2 for end), or 0 if the file is empty.
                    int onlyResetId = 0;
                    for (int p = 0; p < listPageAnimation.Count; p++)
                    {
                        if (listPageAnimation[p].isHead)
                        {
                            n = n + 1;
                        }
                        else
                        {
                            n = n + 2;
                        }
                    }
                    // The after list is replaced with the file's remaining animations, and
                    // needChange is set if any remain. A later Redo then works from this state
                    // instead of the original after list.
                    listPageAnimation.Clear();
                    for (int p = 0; p < FileManager.Instance.CurrentFile.PageAnimationCount; p++)
                    {
                        PageAnimation pageAnimation = FileManager.Instance.CurrentFile.GetPageAnimation(p);
                        if (pageAnimation.isHead)
                        {
                            onlyResetId = 1;
                        }
                        else
                        {
                            onlyResetId = 2;
                        }
                        listPageAnimation.Add(pageAnimation);
                        needChange = true;
                    }
                    // Each branch takes the last matching entry of the before list. If none
                    // matches, a list holding null is passed to AddPageAnimation. These additions
                    // go straight to the file rather than through FileManager.
                    if (n == 1)
                    {
                        PageAnimation onlyPageAnimationHead = null;
                        for (int x = 0; x < prePageAnimation.Count; x++)
                        {
                            if (prePageAnimation[x].isHead)
                            {
                                onlyPageAnimationHead = prePageAnimation[x];
                            }
                        }
                        FileManager.Instance.CurrentFile.AddPageAnimation(new List<PageAnimation>() { onlyPageAnimationHead });
                    }
                    else if (n == 2)
                    {
                        PageAnimation onlyPageAnimationEnd = null;
                        for (int x = 0; x < prePageAnimation.Count; x++)
                        {
                            if (!prePageAnimation[x].isHead)
                            {
                                onlyPageAnimationEnd = prePageAnimation[x];
                            }
                        }
                        FileManager.Instance.CurrentFile.AddPageAnimation(new List<PageAnimation>() { onlyPageAnimationEnd });
                    }
                    else  if(n == 3)
                    {
                        // With both kinds in the after list, the kind still in the file decides
                        // what is restored. A remaining head brings back the before end, and a
                        // remaining end brings back the before head. When onlyResetId is 0,
                        // nothing is added.
                        if(onlyResetId == 1)
                        {
                            PageAnimation onlyPageAnimationEnd = null;
                            for (int x = 0; x < prePageAnimation.Count; x++)
                            {
                                if (!prePageAnimation[x].isHead)
                                {
                                    onlyPageAnimationEnd = prePageAnimation[x];
                                }
                            }
                            FileManager.Instance.CurrentFile.AddPageAnimation(new List<PageAnimation>() { onlyPageAnimationEnd });
                        }
                        else if (onlyResetId == 2)
                        {
                            PageAnimation onlyPageAnimationHead = null;
                            for (int x = 0; x < prePageAnimation.Count; x++)
                            {
                                if (prePageAnimation[x].isHead)
                                {
                                    onlyPageAnimationHead = prePageAnimation[x];
                                }
                            }
                            FileManager.Instance.CurrentFile.AddPageAnimation(new List<PageAnimation>() { onlyPageAnimationHead });
                        }
                    }
                }
            }
        }
    }
}
