/*
 * Captures an image replacement as one undoable step, in one of two modes chosen from the old
 * items. When the first old item is already an ItemImageComp, the replacement is treated as in
 * place: paths and width/height are stored before and after, and Record builds a resource-path
 * operation plus a size operation for each item. Otherwise the old items are recorded as a
 * deletion and the new items as an addition on the current page, and Record groups those two.
 * SetOldItems must run first, because it sets the mode that SetNewItems and Record read.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using SylaTec;
using SylaTec.UndoRedoOperations;
using EltaTix.UndoRedoOperations;
using GalroRo;
using UnityEngine;
using _3DPPT_IMAGE;

namespace EltaTix.ResReplacer
{
    public class UndoRedoReplaceToImageHandler : IUndoRedoResReplacerHandler
    {
        private List<BaseInstance> _itemList = new List<BaseInstance>();
        private List<string> _oldImagePathList = new List<string>();
        private List<string> _newImagePathList = new List<string>();
        private List<Vector2> _oldSizeList = new List<Vector2>();
        private List<Vector2> _newSizeList = new List<Vector2>();
        /// <summary>
        /// Set by SetOldItems from the type of the first old item; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _selfReplace = false;
        private UndoRedoOperation _undoRedoDelete;
        private UndoRedoOperation _undoRedoAdd;
        public void Record()
        {
            if (_selfReplace)
            {
                // Each list needs one entry per old item; e.g. two old images with only one new
                // item give _newImagePathList a length of 1, so only an error is logged.
                if (_itemList.Count == _oldImagePathList.Count && _itemList.Count == _newImagePathList.Count &&
                _itemList.Count == _oldSizeList.Count && _itemList.Count == _newSizeList.Count)
                {
                    List<UndoRedoOperation> undoRedoOpList = new List<UndoRedoOperation>();
                    for (int i = 0; i < _itemList.Count; i++)
                    {
                        string oldPath = _oldImagePathList[i];
                        string newPath = _newImagePathList[i];
                        Vector2 oldSize = _oldSizeList[i];
                        Vector2 newSize = _newSizeList[i];
                        BaseInstance baseInstance = _itemList[i];

                        UndoRedoItemImageRes undoRedoOp = new UndoRedoItemImageRes(baseInstance as ItemImageComp, oldPath, newPath);

                        // Position, rotation and scale are read now and used as both the old and
                        // the new values, so the size operation changes only width and height.
                        Vector3 localPos = baseInstance.Data.LocalPosition;
                        Vector3 localRot = baseInstance.Data.LocalRotation;
                        Vector3 localScale = baseInstance.Data.LocalScale;
                        UndoRedoItemModify undoRedoSize = new UndoRedoItemModify(FileManager.Instance.CurrentFile, 
                        FileManager.Instance.CurrentFile.CurrentPage, baseInstance, localPos, localRot, localScale, oldSize.x, oldSize.y, localPos, localRot, localScale, newSize.x, newSize.y);

                        // Each item adds two operations, path first and then size, and all are
                        // grouped so that one undo reverts every item.
                        undoRedoOpList.Add(undoRedoOp);
                        undoRedoOpList.Add(undoRedoSize);
                    }

                    UndoRedoMultiOperations undoRedoOperation = new UndoRedoMultiOperations(undoRedoOpList);
                    UndoRedoManager.Instance.AddOperation(undoRedoOperation);

                }
                else
                {
                    Debug.LogError("## Uni Error ## Cls:UndoRedoReplaceToImageHandler Func:Record Info:SelfReplace UndoRedo Fail");
                }
            }
            else
            {
                List<UndoRedoOperation> undoRedoOpList = new List<UndoRedoOperation>();
                // Delete comes before add in the group; the two were built in SetOldItems and
                // SetNewItems.
                undoRedoOpList.Add(_undoRedoDelete);
                undoRedoOpList.Add(_undoRedoAdd);
                UndoRedoMultiOperations undoRedoOperation = new UndoRedoMultiOperations(undoRedoOpList);
                UndoRedoManager.Instance.AddOperation(undoRedoOperation);
            }

        }

        public void SetNewItems(List<BaseInstance> newItems)
        {
            if (null != newItems)
            {
                if (_selfReplace)
                {
                    for (int i = 0; i < newItems.Count; i++)
                    {
                        BaseInstance baseInstance = newItems[i];
                        _newImagePathList.Add(baseInstance.Data.AbsolutePath);
                        // Width and height after replacement, paired by index with the old size
                        // stored in SetOldItems.
                        _newSizeList.Add(new Vector2(baseInstance.Data.Width, baseInstance.Data.Height));
                    }
                }
                else
                {
                    _undoRedoAdd = new UndoRedoItemAdd(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newItems);
                }
            }
        }

        public void SetOldItems(List<BaseInstance> oldItems)
        {
            // A null or empty list leaves all state unchanged, including the mode.
            if (null != oldItems && oldItems.Count > 0)
            {
                _itemList.AddRange(oldItems);
                if(oldItems[0] is ItemImageComp)
                {
                    _selfReplace = true;
                }

                if (_selfReplace)
                {
                    for (int i = 0; i < oldItems.Count; i++)
                    {
                        BaseInstance baseInstance = oldItems[i];
                        _oldImagePathList.Add(baseInstance.Data.AbsolutePath);
                        _oldSizeList.Add(new Vector2(baseInstance.Data.Width, baseInstance.Data.Height));
                    }
                }
                else
                {
                    _undoRedoDelete = new UndoRedoItemDelete(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, oldItems);
                }
            }
        }
    }
}
