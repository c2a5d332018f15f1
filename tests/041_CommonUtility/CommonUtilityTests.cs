/*
 * Checks CommonUtility's skinning helpers against a small skinned mesh: bone-weighted world
 * positions, normals and tangents, the fall-back to mesh data when there are no bone weights, and
 * a triangle's centre. It then checks the name helpers that strip (Clone) and (Instance) suffixes.
 */
using UnityEngine;
using CommonUtility;
using Xunit;
using Utility = CommonUtility.CommonUtility;

namespace Tests.Helpers
{
    public class CommonUtilityTests
    {
        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Passes when the difference is shorter than 1e-4, and puts both vectors in the
            // failure message.
            Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " but got " + actual);
        }

        [Fact]
        public void SkinnedVerticesFollowTheirBonesByWeight()
        {
            var root = new GameObject("Body");
            var hip = new GameObject("Hip").transform;
            var knee = new GameObject("Knee").transform;
            hip.SetParent(root.transform);
            knee.SetParent(hip);
            knee.localPosition = new Vector3(0, -1, 0);
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, -1, 0), new Vector3(1, 0, 0) };
            mesh.normals = new[] { Vector3.forward, Vector3.forward, Vector3.forward };
            mesh.tangents = new[] { new Vector4(1, 0, 0, -1), new Vector4(1, 0, 0, -1), new Vector4(1, 0, 0, -1) };
            mesh.triangles = new[] { 0, 1, 2 };
            mesh.boneWeights = new[]
            {
                new BoneWeight { boneIndex0 = 0, weight0 = 1 },
                new BoneWeight { boneIndex0 = 0, weight0 = 0.5f, boneIndex1 = 1, weight1 = 0.5f },
                new BoneWeight { boneIndex0 = 0, weight0 = 1 },
            };
            // Bind poses taken now, with the knee at (0,-1,0), map each vertex into its bone's
            // space at rest. Vertex 1 sits exactly on the knee.
            mesh.bindposes = new[] { hip.worldToLocalMatrix, knee.worldToLocalMatrix };
            var skin = root.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = mesh;
            skin.bones = new[] { hip, knee };
            try
            {
                // The knee moves to y -3 and turns 90° about y. Vertex 1 gets (0,-1,0) from the
                // hip and (0,-3,0) from the knee, so half of each is (0,-2,0). Its forward normal
                // stays (0,0,1) under the hip and becomes (1,0,0) under the knee, averaging an
                // unnormalized (0.5,0,0.5). The tangent (1,0,0) becomes (0,0,-1), averaging
                // (0.5,0,-0.5), with w kept at -1.
                knee.localPosition = new Vector3(0, -3, 0);
                knee.localRotation = Quaternion.Euler(0, 90, 0);
                Vector3[] vertices, normals;
                Vector4[] tangents;
                BoneWeight[] weights;

                Utility.GetSkinWorldData(skin, out vertices, out normals, out tangents, out weights);

                Near(Vector3.zero, vertices[0]);
                Near(new Vector3(0, -2, 0), vertices[1]);
                Near(new Vector3(0.5f, 0, 0.5f), normals[1]);
                Near(new Vector3(0.5f, 0, -0.5f), tangents[1]);
                Assert.Equal(-1f, tangents[1].w);
                Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, -2, 0), new Vector3(1, 0, 0) }, Utility.GetSkinVertexsWorldPos(skin));

                // With no bone weights, the vertices come out as mesh positions moved by the root:
                // vertex 1 is (0,-1,5) after the root moves to z 5. Triangle 0's centre is the
                // mean of its corners, (1/3,-1/3,5).
                mesh.boneWeights = new BoneWeight[0];
                root.transform.position = new Vector3(0, 0, 5);
                Utility.GetSkinWorldData(skin, out vertices, out normals, out tangents, out weights);
                Near(new Vector3(0, -1, 5), vertices[1]);
                Near(new Vector3(1f / 3, -1f / 3, 5), Utility.CalculateTriangleWorldPositionInMesh(skin, 0, mesh));
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void CopySuffixesAreStrippedFromNames()
        {
            // Every repeated suffix at the end is removed, but a trailing space stops the match.
            Assert.Equal("Hat", "Hat(Clone)(Clone)".RemoveCloneString());
            Assert.Equal("Hat(Clone) ", "Hat(Clone) ".RemoveCloneString());
            Assert.Equal("Skin", "Skin(Instance)(Instance)".RemoveInstanceString());
            // GetPureString strips both kinds of suffix. A space before the suffixes is kept, a
            // space between them is not, and a name without suffixes comes back unchanged.
            Assert.Equal("Body ", "Body (Instance)(Clone)".GetPureString());
            Assert.Equal("Body", "Body(Clone) (Instance)".GetPureString());
            Assert.Equal("Body", "Body".GetPureString());
        }
    }
}
