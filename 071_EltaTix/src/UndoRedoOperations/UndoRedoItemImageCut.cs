/*
 * Undoes and redoes an image cut by replaying it through the image-cut edit controller resolved
 * from the dependency container. The constructor captures the image and cut instance at the start,
 * and EndRecord captures them at the end, optionally flagging both records as an exit from cut
 * mode. Redo looks up the image for the end instance, then either exits cutting or restores the
 * image and confirms the cut again. Undo restores the end instance's image to its original size
 * and, unless cutting was exited, removes that cut's data and instance from the controller. Every
 * run ends with a page snapshot.
 */
using UnityEngine;
using Autofac;
using PriviZo.UndoRedo;
using PriviZo.ItemCut;
using _3DPPT_IMAGE;
using SylaTec;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemImageCut : UndoRedoOperation
    {
        struct RecordInfo
        {
            public bool isRebackInit;//是否要求还原初始裁剪(回退时撤回全部操作)
            /// <summary>
            /// EndRecord sets this on both records when cutting was exited. Redo then takes the
            /// exit path, and undo keeps the cut data in place.
            /// </summary>
            public bool isExit;
            public ItemImageComp itemImage;
            public PriviZo.ItemCut.ImageCutInstance currentImageCutInstance;
        }
        RecordInfo _startRecordInfo;
        RecordInfo _endRecordInfo;

        public UndoRedoItemImageCut(ItemImageComp itemImageCut, PriviZo.ItemCut.ImageCutInstance currentImageCutInstance, bool isInit)
        {
            // Only the start record receives isRebackInit; GetRecordInfo leaves isExit false until
            // EndRecord changes it.
            _startRecordInfo = GetRecordInfo(itemImageCut, currentImageCutInstance);
            _startRecordInfo.isRebackInit = isInit;
        }

        public void EndRecord(ItemImageComp itemImageCut, PriviZo.ItemCut.ImageCutInstance currentImageCutInstance, bool isExit = false)
        {
            _endRecordInfo = GetRecordInfo(itemImageCut, currentImageCutInstance);
            // When isExit is false, the new end record has isExit false and the start record keeps
            // whatever flag it already had.
            if(isExit)
            {
                _endRecordInfo.isExit = isExit;
                _startRecordInfo.isExit = isExit;
            }
        }

        private RecordInfo GetRecordInfo(ItemImageComp item, PriviZo.ItemCut.ImageCutInstance imageCutInstance)
        {
            RecordInfo info = new RecordInfo()
            {
                itemImage = item,
                currentImageCutInstance = imageCutInstance,
            };
            return info;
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

        private void SetUndoRedoData(RecordInfo recordInfo, bool isReDO)
        {
//=====[1.1.1]若裁掉时未创建图片的（如直接裁成一个点）直接退出裁图功能
            ImageCutInstance tempInstance = recordInfo.currentImageCutInstance;
            // The controller is resolved from the container on each call instead of being held by
            // the operation.
            var controller = DependencyInjection.Container.Resolve<ImageCutEditController>();
            if(isReDO)
            {
                // Redo continues only when the controller maps the end instance to an image;
                // otherwise it just logs.
                ItemImageComp item = controller.GetCutImageItem(tempInstance);
                if(item != null)
                {
                    if(recordInfo.isExit)
                    {
                        controller.ExitImageCutting(tempInstance, true);
                    }
                    else
                    {
                        bool isContainShape = false;
                        // A child transform named "Shape2D=" followed by the item id marks a shape
                        // already on the cut model, and only then is the image recovered before
                        // resizing.
                        Transform shapeTrans = tempInstance.CutData.TransModel.Find("Shape2D=" + tempInstance.CutData.ItemId);
                        if(shapeTrans)
                        {
                            isContainShape = true;
                        }
                        if(isContainShape)
                        {
                            ImageCutManager.Instance.RecoverImage(tempInstance);
                        }
                        // The image is reset to its original size before the cut data is reapplied
                        // and confirmed with Redo as the operation type.
                        tempInstance.RebackOriImageSize();
                        controller.ItemCutInvoke(tempInstance.CutData, item, ImageCutEditController.CutOperateType.Redo);
                        // Cut mode is turned on only around ConfirmCut and turned off right after
                        // it, so the redo leaves the editor outside cut mode.
                        controller.IsImageCutMode = true;
                        controller.ConfirmCut(ImageCutEditController.CutOperateType.Redo, false, false, false);
                        controller.IsImageCutMode = false;
                        DependencyInjection.Container.Resolve<ImageCutEditController>().SetShapeItemInfo(item, false, true);
                        // The selection is cleared once the redo has been applied.
                        DependencyInjection.Container.Resolve<ItemSelection>().Select(null);
                    }
                }
                else
                {
                    Debug.Log(string.Format("## Uni Output ## module:3DPPTEditor cls:{0} func:{1} info: {2}", "UndoRedoItemImageCut", "SetUndoRedoData", "itemImage is null!"));
                }
                
            }
            else
            {
                // Undo always works on the instance from the end record, not on the record passed
                // in; only isExit is read from the start record it receives.
                var item = _endRecordInfo.currentImageCutInstance;
                ItemImageComp itemComp = controller.GetCutImageItem(item);
                if(itemComp != null)
                {
                    //undo管理器置空
                    ImageCutManager.Instance.RecoverImage(item);
                    //undo数据还原为原始数据
                    item.RebackOriImageSize();
                    //=====[1.1.1]  实例是刚创建的而undo 操作存储的CutData是后添加的，裁图顺序CreateCutIns>sendData>StartCut>创建背景图Shape（即将图层下移操作）>confirmcut
                    //当存在多个裁图操作时会有CutData的存储。最后一次undo操作会将当前的CutData移除从而界面有当前CutData但是实例没有。直接进入裁图模式会报空 
                    if(!recordInfo.isExit)
                    {
                        //undo数据从窗口移除
                        controller.RemoveCutDataFromItem(item.CutData);
                        controller.RemoveCutInstanceFromList(item);
                    }
                    
                    // After any removal, the gizmo style is reset and the cut is invoked with Undo
                    // as the operation type before the item's shape info is updated.
                    controller.RebackGizDefaultStyle(item, true, true);
                    controller.ItemCutInvoke(item.CutData, itemComp, ImageCutEditController.CutOperateType.Undo);
                    controller.SetShapeItemInfo(itemComp, true, false);
                    //undo image cut 标记，isUndo 操作时撤回裁剪会生成一个多余的snapshot
                    controller.isUndoItemCut = true;
                }
                else
                {
                    Debug.Log(string.Format("## Uni Output ## module:3DPPTEditor cls:{0} func:{1} info: {2}", "UndoRedoItemImageCut", "SetUndoRedoData", "itemImage is null!"));
                }
            }
            // The page snapshot is taken in both directions, including when no image was found for
            // the instance.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }
    }
}
