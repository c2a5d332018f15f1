// Stands in for SVG Importer's SVGImporter.Rendering.SVGLineElement: a <line> whose end points the code moves.
using System.Collections.Generic;
using SVGImporter.Document;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGLineElement : SVGShapeElement
    {
        public SVGLength x1;
        public SVGLength y1;
        public SVGLength x2;
        public SVGLength y2;

        internal override IEnumerable<Vector2> Outline()
        {
            yield return new Vector2(x1.value, y1.value);
            yield return new Vector2(x2.value, y2.value);
        }
    }
}
