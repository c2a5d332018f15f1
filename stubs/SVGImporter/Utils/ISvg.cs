// Stands in for the customised SVG Importer's SVGImporter.Utils.ISvg: an SVG loaded at run time, with its element
// tree, the asset renderers show, and the component holding those renderers.
using SVGImporter.Document;

namespace SVGImporter.Utils
{
    public interface ISvg
    {
        SVGDocument Document { get; }
        SVGAsset SvgAsset { get; }
        SVGComponent SvgComponent { get; set; }
        void RuntimeLoad(string svgContent, bool isLine = false, System.Action onLoaded = null);
        void OnUpdate(bool singleMaterial);
    }
}
