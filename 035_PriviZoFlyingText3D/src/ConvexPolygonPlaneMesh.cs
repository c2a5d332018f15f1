/*
 * Builds or refreshes a flat, single-colour Unity mesh from an ordered list of polygon corners.
 * The public entry points reject lists with fewer than three points, attach any missing MeshFilter
 * and MeshRenderer, and pass the corners to the private UpdateMesh(Mesh, ...). That method fans
 * them into triangles, can append a reversed copy for a back face, and then derives UVs, indices
 * and colours from the resulting vertex array. A material passed in has its renderQueue changed on
 * the material itself before the renderer shares it.
 */
using System.Collections.Generic;
 using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 凸平面网格，仅支持平面
    /// 注：set nodeList(Local Position) available.
    /// </summary>
    internal class ConvexPolygonPlaneMesh
    {
        /// <summary>
        /// 创建平面mesh
        /// </summary>
        /// <param name="nodeList">
        /// 顶点顺序为逆时针时，生成的平面法向为远离相机的方向。
        /// 注意:请使用convex polygon，即凸多边形，或自行调整nodelist顺序获得一个convex polygon.否则生成结果会不正确.
        /// </param>
        /// <param name="meshMaterial">使用材质。为NULL时，请自行为生成的Mesh指定material</param>
        public static GameObject CreateMesh(List<Vector3> nodeList, Material meshMaterial, Color color, bool doubleFace, int renderQueue = 3000)
        {
            if (!IsValid(nodeList))
            {
                return null;
            }
            GameObject meshPlane = new GameObject("ConvexPolygonPlaneMesh");
            MeshFilter meshFilter = GetComponent<MeshFilter>(meshPlane);
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>(meshPlane);
            if (meshMaterial != null)
            {
                // Assigned through sharedMaterial, so the queue change lands on the material asset
                // and is seen by every renderer using it, not by a per-renderer copy.
                meshMaterial.renderQueue = renderQueue;
                meshRenderer.sharedMaterial = meshMaterial;
            }
            // The public Color argument converts implicitly to the Color32 the private overload
            // takes.
            UpdateMesh(meshFilter.mesh, nodeList, color, doubleFace);
            return meshPlane;
        }

        public static GameObject UpdateMesh(GameObject meshPlane, List<Vector3> nodeList, Color color, bool doubleFace, Material meshMaterial = null, int renderQueue = 3000)
        {
            if (!IsValid(nodeList))
            {
                return null;
            }
            // With no existing object this falls back to full creation, so the caller must keep
            // the returned object rather than its own null reference.
            if (meshPlane == null)
            {
                return CreateMesh(nodeList, meshMaterial, color, doubleFace, renderQueue);
            }
            // The render queue is applied and the material is assigned to the renderer.
            if (meshMaterial != null)
            {
                meshMaterial.renderQueue = renderQueue;
                GetComponent<MeshRenderer>(meshPlane).sharedMaterial = meshMaterial;
            }
            MeshFilter meshFilter = meshPlane.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                // Private overload: adds the missing components, builds a new Mesh and assigns the
                // material again; renderQueue was already set above.
                CreateMesh(meshPlane, nodeList, meshMaterial, color, doubleFace);
            }
            else
            {
                UpdateMesh(meshFilter.mesh, nodeList, color, doubleFace);
            }
            return meshPlane;
        }

        private static void CreateMesh(GameObject meshPlane, List<Vector3> nodeList, Material meshMaterial, Color32 color, bool doubleFace)
        {
            MeshFilter meshFilter = GetComponent<MeshFilter>(meshPlane);
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>(meshPlane);
            Mesh mesh = new Mesh();
            UpdateMesh(mesh, nodeList, color, doubleFace);
            meshFilter.mesh = mesh;
            if (meshMaterial != null)
            {
                meshRenderer.sharedMaterial = meshMaterial;
            }
        }

        /// <summary>
        /// Core fill step on every path: vertices are unrolled per triangle, so index, UV and
        /// colour arrays all follow from the final vertex array and its length.
        /// </summary>
        private static void UpdateMesh(Mesh mesh, List<Vector3> nodeList, Color32 color, bool doubleFace)
        {
            Vector3[] vertices = GetVertices(nodeList);
            if (doubleFace)
            {
                // Back face: a reversed copy is appended, which flips every triangle's winding.
                // For a square A,B,C,D the fan is A,B,C,A,C,D; its reverse D,C,A,C,B,A draws the
                // same two triangles facing the other way, and the count grows from 6 to 12.
                Vector3[] tempVertices = new Vector3[vertices.Length];
                vertices.CopyTo(tempVertices, 0);
                System.Array.Reverse(tempVertices);
                System.Array.Resize<Vector3>(ref vertices, vertices.Length * 2);
                tempVertices.CopyTo(vertices, tempVertices.Length);
            }
            // Clearing first drops the old triangles, so a vertex array shorter than the previous
            // one can be assigned without indices pointing past its end.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = GetUV(vertices);
            mesh.triangles = GetMeshTriangles(vertices.Length);
            mesh.colors32 = GetColor(color, vertices.Length);
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Planar UVs over the vertices' x/y bounding box, with z ignored; for example, x from -1
        /// to 3 gives scaleX 4, so a vertex at x 1 gets u 0.5.
        /// </summary>
        private static Vector2[] GetUV(Vector3[] vertices)
        {
            Vector2[] uv = new Vector2[vertices.Length] ;
            float xMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMin = float.MaxValue;
            float yMax = float.MinValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].x < xMin)
                    xMin = vertices[i].x;
                if (vertices[i].x > xMax)
                    xMax = vertices[i].x;
                if (vertices[i].y < yMin)
                    yMin = vertices[i].y;
                if (vertices[i].y > yMax)
                    yMax = vertices[i].y;
            }
            float scaleX = xMax - xMin;
            float scaleY = yMax - yMin;
            for (int i = 0; i < vertices.Length; i++)
            {
                uv[i] = new Vector2((vertices[i].x - xMin) / scaleX, (vertices[i].y - yMin) / scaleY);
            }
            return uv;
        }

        /// <summary>
        /// Triangle fan around nodeList[0]: n corners give n-2 triangles and 3(n-2) vertices. Five
        /// corners yield (0,1,2),(0,2,3),(0,3,4) and 9 vertices. The fan follows the outline only
        /// when each diagonal from corner 0 stays inside it, which a convex polygon ensures.
        /// </summary>
        private static Vector3[] GetVertices(List<Vector3> nodeList)
        {
            int point = 0;
            int triangleCount = nodeList.Count - 2;
            Vector3[] vertices = new Vector3[triangleCount * 3];
            for (int i = 1; i <= triangleCount; i++)
            {
                vertices[point++] = nodeList[0];
                vertices[point++] = nodeList[i];
                vertices[point++] = nodeList[i + 1];
            }
            return vertices;
        }

        /// <summary>
        /// Identity indices 0..n-1, because each triangle already owns three consecutive vertices
        /// and none are shared.
        /// </summary>
        private static int[] GetMeshTriangles(int nodesCount)
        {
            int[] meshTriangles = new int[nodesCount];
            for (int i = 0; i < nodesCount; i++)
            {
                meshTriangles[i] = i;
            }
            return meshTriangles;
        }

        private static Color32[] GetColor(Color32 color, int nodesCount)
        {
            Color32[] colors = new Color32[nodesCount];
            for (int i = 0; i < nodesCount; i++)
            {
                colors[i] = color;
            }
            return colors;
        }

        private static bool IsValid(List<Vector3> nodeList)
        {
            if (nodeList == null || nodeList.Count <= 2)
            {
                Log.LogError("Node list count less than 3.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get-or-add: returns the existing component or attaches a new one; a null object yields
        /// null.
        /// </summary>
        private static T GetComponent<T>(GameObject obj)where T : Component
        {
            if (obj == null)
            {
                return null;
            }
            T component = obj.GetComponent<T>();
            if (component == null)
            {
                component = obj.AddComponent<T>();
            }
            return component;
        }
    }
}
