/*
 * Base position data for any slide item: unique id, bounding SlideRect, rotation and skew, marked
 * with XmlElement for XML serialization; SlideRect converts to the renderer's PRect.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    public class SlideItemData
    {
        // 作品对象唯一ID
        public string uniqueId;
        // 矩形区域
        [XmlElement]
        public SlideRect rect;
        // 旋转角度
        [XmlElement]
        public float rotation;
        // 倾斜角度
        [XmlElement]
        public float skewX;
    }

    // 矩形数据
    public struct SlideRect
    {
        // X坐标
        [XmlElement]
        public float x;
        // Y坐标
        [XmlElement]
        public float y;
        // 高度
        [XmlElement]
        public float height;
        // 宽度
        [XmlElement]
        public float width;
        // 调试
        public override string ToString()
        {
            return string.Format("x:{0} y:{1} width:{2} height:{3}", x, y, width, height);
        }

        public PRect ToPRect()
        {
            // Arguments go in x, y, width, height order while the struct declares height before
            // width, so keep this order when editing.
            return new PRect(x, y, width, height);
        }
    }
}
