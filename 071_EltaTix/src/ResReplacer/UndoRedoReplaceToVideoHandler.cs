/*
 * Captures a video replacement as one undoable step. If the first old item is an ItemVideo, the
 * replacement is in place: SetOldItems and SetNewItems store absolute paths and width/height per
 * item, and Record emits a video-path operation and a size operation for each item. For any other
 * first item, the old items become a deletion and the new ones an addition on the current page,
 * which Record groups. The mode is fixed by SetOldItems, so it has to be called before SetNewItems
 * and Record.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using SylaTec;
using SylaTec.UndoRedoOperations;
using EltaTix.UndoRedoOperations;
using GalroRo;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public class UndoRedoReplaceToVideoHandler : IUndoRedoResReplacerHandler
    {
        private List<BaseInstance> _itemList = new List<BaseInstance>();
        private List<string> _oldVideoPathList = new List<string>();
        private List<string> _newVideoPathList = new List<string>();
        private List<Vector2> _oldSizeList = new List<Vector2>();
        private List<Vector2> _newSizeList = new List<Vector2>();
        /// <summary>
        /// Decided only by the first old item, so a list mixing videos and other items follows the
        /// mode of its head.
        /// </summary>
        private bool _selfReplace = false;
        private UndoRedoOperation _undoRedoDelete;
        private UndoRedoOperation _undoRedoAdd;
        public void Record()
        {
            if (_selfReplace)
            {
                // The lists must match by index; e.g. three old videos with only two new items
                // recorded fail the check and log an error instead.
                if (_itemList.Count == _oldVideoPathList.Count && _itemList.Count == _newVideoPathList.Count &&
                _itemList.Count == _oldSizeList.Count && _itemList.Count == _newSizeList.Count)
                {
                    List<UndoRedoOperation> undoRedoOpList = new List<UndoRedoOperation>();
                    for (int i = 0; i < _itemList.Count; i++)
                    {
                        string oldPath = _oldVideoPathList[i];
                        string newPath = _newVideoPathList[i];
                        Vector2 oldSize = _oldSizeList[i];
                        Vector2 newSize = _newSizeList[i];
                        BaseInstance baseInstance = _itemList[i];

                        UndoRedoItemVideoRes undoRedoOp = new UndoRedoItemVideoRes(baseInstance as ItemVideo, oldPath, newPath);

                        // Transform values come from the item's current data and fill both sides,
                        // leaving width and height as the only change the size operation undoes.
                        Vector3 localPos = baseInstance.Data.LocalPosition;
                        Vector3 localRot = baseInstance.Data.LocalRotation;
                        Vector3 localScale = baseInstance.Data.LocalScale;

                        UndoRedoItemModify undoRedoSize = new UndoRedoItemModify(FileManager.Instance.CurrentFile,
                            FileManager.Instance.CurrentFile.CurrentPage, baseInstance, localPos, localRot, localScale, oldSize.x, oldSize.y, localPos, localRot, localScale, newSize.x, newSize.y);

                        // For each item the path change precedes the size change, and the whole
                        // list becomes one entry in UndoRedoManager.
                        undoRedoOpList.Add(undoRedoOp);
                        undoRedoOpList.Add(undoRedoSize);
                    }

                    UndoRedoMultiOperations undoRedoOperation = new UndoRedoMultiOperations(undoRedoOpList);
                    UndoRedoManager.Instance.AddOperation(undoRedoOperation);
                }
                else
                {
                    Debug.LogError("## Uni Error ## Cls:UndoRedoReplaceToVideoHandler Func:Record Info:SelfReplace UndoRedo Fail");
                }
            }
            else
            {
                List<UndoRedoOperation> undoRedoOpList = new List<UndoRedoOperation>();
                // Deleting the old items is ordered ahead of adding the new ones inside the single
                // grouped operation.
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
                        _newVideoPathList.Add(baseInstance.Data.AbsolutePath);
                        // Each new size pairs by index with the old size stored in SetOldItems.
                        _newSizeList.Add(new Vector2(baseInstance.Data.Width, baseInstance.Data.Height));
                    }
                }
                else
                {
                    // In this mode the new items are captured as a single addition on the current
                    // page.
                    _undoRedoAdd = new UndoRedoItemAdd(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, newItems);
                }
            }
        }

        public void SetOldItems(List<BaseInstance> oldItems)
        {
            // Null or empty input is ignored and leaves the mode false.
            if (null != oldItems && oldItems.Count > 0)
            {
                _itemList.AddRange(oldItems);
                if (oldItems[0] is ItemVideo)
                {
                    _selfReplace = true;
                }

                if (_selfReplace)
                {
                    for (int i = 0; i < oldItems.Count; i++)
                    {
                        BaseInstance baseInstance = oldItems[i];
                        _oldVideoPathList.Add(baseInstance.Data.AbsolutePath);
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
