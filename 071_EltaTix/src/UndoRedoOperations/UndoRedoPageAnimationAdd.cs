/*
 * Undoes and redoes adding a page animation to a file. Redo adds the stored animation at the
 * beginning or the end according to its isHead flag. Undo removes the last animation in the file
 * whose isHead flag matches, which need not be the stored object itself.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoPageAnimationAdd : UndoRedoOperation
    {
        private FileInstance fileInstance;
        private PageAnimation listPageAnimation;

        public UndoRedoPageAnimationAdd(FileInstance file, PageAnimation pageAnimations)
        {
            fileInstance = file;
            listPageAnimation = pageAnimations;
        }


        public override void Redo()
        {
            if (fileInstance != null)
            {
                // isHead decides which end the animation goes to, and undo uses the same flag to
                // pick what to remove.
                if (listPageAnimation.isHead)
                {
                    FileManager.Instance.AddBeginPageAnimation(fileInstance, listPageAnimation);
                }
                else
                {
                    FileManager.Instance.AddEndPageAnimation(fileInstance, listPageAnimation);
                }
            }
        }

        public override void Undo()
        {
            if (fileInstance != null)
            {
                PageAnimation lastPageAnimation = null;
                // Each match overwrites the previous one, so the match with the highest index
                // wins. For example, with isHead values [true, false, true], undoing a head
                // animation removes the one at index 2.
                for (int i = 0; i < fileInstance.PageAnimationCount; i++)
                {
                    if (fileInstance.GetPageAnimation(i).isHead == listPageAnimation.isHead)
                    {
                        lastPageAnimation = fileInstance.GetPageAnimation(i);
                    }
                }
                FileManager.Instance.RemovePageAnimation(fileInstance, new List<PageAnimation>() { lastPageAnimation });
            }
        }
    }
}
