/*
 * Holds a contour as an ordered, growable vertex list, filled in argument order by the
 * constructor; Size and Clear act on that list.
 */
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Triangulation {
    internal class Contour {
        public List<Vertex> path;

        public int Size => path.Count;
        
        public Contour(params Vertex[] p)
        {
            path = new List<Vertex>();
            foreach (var v in p) 
                path.Add(v);
        }
        
        public void Clear() { path.Clear(); }
    }
}
