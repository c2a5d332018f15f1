// Stands in for the customised SVG Importer's NSVGImporter.Data.FillData: the saved fill of a shape (kind, colour,
// opacity and texture).
using SVGImporter.Utils;
using UnityEngine;

namespace NSVGImporter.Data
{
    public class FillData
    {
        public FillType FillType { get; set; } = FillType.Color;
        public SVGColor SvgColor { get; set; } = new SVGColor("#ffffff");
        public float Opacity { get; set; } = 1f;
        public Texture2D fillTex;

        public FillData Clone()
        {
            return (FillData)MemberwiseClone();
        }
    }
}
