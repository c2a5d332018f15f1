// Stands in for SVG Importer's SVGImporter.Utils.SVGColorExtractor: tells colour text apart.
using System.Text.RegularExpressions;

namespace SVGImporter.Utils
{
    public static class SVGColorExtractor
    {
        private static readonly Regex HexColor = new Regex("^#([0-9a-fA-F]{3}|[0-9a-fA-F]{6})$");

        public static bool IsHexColor(string text)
        {
            return text != null && HexColor.IsMatch(text.Trim());
        }
    }
}
