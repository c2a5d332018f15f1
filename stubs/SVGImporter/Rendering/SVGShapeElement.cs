// Stands in for the common part of SVG Importer's shape elements (path, polygon, polyline, rect, line, circle,
// ellipse): paint, transform and the outline points the element is measured by.
using System.Collections.Generic;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Rendering
{
    public abstract class SVGShapeElement : ISVGElement
    {
        internal SVGMatrix transform = SVGMatrix.Identity;

        public SVGPaintable paintable { get; } = new SVGPaintable();

        internal abstract IEnumerable<Vector2> Outline();

        internal void CollectPoints(List<Vector2> points, List<float> strokeWidths, SVGMatrix parent)
        {
            var matrix = parent.Multiply(transform);
            foreach (var point in Outline())
            {
                points.Add(matrix.Transform(point));
                strokeWidths.Add(paintable.strokeColor.HasValue ? paintable.strokeWidth : 0f);
            }
        }
    }
}
