/*
 * Captures an audio item's size, scale and playback settings before and after an edit, then writes
 * one of those snapshots back. StartRecord takes the first snapshot and EndRecord the second. Undo
 * reapplies the start snapshot and Redo the end one, but only once both exist. Each snapshot gets
 * its own settings object, so the two never share mutable state.
 */
using System.Collections.Generic;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using UnityEngine;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemAudio : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// RecordInfo is a struct, so until StartRecord or EndRecord runs, its ItemAudio is null;
        /// IsVaild and the edit-item lists test for that.
        /// </summary>
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;

        /// <summary>
        /// Builds a new one-element list from the item captured by StartRecord on every read, or
        /// returns null before any start snapshot exists.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (this._startRecordInfo.ItemAudio != null)
                {
                    List<BaseInstance> redoEditItems = new List<BaseInstance>();
                    redoEditItems.Add(this._startRecordInfo.ItemAudio);
                    return redoEditItems;
                }

                return null;
            }
        }

        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (this._endRecordInfo.ItemAudio != null)
                {
                    List<BaseInstance> undoEditItems = new List<BaseInstance>();
                    undoEditItems.Add(this._endRecordInfo.ItemAudio);
                    return undoEditItems;
                }

                return null;
            }
        }

        public void StartRecord(ItemAudio itemAudio)
        {
            this._startRecordInfo = GetRecordInfo(itemAudio);
        }

        public void EndRecord(ItemAudio itemAudio)
        {
            this._endRecordInfo = GetRecordInfo(itemAudio);
        }

        public bool IsVaild()
        {
            return this._startRecordInfo.ItemAudio != null && this._endRecordInfo.ItemAudio != null;
        }

        /// <summary>
        /// itemAudio must be non-null, since its Data is read straight away.
        /// </summary>
        private RecordInfo GetRecordInfo(ItemAudio itemAudio)
        {
            RecordInfo info = new RecordInfo();
            info.ItemAudio = itemAudio;
            info.AudioInfoRecord = new AudioInfoRecord();
            info.width = itemAudio.Data.Width;
            info.height = itemAudio.Data.Height;
            info.scale = itemAudio.Data.LocalScale;
            RecordAudioInfo(itemAudio, info.AudioInfoRecord);
            return info;
        }

        public override void Undo()
        {
            base.Undo();
            // When either snapshot is missing, Undo only runs the base behaviour.
            if (IsVaild())
            {
                SetUndoRedoData(this._startRecordInfo);
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (IsVaild())
            {
                SetUndoRedoData(this._endRecordInfo);
            }
        }

        private void SetUndoRedoData(RecordInfo recordInfo)
        {
            // Width and height read from the item's data become the root RectTransform's
            // sizeDelta, so 320 and 60 are applied as Vector2(320, 60).
            recordInfo.ItemAudio.Root.GetComponent<RectTransform>().sizeDelta = new Vector2(recordInfo.width, recordInfo.height);
            recordInfo.ItemAudio.Root.transform.localScale = recordInfo.scale;
            SetItemAudioRecord(recordInfo.ItemAudio, recordInfo.AudioInfoRecord);
        }

        private class AudioInfoRecord
        {
            public int startMode;
            public bool isLoop;
            public bool acrossSlider;
            public bool hideOnPlay;
        }

        private struct RecordInfo
        {
            public ItemAudio ItemAudio;
            public AudioInfoRecord AudioInfoRecord;
            public float width;
            public float height;
            public Vector3 scale;
        }

        private void RecordAudioInfo(ItemAudio itemAudio, AudioInfoRecord AudioInfoRecord)
        {
            // The start type is kept as an int and cast back to AudioStartType in
            // SetItemAudioRecord.
            AudioInfoRecord.startMode = (int) itemAudio.StartType;
            AudioInfoRecord.acrossSlider = itemAudio.IsCrossPPTPlay;
            AudioInfoRecord.isLoop = itemAudio.IsLoop;
            AudioInfoRecord.hideOnPlay = itemAudio.IsHideWhenPlay;
        }

        private void SetItemAudioRecord(ItemAudio itemAudio, AudioInfoRecord AudioInfoRecord)
        {
            itemAudio.StartType = (AudioStartType) AudioInfoRecord.startMode;
            itemAudio.IsCrossPPTPlay = AudioInfoRecord.acrossSlider;
            // Loop is restored through SetMediaPlrLoop rather than the IsLoop property it was read
            // from.
            itemAudio.SetMediaPlrLoop(AudioInfoRecord.isLoop);
            itemAudio.IsHideWhenPlay = AudioInfoRecord.hideOnPlay;
        }
    }
}
