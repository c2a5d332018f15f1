using NSVGImporter.Data;

namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// 图形样式属性类,供创建接口使用
    /// </summary>
    public class ShapeStylePropertyData: ShapeItemDataBase
    {
        /// <summary>
        /// 样式名称
        /// </summary>
        public string name;

        /// <summary>
        /// 线条ID
        /// </summary>
        public int outlineType;

        /// <summary>
        /// 线条颜色
        /// </summary>
        public string outlineColor;

        /// <summary>
        /// 线条宽度
        /// </summary>
        public float outlineWidth;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public float outlineOpacity;

        /// <summary>
        /// 填充颜色
        /// </summary>
        public string fillColor;

        /// <summary>
        /// 填充透明度
        /// </summary>
        public float fillOpacity;

        /// <summary>
        /// 是否是线条属性
        /// </summary>
        public bool isLine;

        /// <summary>
        /// 图形左连接线Id
        /// </summary>
        public int arrowIdFront;

        /// <summary>
        /// 图形右连接线Id
        /// </summary>
        public int arrowIdEnd;
    }
}
