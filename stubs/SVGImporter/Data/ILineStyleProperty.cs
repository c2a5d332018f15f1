// Stands in for the customised SVG Importer's SVGImporter.Data.ILineStyleProperty: an outline style bound to the SVG
// it paints.
using SVGImporter.Utils;

namespace SVGImporter.Data
{
    public interface ILineStyleProperty
    {
        LineData LineData { get; set; }
        ISvg SvgAsset { get; set; }
        void OnUpdate();
        ILineStyleProperty Clone();
    }
}
