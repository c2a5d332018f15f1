/*
 * Checks the virtual bone system on unit quads. Clothing gets blend shapes generated from a body's
 * shapes, and a part's computed shapes are applied to another renderer. A static part is bound to
 * a body's bones without moving, each bone keeps its own bindpose even when two bindposes are
 * equal, and a static part is turned into a skinned copy. Each test builds its body and parts from
 * scratch and destroys them in finally, so no object outlives its test.
 */
using System.Collections.Generic;
using UnityEngine;
using VirtualBoneSystem;
using Xunit;

namespace Tests.VirtualBones
{
    public class VirtualBoneTests
    {
        /// <summary>
        /// A unit square at depth z, facing -z, built as two triangles (0,2,1 and 1,2,3) with
        /// normals and tangents set; vertex 3 is the corner (1,1,z), which later checks use.
        /// </summary>
        private static Mesh Quad(float z)
        {
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(0, 0, z), new Vector3(1, 0, z), new Vector3(0, 1, z), new Vector3(1, 1, z) };
            mesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            mesh.tangents = new[] { new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, 1) };
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3 };
            return mesh;
        }

        [Fact]
        public void BodyShapeIsBakedOntoTheClothingThatFollowsIt()
        {
            var body = new GameObject("Xuan");
            Mesh bodyMesh = Quad(0);
            var fat = new Vector3[4];
            var thin = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                fat[i] = new Vector3(0, 0, -0.5f);
                thin[i] = new Vector3(0, 0, 0.2f);
            }
            // Fat moves every body vertex 0.5 toward -z and Thin moves it 0.2 toward +z, both at
            // weight 100. Only Fat is asked for below, so a single shape is expected back.
            bodyMesh.AddBlendShapeFrame("Fat", 100, fat, new Vector3[4], new Vector3[4]);
            bodyMesh.AddBlendShapeFrame("Thin", 100, thin, new Vector3[4], new Vector3[4]);
            body.AddComponent<SkinnedMeshRenderer>().sharedMesh = bodyMesh;
            var cloth = new GameObject("Sock");
            // The clothing's quad sits at local z 0.9, so with the object at z -1 its vertices are
            // at world z -0.1, 0.1 off the body plane at 0.
            cloth.transform.position = new Vector3(0, 0, -1);
            cloth.AddComponent<SkinnedMeshRenderer>().sharedMesh = Quad(0.9f);
            try
            {
                List<BlendShapeData> shapes = VirtualBone.AutoGenerateBlendShape(cloth, body, new[] { "Fat" });

                BlendShapeData shape = Assert.Single(shapes);
                Assert.Equal("Fat", shape.name);
                Assert.Equal(100, shape.Weight);
                // Every clothing vertex is expected to take the body's Fat offset of (0, 0, -0.5)
                // to within 1e-4.
                Assert.All(shape.deltaVecs, d => Assert.True((d - new Vector3(0, 0, -0.5f)).magnitude < 1e-4f, d.ToString()));
                // Generation also leaves a VirtualSkin on the clothing, with an owner and one
                // virtual vertex for each of its 4 vertices.
                VirtualSkin skin = cloth.GetComponent<VirtualSkin>();
                Assert.NotNull(skin.owner);
                Assert.Equal(4, skin.virtualVertexs.Count);
                // The body's own Fat weight stays 0 and the clothing's base vertex 3 stays at
                // (1,1,0.9), so baking adds a shape without moving either mesh.
                Assert.Equal(0f, body.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
                Assert.True((cloth.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices[3] - new Vector3(1, 1, 0.9f)).magnitude < 1e-4f);
            }
            finally
            {
                Object.DestroyImmediate(body);
                Object.DestroyImmediate(cloth);
            }
        }

        [Fact]
        public void ClothingLyingOnTheBodyFollowsTheBodyVertexUnderEachOfItsVertices()
        {
            var body = new GameObject("Xuan");
            Mesh bodyMesh = Quad(0);
            var fat = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                // Offsets differ per vertex, -0.1, -0.2, -0.3 and -0.4 in z, so each clothing
                // vertex, lying exactly on body vertex i, shows which body vertex it follows.
                fat[i] = new Vector3(0, 0, -0.1f * (i + 1));
            }
            bodyMesh.AddBlendShapeFrame("Fat", 100, fat, new Vector3[4], new Vector3[4]);
            body.AddComponent<SkinnedMeshRenderer>().sharedMesh = bodyMesh;
            var cloth = new GameObject("Tights");
            cloth.AddComponent<SkinnedMeshRenderer>().sharedMesh = Quad(0);
            try
            {
                BlendShapeData shape = Assert.Single(VirtualBone.AutoGenerateBlendShape(cloth, body, new[] { "Fat" }));

                for (int i = 0; i < 4; i++)
                {
                    Assert.True((shape.deltaVecs[i] - fat[i]).magnitude < 1e-4f, i + ": " + shape.deltaVecs[i]);
                }
            }
            finally
            {
                Object.DestroyImmediate(body);
                Object.DestroyImmediate(cloth);
            }
        }

        [Fact]
        public void APartsBlendShapesAreAppliedToItsShownCopyElsewhereInALaterFrame()
        {
            var body = new GameObject("Xuan");
            Mesh bodyMesh = Quad(0);
            var fat = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                fat[i] = new Vector3(0, 0, -0.5f);
            }
            // The body quad's shape is uniform, so any body vertex gives the same -0.5 offset
            // however the part at x 2 is matched to it.
            bodyMesh.AddBlendShapeFrame("Global_Fat", 100, fat, new Vector3[4], new Vector3[4]);
            body.AddComponent<SkinnedMeshRenderer>().sharedMesh = bodyMesh;
            var part = new GameObject("Heel");
            part.transform.position = new Vector3(2, 0, 0);
            part.AddComponent<MeshFilter>().sharedMesh = Quad(0.9f);
            part.AddComponent<MeshRenderer>();
            var shown = new GameObject("ShownHeel");
            shown.AddComponent<SkinnedMeshRenderer>().sharedMesh = Quad(0.9f);
            try
            {
                var generator = new BlendShapeGenerator(part, body);
                generator.CaculateBlendShapeData();
                // A frame passes between calculating and applying, so the data is expected to
                // survive to a later frame.
                PlayerLoopHost.RunFrame();
                // The shown copy gets a Global_Fat shape of its own, which is read back by index
                // from its first frame.
                generator.ApplyBlendShapeData(shown);

                Mesh mesh = shown.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                var deltas = new Vector3[4];
                mesh.GetBlendShapeFrameVertices(mesh.GetBlendShapeIndex("Global_Fat"), 0, deltas, new Vector3[4], new Vector3[4]);
                Assert.All(deltas, d => Assert.True((d - new Vector3(0, 0, -0.5f)).magnitude < 1e-4f, d.ToString()));
            }
            finally
            {
                Object.DestroyImmediate(body);
                Object.DestroyImmediate(part);
                Object.DestroyImmediate(shown);
            }
        }

        [Fact]
        public void AStaticPartBoundToTheBodysBonesStaysWhereItIs()
        {
            var root = new GameObject("Body");
            var hip = new GameObject("Hip").transform;
            var knee = new GameObject("Knee").transform;
            hip.SetParent(root.transform);
            knee.SetParent(hip);
            knee.localPosition = new Vector3(0, -1, 0);
            Mesh bodyMesh = Quad(0);
            // Each body vertex is weighted half to the hip and half to the knee, and the bindposes
            // are the inverses of the bones' current world matrices, so the body's bind pose is
            // its present pose.
            var halfEach = new BoneWeight { boneIndex0 = 0, weight0 = 0.5f, boneIndex1 = 1, weight1 = 0.5f };
            bodyMesh.boneWeights = new[] { halfEach, halfEach, halfEach, halfEach };
            bodyMesh.bindposes = new[] { hip.worldToLocalMatrix, knee.worldToLocalMatrix };
            var body = root.AddComponent<SkinnedMeshRenderer>();
            body.sharedMesh = bodyMesh;
            body.bones = new[] { hip, knee };
            var part = new GameObject("Buckle");
            part.transform.position = new Vector3(0, 0, 0.1f);
            part.AddComponent<MeshFilter>().sharedMesh = Quad(0);
            part.AddComponent<MeshRenderer>();
            SkinnedMeshRenderer bound = null;
            try
            {
                // Returns the new skinned renderer, whose skinned world positions must equal the
                // part's original world vertices, so binding leaves the part where it was.
                bound = SelfAdaptionSystem.singleton.AutoBindStaticMeshToBone(part.GetComponent<MeshFilter>(), body);

                Vector3[] placed = CommonUtility.CommonUtility.GetSkinVertexsWorldPos(bound);
                Vector3[] vertices = Quad(0).vertices;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 expected = part.transform.TransformPoint(vertices[i]);
                    Assert.True((placed[i] - expected).magnitude < 1e-4f, i + ": " + placed[i]);
                }
            }
            finally
            {
                Object.DestroyImmediate(root);
                Object.DestroyImmediate(part);
                // bound stays null if the binding call threw, so its object is destroyed only when
                // it was made.
                if (bound != null)
                {
                    Object.DestroyImmediate(bound.gameObject);
                }
            }
        }

        [Fact]
        public void EachBoneOfABoundPartKeepsItsOwnBindposeWhenTwoAreEqual()
        {
            var root = new GameObject("Body");
            var hip = new GameObject("Hip").transform;
            var knee = new GameObject("Knee").transform;
            hip.SetParent(root.transform);
            knee.SetParent(hip);
            Mesh bodyMesh = Quad(0);
            var halfEach = new BoneWeight { boneIndex0 = 0, weight0 = 0.5f, boneIndex1 = 1, weight1 = 0.5f };
            bodyMesh.boneWeights = new[] { halfEach, halfEach, halfEach, halfEach };
            // Both bindposes are the identity, so the two bones cannot be told apart by bindpose,
            // yet the test expects two bones and two bindposes back.
            bodyMesh.bindposes = new[] { Matrix4x4.identity, Matrix4x4.identity };
            var body = root.AddComponent<SkinnedMeshRenderer>();
            body.sharedMesh = bodyMesh;
            body.bones = new[] { hip, knee };
            var part = new GameObject("Buckle");
            try
            {
                Mesh mesh = Quad(0);
                // The mesh goes by ref, so the bindposes are read from whatever mesh the call
                // leaves in it.
                AutomaticBindpose.SetVertexBoneWeights(ref mesh, new[] { body }, out List<Transform> bones, part);

                Assert.Equal(2, bones.Count);
                Assert.Equal(bones.Count, mesh.bindposes.Length);
            }
            finally
            {
                Object.DestroyImmediate(root);
                Object.DestroyImmediate(part);
            }
        }

        [Fact]
        public void StaticPartBecomesASkinnedCopyInPlace()
        {
            var part = new GameObject("Heel");
            part.transform.position = new Vector3(1, 2, 3);
            // The part is moved and turned, so the copy's placement is checked against more than
            // the origin.
            part.transform.rotation = Quaternion.Euler(0, 90, 0);
            Mesh mesh = Quad(0);
            mesh.name = "HeelMesh";
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            var material = new Material(Shader.Find("Standard"));
            part.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
            GameObject skinned = null;
            try
            {
                // With no body renderers given, the call still makes the skinned copy. The test
                // expects it to keep the name, position and material instance and to hold a new
                // mesh with the same name and vertices.
                AutomaticBindpose.ChangeStaicMeshToSkinMesh(part, new SkinnedMeshRenderer[0], out skinned);

                Assert.Equal("Heel", skinned.name);
                Assert.Equal(new Vector3(1, 2, 3), skinned.transform.position);
                var renderer = skinned.GetComponent<SkinnedMeshRenderer>();
                Assert.NotSame(mesh, renderer.sharedMesh);
                Assert.Equal("HeelMesh", renderer.sharedMesh.name);
                Assert.Equal(mesh.vertices, renderer.sharedMesh.vertices);
                Assert.Same(material, renderer.sharedMaterials[0]);
            }
            finally
            {
                Object.DestroyImmediate(part);
                Object.DestroyImmediate(skinned);
            }
        }
    }
}
