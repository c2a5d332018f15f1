/*
 * Holds one shape entry from Shape.json, deserialized by ShapeInfo. Its three properties fill
 * caches on first read. SvgContent loads its text by svgResName. ShapeType casts the inherited id,
 * and GroupType casts groupId.
 */
using SVGImporter;
using SVGImporter.Utils;
using NSVGImporter.Data;

namespace PriviZo.ShapeComponent
{
    public class Shape:ShapeItemDataBase
    {
        /// <summary>
        ///对应svg图形ID
        /// </summary>
        public int groupId;

        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 暂存svg原始数据
        /// </summary>
        private string svgContent;
            
        /// <summary>
        /// svg数据
        /// </summary>
        public string SvgContent
        {
            get
            {
                // If the loader returns an empty string, the cache stays empty and the next read
                // loads again.
                if (string.IsNullOrEmpty(svgContent))
                {
                    svgContent = SVGAssetLoader.LoadText(svgResName);
                }

                return svgContent;
            }
        }

        /// <summary>
        /// svg名称
        /// </summary>
        public string svgResName;

        /// <summary>
        /// 默认高度
        /// </summary>
        public float defaultHeight;

        /// <summary>
        /// 默认宽度
        /// </summary>
        public float defaultWidth;

        private ShapeBasicType shapeType = ShapeBasicType.none;

        /// <summary>
        /// 图形类型
        /// </summary>
        public ShapeBasicType ShapeType
        {
            get
            {
                // none doubles as the "not yet cast" marker, so an id that maps to none is cast
                // again on every read.
                if (shapeType == ShapeBasicType.none)
                {
                    shapeType = (ShapeBasicType)id;
                }

                return shapeType;
            }
        }


        private ShapeTypeGroup shapeGroupType = ShapeTypeGroup.NONE;

        public ShapeTypeGroup GroupType
        {
            get
            {
                // As with ShapeType, NONE means not yet cast.
                if (shapeGroupType == ShapeTypeGroup.NONE)
                {
                    shapeGroupType = (ShapeTypeGroup)groupId;
                }

                return shapeGroupType;
            }
        }
    }
}
