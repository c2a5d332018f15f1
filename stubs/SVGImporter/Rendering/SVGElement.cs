// Stands in for SVG Importer's SVGImporter.Rendering.SVGElement: a group (<svg> or <g>) of elements, with its own
// paint and transform.
using System.Collections.Generic;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public class SVGElement : ISVGElement
    {
        public List<ISVGElement> elementList = new List<ISVGElement>();
        internal SVGMatrix transform = SVGMatrix.Identity;

        public SVGPaintable paintable { get; } = new SVGPaintable();

        internal void CollectPoints(List<Vector2> points, List<float> strokeWidths, SVGMatrix parent)
        {
            var matrix = parent.Multiply(transform);
            foreach (var element in elementList)
            {
                if (element is SVGElement group)
                {
                    group.CollectPoints(points, strokeWidths, matrix);
                }
                else if (element is SVGShapeElement shape)
                {
                    shape.CollectPoints(points, strokeWidths, matrix);
                }
            }
        }
    }
}
