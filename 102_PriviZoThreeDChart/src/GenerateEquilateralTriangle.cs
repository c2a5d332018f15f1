/*
 * Builds a triangular prism whose ends are equilateral triangles, centred on the origin with the
 * ends at z = ±depth/2, and puts it on a new or reused GameObject with a renderer and a collider.
 * The six vertices are shared among eight triangles, so the recalculated normals average across
 * the edges.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GenerateEquilateralTriangle
    {
        /// <summary>
        /// Generate a equilateral triangle
        /// </summary>
        /// <param name="length">Side length</param>
        /// <param name="depth">depth</param>
        /// <param name="material">Triangle material</param>
        /// <returns></returns>
        public static GameObject GetModel(GameObject oldModel, float length, float depth, Material material, bool addMaterial = true)
        {
            bool newCreate = false;
            GameObject newModel = oldModel;
            if(newModel == null)
            {
                newCreate = true;
                newModel = new GameObject("Triangle", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            }
            
            float halfDepth = depth * 0.5f;
            // The centroid is at the origin: the base lies at -height/3 and the apex at
            // 2·height/3. For example, length 2 gives height ≈ 1.732, base y ≈ -0.577 and apex y ≈
            // 1.155.
            float height = Mathf.Sqrt(3) * 0.5f * length;

            Vector3 vertex0 = new Vector3(-length * 0.5f, -height / 3, -halfDepth);
            Vector3 vertex1 = new Vector3(0, height * 2 / 3, -halfDepth);
            Vector3 vertex2 = new Vector3(length * 0.5f, -height / 3, -halfDepth);
            Vector3 vertex3 = new Vector3(-length * 0.5f, -height / 3, halfDepth);
            Vector3 vertex4 = new Vector3(0, height * 2 / 3, halfDepth);
            Vector3 vertex5 = new Vector3(length * 0.5f, -height / 3, halfDepth);

            // The back vertices are stored in reverse, so index 3 is back-right, 4 is the back
            // apex and 5 is back-left; the index list relies on this order.
            Vector3[] vertices = new Vector3[6]
            {
                vertex0, vertex1, vertex2,
                vertex5, vertex4, vertex3
            };

            // The triangles are the front (0,1,2), two on the right slope, two on the left slope,
            // two on the base and the back (3,4,5), each wound to face outward.
            int[] triangles = new int[24]
            {
                0, 1, 2,
                3, 2, 1,
                3, 1, 4,
                0, 5, 4,
                0, 4, 1,
                0, 2, 3,
                0, 3, 5,
                3, 4, 5
            };
            
            Mesh newMesh = null;
            if(newCreate)
            {
                newMesh = new Mesh();
                newMesh.vertices = vertices;
                newMesh.triangles = triangles;
                
                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                meshFilter.mesh = newMesh;
            }
            else
            {
                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                newMesh = meshFilter.mesh;
                newMesh.Clear();
                newMesh.vertices = vertices;
                newMesh.triangles = triangles;
                newMesh.RecalculateBounds();
            }

            newMesh.RecalculateBounds();
            newMesh.RecalculateNormals();

            if (addMaterial)
            {
                MeshRenderer meshRenderer = newModel.GetComponent<MeshRenderer>();
                meshRenderer.material = material;
            }
            
            MeshCollider meshCollider = newModel.GetComponent<MeshCollider>();
            meshCollider.sharedMesh = newMesh;
            
            return newModel;
        }
    }
}
