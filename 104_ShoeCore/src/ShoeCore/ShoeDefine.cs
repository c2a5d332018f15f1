/*
 * Declares the per-blend-shape delta arrays used by MeshBlendShapeData and the three kinds of shoe
 * event.
 */
using UnityEngine;

namespace ShoeCore
{
    public struct BlendShapeData
    {
        public int index;
        public string BlendShapeName;
        public Vector3[] deltaVerts;
        public Vector3[] deltaNormals;
        public Vector3[] deltaTangents;
    }

    public enum ShoeEventType
    {
        MeshChange,
        ResourceUpdate,
        LoadNewShoeProduct
    }
}
