/*
 * Holds the saved state of one cut item: the original picture's size, position and rotation, the
 * cut picture's size and position, the crop size, shape, mode and ratio, and the offsets left by
 * scaling and dragging. The constructor gives zeroed sizes and positions, a rectangle shape, Free
 * mode and the picture's own ratio. Clone copies every property into a fresh record. CutFloat3 and
 * CutFloat2 are small mutable vector classes used for the stored values, with component-wise
 * addition and a zero property.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace PriviZo.ItemCut
{
    [System.Serializable]
    public class ItemCutSaveData
    {
        public float ImgoriginWidth { get; set; }
        public float ImgoriginHeight { get; set; }
        public CutFloat3 ImgoriginLocalPosition { get; set; }  // 原始图片的锚点位置
        public CutFloat3 ImgoriginLocalRot { get; set; }// 原始图片的欧拉角
        public string ImgoriginCutId { get; set; }  //原始图片裁剪类型
        public CutFloat2 ImgOriSizeData { get; set; }//图片生成可能会扩展空白区域，得到原始图片数据
        public float ImgWidth { get; set; }
        public float ImgHeight { get; set; }
        public CutFloat2 ImgSizeData { get; set; }
        public CutFloat2 ImgLocalPosition { get; set; }  // 原始图片的锚点位置
        public string ItemId { get; set; }

        public CutFloat2 CutSize { get; set; }
        public CutFloat2 CutImageConvertSize { get; set; }
        public bool IsFrameExist { get; set; }

        public CutShapeBasicType CutShapeId { get; set; }
        public CutFloat3 LocalPos { get; set; }
        public ImageCutMode CutMode { get; set; }
        public CutProportionType CutProportion { get; set; }
        public ItemContentType ContentType { get; set; }
        public int MarkInstanceID { get; set; }
        public CutFloat2 ImageScalePosDelta { get; set; }
        public CutFloat2 AfaterScaleSize { get; set; }
        public CutFloat3 AfaterDragPosDelta { get; set; }
        public CutFloat2 ScreenItemSize { get; set; }
        /// <summary>
        /// ImgoriginCutId, ItemId, ImgSizeData, ImgLocalPosition and CutImageConvertSize are left
        /// null here.
        /// </summary>
        public ItemCutSaveData()
        {
            ImgoriginWidth = 0;
            ImgoriginHeight = 0;
            ImgoriginLocalPosition = new CutFloat3(0, 0, 0);
            ImgoriginLocalRot = new CutFloat3(0, 0, 0);
            ImgOriSizeData = new CutFloat2(0, 0);
            CutSize = new CutFloat2(0, 0);
            LocalPos = new CutFloat3(0, 0, 0);
            CutShapeId = CutShapeBasicType.rectangle;
            CutMode = ImageCutMode.Free;
            CutProportion = CutProportionType.InOriginImage;
            ImgHeight = 0;
            ImgWidth = 0;
            IsFrameExist = false;
            MarkInstanceID = 0;
            ContentType = ItemContentType.IMAGE;
            AfaterScaleSize = new CutFloat2(0, 0);
            ImageScalePosDelta = new CutFloat2(0, 0);
            AfaterDragPosDelta = new CutFloat3(0, 0, 0);
            ScreenItemSize = new CutFloat2(0, 0);
        }
        /// <summary>
        /// This is a shallow copy. CutFloat2 and CutFloat3 are classes, so the clone shares those
        /// objects with the source: changing result.CutSize.x also changes this record's CutSize.
        /// </summary>
        public ItemCutSaveData Clone()
        {
            ItemCutSaveData result = new ItemCutSaveData();
            result.ImgoriginWidth = ImgoriginWidth;
            result.ImgoriginHeight = ImgoriginHeight;
            result.ImgoriginLocalPosition = ImgoriginLocalPosition;
            result.ImgoriginLocalRot = ImgoriginLocalRot;
            result.ImgOriSizeData = ImgOriSizeData;
            result.ImgoriginCutId = ImgoriginCutId;
            result.CutSize = CutSize;
            result.CutImageConvertSize = CutImageConvertSize;
            result.LocalPos = LocalPos;
            result.CutShapeId = CutShapeId;
            result.CutMode = CutMode;
            result.CutProportion = CutProportion;
            result.ItemId = ItemId;
            result.ImgHeight = ImgHeight;
            result.ImgWidth = ImgWidth;
            result.ImgSizeData = ImgSizeData;
            result.ImgLocalPosition = ImgLocalPosition;

            result.IsFrameExist = IsFrameExist;
            result.MarkInstanceID = MarkInstanceID;
            result.ContentType = ContentType;
            result.ImageScalePosDelta = ImageScalePosDelta;
            result.AfaterScaleSize = AfaterScaleSize;
            result.AfaterDragPosDelta = AfaterDragPosDelta;
            result.ScreenItemSize = ScreenItemSize;
            return result;
        }
    }
    /// <summary>
    /// A class, not a struct, so assigning it shares one instance between holders.
    /// </summary>
    [System.Serializable]
    public class CutFloat3
    {
        public float x;
        public float y;
        public float z;

        public CutFloat3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static CutFloat3 operator +(CutFloat3 b, CutFloat3 c)
        {
            CutFloat3 d = new CutFloat3(0, 0, 0);
            d.x = b.x + c.x;
            d.y = b.y + c.y;
            d.z = b.z + c.z;
            return d;
        }
        /// <summary>
        /// Returns a new instance on each call, so a caller can change it without affecting other
        /// zeros.
        /// </summary>
        public static CutFloat3 zero
        {
            get
            {
                return new CutFloat3(0, 0, 0);
            }
        }
    }
    [System.Serializable]
    public class CutFloat2
    {
        public float x;
        public float y;
        /// <summary>
        /// z is neither set by the constructor nor added by the + operator, so it stays 0 unless
        /// assigned directly.
        /// </summary>
        public float z;
        public CutFloat2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public static CutFloat2 operator +(CutFloat2 b, CutFloat2 c)
        {
            CutFloat2 d = new CutFloat2(0, 0);
            d.x = b.x + c.x;
            d.y = b.y + c.y;
            return d;
        }
        public static CutFloat2 zero
        {
            get
            {
                return new CutFloat2(0, 0);
            }
        }
    }
}
