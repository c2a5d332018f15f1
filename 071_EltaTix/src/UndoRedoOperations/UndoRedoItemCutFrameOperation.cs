/*
 * Records the local position and size of a cut frame's RectTransform before and after an edit, and
 * writes one of them back on Undo or Redo. The constructor takes the start values and EndRecord
 * the end values. Restoring does not use the stored transform: it finds the frame again under the
 * current cut instance's model by name, applies the values, selects the frame and snapshots the
 * page. With no current cut instance, or no RectTransform frame, nothing happens beyond the base
 * call.
 */
using BasicOperation;
using SylaTec;
using PriviZo.ItemCut;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix.UndoRedoOperations
{

    public class UndoRedoItemCutFrameOperation : PriviZo.UndoRedo.UndoRedoOperation
    {
        /// <summary>
        /// Only localPos and sizeDelta are read back. The transform references are kept alongside
        /// them but are not used on restore.
        /// </summary>
        struct RecordInfo
        {
            public Vector3 localPos;
            public Vector2 sizeDelta;
            public RectTransform shapeRectTrans;
            public Transform imageTrans;
        }

        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;

        public UndoRedoItemCutFrameOperation(RectTransform shapeRectTrans)
        {
            // The vectors are value copies, so later moves of the frame do not change this record.
            _startRecordInfo = new RecordInfo
            {
                shapeRectTrans = shapeRectTrans,
                localPos = new Vector3(shapeRectTrans.localPosition.x, shapeRectTrans.localPosition.y, shapeRectTrans.localPosition.z),
                sizeDelta = new Vector2(shapeRectTrans.sizeDelta.x, shapeRectTrans.sizeDelta.y),
            };

            // imageTrans is the parent when there is one; otherwise it stays null.
            if (_startRecordInfo.shapeRectTrans.parent != null)
            {
                _startRecordInfo.imageTrans = _startRecordInfo.shapeRectTrans.parent;
            }
        }

        public void EndRecord(RectTransform shapeRectTrans)
        {
            _endRecordInfo = new RecordInfo
            {
                shapeRectTrans = shapeRectTrans,
                localPos = new Vector3(shapeRectTrans.localPosition.x, shapeRectTrans.localPosition.y, shapeRectTrans.localPosition.z),
                sizeDelta = new Vector2(shapeRectTrans.sizeDelta.x, shapeRectTrans.sizeDelta.y),
            };

            if (_endRecordInfo.shapeRectTrans.parent != null)
            {
                _endRecordInfo.imageTrans = _endRecordInfo.shapeRectTrans.parent;
            }
        }


        public override void Undo()
        {
            base.Undo();
            ImageCutInstance curentImageCutInstance = ImageCutManager.Instance.CurentCutInstance;
            if (curentImageCutInstance == null)
                return;
            // The frame is looked up by the name "Shape2D=" plus the item id each time, so
            // whatever transform sits under the model now is the one changed.
            Transform frame = curentImageCutInstance.CutData.TransModel.Find("Shape2D=" + curentImageCutInstance.CutData.ItemId);
            if (frame != null)
            {
                RectTransform rectTran = frame as RectTransform;
                if (rectTran != null)
                {
                    rectTran.localPosition = _startRecordInfo.localPos;
                    rectTran.sizeDelta = _startRecordInfo.sizeDelta;

                    // The restored frame becomes the only entry in the new selection list.
                    SelectionManager s = SelectionManager.Instance;
                    List<GameObject> wayPointList = new List<GameObject>();
                    wayPointList.Add(rectTran.gameObject);
                    s.Select(wayPointList);

                    // The snapshot is taken only when a frame was found and restored.
                    SylaTec.SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
        }

        public override void Redo()
        {
            base.Redo();
            ImageCutInstance curentImageCutInstance = ImageCutManager.Instance.CurentCutInstance;
            if (curentImageCutInstance == null)
                return;
            Transform frame = curentImageCutInstance.CutData.TransModel.Find("Shape2D=" + curentImageCutInstance.CutData.ItemId);
            if (frame != null)
            {
                RectTransform rectTran = frame as RectTransform;
                if (rectTran != null)
                {
                    rectTran.localPosition = _endRecordInfo.localPos;
                    rectTran.sizeDelta = _endRecordInfo.sizeDelta;

                    SelectionManager s = SelectionManager.Instance;
                    List<GameObject> wayPointList = new List<GameObject>();
                    wayPointList.Add(rectTran.gameObject);
                    s.Select(wayPointList);

                    SylaTec.SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                }
            }

        }
    }
}
