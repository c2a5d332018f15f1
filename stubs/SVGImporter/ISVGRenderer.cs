// Stands in for SVG Importer's SVGImporter.ISVGRenderer: a component that shows a vector graphic.
using UnityEngine;

namespace SVGImporter
{
    public interface ISVGRenderer
    {
        SVGAsset vectorGraphics { get; set; }
        Bounds StrokeShapeBounds { get; }
        Bounds ContentShapeBounds { get; }
    }
}
