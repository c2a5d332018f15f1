/*
 * Contract for something that can be triangulated: it exposes its input points, the triangles
 * collected so far and its triangulation mode. Triangles can be added singly or in bulk and
 * cleared, and Prepare sets up a triangulation context. The sweepline algorithm is the only
 * algorithm listed.
 */
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Poly2Tri
{
    internal interface Triangulatable
    {

        IList<TriangulationPoint> Points
        {
            get;
        }

        IList<DelaunayTriangle> Triangles
        {
            get;
        }

        TriangulationMode TriangulationMode
        {
            get;
        }

        void AddTriangle(DelaunayTriangle t);

        void AddTriangles(IEnumerable<DelaunayTriangle> list);

        void ClearTriangles();

        /// <summary>
        /// Sets up the given context before triangulation runs.
        /// </summary>
        void Prepare(TriangulationContext tcx);

    }

    /// <summary> Algorithm to use when triangulating
    /// </summary>
    internal enum TriangulationAlgorithm
    {
        /// <summary>Sweepline</summary>
        DTSweep
    }

    /// <summary>
    /// Unconstrained is 0, Constrained 1 and Polygon 2.
    /// </summary>
    internal enum TriangulationMode
    {
        /// <summary>
        /// Fastest and most unstable
        /// 
        /// </summary>
        Unconstrained, Constrained, Polygon
    }
}
