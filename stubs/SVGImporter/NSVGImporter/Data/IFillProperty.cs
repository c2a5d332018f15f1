// Stands in for the customised SVG Importer's NSVGImporter.Data.IFillProperty: a fill bound to the SVG it paints.
using SVGImporter.Utils;

namespace NSVGImporter.Data
{
    public interface IFillProperty
    {
        FillData FillData { get; set; }
        ISvg SvgAsset { get; set; }
        void OnUpdate();
        IFillProperty Clone();
    }
}
