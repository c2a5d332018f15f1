/*
 * Builds a flat polygon mesh from an ordered list of points, splits it into a fan of triangles and
 * paints every vertex one color. Public CreateMesh makes a new GameObject, makes sure it has a
 * MeshFilter and MeshRenderer, optionally sets the material and its render queue, then fills the
 * filter's mesh. Public UpdateMesh refills an existing object instead, and creates one when the
 * object is null or has no MeshFilter. All geometry comes from the private Mesh overload of
 * UpdateMesh. A null list or one with fewer than three points logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    public class ConvexPolygonPlaneMesh
    {
        public static GameObject CreateMesh(List<Vector3> nodeList, Material meshMaterial, Color color, bool doubleFace, int renderQueue = 3000)
        {
            if (IsValid(nodeList) == false)
            {
                return null;
            }
            GameObject meshPlane = new GameObject("ConvexPolygonPlaneMesh");
            MeshFilter meshFilter = GetComponent<MeshFilter>(meshPlane);
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>(meshPlane);
            if (meshMaterial != null)
            {
                // The render queue is written onto the passed material itself, so every renderer
                // using that material sees the change.
                meshMaterial.renderQueue = renderQueue;
                meshRenderer.sharedMaterial = meshMaterial;
            }
            UpdateMesh(meshFilter.mesh, nodeList, color, doubleFace);
            return meshPlane;
        }

        public static GameObject UpdateMesh(GameObject meshPlane, List<Vector3> nodeList, Color color, bool doubleFace, Material meshMaterial = null, int renderQueue = 3000)
        {
            if (IsValid(nodeList) == false)
            {
                return null;
            }
            if (meshPlane == null)
            {
                return CreateMesh(nodeList, meshMaterial, color, doubleFace, renderQueue);
            }
            if (meshMaterial != null)
            {
                meshMaterial.renderQueue = renderQueue;
                GetComponent<MeshRenderer>(meshPlane).sharedMaterial = meshMaterial;
            }
            MeshFilter meshFilter = meshPlane.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                // This adds the missing MeshFilter and gives it a fresh Mesh. The material was
                // already assigned just above.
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

        private static void UpdateMesh(Mesh mesh, List<Vector3> nodeList, Color32 color, bool doubleFace)
        {
            Vector3[] vertices = GetVertices(nodeList);
            // Appending the front vertices in reverse order flips the winding of each triangle.
            // With points A,B,C,D the front is A,B,C,A,C,D. The reversed copy is D,C,A,C,B,A,
            // which is the same two triangles facing the other way.
            if (doubleFace == true)
            {
                Vector3[] backVertices = new Vector3[vertices.Length];
                vertices.CopyTo(backVertices, 0);
                System.Array.Reverse(backVertices);
                System.Array.Resize(ref vertices, vertices.Length * 2);
                backVertices.CopyTo(vertices, backVertices.Length);
            }

            // Clearing first keeps the old triangle indices from pointing past a vertex array that
            // has become shorter.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.triangles = GetMeshTriangles(vertices.Length);
            mesh.colors32 = GetColor(color, vertices.Length);
            mesh.RecalculateBounds();
            // Vertices are never shared between triangles, so each one takes its own face's
            // normal, and the back-face copies get the opposite normal.
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Fans out from the first point, so n points give n-2 triangles (0,i,i+1). For 5 points
        /// that is 9 vertices: 0,1,2, 0,2,3, 0,3,4.
        /// </summary>
        private static Vector3[] GetVertices(List<Vector3> nodeList)
        {
            int index = 0;
            int triangleCount = nodeList.Count - 2;
            Vector3[] vertices = new Vector3[triangleCount * 3];
            for (int i = 1; i <= triangleCount; ++i)
            {
                vertices[index++] = nodeList[0];
                vertices[index++] = nodeList[i];
                vertices[index++] = nodeList[i + 1];
            }
            return vertices;
        }

        /// <summary>
        /// Every triangle owns its three vertices, so the index list is just 0 to n-1 in order.
        /// </summary>
        private static int[] GetMeshTriangles(int nodesCount)
        {
            int[] result = new int[nodesCount];
            for (int i = 0; i < nodesCount; ++i)
            {
                result[i] = i;
            }
            return result;
        }

        private static Color32[] GetColor(Color32 color, int nodesCount)
        {
            Color32[] result = new Color32[nodesCount];
            for (int i = 0; i < nodesCount; ++i)
            {
                result[i] = color;
            }
            return result;
        }

        private static bool IsValid(List<Vector3> nodeList)
        {
            if (nodeList == null || nodeList.Count <= 2)
            {
                Debug.LogError("Node list count less than 3.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the existing component, or adds one if it is missing. A null object gives null.
        /// </summary>
        private static T GetComponent<T>(GameObject obj) where T : Component
        {
            if (obj == null)
            {
                return null;
            }
            T comp = obj.GetComponent<T>();
            if (comp == null)
            {
                comp = obj.AddComponent<T>();
            }
            return comp;
        }
    }
}
