using System.Collections.Generic;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.Create
{
    /// <summary>
    /// One group of strands: a strand of `segments` vertices grows from every scalp vertex along its
    /// normal, Length long. Distances hold each vertex's rest distance to the one before it.
    /// </summary>
    [System.Serializable]
    public class GeometryGroupData
    {
        public float Length = 0.5f;
        public List<Vector3> Vertices = new List<Vector3>();
        public List<Vector3> GuideVertices = new List<Vector3>();
        public List<float> Distances = new List<float>();
        public List<Color> Colors = new List<Color>();

        public void Generate(Mesh scalp, int segments)
        {
            Vertices.Clear();
            Distances.Clear();
            Colors.Clear();
            var scalpVertices = scalp.vertices;
            var scalpNormals = scalp.normals;
            var step = segments > 1 ? Length / (segments - 1) : 0f;
            for (var i = 0; i < scalpVertices.Length; i++)
            {
                for (var s = 0; s < segments; s++)
                {
                    Vertices.Add(scalpVertices[i] + scalpNormals[i] * step * s);
                    Distances.Add(s == 0 ? 0f : step);
                    Colors.Add(Color.white);
                }
            }
            GuideVertices = new List<Vector3>(Vertices);
        }
    }
}
