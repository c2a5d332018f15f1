// Stands in for the customised SVG Importer's SVGImporter.SVGAssetLoader: reads a named text resource (an SVG or a
// catalogue), or an empty string when there is none.
using UnityEngine;

namespace SVGImporter
{
    public static class SVGAssetLoader
    {
        public static string LoadText(string name)
        {
            var asset = Resources.Load<TextAsset>(name);
            return asset == null ? string.Empty : asset.text;
        }
    }
}
