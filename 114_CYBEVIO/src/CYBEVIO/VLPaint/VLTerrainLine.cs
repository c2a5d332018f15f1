/*
 * Owns the scene object for one terrain line and keeps its points, width and colour in step with
 * the renderer and collider. A line made from VLPaintInfo starts empty and is filled through
 * UpdateLinePoints, with UpdateCollider called separately. A line loaded from TerrainLineData gets
 * both at once. GetProtoData turns the same fields back into data, and after DestroyLine IsHide
 * reads true and setting it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using VLPaint.Common;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// One line painted on the terrain: a "TerrainLine" object on the terrain layer with a line
    /// renderer through its points and, once finished, a flat collider along it that the eraser
    /// hits.
    /// </summary>
    public class VLTerrainLine
    {
        private const string LineName = "TerrainLine";

        /// <summary>
        /// Only UpdateLinePoints changes this copy, which the collider and GetProtoData work from.
        /// </summary>
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly float lineWidth;
        private readonly Color color;
        private LineRenderer lineRenderer;

        public GameObject LineGo { get; private set; }

        public VLTerrainLine(VLPaintInfo info)
        {
            lineWidth = info.lineWidth;
            color = info.color;
            CreateLine();
        }

        public VLTerrainLine(TerrainLineData data)
        {
            lineWidth = data.lineWidth;
            color = new Color(data.r, data.g, data.b, data.a);
            CreateLine();
            List<Vector3> loaded = new List<Vector3>();
            for (int i = 0; i < data.points.Count; i++)
            {
                loaded.Add(new Vector3(data.points[i].x, data.points[i].y, data.points[i].z));
            }
            UpdateLinePoints(loaded);
            UpdateCollider();
        }

        /// <summary>
        /// Hiding deactivates the line object; the line keeps its points.
        /// </summary>
        public bool IsHide
        {
            get { return LineGo == null || !LineGo.activeSelf; }
            set
            {
                if (LineGo != null)
                    LineGo.SetActive(!value);
            }
        }

        private void CreateLine()
        {
            LineGo = new GameObject(LineName);
            LineGo.layer = SE_PubDef.terrainLayer;
            lineRenderer = LineGo.AddComponent<LineRenderer>();
            // World space, so the points are used as given; LineGo itself stays at the origin
            // where it was created.
            lineRenderer.useWorldSpace = true;
            lineRenderer.SetWidth(lineWidth, lineWidth);
            lineRenderer.SetColors(color, color);
        }

        public void UpdateLinePoints(List<Vector3> newPoints)
        {
            // Replaces the whole list rather than appending, so callers pass every point each
            // time; the collider is not rebuilt here.
            points.Clear();
            points.AddRange(newPoints);
            lineRenderer.SetVertexCount(points.Count);
            lineRenderer.SetPositions(points.ToArray());
        }

        /// <summary>
        /// Builds a ribbon of the line's width along its points (flat, facing up) as the line's
        /// mesh collider.
        /// </summary>
        public void UpdateCollider()
        {
            if (LineGo == null || points.Count < 2)
                return;
            // Two vertices per point, one on each side, and two triangles (six indices) per
            // segment: 4 points give 8 vertices and 18 indices.
            Vector3[] vertices = new Vector3[points.Count * 2];
            int[] triangles = new int[(points.Count - 1) * 6];
            float half = lineWidth / 2;
            for (int i = 0; i < points.Count; i++)
            {
                // The last point has no next one, so it reuses the direction of the previous
                // segment, which is why at least 2 points are required.
                Vector3 dir = i < points.Count - 1 ? points[i + 1] - points[i] : points[i] - points[i - 1];
                // Crossing up with the direction gives a horizontal sideways vector: for dir
                // (1,0,0) and width 0.2 it is (0,0,-0.1). A zero-length step gives a zero side, so
                // both of that point's vertices coincide.
                Vector3 side = Vector3.Cross(Vector3.up, dir).normalized * half;
                vertices[i * 2] = points[i] - side;
                vertices[i * 2 + 1] = points[i] + side;
                if (i < points.Count - 1)
                {
                    int t = i * 6, v = i * 2;
                    // The quad joins this point's vertices v and v+1 with the next point's v+2 and
                    // v+3, split into (v, v+1, v+2) and (v+1, v+3, v+2).
                    triangles[t] = v; triangles[t + 1] = v + 1; triangles[t + 2] = v + 2;
                    triangles[t + 3] = v + 1; triangles[t + 4] = v + 3; triangles[t + 5] = v + 2;
                }
            }
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            // Reusing an existing collider means repeated calls swap the mesh instead of stacking
            // colliders.
            MeshCollider collider = LineGo.GetComponent<MeshCollider>();
            if (collider == null)
                collider = LineGo.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
        }

        public TerrainLineData GetProtoData()
        {
            TerrainLineData data = new TerrainLineData();
            for (int i = 0; i < points.Count; i++)
            {
                data.points.Add(new TerrainLineData.Point { x = points[i].x, y = points[i].y, z = points[i].z });
            }
            data.lineWidth = lineWidth;
            data.r = color.r;
            data.g = color.g;
            data.b = color.b;
            data.a = color.a;
            return data;
        }

        public void DestroyLine()
        {
            if (LineGo != null)
            {
                Object.Destroy(LineGo);
            }
            LineGo = null;
        }
    }
}
