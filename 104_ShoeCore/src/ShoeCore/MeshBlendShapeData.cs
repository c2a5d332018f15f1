/*
 * Holds mesh data in plain arrays so a skinned mesh can be rebuilt from it. MeshData carries
 * geometry and skinning arrays, and MeshBlendShapeData pairs it with blend shapes. Rebuilding a
 * SkinnedMeshRenderer takes two steps through SkinnedMeshSerializer: first a base mesh is built
 * from meshData, then blend shapes are added onto that new mesh. The file also defines per-submesh
 * bone-name lists and two marker attributes that can be stacked on fields, properties, structs,
 * enums and parameters.
 */
using UnityEngine;

namespace ShoeCore
{
    public struct MeshBlendShapeData //To Serialize Skin Mesh 
    {
        public float percent;
        public MeshData meshData;
        public BlendShapeData[] blendShapes;

        /// <summary>
        /// Only meshData is checked, so a null blendShapes array still counts as not empty.
        /// </summary>
        public bool isEmpty()
        {
            return meshData.isEmpty();
        }

        public void OnGenerateMeshFromData(SkinnedMeshRenderer skin)
        {
            // The base mesh must be assigned first, because ApplyBindPoseData reads
            // skin.sharedMesh. In the other order, the blend shapes would be added to the
            // renderer's previous mesh.
            RevertToBaseMesh(skin);

            ApplyBindPoseData(skin);

        }

        private void RevertToBaseMesh(SkinnedMeshRenderer skin)
        {

            skin.sharedMesh = SkinnedMeshSerializer.ToMesh(meshData);
        }

        private void ApplyBindPoseData(SkinnedMeshRenderer skin)
        {

            Mesh l_newMesh = skin.sharedMesh;
            // The whole struct is passed so the serializer can read its blend shapes, and the mesh
            // it returns replaces the shared mesh.
            skin.sharedMesh = SkinnedMeshSerializer.AddBlendShapeFromBlendShapeData(this, l_newMesh);
        }


    }

    public struct MeshData
    {
        public Vector3[] verts;
        public Vector3[] normals;
        public Vector4[] tangents;
        public Vector2[] uvs;
        public int[] tris;
        public Matrix4x4[] bindposes;
        public BoneWeight[] boneWeights;
        public int subMeshCount;
        public System.Collections.Generic.List<int> subMeshTriRange;

        /// <summary>
        /// This is true when any of the seven arrays is null. Zero-length arrays, subMeshCount and
        /// subMeshTriRange are not checked.
        /// </summary>
        public bool isEmpty()
        {
            return verts == null || normals == null || tangents == null || uvs == null || tris == null || bindposes == null || boneWeights == null;
        }
    }

    public class PartBindBoneData
    {
        public System.Collections.Generic.List<PartSubMeshBone> subMesh;

        /// <summary>
        /// Every new instance starts with one PartSubMeshBone (subIndex 0, no bone names), so
        /// subMesh[0] exists from the start.
        /// </summary>
        public PartBindBoneData()
        {
            System.Collections.Generic.List<PartSubMeshBone> l_pbBone = new System.Collections.Generic.List<PartSubMeshBone>();
            l_pbBone.Add(new PartSubMeshBone());
            subMesh = l_pbBone;
        }
    }

    public class PartSubMeshBone
    {
        public int subIndex = 0;
        public System.Collections.Generic.List<string> BindBonesName = new System.Collections.Generic.List<string>();
    }

    [System.AttributeUsage((System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter), AllowMultiple = true)]
    public class CanModify : System.Attribute
    {
        public string LocalName = "";
        public bool bTwoSide = false; //2-side mesh can flip UV and have another material 
        /// <summary>
        /// The default is -1 unless set in the attribute usage.
        /// </summary>
        public int index = -1;

    }

    [System.AttributeUsage((System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter), AllowMultiple = true)]
    public class Selectable : System.Attribute
    {
    }
}
