/*
 * Describes one 2D shape as read-write properties: its transform, size, basic type, and its line
 * and fill data.
 */
using NSVGImporter.Data;
using SVGImporter.Data;
using UnityEngine;

namespace PriviZo.ShapeComponent {
    public interface IItemDataShape2D {
        Vector3 Position { get; set; }
        Vector3 Rotation { get; set; }
        Vector3 Scale { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        ShapeBasicType ShapeType { get; set; }
        LineData ShapeLineData { get; set; }
        FillData ShapeFillData { get; set; }
    }
}
