// The 3D text engine's own glyph triangulation (its missing file, written from its callers): the face of a glyph
// from its outlines, outer outlines and the holes inside them, by ear clipping.
using System;
using System.Collections.Generic;

namespace PriviZo.FlyingText3D.Triangulation
{
    /// <summary>
    /// Stateless: every member is static and works only on the lists passed in, so each call is
    /// independent.
    /// </summary>
    internal class Triangulation
    {
        /// <summary>
        /// The face of the outlines: its vertices are every outline point in order (so indices
        /// into the outlines stay valid), its triangles wound as the outer outlines are. An
        /// outline inside an odd number of others is a hole of the smallest one around it.
        /// </summary>
        public static Mesh Triangulate(Polygon polygon)
        {
            // Vertices receives every input point, repeated ones included. Rings and triangles
            // hold indices into this list.
            var mesh = new Mesh();
            var rings = new List<List<int>>();
            foreach (var contour in polygon.contours)
            {
                var ring = new List<int>();
                foreach (var v in contour.path)
                {
                    // The point is stored before the duplicate test, so vertex indices follow the
                    // concatenated contour paths. For a path A, A, B, vertices 0, 1 and 2 are
                    // stored, but the ring is [0, 2].
                    int index = mesh.Vertices.Count;
                    mesh.Vertices.Add(v);
                    if (ring.Count > 0 && Same(mesh.Vertices[ring[ring.Count - 1]], v))
                    {
                        continue;
                    }
                    ring.Add(index);
                }
                // Drops closing points that repeat the first point. For a path A, B, C, A, the
                // ring becomes [0, 1, 2].
                while (ring.Count > 1 && Same(mesh.Vertices[ring[0]], mesh.Vertices[ring[ring.Count - 1]]))
                {
                    ring.RemoveAt(ring.Count - 1);
                }
                // Rings with fewer than three points, or with near-zero area (for example all
                // points on one line), get no triangles. Their points still stay in Vertices.
                if (ring.Count >= 3 && Math.Abs(Area(mesh.Vertices, ring)) > 1e-12)
                {
                    rings.Add(ring);
                }
            }

            // Outer outlines and the holes each holds.
            var depth = new int[rings.Count];
            // owner[i] is the index of the ring that ring i is a hole of, or -1 when ring i is not
            // a hole.
            var owner = new int[rings.Count];
            for (int i = 0; i < rings.Count; i++)
            {
                owner[i] = -1;
                for (int j = 0; j < rings.Count; j++)
                {
                    // Only the ring's first point is tested, so each ring is taken as lying wholly
                    // inside or wholly outside every other ring.
                    if (i != j && Contains(mesh.Vertices, rings[j], mesh.Vertices[rings[i][0]]))
                    {
                        depth[i]++;
                    }
                }
            }
            for (int i = 0; i < rings.Count; i++)
            {
                // Odd depth means a hole. In an O, the outer ring has depth 0 and the inner ring
                // depth 1. An island drawn inside that inner ring would have depth 2 and be filled
                // as an outline again.
                if (depth[i] % 2 == 0)
                {
                    continue;
                }
                double smallest = double.MaxValue;
                for (int j = 0; j < rings.Count; j++)
                {
                    // Only rings one level further out that contain the hole are candidates. When
                    // several qualify, the one with the smallest area, the nearest around it,
                    // wins.
                    if (depth[j] == depth[i] - 1 && Contains(mesh.Vertices, rings[j], mesh.Vertices[rings[i][0]]))
                    {
                        double area = Math.Abs(Area(mesh.Vertices, rings[j]));
                        if (area < smallest)
                        {
                            smallest = area;
                            owner[i] = j;
                        }
                    }
                }
            }

            for (int i = 0; i < rings.Count; i++)
            {
                if (depth[i] % 2 != 0)
                {
                    continue;
                }
                // The shoelace area is positive for counter-clockwise rings with y pointing up.
                bool clockwise = Area(mesh.Vertices, rings[i]) < 0;
                // Worked on counter-clockwise, holes clockwise.
                var outer = new List<int>(rings[i]);
                if (clockwise)
                {
                    outer.Reverse();
                }
                var holes = new List<List<int>>();
                for (int h = 0; h < rings.Count; h++)
                {
                    if (owner[h] == i)
                    {
                        var hole = new List<int>(rings[h]);
                        // Holes are turned clockwise, the opposite of the outline, as the bridge
                        // joining in MergeHoles needs.
                        if (Area(mesh.Vertices, hole) > 0)
                        {
                            hole.Reverse();
                        }
                        holes.Add(hole);
                    }
                }
                var merged = MergeHoles(mesh.Vertices, outer, holes);
                var triangles = new List<int>();
                EarClip(mesh.Vertices, merged, triangles);
                // EarClip yields counter-clockwise triangles. For an outline that was clockwise,
                // swapping the last two corners, (a, b, c) to (a, c, b), gives the triangles the
                // input's winding back.
                for (int t = 0; t < triangles.Count; t += 3)
                {
                    if (clockwise)
                    {
                        mesh.Edges.Add(triangles[t]);
                        mesh.Edges.Add(triangles[t + 2]);
                        mesh.Edges.Add(triangles[t + 1]);
                    }
                    else
                    {
                        mesh.Edges.Add(triangles[t]);
                        mesh.Edges.Add(triangles[t + 1]);
                        mesh.Edges.Add(triangles[t + 2]);
                    }
                }
            }
            return mesh;
        }

