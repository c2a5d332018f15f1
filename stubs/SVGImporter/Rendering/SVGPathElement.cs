// Stands in for SVG Importer's SVGImporter.Rendering.SVGPathElement: a <path>; its outline points are the end and
// control points of its commands.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGPathElement : SVGShapeElement
    {
        internal readonly List<Vector2> points;

        internal SVGPathElement(List<Vector2> points)
        {
            this.points = points;
        }

        public bool IsClosedShape { get; set; } = true;

        internal override IEnumerable<Vector2> Outline()
        {
            return points;
        }
    }
}
