/*
 * Tests two ShoeCore paths. The first merges separate mesh parts into one static mesh with
 * world-space vertices and one material per part. The second saves skinned-mesh bind data with a
 * blend shape to a JSON file, reads it back through the Shoe component and rebuilds a
 * SkinnedMeshRenderer's mesh from it. Objects are destroyed with Object.Destroy, which takes
 * effect at the end of a frame, so each finally block runs one frame.
 */
using System.Collections.Generic;
using System.IO;
using ShoeCore;
using UnityEngine;
using Xunit;

namespace Tests.ShoeCore
{
    public class ShoeCoreTests
    {
        /// <summary>
        /// Builds a part holding one triangle with vertices (0,0,0), (1,0,0) and (0,1,0) and a
        /// Standard material, placed at the given world position.
        /// </summary>
        private static GameObject Part(string name, Vector3 position)
        {
            GameObject part = new GameObject(name);
            part.transform.position = position;
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
            mesh.triangles = new[] { 0, 1, 2 };
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return part;
        }

        [Fact]
        public void ShoePartsAreMergedIntoOneStaticMeshInWorldSpace()
        {
            GameObject face = Part("Face", Vector3.zero);
            GameObject heel = Part("Heel", new Vector3(0f, 0f, 2f));
            // Face comes first, so its vertices take indices 0–2 in the combined mesh and Heel's
            // take 3–5.
            GameObject whole = UCombineSkinnedMgr.CombineObjsToStaticMesh(new List<GameObject> { face, heel }, true);
            try
            {
                Mesh mesh = whole.GetComponent<MeshFilter>().sharedMesh;
                // Three vertices per part gives 6. Index 4 is Heel's (1,0,0) moved by its z = 2
                // offset to (1,0,2), which shows the vertices are baked into world space.
                Assert.Equal(6, mesh.vertexCount);
                Assert.Equal(new Vector3(1f, 0f, 2f), mesh.vertices[4]);
                // Each part keeps its own material slot, so the two parts give two materials.
                Assert.Equal(2, whole.GetComponent<MeshRenderer>().sharedMaterials.Length);
            }
            finally
            {
                Object.Destroy(face);
                Object.Destroy(heel);
                Object.Destroy(whole);
                // A frame is run so the deferred destroys complete before the next test.
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void APartsBindDataRebuildsItsSkinWithTheFootBlendShapes()
        {
            // Four vertices make two triangles. With subMeshCount 2 and ranges {3, 3}, submesh 1
            // should get tris[3..5], which are 1, 3, 2, and that is what the test asserts. The
            // single blend shape has all-zero deltas, so only its name and index matter here.
            MeshBlendShapeData saved = new MeshBlendShapeData
            {
                percent = 0.5f,
                meshData = new MeshData
                {
                    verts = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one },
                    normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back },
                    tangents = new Vector4[4],
                    uvs = new Vector2[4],
                    tris = new[] { 0, 1, 2, 1, 3, 2 },
                    bindposes = new[] { Matrix4x4.identity },
                    boneWeights = new BoneWeight[4],
                    subMeshCount = 2,
                    subMeshTriRange = new List<int> { 3, 3 }
                },
                blendShapes = new[]
                {
                    new BlendShapeData { index = 0, BlendShapeName = "Global_Wide", deltaVerts = new Vector3[4], deltaNormals = new Vector3[4], deltaTangents = new Vector3[4] }
                }
            };
            // A GUID in the file name keeps runs from colliding in the shared temp folder.
            string file = Path.Combine(Path.GetTempPath(), "BindData-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, JsonUtility.ToJson(saved));
            GameObject shoe = new GameObject("Shoe");
            GameObject part = new GameObject("Face");
            try
            {
                // GetBindData reads the JSON file at the given path back into a
                // MeshBlendShapeData.
                MeshBlendShapeData bind = shoe.AddComponent<Shoe>().GetBindData(file);
                SkinnedMeshRenderer skin = part.AddComponent<SkinnedMeshRenderer>();
                // Rebuilds the renderer's sharedMesh from the loaded vertices, submeshes and blend
                // shapes.
                bind.OnGenerateMeshFromData(skin);

                Assert.Equal(0.5f, bind.percent);
                Assert.Equal(4, skin.sharedMesh.vertexCount);
                Assert.Equal(new[] { 1, 3, 2 }, skin.sharedMesh.GetTriangles(1));
                Assert.Equal("Global_Wide", skin.sharedMesh.GetBlendShapeName(0));
            }
            finally
            {
                File.Delete(file);
                Object.Destroy(shoe);
                Object.Destroy(part);
                PlayerLoopHost.RunFrame();
            }
        }
    }
}
