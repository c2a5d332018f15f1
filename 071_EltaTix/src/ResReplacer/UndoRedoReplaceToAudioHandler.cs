/*
 * Collects before-and-after audio state around a replacement and pushes it as one undoable step.
 * SetOldItems stores the items with their titles and absolute paths, and SetNewItems stores the
 * titles and paths after replacement. Record zips the five lists by index into one audio operation
 * per item, wrapped in a multi-operation. Calls are expected in the order old, new, Record. Record
 * empties every list either way, so the same instance can capture the next replacement.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using SylaTec;
using SylaTec.UndoRedoOperations;
using EltaTix.UndoRedoOperations;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public class UndoRedoReplaceToAudioHandler : IUndoRedoResReplacerHandler
    {
        private List<string> _oldTitleList = new List<string>();
        private List<string> _newTitleList = new List<string>();
        private List<string> _oldResList = new List<string>();
        private List<string> _newResList = new List<string>();
        private List<BaseInstance> _itemList = new List<BaseInstance>();
        public void Record()
        {
            // The lists must be index-aligned; e.g. three old items of which two are ItemAudio
            // give _itemList a count of 3 but _oldTitleList a count of 2, so nothing is recorded
            // and an error is logged.
            if (_itemList.Count == _oldTitleList.Count && _itemList.Count == _newTitleList.Count &&
                _itemList.Count == _oldResList.Count && _itemList.Count == _newResList.Count)
            {
                List<UndoRedoOperation> undoRedoOpList = new List<UndoRedoOperation>();
                for (int i = 0; i < _itemList.Count; i++)
                {
                    BaseInstance baseInstance = _itemList[i];
                    string oldTitle = _oldTitleList[i];
                    string newTitle = _newTitleList[i];
                    string oldRes = _oldResList[i];
                    string newRes = _newResList[i];
                    UndoRedoItemAudioRes undoRedoOp = new UndoRedoItemAudioRes(baseInstance as ItemAudio, oldTitle, newTitle, oldRes, newRes);
                    undoRedoOpList.Add(undoRedoOp);
                }

                UndoRedoMultiOperations undoRedoOperation = new UndoRedoMultiOperations(undoRedoOpList);
                UndoRedoManager.Instance.AddOperation(undoRedoOperation);
            }
            else
            {
                Debug.LogError("## Uni Error ## Cls:UndoRedoReplaceToAudioHandler Func:Record Info:Fail");
            }
            // Clearing runs on success and failure alike, so a failed capture does not carry into
            // the next one.
            _itemList.Clear();
            _oldTitleList.Clear();
            _newTitleList.Clear();
            _oldResList.Clear();
            _newResList.Clear();
        }

        public void SetNewItems(List<BaseInstance> newItems)
        {
            if (null != newItems)
            {
                for (int i = 0; i < newItems.Count; i++)
                {
                    BaseInstance newItem = newItems[i];
                    // Non-audio items are skipped here, so newItems must line up one-to-one and in
                    // order with the old audio items.
                    if(newItem is PriviZo.MediaComponent.ItemAudio)
                    {
                        PriviZo.MediaComponent.ItemAudio audio = newItem as PriviZo.MediaComponent.ItemAudio;
                        _newTitleList.Add(audio.FileTitle);
                        _newResList.Add(audio.ItemDataAudio.AbsolutePath);
                    }
                }
            }
        }

        public void SetOldItems(List<BaseInstance> oldItems)
        {
            if (null != oldItems)
            {
                // Every old item enters _itemList, audio or not, while only an ItemAudio adds
                // title and path entries.
                _itemList.AddRange(oldItems);
                for (int i = 0; i < oldItems.Count; i++)
                {
                    BaseInstance item = oldItems[i];
                    if(item is PriviZo.MediaComponent.ItemAudio)
                    {
                        PriviZo.MediaComponent.ItemAudio audio = item as PriviZo.MediaComponent.ItemAudio;
                        _oldTitleList.Add(audio.FileTitle);
                        _oldResList.Add(audio.ItemDataAudio.AbsolutePath);
                    }
                }
            }
        }
    }
}
