// The 3D text engine's own glyph triangulation: the flat face of a glyph (its missing file, written from its callers).
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Triangulation
{
    public class Mesh
    {
        public List<Vertex> Vertices;
        /// <summary>
        /// The triangles, three indices into Vertices each.
        /// </summary>
        public List<int> Edges;

        public Mesh()
            : this(new List<Vertex>(), new List<int>())
        {
        }

        public Mesh(List<Vertex> vertices, List<int> edges)
        {
            Vertices = vertices;
            Edges = edges;
        }
    }
}
