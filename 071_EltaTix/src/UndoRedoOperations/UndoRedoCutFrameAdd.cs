/*
 * Records the start and end of adding an image cut frame and restores either state through the
 * ImageCutEditController resolved from the DI container. The constructor captures the starting
 * item, the cut instance and whether undo returns to the initial state. EndRecord fills the record
 * that Redo reads, so it must be called before Redo. Redo re-applies the cut to the image item,
 * while Undo exits cutting, optionally discards the cut instance and raises OnImageCutUndo. Both
 * directions finish by snapshotting the current page.
 */
using _3DPPT_IMAGE;
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.ItemCut;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoCutFrameAdd : PriviZo.UndoRedo.UndoRedoOperation
    {
        /// <summary>
        /// One side of the operation. isRebackInit is only set on the start record and only read on
        /// the Undo path.
        /// </summary>
        struct RecordInfo
        {
            public bool isRebackInit;
            public ImageCutInstance currentImageCutInstance;
            public ItemImageComp itemImage;
        }

        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;


        public UndoRedoCutFrameAdd(ItemImageComp itemImageCut, ImageCutInstance currentImageCutInstance, bool isInit)
        {
            _startRecordInfo = GetRecordInfo(itemImageCut, currentImageCutInstance);
            _startRecordInfo.isRebackInit = isInit;
        }

        public void EndRecord(ItemImageComp itemImageCut, ImageCutInstance currentImageCutInstance)
        {
            _endRecordInfo = GetRecordInfo(itemImageCut, currentImageCutInstance);
        }

        private RecordInfo GetRecordInfo(ItemImageComp item, ImageCutInstance imageCutInstance)
        {
            return new RecordInfo() { itemImage = item, currentImageCutInstance = imageCutInstance };
        }

        public override void Undo()
        {
            base.Undo();
            SetUndoRedoData(_startRecordInfo, false);
        }

        public override void Redo()
        {
            base.Redo();
            SetUndoRedoData(_endRecordInfo, true);
        }

        /// <summary>
        /// isReDO picks the branch. The item is looked up again from the controller by cut
        /// instance; the record's itemImage field is not read here.
        /// </summary>
        private void SetUndoRedoData(RecordInfo recordInfo, bool isReDO)
        {
            ImageCutInstance curentImageCutInstance = recordInfo.currentImageCutInstance;

            ImageCutEditController imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();

            if (isReDO)
            {
                ItemImageComp itemImageCut = imageCutEditController.GetCutImageItem(curentImageCutInstance);
                if (itemImageCut != null)
                {
                    Transform image = curentImageCutInstance.CutData.TransModel.Find("Shape2D=" + curentImageCutInstance.CutData.ItemId);
                    // If the frame child named "Shape2D=" plus the item id is still under the
                    // model, the image is recovered before the cut is re-applied.
                    if (image)
                    {
                        ImageCutManager.Instance.RecoverImage(curentImageCutInstance);
                    }

                    try
                    {
                        // The image returns to its original size first, then ItemCutInvoke applies
                        // the cut data with the Redo operation type, and only then is the shape
                        // info set.
                        curentImageCutInstance.RebackOriImageSize();
                        imageCutEditController.ItemCutInvoke(curentImageCutInstance.CutData, itemImageCut, ImageCutEditController.CutOperateType.Redo);
                        imageCutEditController.SetShapeItemInfo(itemImageCut, true, false);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log($"## Uni Output ## module:3DPPTEditor cls:UndoRedoCutFrameAdd func:SetUndoRedoData info: " + e);
                    }
                }
                else
                {
                    Debug.Log($"## Uni Output ## module:3DPPTEditor cls:UndoRedoCutFrameAdd func:SetUndoRedoData info: itemImage is null!");
                }
            }
            else
            {
                ItemImageComp itemImageCut = imageCutEditController.GetCutImageItem(curentImageCutInstance);
                // When the start record marks a return to the initial state, the rank list for
                // this item id is emptied (if one exists) and the cut instance is removed from
                // ImageCutManager by item id.
                if (recordInfo.isRebackInit)
                {
                    if (imageCutEditController.cutInstanceRankLists.ContainsKey(curentImageCutInstance.CutData.ItemId))
                    {
                        imageCutEditController.cutInstanceRankLists[curentImageCutInstance.CutData.ItemId].Clear();
                    }

                    ImageCutManager.Instance.RemoveCutInstance(curentImageCutInstance.CutData.ItemId);
                }

                if (itemImageCut != null)
                {
                    imageCutEditController.ExitImageCutting(curentImageCutInstance, false);
                    // SyncData runs only when MarkInstanceID is zero.
                    if (curentImageCutInstance.CutData.MarkInstanceID == 0)
                    {
                        itemImageCut.SyncData();
                    }

                    bool inCutIned = false;

                    // The flag is true when both cut dimensions lie within 0.6 of the original
                    // image size. For example, a 100.4 × 50 cut on a 100 × 50 image gives
                    // differences 0.4 and 0, so the flag is true; a width of 101 gives 1 and the
                    // flag stays false.
                    if (Mathf.Abs(curentImageCutInstance.CutData.CutSize.x - curentImageCutInstance.CutData.ImgoriginWidth) < 0.6f
                    && Mathf.Abs(curentImageCutInstance.CutData.CutSize.y - curentImageCutInstance.CutData.ImgoriginHeight) < 0.6f)
                    {
                        inCutIned = true;
                    }

                    // Listeners receive the item and that flag. With no subscriber, nothing is
                    // raised.
                    if (imageCutEditController.OnImageCutUndo != null)
                    {
                        imageCutEditController.OnImageCutUndo(itemImageCut, inCutIned);
                    }
                }
                else
                {
                    Debug.Log($"## Uni Output ## module:3DPPTEditor cls:UndoRedoCutFrameAdd func:SetUndoRedoData info: itemImage is null!");
                }
            }

            // The page snapshot is taken on both paths, including when the item lookup returned
            // null.
            SylaTec.SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
        }
    }
}
