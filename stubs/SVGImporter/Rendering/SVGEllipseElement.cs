// Stands in for SVG Importer's circle and ellipse elements: a <circle> or <ellipse>, measured by its extreme points.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGEllipseElement : SVGShapeElement
    {
        internal readonly Vector2 center;
        internal readonly Vector2 radius;

        internal SVGEllipseElement(Vector2 center, Vector2 radius)
        {
            this.center = center;
            this.radius = radius;
        }

        internal override IEnumerable<Vector2> Outline()
        {
            yield return center - new Vector2(radius.x, 0f);
            yield return center + new Vector2(radius.x, 0f);
            yield return center - new Vector2(0f, radius.y);
            yield return center + new Vector2(0f, radius.y);
        }
    }
}
