// Stands in for the customised SVG Importer's SVGImporter.SVGAssetContainer: one run of an SVG split for display,
// either vector assets or one embedded bitmap.
using System.Collections.Generic;

namespace SVGImporter
{
    public class SVGAssetContainer
    {
        public bool isSVG;
        public List<SVGAsset> svgAssetList;
        public BitmapData bitmapData;
    }
}
