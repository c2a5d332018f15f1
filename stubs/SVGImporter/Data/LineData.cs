// Stands in for the customised SVG Importer's SVGImporter.Data.LineData: the saved outline style of a shape
// (kind, width, colour, opacity, dashes and arrow ends).
using NSVGImporter.Data;
using SVGImporter.Utils;

namespace SVGImporter.Data
{
    public class LineData
    {
        public PropertyLineType PropertyLineType { get; set; } = PropertyLineType.LineColor;
        public float Width { get; set; } = 1f;
        public SVGColor Color { get; set; } = new SVGColor("#000000");
        public float Opacity { get; set; } = 1f;
        public float[] DashedArray { get; set; }
        public DashedLineType DashedType { get; set; }
        public ArrowType ArrowType { get; set; }
        public ShapeArrowType _arrowTypeOfFront;
        public ShapeArrowType _arrowTypeOfBack;

        public LineData Clone()
        {
            var clone = (LineData)MemberwiseClone();
            clone.DashedArray = DashedArray == null ? null : (float[])DashedArray.Clone();
            return clone;
        }
    }
}
