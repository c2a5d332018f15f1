/*
 * Builds or rebuilds a pyramid mesh with a rectangular base of length by depth. The apex sits at
 * the middle of the depth, and the front profile is an equilateral triangle. The object gets a
 * mesh filter, renderer and mesh collider, and the collider shares the same mesh.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GenerateArrow
    {
        /**
		 * 产生一个四棱锥模型
		 **/
        public static GameObject GetModel(GameObject oldModel, float length, float depth, Material material, bool addMaterial = true)
        {

            bool isNew = false;

            GameObject model = oldModel;
            // When a model is passed in, it must already have a MeshFilter and a MeshCollider,
            // because both are read below without checking.
            if (model == null)
            {
                //若oldModel为空，则新建一个gameObject
                isNew = true;

                model = new GameObject("Arrow", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            }
            float d = depth * 0.5f;//每个面板之间的距离

            // bottomLen is the height of an equilateral triangle with side length. For example, a
            // length of 2 gives about 1.732.
            float bottomLen = Mathf.Sqrt(3) * 0.5f * length;

            // The base at -bottomLen/3 and the apex at 2*bottomLen/3 put the triangle's centroid
            // at the origin. With a length of 2, the base is at about -0.577 and the apex at about
            // 1.155.
            Vector3 one = new Vector3(-length * 0.5f, -bottomLen / 3, -d);
            Vector3 two = new Vector3(length * 0.5f, -bottomLen / 3, -d);
            Vector3 three = new Vector3(0, bottomLen * 2 / 3, 0);
            Vector3 four = new Vector3(-length * 0.5f, -bottomLen / 3, d);
            Vector3 five = new Vector3(length * 0.5f, -bottomLen / 3, d);

            // Four side triangles are followed by two base triangles. No vertex is shared, so
            // RecalculateNormals gives each face its own flat normal.
            Vector3[] newVectice = new Vector3[18];
            newVectice[0] = one;
            newVectice[1] = three;
            newVectice[2] = two;
            newVectice[3] = two;
            newVectice[4] = three;
            newVectice[5] = five;
            newVectice[6] = five;
            newVectice[7] = three;
            newVectice[8] = four;
            newVectice[9] = four;
            newVectice[10] = three;
            newVectice[11] = one;
            newVectice[12] = four;
            newVectice[13] = one;
            newVectice[14] = two;
            newVectice[15] = four;
            newVectice[16] = two;
            newVectice[17] = five;


            int[] newTriangles = new int[newVectice.Length];

            Vector2[] newUV = new Vector2[newVectice.Length];
            int _uv_cout = 0;
            int newTrianglesIndex = 0;
            // Each group of three vertices is one triangle with indices in order, so the index
            // array matches the vertex array one to one.
            for (int i = 0; i < newVectice.Length; i += 3)
            {
                newTriangles[newTrianglesIndex++] = i + 0;
                newTriangles[newTrianglesIndex++] = i + 1;
                newTriangles[newTrianglesIndex++] = i + 2;

                // The four side faces map to a triangle in UV space with its peak at (0.5, 1). The
                // two base triangles together cover the full 0 to 1 square.
                if (i < 12)
                {
                    newUV[_uv_cout++] = new Vector2(0.0f, 0.0f);
                    newUV[_uv_cout++] = new Vector2(0.5f, 1.0f);
                    newUV[_uv_cout++] = new Vector2(0.0f, 0.0f);
                }
                else if (i == 12)
                {
                    newUV[_uv_cout++] = new Vector2(0.0f, 0.0f);
                    newUV[_uv_cout++] = new Vector2(0.0f, 1.0f);
                    newUV[_uv_cout++] = new Vector2(1, 1);
                }
                else if (i == 15)
                {
                    newUV[_uv_cout++] = new Vector2(0.0f, 0.0f);
                    newUV[_uv_cout++] = new Vector2(1, 1);
                    newUV[_uv_cout++] = new Vector2(1, 0.0f);
                }
            }
            Mesh mesh = null;
            // A new object gets a new Mesh, while a reused object has its existing mesh cleared
            // and refilled. Vertices are assigned before triangles so every index is in range when
            // the triangles are set.
            if (isNew)
            {
                //如果是新建一个gameObject的话，就将mesh附上

                mesh = new Mesh();
                mesh.vertices = newVectice;
                mesh.triangles = newTriangles;


                MeshFilter filter = model.GetComponent<MeshFilter>();
                filter.mesh = mesh;
            }
            else
            {
                //否则修改mesh
                MeshFilter filter = model.GetComponent<MeshFilter>();
                mesh = filter.mesh;
                mesh.Clear();
                mesh.vertices = newVectice;
                mesh.triangles = newTriangles;
            }
            mesh.uv = newUV;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            // With addMaterial false, the renderer keeps whatever material it already had.
            if (addMaterial)
            {
                MeshRenderer mr = model.GetComponent<MeshRenderer>();
                mr.material = material;
            }

            // The collider is pointed at the mesh after it has been rebuilt and its bounds
            // recalculated.
            MeshCollider collider = model.GetComponent<MeshCollider>();
            collider.sharedMesh = mesh;

            return model;

        }
    }
}
