// Stands in for SVG Importer's SVGImporter.Rendering.SVGPolygonElement: a closed <polygon>.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGPolygonElement : SVGShapeElement
    {
        internal readonly List<Vector2> points;

        internal SVGPolygonElement(List<Vector2> points)
        {
            this.points = points;
        }

        internal override IEnumerable<Vector2> Outline()
        {
            return points;
        }
    }
}
