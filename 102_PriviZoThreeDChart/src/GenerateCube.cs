/*
 * Builds or rebuilds a box mesh centered on its origin, with optional material and a box or mesh
 * collider. When no model is given, a new GameObject is created with the requested collider.
 * Otherwise the existing mesh is cleared and refilled, so one object can be resized across
 * redraws.
 */
using UnityEngine;
namespace PriviZo.ThreeDChart
{
    public class GenerateCube
    {
        public static GameObject GetModel(GameObject oldModel, float width, float height, float depth,
                                          Material material, ChartColliderType colliderType, bool addMaterial = true)
        {
            bool isNew = false;
            GameObject model = oldModel;
            if (model == null)
            {
                isNew = true;


                // Only the two named collider types add a component. For any other type the model
                // gets no collider, and the collider step at the end does nothing.
                System.Type colliderComponent = null;
                if (colliderType == ChartColliderType.BoxCollider)
                {
                    colliderComponent = typeof(BoxCollider);
                }
                else if (colliderType == ChartColliderType.MeshCollider)
                {
                    colliderComponent = typeof(MeshCollider);
                }
                model = new GameObject("Cube", typeof(MeshFilter), typeof(MeshRenderer));
                if (colliderComponent != null)
                {
                    model.AddComponent(colliderComponent);
                }
            }

            // Only the size of a negative height is used. Callers place the box at their signed
            // center, so downward bars still come out right.
            if (height < 0)
            {
                //这里是为了以后的柱状图竖向产生会有用处
                height = -height;
            }


            // Each half-size puts the box's faces at plus or minus those values, so the origin is
            // the box's center.
            float w = width * 0.5f;
            float d = depth * 0.5f;
            float h = height * 0.5f;
            Vector3 one = new Vector3(-w, -h, -d);
            Vector3 two = new Vector3(-w, h, -d);
            Vector3 three = new Vector3(w, h, -d);
            Vector3 four = new Vector3(w, -h, -d);
            Vector3 five = new Vector3(-w, -h, d);
            Vector3 six = new Vector3(-w, h, d);
            Vector3 seven = new Vector3(w, h, d);
            Vector3 eight = new Vector3(w, -h, d);

            // There are four vertices per face, listed as back, front, top, bottom, left and
            // right. Because no vertex is shared, each face gets flat normals and its own UVs.
            Vector3[] newVectice = new Vector3[]{

                eight, seven, six, five,
                one, two, three, four,
                two, six, seven, three,
                five, one, four, eight,
                five, six, two, one,
                four, three, seven, eight
            };


            // 24 + 12 = 36 indices, which is two triangles for each of the six faces.
            int[] newTriangles = new int[newVectice.Length + 12];





            Vector2[] newUV = new Vector2[newVectice.Length];
            int _uv_cout = 0;

            int newTrianglesIndex = 0;
            // Each face of four vertices becomes the two triangles (0,1,2) and (0,2,3), fanned
            // from its first vertex.
            for (int i = 0; i < newVectice.Length; i += 4)
            {
                newTriangles[newTrianglesIndex++] = i + 0;
                newTriangles[newTrianglesIndex++] = i + 1;
                newTriangles[newTrianglesIndex++] = i + 2;

                newTriangles[newTrianglesIndex++] = i + 0;
                newTriangles[newTrianglesIndex++] = i + 2;
                newTriangles[newTrianglesIndex++] = i + 3;

                // The top face (i == 8) maps every corner to UV (1,1), and the bottom face (i ==
                // 12) maps every corner to (0,0). Each of them therefore samples one texel, while
                // the other four faces get the full 0 to 1 square.
                if (i == 8)
                {
                    newUV[_uv_cout++] = new Vector2(1, 1);
                    newUV[_uv_cout++] = new Vector2(1, 1);
                    newUV[_uv_cout++] = new Vector2(1, 1);
                    newUV[_uv_cout++] = new Vector2(1, 1);
                }
                else if (i == 12)
                {
                    newUV[_uv_cout++] = new Vector2(0, 0);
                    newUV[_uv_cout++] = new Vector2(0, 0);
                    newUV[_uv_cout++] = new Vector2(0, 0);
                    newUV[_uv_cout++] = new Vector2(0, 0);

                }
                else
                {
                    newUV[_uv_cout++] = new Vector2(0.0f, 0.0f);
                    newUV[_uv_cout++] = new Vector2(0.0f, 1);
                    newUV[_uv_cout++] = new Vector2(1, 1.0f);
                    newUV[_uv_cout++] = new Vector2(1, 0.0f);
                }
            }

            Mesh mesh = null;


            // A reused model must already have a MeshFilter, and a collider of the type requested,
            // because both are read below without checking.
            if (isNew)
            {
                mesh = new Mesh();
                mesh.vertices = newVectice;
                mesh.triangles = newTriangles;


                MeshFilter filter = model.GetComponent<MeshFilter>();
                filter.mesh = mesh;
            }
            else
            {
                MeshFilter filter = model.GetComponent<MeshFilter>();
                mesh = filter.mesh;
                // Clearing first lets a different vertex count be assigned. Vertices go in before
                // triangles so the indices are in range.
                mesh.Clear();
                mesh.vertices = newVectice;
                mesh.triangles = newTriangles;
            }
            mesh.uv = newUV;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            if (addMaterial)
            {
                // The texture scale is written on the passed material itself, so every renderer
                // using that material sees the new scale.
                if (material != null && material.HasProperty("_MainTex"))
                {
                    var diffuseTexture = material.GetTexture("_MainTex");
                    if (diffuseTexture != null && width != 0)
                    {
                        // The scale is width divided by the texture's pixel size on both axes, so
                        // the tiling follows the box width. For example, a width of 64 on a 128 by
                        // 128 texture gives 0.5, 0.5. A width of zero skips scaling.
                        material.SetTextureScale("_MainTex", new Vector2(width / diffuseTexture.width, width / diffuseTexture.height));
                    }
                }
                MeshRenderer mr = model.GetComponent<MeshRenderer>();
                mr.material = material;
            }


            // The box collider uses the positive height. The mesh collider is pointed at the
            // rebuilt mesh.
            if (colliderType == ChartColliderType.BoxCollider)
            {
                BoxCollider collider = model.GetComponent<BoxCollider>();
                collider.size = new Vector3(width, height, depth);
            }
            else if (colliderType == ChartColliderType.MeshCollider) 
            {
                MeshCollider collider = model.GetComponent<MeshCollider>();
                collider.sharedMesh = mesh;
            }

            return model;
        }
    }
}
