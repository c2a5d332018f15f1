// Stands in for SVG Importer's SVGImporter.Rendering.SVGRectElement: a <rect>.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGRectElement : SVGShapeElement
    {
        internal Rect rect;

        internal SVGRectElement(Rect rect)
        {
            this.rect = rect;
        }

        internal override IEnumerable<Vector2> Outline()
        {
            yield return new Vector2(rect.xMin, rect.yMin);
            yield return new Vector2(rect.xMax, rect.yMin);
            yield return new Vector2(rect.xMax, rect.yMax);
            yield return new Vector2(rect.xMin, rect.yMax);
        }
    }
}
