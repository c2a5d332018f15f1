/*
 * Handles pointer and gizmo events for one image item, keeping its cut-image save data and the
 * shared ImageCutEditController state in step with scaling, rotating and dragging. Selection
 * queries do no hit-testing and report a hit. When scaling ends, the item's "Shape2D=" child is
 * resized to match the item, and a scale ratio against the controller's startPreScaleSize is
 * recorded. For items with CutImageData, the Base64 binary-serialized ItemCutSaveData is decoded,
 * updated and re-encoded on scale and on rotate. A drag records its start position in a field at
 * begin, and end passes the moved distance to the controller, then clears the field.
 */
using GalroRo;
using BasicOperation;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using _3DPPT_IMAGE;
using SylaTec;
using Autofac;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PriviZo.ItemCut;
using PriviZo.DataProvider.BaseData;
using PriviZo.ShapeComponent;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// 文件项目上鼠标消息的操作，包括选中、控点操作、拖动等
    /// 一个ItemImageEventHandler对应一个文件项目
    /// </summary>
    internal class ItemImageEventHandler : PPTMouseEventHandler
    {

        /// <summary>
        /// 计算某个文件项目是否被选中，根据屏幕坐标系中的一个点
        /// </summary>
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            // The out point is always zero, so callers get no real intersection point.
            selectionWorldPoint = Vector3.zero;

            return true;
        }

        /// <summary>
        /// 计算某个文件项目是否被选中，根据屏幕坐标系中的区域
        /// 即框选
        /// </summary>
        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            // Box selection likewise returns true for any rectangle and camera.
            return true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        /// <summary>
        /// 由Gizmo告诉所有的item已经缩放完毕
        /// </summary>
        public override void OnScalingOver(BaseInstance item, GizmoOperateDirection operateDirection)
        {
            // Only ItemImageComp items are handled; any other BaseInstance passes through with no
            // effect.
            if (item is ItemImageComp)
            {
                var itemComp = (item as ItemImageComp);
                if (itemComp != null)
                {
                    // The cut-shape child is looked up by the item's data Id first, then by
                    // CutImageID; if neither is found, nothing below runs.
                    var tran = itemComp.Root.transform.FindDeepChild("Shape2D="+ itemComp.Data.Id);
                    if (tran == null)
                    {
                        tran = itemComp.Root.transform.FindDeepChild("Shape2D=" + (itemComp.itemDataImage as ItemDataImage).CutImageID);
                    }
                   
                    if (tran != null)
                    {
                        var thisItemImageTF = itemComp.transformModel as RectTransform;
                        var thisCurCutImageTF = tran as RectTransform;
                        var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                        if (thisItemImageTF != null && thisCurCutImageTF != null)
                        {
                            ImageCutEditController.CutScaleValue cutScaleValue = new ImageCutEditController.CutScaleValue
                            {
                                itemId = (itemComp.itemDataImage as ItemDataImage).Id,
                            };
                            if (imageCutEditController.listScaleRatio == null)
                                imageCutEditController.listScaleRatio = new List<ImageCutEditController.CutScaleValue>();
                            // Per-axis ratio of the new size to the pre-scale size, e.g. sizeDelta
                            // (300,200) over start (150,100) gives (2,2); a zero start component
                            // yields infinity or NaN.
                            cutScaleValue.scaleRatio = new Vector2(thisItemImageTF.sizeDelta.x / imageCutEditController.startPreScaleSize.x, thisItemImageTF.sizeDelta.y / imageCutEditController.startPreScaleSize.y);
                            // An entry is appended on every scale end, so scaling the same item
                            // twice leaves two entries for its Id.
                            imageCutEditController.listScaleRatio.Add(cutScaleValue);
                            // The cut child takes the item's new size so the two stay the same
                            // size.
                            thisCurCutImageTF.sizeDelta = thisItemImageTF.sizeDelta;
                        }

                        // 缩放后保存图片坐标轴偏移量
                        var itemDataImage = itemComp.itemDataImage as ItemDataImage;
                        if (itemDataImage != null && !string.IsNullOrEmpty(itemDataImage.CutImageData))
                        {
                            Vector2 afterScaleSize = thisItemImageTF.sizeDelta;

                            // Offsets accumulate per Id: start (150,100) and after (180,120) add
                            // (30,20), and a later scale adds its own difference on top.
                            if (imageCutEditController.dicImageScalePosDeta.ContainsKey(itemDataImage.Id))
                            {
                                imageCutEditController.dicImageScalePosDeta[itemDataImage.Id] += (new Vector2((afterScaleSize - imageCutEditController.startPreScaleSize).x, (afterScaleSize - imageCutEditController.startPreScaleSize).y));
                            }
                            else
                            {
                                // The Vector2 difference becomes a Vector3 with z set to 0 before
                                // it is stored.
                                Vector3 offset = new Vector2((afterScaleSize - imageCutEditController.startPreScaleSize).x, (afterScaleSize - imageCutEditController.startPreScaleSize).y);
                                imageCutEditController.dicImageScalePosDeta.Add(itemDataImage.Id,offset);
                            }

                            // The stored cut data is decoded from Base64 and deserialized through
                            // the controller's CutSaveDataBinder; the as-cast gives null if the
                            // result is not ItemCutSaveData.
                            var imageCutData = System.Convert.FromBase64String(itemDataImage.CutImageData);
                            using (MemoryStream ms = new MemoryStream(imageCutData))
                            {
                                BinaryFormatter formatter = new BinaryFormatter { Binder = new ImageCutEditController.CutSaveDataBinder() };
                                var cutSaveData = formatter.Deserialize(ms) as ItemCutSaveData;
                                cutSaveData.AfaterScaleSize = new CutFloat2(afterScaleSize.x, afterScaleSize.y);
                                // The saved ImageScalePosDelta gets the same difference as the
                                // controller dictionary, so both sums grow together before the
                                // data is re-encoded into CutImageData.
                                cutSaveData.ImageScalePosDelta = cutSaveData.ImageScalePosDelta + new CutFloat2((afterScaleSize - imageCutEditController.startPreScaleSize).x, (afterScaleSize - imageCutEditController.startPreScaleSize).y);
                                itemDataImage.CutImageData = imageCutEditController.SerilizeSaveCutData(cutSaveData);
                                
                            }
                        }
                        
                    }
                        
                }
                    
            }
        }

        /// <summary>
        /// 由Gizmo告诉所有的item正在旋转
        /// </summary>
        public override void OnRotatingObject(BaseInstance item)
        {
            // Base handling runs first, then cut data is updated only for images that carry
            // CutImageData.
            base.OnRotatingObject(item);
            if (item != null)
            {
                if (item is ItemImageComp)
                {
                    var itemComp = item as ItemImageComp;
                    var itemDataImage = itemComp.itemDataImage as ItemDataImage;
                    if (itemDataImage != null && !string.IsNullOrEmpty(itemDataImage.CutImageData))
                    {
                        var imageCutData = System.Convert.FromBase64String(itemDataImage.CutImageData);

                        // Unity reports local Euler angles in degrees, each in the 0–360 range.
                        Vector3 angle = itemComp.transformModel.transform.localEulerAngles;
                        using (MemoryStream ms = new MemoryStream(imageCutData))
                        {
                            BinaryFormatter formatter = new BinaryFormatter { Binder = new ImageCutEditController.CutSaveDataBinder() };
                            var cutSaveData = formatter.Deserialize(ms) as ItemCutSaveData;
                            // The saved rotation is overwritten with the current angle, not
                            // accumulated as the scale offset is.
                            cutSaveData.ImgoriginLocalRot = new CutFloat3(angle.x, angle.y, angle.z);
                            itemDataImage.CutImageData = DependencyInjection.Container.Resolve<ImageCutEditController>()
                                .SerilizeSaveCutData(cutSaveData);
                        }

                        var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                        // Upsert by Id, so the dictionary keeps only the latest angle for each
                        // image.
                        if (imageCutEditController.dicCutImageRotAngle.ContainsKey(itemDataImage.Id))
                        {
                            imageCutEditController.dicCutImageRotAngle[itemDataImage.Id] = angle;
                        }
                        else
                        {
                            imageCutEditController.dicCutImageRotAngle.Add(itemDataImage.Id, angle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vector3.zero means no start has been recorded; a drag that truly starts at the local
        /// origin is indistinguishable and gets recaptured on the next begin.
        /// </summary>
        private Vector3 _startDragPosition;
        /// <summary>
        /// 精细的拖动 -开始 单个item的
        /// </summary>
        public override void OnBeginDragPrecisely(PointerEventData eventData)
        {
            base.OnBeginDragPrecisely(eventData);

            Transform curTran;
            curTran = gameObject.transform;
            if (null != curTran)
            {
                // The item is found through FileManager by this handler's own GameObject.
                var cItem = FileManager.Instance.GetItem(curTran.gameObject);
                if (cItem is ItemImageComp)
                {
                    var ic = cItem as ItemImageComp;
                    var idi =  ic.itemDataImage as ItemDataImage;
                    if (idi != null && !string.IsNullOrEmpty(idi.CutImageData))
                    {
                        // Captured only while unset, so repeated begin calls within one drag keep
                        // the first position.
                        if (_startDragPosition == Vector3.zero)
                        {
                            _startDragPosition = curTran.localPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 精细的拖动 -单个item的
        /// </summary>
        public override void OnEndDragPrecisely(PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);
            Transform curTran = gameObject.transform;
            if (null != curTran)
            {
                var cItem = FileManager.Instance.GetItem(curTran.gameObject);
                if (cItem is ItemImageComp)
                {
                    var ic = cItem as ItemImageComp;
                    var idi = ic.itemDataImage as ItemDataImage;
                    // Continues when the image data exists and its cut data is not the empty
                    // string.
                    if (idi != null && idi.CutImageData != string.Empty)
                    {
                        //保存图片移动距离
                        Vector3 imageDeltaPos = curTran.localPosition - _startDragPosition;
                        var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                        imageCutEditController.SaveImageLocalPosAfterDrag(idi, imageDeltaPos);

                        // Cleared so the next begin drag records a fresh start position.
                        _startDragPosition = Vector3.zero;
                    }
                }
            }
        }
    }
}
