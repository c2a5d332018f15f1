// Stands in for SVG Importer's SVGImporter.Document.SVGDocument: a loaded SVG, whose root element holds the tree.
using System.Collections.Generic;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Document
{
    public class SVGDocument
    {
        public SVGElement rootElement;

        internal SVGDocument(SVGElement rootElement)
        {
            this.rootElement = rootElement;
        }

        // The box around the outlines (y pointing up, as in Unity); with strokes, widened by half of each stroke.
        internal Bounds Measure(bool withStroke)
        {
            var points = new List<Vector2>();
            var widths = new List<float>();
            rootElement?.CollectPoints(points, widths, SVGMatrix.Identity);
            if (points.Count == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            for (int i = 0; i < points.Count; i++)
            {
                float half = withStroke ? widths[i] / 2f : 0f;
                xMin = Mathf.Min(xMin, points[i].x - half);
                xMax = Mathf.Max(xMax, points[i].x + half);
                yMin = Mathf.Min(yMin, points[i].y - half);
                yMax = Mathf.Max(yMax, points[i].y + half);
            }
            var center = new Vector3((xMin + xMax) / 2f, -(yMin + yMax) / 2f, 0f);
            return new Bounds(center, new Vector3(xMax - xMin, yMax - yMin, 0f));
        }
    }
}
