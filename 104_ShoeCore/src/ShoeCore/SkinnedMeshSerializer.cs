using UnityEngine;

namespace ShoeCore
{
    /// <summary>
    /// A part's bind data (its skinned mesh and the blend shapes that fit it to the foot) read from JSON and turned
    /// back into a mesh.
    /// </summary>
    public static class SkinnedMeshSerializer
    {
        /// <summary>
        /// The bind data of the JSON (MeshBlendShapeData with its MeshData and blend shapes).
        /// </summary>
        public static MeshBlendShapeData GetBlendShapeDataFromJson(string json)
        {
            return JsonUtility.FromJson<MeshBlendShapeData>(json);
        }

        /// <summary>
        /// A skinned mesh of the data: vertices, normals, tangents, uvs, bind poses and bone weights; the triangles
        /// split into subMeshCount sub-meshes, subMeshTriRange giving the number of triangle indices of each in turn
        /// (all in one when it is missing).
        /// </summary>
        public static Mesh ToMesh(MeshData data)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = data.verts;
            mesh.normals = data.normals;
            mesh.tangents = data.tangents;
            mesh.uv = data.uvs;
            mesh.bindposes = data.bindposes;
            mesh.boneWeights = data.boneWeights;
            if (data.subMeshTriRange == null || data.subMeshTriRange.Count == 0)
            {
                mesh.triangles = data.tris;
                return mesh;
            }
            mesh.subMeshCount = data.subMeshCount;
            int start = 0;
            for (int i = 0; i < data.subMeshCount && i < data.subMeshTriRange.Count; i++)
            {
                int[] triangles = new int[data.subMeshTriRange[i]];
                System.Array.Copy(data.tris, start, triangles, 0, triangles.Length);
                mesh.SetTriangles(triangles, i);
                start += triangles.Length;
            }
            return mesh;
        }

        /// <summary>
        /// The mesh with the data's blend shapes added, each as one full-weight frame.
        /// </summary>
        public static Mesh AddBlendShapeFromBlendShapeData(MeshBlendShapeData data, Mesh mesh)
        {
            if (data.blendShapes != null)
            {
                foreach (BlendShapeData shape in data.blendShapes)
                {
                    mesh.AddBlendShapeFrame(shape.BlendShapeName, 100f, shape.deltaVerts, shape.deltaNormals, shape.deltaTangents);
                }
            }
            return mesh;
        }
    }
}
