/*
 * Holds one image element's cut state as a mutable record: its original size, rotation and
 * position, its current size and position, the cut area's size, shape, mode and proportion, and
 * several relative offsets and sizes kept while the element is scaled or dragged. The constructor
 * gives a starting state of a 100 by 100 free rectangle cut on an IMAGE, with every offset zero
 * and both cut flags off. Clone builds a new record by copying each property in turn, so
 * reassigning a property on the copy leaves the source alone.
 */
using PriviZo.ItemCut;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ItemCut
{
    public class ItemImgCutData
    {
        public float ImgoriginWidth { get; set; }

        public float ImgoriginHeight { get; set; }

        public Vector3 ImgoriginLocalRot { get; set; }

        public Vector3 ImgoriginLocalPosition { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned, as do ItemId and ResFile.
        /// </summary>
        public string ImgoriginCutId { get; set; }

        /// <summary>
        /// Defaults to (1,1) rather than zero, unlike the other size fields.
        /// </summary>
        public Vector2 ImgOriSizeData { get; set; }

        /// <summary>
        /// 图片真实宽  
        /// </summary>
        public float ImgWidth { get; set; }

        /// <summary>
        /// 图片真实高  
        /// </summary>
        public float ImgHeight { get; set; }

        /// <summary>
        /// 图片内容真实宽高  
        /// </summary>
        public Vector2 ImgSizeData { get; set; }

        /// <summary>
        /// 图片真实位置  
        /// </summary>
        public Vector3 ImgLocalPosition { get; set; }

        /// <summary>
        /// Clone copies this reference, so the source and the copy point at the same Transform.
        /// </summary>
        public Transform TransModel { get; set; }

        public string ItemId { get; set; }

        public string ResFile { get; set; }

        /// <summary>
        /// Both cut sizes start at 100 by 100.
        /// </summary>
        public Vector2 CutSize { get; set; }
        public Vector2 CutImageConvertSize { get; set; }

        public bool IsFrameExist { get; set; }


        public CutShapeBasicType CutShapeId { get; set; }

        public Vector3 LocalPos { get; set; }

        public Vector3 LocalScale { get; set; }

        public ImageCutMode CutMode { get; set; }

        public CutProportionType CutProportion { get; set; }

        public ItemContentType ContentType { get; set; }

        /// <summary>
        /// 是否裁剪模式判断依据
        /// </summary>
        public bool IsCutted { get; set; }

        /// <summary>
        /// 当前是否在裁剪模式
        /// </summary>
        public bool IsCutting { get; set; }

        /// <summary>
        /// 用于判断是不是当前输入框item
        /// </summary>
        public int MarkInstanceID { get; set; }

        /// <summary>
        /// 用于判断新创建元素是否融合裁剪功能的数据（背景图\课堂图）
        /// </summary>
        public bool IsNewCreateElementCut { get; set; }

        /// <summary>
        /// 位置的差（记录图片原始的相对ItemRoot的位置差，当裁剪图片中心点和shape的中心点重合时，该值为0，否则就为实际差值）
        /// </summary>
        public Vector2 ImageScalePosDelta { get; set; }

        /// <summary>
        /// 图片缩放后的大小
        /// </summary>
        public Vector2 AfaterScaleSize { get; set; }

        /// <summary>
        /// 图片本身缩放后大小（非裁剪、非原图旋转时 跟随元素变化，但是最接近原始大小）
        /// </summary>
        public Vector2 AfaterImageScaleSize { get; set; }

        /// <summary>
        /// AfaterImageScaleSize根据缩放比调整后的Local位置
        /// </summary>
        public Vector2 AfaterImageScaleLocalPos { get; set; }


        /// <summary>
        /// 图片拖拽后shape的相对位置相差值
        /// </summary>
        public Vector3 AfaterDragPosDelta { get; set; }

        /// <summary>
        /// 最后一次生成item时的大小，用于和生成时的大小进行比对
        /// </summary>
        public Vector2 ScreenItemSize { get; set; }

        /// <summary>
        /// ImgSizeData and ImgLocalPosition are not assigned here and start as zero vectors.
        /// </summary>
        public ItemImgCutData()
        {
            ImgoriginWidth = 0;
            ImgoriginHeight = 0;
            ImgoriginLocalRot = Vector3.zero;
            ImgoriginLocalPosition = Vector3.zero;
            ImgOriSizeData = Vector2.one;
            CutSize = new Vector2(100, 100);
            CutImageConvertSize = new Vector2(100, 100);
            LocalPos = Vector3.zero;
            LocalScale = Vector3.one;
            // Together these defaults pair a rectangle shape with Free cutting and the
            // InOriginImage proportion.
            CutShapeId = CutShapeBasicType.rectangle;
            CutMode = ImageCutMode.Free;
            CutProportion = CutProportionType.InOriginImage;
            IsCutted = false;
            IsCutting = false;
            ImgHeight = 0;
            ImgWidth = 0;
            IsFrameExist = false;
            IsNewCreateElementCut = false;

            MarkInstanceID = 0;
            // Content type defaults to IMAGE, so a record describing other content has to set it.
            ContentType = ItemContentType.IMAGE;

            //此类仅仅是计算相对值，所有相对位置0,0,0前置到此
            ImageScalePosDelta = Vector2.zero;
            AfaterScaleSize = Vector2.zero;
            AfaterImageScaleSize = Vector2.zero;

            AfaterDragPosDelta = Vector3.zero;
            // Assigning Vector3.zero to this Vector2 property goes through Unity's implicit
            // conversion, which drops the z component.
            AfaterImageScaleLocalPos = Vector3.zero;

            ScreenItemSize = Vector2.zero;
        }

        /// <summary>
        /// 数据深拷贝
        /// </summary>
        /// <returns></returns>
        public ItemImgCutData Clone()
        {
            // Copies every property except IsCutted and IsCutting, which therefore come back false
            // from the constructor in the clone.
            ItemImgCutData data = new ItemImgCutData();
            data.ImgoriginWidth = ImgoriginWidth;
            data.ImgoriginHeight = ImgoriginHeight;
            data.ImgoriginLocalRot = ImgoriginLocalRot;
            data.ImgoriginLocalPosition = ImgoriginLocalPosition;
            data.ImgOriSizeData = ImgOriSizeData;
            data.ImgoriginCutId = ImgoriginCutId;
            data.CutSize = CutSize;
            data.CutImageConvertSize = CutImageConvertSize;
            data.LocalPos = LocalPos;
            data.LocalScale = LocalScale;
            data.TransModel = TransModel;
            data.ResFile = ResFile;
            data.CutShapeId = CutShapeId;
            data.CutMode = CutMode;
            data.CutProportion = CutProportion;
            data.ItemId = ItemId;
            data.ImgHeight = ImgHeight;
            data.ImgWidth = ImgWidth;
            data.ImgSizeData = ImgSizeData;
            data.ImgLocalPosition = ImgLocalPosition;
            data.IsFrameExist = IsFrameExist;
            data.MarkInstanceID = MarkInstanceID;
            data.ContentType = ContentType;

            data.ImageScalePosDelta = ImageScalePosDelta;
            data.AfaterScaleSize = AfaterScaleSize;
            data.AfaterImageScaleSize = AfaterImageScaleSize;
            data.AfaterDragPosDelta = AfaterDragPosDelta;
            data.AfaterImageScaleLocalPos = AfaterImageScaleLocalPos;
            data.IsNewCreateElementCut = IsNewCreateElementCut;
            data.ScreenItemSize = ScreenItemSize;

            return data;
        }
    }
}
