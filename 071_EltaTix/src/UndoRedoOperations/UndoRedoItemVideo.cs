/*
 * Snapshots a video item's playback settings before and after an edit and reapplies one snapshot
 * on undo or redo. StartRecord and EndRecord each build a RecordInfo holding the item and a new
 * VideoInfoRecord copied from the item's ItemVideoData. Undo restores the start snapshot and Redo
 * the end one, both only when IsVaild sees both snapshots. Restoring goes through the item's
 * SetMediaPlr methods instead of writing the data fields back. Only playback settings are
 * captured; size and scale are not.
 */
using System.Collections.Generic;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using UnityEngine;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemVideo : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// Default struct values leave ItemVideo null until the matching record call, which IsVaild
        /// and the edit-item lists rely on.
        /// </summary>
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;

        /// <summary>
        /// Builds a new one-element list from the start snapshot's item on each read, or returns
        /// null before StartRecord.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (this._startRecordInfo.ItemVideo != null)
                {
                    List<BaseInstance> redoEditItems = new List<BaseInstance>();
                    redoEditItems.Add(this._startRecordInfo.ItemVideo);
                    return redoEditItems;
                }

                return null;
            }
        }

        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (this._endRecordInfo.ItemVideo != null)
                {
                    List<BaseInstance> undoEditItems = new List<BaseInstance>();
                    undoEditItems.Add(this._endRecordInfo.ItemVideo);
                    return undoEditItems;
                }

                return null;
            }
        }

        public void StartRecord(ItemVideo itemVideo)
        {
            this._startRecordInfo = GetRecordInfo(itemVideo);
        }

        public void EndRecord(ItemVideo itemVideo)
        {
            this._endRecordInfo = GetRecordInfo(itemVideo);
        }

        public bool IsVaild()
        {
            return this._startRecordInfo.ItemVideo != null && this._endRecordInfo.ItemVideo != null;
        }

        /// <summary>
        /// itemVideo must be non-null, because RecordVideoInfo reads ItemVideoData straight away.
        /// </summary>
        private RecordInfo GetRecordInfo(ItemVideo itemVideo)
        {
            RecordInfo info = new RecordInfo();
            info.ItemVideo = itemVideo;
            info.videoInfoRecord = new VideoInfoRecord();
            RecordVideoInfo(itemVideo, info.videoInfoRecord);
            return info;
        }

        public override void Undo()
        {
            base.Undo();
            // Without both snapshots Undo only runs the base behaviour.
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
            SetItemVideoRecord(recordInfo.ItemVideo, recordInfo.videoInfoRecord);
        }

        /// <summary>
        /// A class, so each snapshot needs its own instance; GetRecordInfo creates one per call so
        /// EndRecord cannot alter the start snapshot.
        /// </summary>
        private class VideoInfoRecord
        {
            public int startMode;
            public int showType;
            public bool isWindowed;
            public bool switchEffect;
            public bool isLoop;
            public bool hidePlayer;
        }

        private struct RecordInfo
        {
            public ItemVideo ItemVideo;
            public VideoInfoRecord videoInfoRecord;
        }

        private void RecordVideoInfo(ItemVideo itemVideo, VideoInfoRecord videoInfoRecord)
        {
            // Start setting and media mode are stored as ints and cast to PLAYING_SETTING and
            // MEDIA_MODE when restored.
            videoInfoRecord.startMode = (int) itemVideo.ItemVideoData.StartSetting;
            videoInfoRecord.showType = (int) itemVideo.ItemVideoData.MediaMode;
            // Only a FullScreenMode of 0 counts as windowed; any other value is stored as false.
            if (itemVideo.ItemVideoData.FullScreenMode == 0)
            {
                videoInfoRecord.isWindowed = true;
            }
            else
            {
                videoInfoRecord.isWindowed = false;
            }

            videoInfoRecord.switchEffect = itemVideo.ItemVideoData.IsSwitchEffect;
            videoInfoRecord.isLoop = itemVideo.ItemVideoData.bLoop;
            videoInfoRecord.hidePlayer = itemVideo.ItemVideoData.bCtrlsHide;
        }

        private void SetItemVideoRecord(ItemVideo itemVideo, VideoInfoRecord videoInfoRecord)
        {
            itemVideo.SetMediaPlrStartMode((PLAYING_SETTING) videoInfoRecord.startMode);
            itemVideo.SetMediaPlrMode((MEDIA_MODE) videoInfoRecord.showType);
            // The full-screen mode comes back as 0 or 1, so a recorded 0 returns as 0 and any
            // nonzero mode, say 2, returns as 1.
            itemVideo.SetMediaPlrFullScreenData(videoInfoRecord.isWindowed ? 0 : 1);
            itemVideo.SetMediaPlrSwitchEffect(videoInfoRecord.switchEffect);
            itemVideo.SetMediaPlrLoop(videoInfoRecord.isLoop);
            itemVideo.SetMediaPlrCtrlHide(videoInfoRecord.hidePlayer);
        }
    }
}
