// Stands in for SVG Importer's SVGImporter.Rendering.SVGPaintable: how an element is painted (fill, stroke, dashes,
// caps, opacities), read from its SVG attributes and changed by the code.
using System.Collections.Generic;
using System.Globalization;
using SVGImporter.Document;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGPaintable
    {
        public SVGColor? fillColor = new SVGColor(Color.black);
        public SVGColor? strokeColor;
        public float fillOpacity = 1f;
        public float strokeOpacity = 1f;
        public float strokeWidth = 1f;
        public float[] dashArray;
        public SVGStrokeLineCapMethod strokeLineCap = SVGStrokeLineCapMethod.Butt;
        public Rect viewport;

        // Reads the presentation attributes and the style attribute of an element.
        internal void Read(IDictionary<string, string> attributes)
        {
            foreach (var pair in attributes)
            {
                string value = pair.Value.Trim();
                switch (pair.Key)
                {
                    case "fill":
                        fillColor = value == "none" ? (SVGColor?)null : new SVGColor(value);
                        break;
                    case "stroke":
                        strokeColor = value == "none" ? (SVGColor?)null : new SVGColor(value);
                        break;
                    case "fill-opacity":
                        fillOpacity = Number(value, fillOpacity);
                        break;
                    case "stroke-opacity":
                        strokeOpacity = Number(value, strokeOpacity);
                        break;
                    case "opacity":
                        fillOpacity = strokeOpacity = Number(value, 1f);
                        break;
                    case "stroke-width":
                        strokeWidth = Number(value, strokeWidth);
                        break;
                    case "stroke-dasharray":
                        dashArray = value == "none" ? null : SVGDocumentReader.Numbers(value).ToArray();
                        break;
                    case "stroke-linecap":
                        strokeLineCap = value == "round" ? SVGStrokeLineCapMethod.Round
                            : value == "square" ? SVGStrokeLineCapMethod.Square : SVGStrokeLineCapMethod.Butt;
                        break;
                }
            }
        }

        private static float Number(string text, float fallback)
        {
            return float.TryParse(text.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                ? value : fallback;
        }
    }
}
