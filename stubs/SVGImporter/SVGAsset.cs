// Stands in for SVG Importer's SVGImporter.SVGAsset: the vector graphic a renderer shows, measured from its SVG
// geometry.
using SVGImporter.Document;
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : Object
    {
        internal readonly SVGDocument document;

        internal SVGAsset(SVGDocument document)
        {
            this.document = document;
        }

        // The box around the shapes' outlines.
        public Bounds bounds
        {
            get { return document.Measure(false); }
        }

        // The box around the shapes including half of each stroke.
        internal Bounds strokeBounds
        {
            get { return document.Measure(true); }
        }
    }
}
