// Stands in for the customised SVG Importer's SVGImporter.BitmapData: a bitmap embedded in an SVG (its data URI,
// transform and drawing offset).
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter
{
    public class BitmapData
    {
        public string base64String;
        public SVGMatrix matrix;
        public Vector2 drawOffset;
    }
}
