// Stands in for SVG Importer's SVGImporter.SVGAtlas: the shared materials SVG renderers use.
using UnityEngine;

namespace SVGImporter
{
    public class SVGAtlas
    {
        private static SVGAtlas instance;
        private Material transparentGradient;

        public static SVGAtlas Instance
        {
            get { return instance ?? (instance = new SVGAtlas()); }
        }

        public Material transparentGradientAntialiased
        {
            get
            {
                if (transparentGradient == null)
                {
                    transparentGradient = new Material(Shader.Find("SVG Importer/GradientColor/GradientColorAlphaBlendedAntialiased"));
                }
                return transparentGradient;
            }
        }
    }
}
