// Stands in for SVG Importer's SVGImporter.Utils.SVGColor: a colour read from SVG colour text (#rgb, #rrggbb,
// rgb(r,g,b) or a basic colour name).
using System;
using System.Globalization;
using UnityEngine;

namespace SVGImporter.Utils
{
    public struct SVGColor
    {
        public Color color;

        public SVGColor(string colorString)
        {
            color = Parse(colorString);
        }

        public SVGColor(Color color)
        {
            this.color = color;
        }

        internal static Color Parse(string text)
        {
            string s = (text ?? string.Empty).Trim().ToLowerInvariant();
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length == 3)
                {
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }
                if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
                {
                    return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1f);
                }
                return Color.black;
            }
            if (s.StartsWith("rgb(") && s.EndsWith(")"))
            {
                var parts = s.Substring(4, s.Length - 5).Split(',');
                var channels = new float[3];
                for (int i = 0; i < 3 && i < parts.Length; i++)
                {
                    string part = parts[i].Trim();
                    bool percent = part.EndsWith("%");
                    float.TryParse(part.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
                    channels[i] = Mathf.Clamp01(percent ? value / 100f : value / 255f);
                }
                return new Color(channels[0], channels[1], channels[2], 1f);
            }
            switch (s)
            {
                case "white": return Color.white;
                case "red": return Color.red;
                case "green": return new Color(0f, 128f / 255f, 0f, 1f);
                case "blue": return Color.blue;
                case "yellow": return Color.yellow;
                case "gray":
                case "grey": return new Color(128f / 255f, 128f / 255f, 128f / 255f, 1f);
                case "none":
                case "transparent": return new Color(0f, 0f, 0f, 0f);
                // Only these few names are known here, and any other colour keyword gives opaque
                // black, whereas SVG Importer accepts the full list of SVG colour names.
                default: return Color.black;
            }
        }
    }
}
