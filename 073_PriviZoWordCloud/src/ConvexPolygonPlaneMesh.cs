/*
 * Builds or refreshes a flat coloured mesh from an ordered polygon outline. The outline is
 * fan-triangulated from its first node into unshared vertices, optionally followed by a reversed
 * copy so the back side also renders. The mesh then gets identity triangle indices, one vertex
 * colour and UVs stretched over the x-y bounds. The public CreateMesh makes a new GameObject; the
 * public UpdateMesh reuses a given one, creating it or its mesh when missing. Outlines with fewer
 * than three nodes are rejected with a logged error and a null result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.WordCloud
{
    class ConvexPolygonPlaneMesh
    {
        /// <summary>
        /// 创建凸多边形平面
        /// </summary>
        public static GameObject CreateMesh(List<Vector3> nodeList, Material meshMaterial, Color color, bool doubleFace, int renderQueue = 3000)
        {
            if (!IsValid(nodeList))
                return null;

            GameObject newPlane = new GameObject("ConvexPolygonPlaneMesh");
            MeshFilter mf = GetComponent<MeshFilter>(newPlane);
            MeshRenderer mr = GetComponent<MeshRenderer>(newPlane);
            if (meshMaterial != null)
            {
                // renderQueue is set on the passed material itself, so every renderer sharing that
                // material sees the new queue.
                meshMaterial.renderQueue = renderQueue;
                mr.sharedMaterial = meshMaterial;
            }
            UpdateMesh(mf.mesh, nodeList, color, doubleFace);

            return newPlane;
        }

        /// <summary>
        /// Returns the updated object, a newly created one when meshPlane is null, or null for an
        /// invalid outline.
        /// </summary>
        public static GameObject UpdateMesh(GameObject meshPlane, List<Vector3> nodeList, Color color, bool doubleFace, Material meshMaterial = null, int renderQueue = 3000)
        {
            if (!IsValid(nodeList))
                return null;

            if (meshPlane == null)
                return CreateMesh(nodeList, meshMaterial, color, doubleFace, renderQueue);

            if (meshMaterial != null)
            {
                meshMaterial.renderQueue = renderQueue;
                GetComponent<MeshRenderer>(meshPlane).sharedMaterial = meshMaterial;
            }
            var mf = meshPlane.GetComponent<MeshFilter>();
            if (mf == null)
            {
                // Without a MeshFilter the private overload adds one and assigns a fresh mesh;
                // shadows are turned off only on this path.
                CreateMesh(meshPlane, nodeList, meshMaterial, color, doubleFace);
                return meshPlane;
            }

            UpdateMesh(mf.mesh, nodeList, color, doubleFace);
            return meshPlane;
        }

        /// <summary>
        /// 创建网格
        /// </summary>
        static void CreateMesh(GameObject meshPlane, List<Vector3> nodeList, Material meshMaterial, Color32 color, bool doubleFace)
        {
            var mf = GetComponent<MeshFilter>(meshPlane);
            var mr = GetComponent<MeshRenderer>(meshPlane);
            mr.receiveShadows = false;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var mesh = new Mesh();
            UpdateMesh(mesh, nodeList, color, doubleFace);

            mf.mesh = mesh;
            if (meshMaterial != null)
            {
                mr.sharedMaterial = meshMaterial;
            }
        }

        /// <summary>
        /// 更新网格
        /// </summary>
        static void UpdateMesh(Mesh mesh, List<Vector3> nodeList, Color32 color, bool doubleFace)
        {
            var vertices = GetVertices(nodeList);

            // The reversed copy flips winding: [a0,a1,a2] appended as [a2,a1,a0] forms the same
            // triangle facing the other way, doubling the vertex count.
            if (doubleFace)
            {
                var vertices2 = new Vector3[vertices.Length];
                vertices.CopyTo(vertices2, 0);
                System.Array.Reverse(vertices2);
                System.Array.Resize<Vector3>(ref vertices, vertices.Length * 2);
                vertices2.CopyTo(vertices, vertices2.Length);
            }

            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = GetUV(vertices);
            mesh.triangles = GetMeshTriangles(vertices.Length);
            mesh.colors32 = GetColor(color, vertices.Length);
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Maps the x and y of each vertex linearly onto 0 to 1 across the outline's bounding
        /// rectangle; the z coordinate is ignored.
        /// </summary>
        static Vector2[] GetUV(Vector3[] vertices)
        {
            Vector2[] uv = new Vector2[vertices.Length];
            float xMin = float.MaxValue;
            float xMax = float.MinValue;
            float zMin = float.MaxValue;
            float zMax = float.MinValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].x < xMin)
                    xMin = vertices[i].x;
                if (vertices[i].x > xMax)
                    xMax = vertices[i].x;
                if (vertices[i].y < zMin)
                    zMin = vertices[i].y;
                if (vertices[i].y > zMax)
                    zMax = vertices[i].y;
            }
            float xWid = xMax - xMin;
            float zWid = zMax - zMin;
            for (int i = 0; i < vertices.Length; i++)
            {
                uv[i] = new Vector2((vertices[i].x - xMin) / xWid, (vertices[i].y - zMin) / zWid);
            }
            return uv;
        }

        /// <summary>
        /// Fan triangulation: n nodes give n-2 triangles (0,i,i+1) of three vertices each, so 5
        /// nodes give (0,1,2), (0,2,3), (0,3,4) and 9 vertices; this covers the area only for a
        /// convex outline.
        /// </summary>
        static Vector3[] GetVertices(List<Vector3> nodeList)
        {
            int count = 0;
            int triCount = nodeList.Count - 2;
            Vector3[] vertices = new Vector3[triCount * 3];
            for (int i = 1; i <= triCount; i++)
            {
                vertices[count++] = nodeList[0];
                vertices[count++] = nodeList[i];
                vertices[count++] = nodeList[i + 1];
            }
            return vertices;
        }

        /// <summary>
        /// Vertices are never shared, so triangle k simply indexes its own vertices 3k, 3k+1 and
        /// 3k+2.
        /// </summary>
        static int[] GetMeshTriangles(int nodesCount)
        {
            int[] triangles = new int[nodesCount];
            for (int i = 0; i < nodesCount; i++)
            {
                triangles[i] = i;
            }

            return triangles;
        }

        static Color32[] GetColor(Color32 color, int nodesCount)
        {
            Color32[] colors = new Color32[nodesCount];
            for (int i = 0; i < nodesCount; i++)
            {
                colors[i] = color;
            }

            return colors;
        }

        /// <summary>
        /// Callers return null whenever this is false.
        /// </summary>
        static bool IsValid(List<Vector3> nodeList)
        {
            if (nodeList == null || nodeList.Count <= 2)
            {
                Debug.LogError("Node list count less than 3.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the component or adds it when absent; a null object yields null.
        /// </summary>
        static T GetComponent<T>(GameObject obj) where T : Component
        {
            if (obj == null)
                return null;

            T component = obj.GetComponent<T>();
            if (component == null)
            {
                component = obj.AddComponent<T>();
            }

            return component;
        }
    }
}
