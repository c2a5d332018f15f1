/*
 * Records one item's local position, Euler rotation, scale, width and height before and after an
 * edit, so the change can be undone and redone. The constructor does not apply the new values; it
 * syncs the item's data and fires the item-modify notification. Undo and Redo each write one set
 * of values to the item's scene transform, take a page snapshot, copy the same values into the
 * item's data, and then notify FileManager.
 */
using System.Collections.Generic;
using UnityEngine;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using GalroRo;
using PriviZo.PPTPage;
using PriviZo.PPTFile;
using SylaTec;
using PriviZo;

namespace SylaTec
{
    public class UndoRedoItemModify : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// File and page are only null-checked and passed to the notifications; the edited state
        /// lives entirely on the item.
        /// </summary>
        private FileInstance fileInstance;
        private PageInstance pageInstance;
        private BaseInstance itemInstance;

        private Vector3 oldLocalPosition;
        private Vector3 oldLocalRotation;
        private Vector3 oldLocalScale;

        private Vector3 newLocalPosition;
        private Vector3 newLocalRotation;
        private Vector3 newLocalScale;

        public BaseInstance ItemInstance { get { return itemInstance; } }

        /// <summary>
        /// Both edit lists are new one-element lists holding the same item, so callers may modify
        /// them freely.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                List<BaseInstance> undoList = new List<BaseInstance>();
                undoList.Add(itemInstance);

                return undoList;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                List<BaseInstance> redoList = new List<BaseInstance>();
                redoList.Add(itemInstance);

                return redoList;
            }
        }

        public Vector3 OldLocalPosition { get { return oldLocalPosition; } }
        public Vector3 OldLocalRotation { get { return oldLocalRotation; } }
        public Vector3 OldLocalScale { get { return oldLocalScale; } }
        public float OldWidth { get { return oldWidth; } }
        public float OldHeight { get { return oldHeight; } }

        public Vector3 NewLocalPosition { get { return newLocalPosition; } }
        public Vector3 NewLocalRotation { get { return newLocalRotation; } }
        public Vector3 NewLocalScale { get { return newLocalScale; } }
        public float NewWidth { get { return newWidth; } }
        public float NewHeight { get { return newHeight; } }
        /// <summary>
        /// Width and height start at 0, but the constructor always overwrites them.
        /// </summary>
        private float oldWidth = 0;
        private float oldHeight = 0;
        private float newWidth = 0;
        private float newHeight = 0;

        public UndoRedoItemModify(FileInstance file, PageInstance page, BaseInstance item, Vector3 oldLocalPosition,Vector3 oldLocalRotation, Vector3 oldLocalScale,float oldWidth,float oldHeight,Vector3 newLocalPosition, Vector3 newLocalRotation, Vector3 newLocalScale,float newWidth,float newHeight)
        {
            this.fileInstance = file;
            this.pageInstance = page;
            this.itemInstance = item;
           
            this.oldLocalPosition = oldLocalPosition;
            this.oldLocalRotation = oldLocalRotation;
            this.oldLocalScale = oldLocalScale;
            this.oldWidth = oldWidth;
            this.oldHeight = oldHeight;

            this.newLocalPosition = newLocalPosition;
            this.newLocalRotation = newLocalRotation;
            this.newLocalScale = newLocalScale;
            this.newWidth = newWidth;
            this.newHeight = newHeight;
            // The item must be non-null here, because SyncData is called on it without a check,
            // unlike in the guarded Undo and Redo.
            itemInstance.SyncData();

            //保存撤销重做步骤后必须调用item修改通知
            FileManager.Instance.InvokeItemModify(fileInstance, pageInstance, new List<BaseInstance> { itemInstance });
        }

        public bool HaveChange()
        {
            // Because of the parentheses, this returns true when position, rotation, scale or
            // width differ, or when height differs. Unity's Vector3 == tolerates tiny differences,
            // while the float widths and heights compare exactly. Example: an identical transform
            // and width with height going from 50 to 60 gives true.
            return !(oldLocalPosition == newLocalPosition && oldLocalRotation == newLocalRotation
                && oldLocalScale == newLocalScale && oldWidth == newWidth) || oldHeight != newHeight;
        }

        public override void Redo()
        {
            // If any reference is null, Redo does nothing at all, not even the notification.
            if (fileInstance != null && pageInstance != null && itemInstance != null)
            {
                // Without a Root, only the data is updated.
                if (itemInstance.Root != null)
                {
                    itemInstance.Root.transform.localPosition = newLocalPosition;
                    itemInstance.Root.transform.localEulerAngles = newLocalRotation;
                    itemInstance.Root.transform.localScale = newLocalScale;
                    // Width and height reach the scene only through sizeDelta, so a plain
                    // Transform keeps its size and only the data records it.
                    if (itemInstance.Root.transform is RectTransform)
                    {
                        RectTransform content = itemInstance.Root.transform as RectTransform;
                        content.sizeDelta = new Vector2(newWidth, newHeight);
                    }
                    // The page snapshot is taken right after the scene transform changes and
                    // before the data is written.
                    SnapshotHelper.SnapshotPage(pageInstance);
                }

                if (itemInstance.Data != null)
                {
                    itemInstance.Data.LocalPosition = newLocalPosition;
                    itemInstance.Data.LocalRotation = newLocalRotation;
                    itemInstance.Data.LocalScale = newLocalScale;
                    itemInstance.Data.Width = newWidth;
                    itemInstance.Data.Height = newHeight;
                }

                // Notifying last means listeners see both the scene and the data already in the
                // new state.
                FileManager.Instance.InvokeItemModify(fileInstance, pageInstance, new List<BaseInstance> { itemInstance });
            }
        }

        public override void Undo()
        {
            // Undo takes the same steps as Redo in the same order, using the old values.
            if (fileInstance != null && pageInstance != null && itemInstance != null)
            {
                if (itemInstance.Root != null)
                {
                    itemInstance.Root.transform.localPosition = oldLocalPosition;
                    itemInstance.Root.transform.localEulerAngles = oldLocalRotation;
                    itemInstance.Root.transform.localScale = oldLocalScale;
                    if (itemInstance.Root.transform is RectTransform)
                    {
                        RectTransform content = itemInstance.Root.transform as RectTransform;
                        content.sizeDelta = new Vector2(oldWidth, oldHeight);
                    }
                    SnapshotHelper.SnapshotPage(pageInstance);
                }

                if (itemInstance.Data != null)
                {
                    itemInstance.Data.LocalPosition = oldLocalPosition;
                    itemInstance.Data.LocalRotation = oldLocalRotation;
                    itemInstance.Data.LocalScale = oldLocalScale;
                    itemInstance.Data.Width = oldWidth;
                    itemInstance.Data.Height = oldHeight;
                }

                FileManager.Instance.InvokeItemModify(fileInstance, pageInstance, new List<BaseInstance> { itemInstance });
            }
        }
    }
}
