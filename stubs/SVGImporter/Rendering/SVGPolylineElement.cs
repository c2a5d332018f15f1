// Stands in for SVG Importer's SVGImporter.Rendering.SVGPolylineElement: an open <polyline>.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter.Rendering
{
    /// <summary>
    /// The polyline is measured only by its listed points.
    /// </summary>
    public class SVGPolylineElement : SVGShapeElement
    {
        public List<Vector2> listPoints;

        internal SVGPolylineElement(List<Vector2> points)
        {
            listPoints = points;
        }

        internal override IEnumerable<Vector2> Outline()
        {
            return listPoints;
        }
    }
}