        private static bool Same(Vertex a, Vertex b)
        {
            // Points count as the same when each coordinate differs by less than 1e-9.
            return Math.Abs(a.x - b.x) < 1e-9 && Math.Abs(a.y - b.y) < 1e-9;
        }

        private static double Area(List<Vertex> v, List<int> ring)
        {
            double area = 0;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                // Shoelace formula. For the square (0,0), (1,0), (1,1), (0,1), the edge terms are
                // 0, 0, 1 and 1, so the sum is 2 and the area 1.
                area += (v[ring[j]].x * v[ring[i]].y) - (v[ring[i]].x * v[ring[j]].y);
            }
            return area * 0.5;
        }

        private static bool Contains(List<Vertex> v, List<int> ring, Vertex p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                Vertex a = v[ring[i]], b = v[ring[j]];
                // Even-odd ray cast to the right of p. The y test skips horizontal edges, so the
                // division never has a zero denominator. A point lying exactly on an edge can land
                // either way.
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static double Cross(Vertex a, Vertex b, Vertex c)
        {
            // The z part of the cross product of a→b and a→c. It is positive when a, b, c turn
            // left, and zero when they lie on one line.
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        /// <summary>
        /// Joins each hole to the outline by a cut from the hole's rightmost point to a point of
        /// the outline it can see, rightmost holes first.
        /// </summary>
        private static List<int> MergeHoles(List<Vertex> v, List<int> outer, List<List<int>> holes)
        {
            // Descending by rightmost x, so the rightmost hole is merged first. Later holes can
            // then bridge to points of holes already merged in.
            holes.Sort((a, b) => MaxX(v, b).CompareTo(MaxX(v, a)));
            var ring = outer;
            foreach (var hole in holes)
            {
                int start = 0;
                for (int i = 1; i < hole.Count; i++)
                {
                    // The strict comparison keeps the first point when several share the largest
                    // x.
                    if (v[hole[i]].x > v[hole[start]].x)
                    {
                        start = i;
                    }
                }
                Vertex m = v[hole[start]];
                int bridge = -1;
                double best = double.MaxValue;
                for (int i = 0; i < ring.Count; i++)
                {
                    Vertex p = v[ring[i]];
                    // The first search looks only at outline points at or right of m. Among these
                    // it keeps the nearest, by squared distance, that the cut reaches without
                    // crossing an edge.
                    if (p.x < m.x)
                    {
                        continue;
                    }
                    double d = (p.x - m.x) * (p.x - m.x) + (p.y - m.y) * (p.y - m.y);
                    if (d < best && Visible(v, ring, hole, m, p, ring[i]))
                    {
                        best = d;
                        bridge = i;
                    }
                }
                // When no point passes, the nearest outline point on any side is taken without a
                // visibility check, so every hole is still joined. best is still double.MaxValue
                // here.
                if (bridge < 0)
                {
                    for (int i = 0; i < ring.Count; i++)
                    {
                        Vertex p = v[ring[i]];
                        double d = (p.x - m.x) * (p.x - m.x) + (p.y - m.y) * (p.y - m.y);
                        if (d < best)
                        {
                            best = d;
                            bridge = i;
                        }
                    }
                }
                // The ring runs along the outline up to the bridge, around the whole hole from
                // start back to start, through the bridge point again, and then along the rest.
                // For ring [o0, o1, o2, o3], bridge 1 and hole [h0, h1, h2] with start 2, this
                // gives [o0, o1, h2, h0, h1, h2, o1, o2, o3], which is 4 + 3 + 2 entries.
                var joined = new List<int>(ring.Count + hole.Count + 2);
                for (int i = 0; i <= bridge; i++)
                {
                    joined.Add(ring[i]);
                }
                // The bound <= hole.Count repeats the start point, which closes the hole side of
                // the cut.
                for (int i = 0; i <= hole.Count; i++)
                {
                    joined.Add(hole[(start + i) % hole.Count]);
                }
                // Starting at bridge, not bridge + 1, repeats the bridge point, which closes the
                // outline side of the cut.
                for (int i = bridge; i < ring.Count; i++)
                {
                    joined.Add(ring[i]);
                }
                ring = joined;
            }
            return ring;
        }

        private static double MaxX(List<Vertex> v, List<int> ring)
        {
            double max = double.MinValue;
            foreach (int i in ring)
            {
                max = Math.Max(max, v[i].x);
            }
            return max;
        }

        // Whether the cut m-p crosses no edge of the outline or the hole.
        private static bool Visible(List<Vertex> v, List<int> ring, List<int> hole, Vertex m, Vertex p, int pIndex)
        {
            // The outline test skips edges at the bridge point's index. The hole test passes -1,
            // so no index is skipped there and only the position checks in Crosses apply.
            return !Crosses(v, ring, m, p, pIndex) && !Crosses(v, hole, m, p, -1);
        }

        private static bool Crosses(List<Vertex> v, List<int> ring, Vertex m, Vertex p, int pIndex)
        {
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                // Edges ending at the target point meet the cut only at its end, so they are
                // skipped.
                if (ring[i] == pIndex || ring[j] == pIndex)
                {
                    continue;
                }
                Vertex a = v[ring[i]], b = v[ring[j]];
                // Edges that share an endpoint position with the cut are skipped too. This also
                // covers the repeated points left by holes merged earlier.
                if (Same(a, m) || Same(b, m) || Same(a, p) || Same(b, p))
                {
                    continue;
                }
                double d1 = Cross(m, p, a), d2 = Cross(m, p, b), d3 = Cross(a, b, m), d4 = Cross(a, b, p);
                // Only strict sign changes on both segments count, so touching at a point or
                // overlapping along a line is not a crossing.
                if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cuts ears off a counter-clockwise ring until three points are left. When no ear is
        /// found (a ring that touches itself), the flattest corner is cut so the face stays whole.
        /// </summary>
        private static void EarClip(List<Vertex> v, List<int> ring, List<int> triangles)
        {
            // Works on a copy, so the merged ring passed in is left unchanged.
            var left = new List<int>(ring);
            // Each pass removes one point, so n - 3 passes finish the ring. The guard stops the
            // loop after n * n + 16 passes, for example 116 when n is 10.
            int guard = left.Count * left.Count + 16;
            while (left.Count > 3 && guard-- > 0)
            {
                int n = left.Count;
                int ear = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    Vertex a = v[left[(i + n - 1) % n]], b = v[left[i]], c = v[left[(i + 1) % n]];
                    // In a counter-clockwise ring, a corner with a cross product of zero or less
                    // is straight or reflex, so it cannot be an ear.
                    if (Cross(a, b, c) <= 0)
                    {
                        continue;
                    }
                    bool empty = true;
                    for (int k = 0; k < n && empty; k++)
                    {
                        int idx = left[k];
                        // The candidate's own corners are skipped by index here and by position in
                        // the next test. The position test catches the repeated bridge points,
                        // which have other indices but the same coordinates.
                        if (idx == left[(i + n - 1) % n] || idx == left[i] || idx == left[(i + 1) % n])
                        {
                            continue;
                        }
                        Vertex p = v[idx];
                        if (Same(p, a) || Same(p, b) || Same(p, c))
                        {
                            continue;
                        }
                        // With >= 0, a point on an edge of the candidate triangle counts as
                        // inside, which rejects the ear.
                        if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                        {
                            empty = false;
                        }
                    }
                    if (empty)
                    {
                        ear = i;
                    }
                }
                // The corner with the largest Cross value is cut instead, so each pass still emits
                // one triangle and removes one point.
                if (ear < 0)
                {
                    double flattest = double.MinValue;
                    for (int i = 0; i < n; i++)
                    {
                        double cross = Cross(v[left[(i + n - 1) % n]], v[left[i]], v[left[(i + 1) % n]]);
                        if (cross > flattest)
                        {
                            flattest = cross;
                            ear = i;
                        }
                    }
                }
                // Each triangle is previous corner, ear, next corner, kept in the ring's
                // counter-clockwise order.
                triangles.Add(left[(ear + n - 1) % n]);
                triangles.Add(left[ear]);
                triangles.Add(left[(ear + 1) % n]);
                left.RemoveAt(ear);
            }
            // The last three points form the final triangle.
            if (left.Count == 3)
            {
                triangles.Add(left[0]);
                triangles.Add(left[1]);
                triangles.Add(left[2]);
            }
        }
    }
}
