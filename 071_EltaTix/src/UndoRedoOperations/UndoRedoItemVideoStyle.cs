/*
 * Snapshots the style ID and local scale of a set of video items before and after a style change,
 * and writes one snapshot back on undo or redo. StartRecord and EndRecord each build a fresh list
 * from the given videos, and SetUndoRedoData sets the scale before applying the style ID. The two
 * item lists are built from the recorded video references.
 */
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using UnityEngine;

namespace EltaTix.UndoRedoOperations
{
    using PriviZo.UndoRedo;
    using SylaTec.UndoRedoOperations;

    public class UndoRedoItemVideoStyle : UndoRedoOperation,IUndoRedoItemOperation
    {
        /// <summary>
        /// One entry per video, holding the values that SetUndoRedoData restores.
        /// </summary>
        private struct RecordInfo{
            public ItemVideo itemVideo;
            public int videoStyleID;
            public Vector3 localeScale;
        }
        
        private List<RecordInfo> _startRecordInfoList;
        private List<RecordInfo> _endRecordInfoList;

        /// <summary>
        /// Builds a new list on each call from the videos in the start snapshot, and returns null
        /// before StartRecord.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (_startRecordInfoList != null)
                {
                    List<BaseInstance> rslt = new List<BaseInstance>();
                    foreach (RecordInfo recordInfo in this._startRecordInfoList)
                    {
                        rslt.Add(recordInfo.itemVideo);
                    }
                    return rslt;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a new list from the videos in the end snapshot, and returns null before
        /// EndRecord.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_endRecordInfoList != null)
                {
                    List<BaseInstance> rslt = new List<BaseInstance>();
                    foreach (RecordInfo recordInfo in this._endRecordInfoList)
                    {
                        rslt.Add(recordInfo.itemVideo);
                    }
                    return rslt;
                }
                return null;
            }
        }

        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                SetUndoRedoData(this._startRecordInfoList);
            }
        }

        public override void Redo()
        {
            base.Redo();

            if (IsVaild())
            {
                SetUndoRedoData(this._endRecordInfoList);
            }
        }
        
        /// <summary>
        /// Replaces any earlier start snapshot; each video's values are read at the moment of this
        /// call.
        /// </summary>
        public void StartRecord(List<ItemVideo> itemVideoList)
        {
            this._startRecordInfoList = new List<RecordInfo>();
            foreach (ItemVideo itemVideo in itemVideoList)
            {
                this._startRecordInfoList.Add(GetRecordInfo(itemVideo));
            }
        }
        
        public void EndRecord(List<ItemVideo> itemVideoList)
        {
            this._endRecordInfoList = new List<RecordInfo>();
            foreach (ItemVideo itemVideo in itemVideoList)
            {
                this._endRecordInfoList.Add(GetRecordInfo(itemVideo));
            }
        }

        /// <summary>
        /// Null video entries are skipped. Scale is written to the video data before SetVideoStyle
        /// is called with the recorded ID.
        /// </summary>
        private void SetUndoRedoData(List<RecordInfo> recordInfos)
        {
            foreach (RecordInfo recordInfo in recordInfos)
            {
                if (recordInfo.itemVideo != null)
                {
                    recordInfo.itemVideo.ItemVideoData.LocalScale = recordInfo.localeScale;
                    recordInfo.itemVideo.SetVideoStyle(recordInfo.videoStyleID);
                }
            }
        }

        private RecordInfo GetRecordInfo(ItemVideo itemVideo)
        {
            return new RecordInfo()
            {
                itemVideo = itemVideo,
                videoStyleID = itemVideo.ItemVideoData.videoStyleID,
                localeScale = itemVideo.ItemVideoData.LocalScale,
            };
        }

        /// <summary>
        /// Returns true unconditionally, so Undo and Redo always apply their snapshot.
        /// </summary>
        private bool IsVaild()
        {
            return true;
        }
    }
}
