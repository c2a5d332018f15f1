/*
 * Undo record for deleting one page animation. Only the first entry of the given list is kept.
 * Redo removes the file's first animation of the same kind (head or end), and Undo adds the kept
 * animation back as a begin or end animation.
 */
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.UndoRedo;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    /// <summary>
    /// 页码动画移除操作
    /// </summary>
    class UndoRedoPageAnimationDelete : UndoRedoOperation
    {

        FileInstance fileInstance;//文件实例
        PageAnimation listPageAnimation;//删除前PageAnimation
        bool _isAdd = false;

        public UndoRedoPageAnimationDelete(FileInstance file, List<PageAnimation> pageAnimations)
        {
            this.fileInstance = file;
            // The list must hold at least one entry. Any entries after the first are ignored.
            this.listPageAnimation = pageAnimations[0];
        }

        public override void Redo()
        {
            if (fileInstance != null)
            {
                PageAnimation pageAnimation = null;
                for (int i = 0; i < fileInstance.PageAnimationCount; i++)
                {
                    // Matching uses the isHead flag alone, not the object. If no animation of that
                    // kind exists, a list holding null is passed to RemovePageAnimation.
                    if (fileInstance.GetPageAnimation(i).isHead == listPageAnimation.isHead)
                    {
                        pageAnimation = fileInstance.GetPageAnimation(i);
                        break;
                    }
                }
                FileManager.Instance.RemovePageAnimation(FileManager.Instance.CurrentFile, new List<PageAnimation>() { pageAnimation});
            }
        }

        public override void Undo()
        {
            if (fileInstance != null)
            {
                if (listPageAnimation.isHead)
                {
                    FileManager.Instance.AddBeginPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation);
                }
                else
                {
                    FileManager.Instance.AddEndPageAnimation(FileManager.Instance.CurrentFile, listPageAnimation);
                }
            }
        }
    }
}
