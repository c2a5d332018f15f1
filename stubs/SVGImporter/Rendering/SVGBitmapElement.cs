// Stands in for SVG Importer's handling of <image>: an embedded bitmap, kept as its href (a data URI), position and
// transform.
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGBitmapElement : ISVGElement
    {
        internal string href;
        internal Vector2 position;
        internal SVGMatrix transform = SVGMatrix.Identity;

        public SVGPaintable paintable { get; } = new SVGPaintable();
    }
}
