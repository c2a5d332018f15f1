/*
 * Builds and refreshes a flat, vertex-coloured mesh from an ordered list of at least three polygon
 * corners. The public CreateMesh makes a new GameObject, and the public UpdateMesh reuses a given
 * one, falling back to creation when it is null or has no MeshFilter. Both feed the private
 * UpdateMesh(Mesh). It fan-triangulates the corners, can append a reversed copy for a back side,
 * and fills vertices, UVs, triangles and colours. Components are fetched or added through the
 * local GetComponent helper, so callers need not attach them first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    /// <summary>
    /// 凸多边形面片
    /// </summary>
    internal class ConvexPolygonPlaneMesh
    {
        /// <summary>
        /// 创建一个mesh
        /// </summary>
        /// <param name="nodeList">多边形节点列表</param>
        /// <param name="meshMaterial">mesh的材质</param>
        /// <param name="doubleFace">生成一个双面mesh</param>
        /// <param name="renderQueue">渲染队列</param>
        /// <param name="color">颜色</param>
        public static GameObject CreateMesh(List<Vector3> nodeList, Material meshMaterial, Color color, bool doubleFace, int renderQueue = 3000)
        {
            // Invalid input returns null without creating anything; IsValid has already logged the
            // error.
            if (!IsValid(nodeList))
                return null;
            
            var meshPlane = new GameObject("ConvexPolygonPlaneMesh");
            var meshFilter = GetComponent<MeshFilter>(meshPlane);
            var meshRenderer = GetComponent<MeshRenderer>(meshPlane);

            if (meshMaterial != null)
            {
                // The render queue is written onto the passed material itself, which is then
                // assigned as sharedMaterial, so every renderer using this material sees the new
                // queue.
                meshMaterial.renderQueue = renderQueue;
                meshRenderer.sharedMaterial = meshMaterial;
            }

            // Fills the filter's mesh in place; the Color argument converts implicitly to the
            // Color32 that the private overload takes.
            UpdateMesh(meshFilter.mesh, nodeList, color, doubleFace);
            return meshPlane;
        }
        
        public static GameObject UpdateMesh(GameObject meshPlane, List<Vector3> nodeList, Color color, bool doubleFace, Material meshMaterial=null, int renderQueue = 3000)
        {
            if (!IsValid(nodeList))
                return null;
            
            // A missing target is treated as a request for a new object, so the caller should keep
            // the returned reference.
            if (meshPlane == null)
            {
                return CreateMesh(nodeList, meshMaterial, color, doubleFace, renderQueue);
            }
            
            if (meshMaterial != null)
            {
                meshMaterial.renderQueue = renderQueue;
                GetComponent<MeshRenderer>(meshPlane).sharedMaterial = meshMaterial;
            }
            
            var meshFilter = meshPlane.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                // Only reached when the object has no MeshFilter: the private overload adds one
                // and assigns a freshly built Mesh. The material and its render queue were already
                // applied above.
                CreateMesh(meshPlane, nodeList, meshMaterial, color, doubleFace);
            }
            else
            {
                UpdateMesh(meshFilter.mesh, nodeList, color, doubleFace);
            }

            return meshPlane;
        }
        
        /// <summary>
        /// 创建Mesh面片
        /// </summary>
        /// <param name="meshPlane">目标面片</param>
        /// <param name="nodeList">节点列表</param>
        /// <param name="meshMaterial">材质</param>
        /// <param name="color">颜色</param>
        /// <param name="doubleFace">是否双面</param>
        private static void CreateMesh(GameObject meshPlane, List<Vector3> nodeList, Material meshMaterial, Color32 color, bool doubleFace)
        {
            var meshFilter = GetComponent<MeshFilter>(meshPlane);
            var meshRenderer = GetComponent<MeshRenderer>(meshPlane);

            var mesh = new Mesh();
            UpdateMesh(mesh, nodeList, color, doubleFace);

            meshFilter.mesh = mesh;

            if (meshMaterial!=null)
            {
                meshRenderer.sharedMaterial = meshMaterial;
            }
        }

        /// <summary>
        /// 根据节点列表重新绘制Mesh
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="nodeList"></param>
        /// <param name="doubleFace"></param>
        private static void UpdateMesh(Mesh mesh, List<Vector3> nodeList, Color32 color, bool doubleFace)
        {
            var vertices = GetVertices(nodeList);
            // Reversing the whole vertex array flips each triangle's winding as well as their
            // order, so the appended copy faces the other way. Example: 4 corners give 6 vertices
            // A,B,C,A,C,D, and the copy D,C,A,C,B,A makes 12 in total.
            if (doubleFace)
            {
                var newVertices = new Vector3[vertices.Length];
                vertices.CopyTo(newVertices,0);
                System.Array.Reverse(newVertices);
                
                System.Array.Resize(ref vertices,vertices.Length*2);
                newVertices.CopyTo(vertices,newVertices.Length);
            }
            
            // Clearing first drops the old triangle indices, which could otherwise point past the
            // end of a shorter new vertex array when the vertices are assigned.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = GetUV(vertices);
            // Vertices are not shared between triangles, so the index list is simply 0..n-1.
            // RecalculateNormals below then gives each face its own flat normal, with the back
            // copy facing the opposite way.
            mesh.triangles = GetMeshTriangles(vertices.Length);
            mesh.colors32 = GetColor(color, vertices.Length);
            
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }
        
        
        /// <summary>
        /// 根据顶点获取UV
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        private static Vector2[] GetUV(Vector3[] vertices)
        {
            var uv = new Vector2[vertices.Length];
            
            float minX=float.MaxValue, maxX=float.MinValue,minY=float.MaxValue,maxY=float.MinValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].x < minX)
                    minX = vertices[i].x;
                if (vertices[i].x > maxX)
                    maxX = vertices[i].x;
                if (vertices[i].y < minY)
                    minY = vertices[i].y;
                if (vertices[i].y > maxY)
                    maxY = vertices[i].y;
            }

            float rangeX = maxX - minX;
            float rangeY = maxY - minY;
            // When every vertex has the same y, as for a polygon lying in an XZ plane, the y range
            // is 0 and z is used for the second UV axis instead.
            bool useZ = rangeY == 0f;
            if (useZ)
            {
                minY = float.MaxValue;
                maxY = float.MinValue;
                for (int i = 0; i < vertices.Length; i++)
                {
                    if (vertices[i].z < minY)
                        minY = vertices[i].z;
                    if (vertices[i].z > maxY)
                        maxY = vertices[i].z;
                }
                rangeY = maxY - minY;
            }
            // Example: with x spanning 2 to 6, a vertex at x = 3 maps to u = (3 - 2) / 4 = 0.25.
            for (int i = 0; i < vertices.Length; i++)
            {
                // UVs are a planar projection onto the XY bounding box, or onto XZ when all nodes
                // share the same y. If all nodes share the same x, the range is 0 and the division
                // gives NaN or infinity.
                uv[i] = new Vector2((vertices[i].x - minX) / rangeX, ((useZ ? vertices[i].z : vertices[i].y) - minY) / rangeY);
            }
            
            return uv;
        }


        /// <summary>
        /// 获取顶点三角形索引
        /// </summary>
        /// <param name="nodeList">节点列表</param>
        /// <returns>三角形列表</returns>
        private static Vector3[] GetVertices(List<Vector3> nodeList)
        {
            int index = 0;
            
            // Fan triangulation from the first node: n corners give n - 2 triangles and 3(n - 2)
            // vertices, and every triangle shares node 0. This fills the shape correctly only for
            // convex polygons whose nodes run in order around the edge. IsValid guarantees n >= 3,
            // so loop is at least 1.
            int loop = nodeList.Count - 2;
            var vertices = new Vector3[loop * 3];
            for (int i = 1; i <= loop; i++)
            {
                vertices[index++] = nodeList[0];
                vertices[index++] = nodeList[i];
                vertices[index++] = nodeList[i + 1];
            }
            
            return vertices;
        }

        /// <summary>
        /// 获取Mesh三角形索引列表
        /// </summary>
        /// <param name="nodesCount"></param>
        /// <returns></returns>
        private static int[] GetMeshTriangles(int nodesCount)
        {
            // Triangle k uses vertices 3k, 3k+1 and 3k+2, which matches the layout from
            // GetVertices and the double-face copy.
            var meshTriangles = new int[nodesCount];
            for (int i = 0; i < nodesCount; i++)
            {
                meshTriangles[i] = i;
            }

            return meshTriangles;
        }


        /// <summary>
        /// 顶点色赋值
        /// </summary>
        /// <param name="color">颜色</param>
        /// <param name="nodesCount">顶点数量</param>
        /// <returns></returns>
        private static Color32[] GetColor(Color32 color, int nodesCount)
        {
            // Every vertex gets the same colour, so the whole face is tinted uniformly.
            var colors = new Color32[nodesCount];

            for (int i = 0; i < nodesCount; i++)
            {
                colors[i] = color;
            }

            return colors;
        }

        /// <summary>
        /// 验证节点列表
        /// </summary>
        /// <param name="nodeList"></param>
        private static bool IsValid(List<Vector3> nodeList)
        {
            // Null, or fewer than three nodes, cannot form a triangle; callers return null when
            // this fails.
            if (nodeList == null || nodeList.Count <= 2)
            {
                Debug.LogError("DynamicNumber: Node list count less than 3.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the existing component or attaches a new one, and returns null when the object
        /// itself is null.
        /// </summary>
        private static T GetComponent<T>(GameObject obj) where T : Component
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
