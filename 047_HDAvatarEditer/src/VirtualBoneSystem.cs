/*
 * Pins the direct children of a mirror skeleton's root to the surface of a skinned mesh. Setup,
 * run by Init, makes a helper bone at each vertex that FindNearestVertexIndices returns for some
 * child, stores its rest frame and that frame's inverse, and gives the child blend weights over up
 * to four helper bones. Each LateUpdate refreshes the helper frames from the mesh's current
 * vertices, then skins every child's rest position, normal and tangent through them to set the
 * child's world position and rotation. _VirtualBones and _VirtualBoneTransform are index-aligned,
 * and the weights in _VirtualVertices index into both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class VirtualBoneSystem : MonoBehaviour
    {
        /// <summary>
        /// Avatar whose transform is set to a neutral pose during Init and whose Animator gates
        /// LateUpdate.
        /// </summary>
        public RetargetAvatar Role
        { get; set; }

        /// <summary>
        /// Its VirtualSkeletonRenderer is the mesh the helper bones are built on, so it must be set
        /// before Init.
        /// </summary>
        public VirtualSkeleton Virtual
        {
            get
            {
                return _Virtual;
            }
            set
            {
                _Virtual = value;
            }
        }
        /// <summary>
        /// When false, LateUpdate leaves the driven children where they are; AdjustVirtualBone
        /// still moves them.
        /// </summary>
        [HideInInspector]
        public bool iSupadate = true;

        /// <summary>
        /// Only the direct children of RootBone are bound, not deeper descendants.
        /// </summary>
        public MirrorSkeleton Mirror;
        private MeshHelper VirtualMeshHelper;

        private VirtualSkeleton _Virtual = null;
        private bool IsInit = false;
        public string TestBoneName = "";
        public bool IsNeedUpdate = false;
        /// <summary>
        /// These three constants only feed MeshHelper.Init and FindNearestVertexIndices.
        /// </summary>
        public const float GRID_LENGTH = 0.100f;

        public const float DISTANCE_LIMIT = 1.0f;
        public const int VERTEX_COUNT_LIMIT = 4;

        /// <summary>
        /// One entry per bound child, in child order, leaving out children for which no vertex was
        /// found.
        /// </summary>
        List<VirtualVertexInfo> _VirtualVertices = new List<VirtualVertexInfo>();
        /// <summary>
        /// One helper bone per distinct vertex index, holding the inverse of its rest frame;
        /// _VirtualBoneTransform holds that bone's current frame at the same index.
        /// </summary>
        List<VirtualBoneInfo> _VirtualBones = new List<VirtualBoneInfo>();
        List<Matrix4x4> _VirtualBoneTransform = new List<Matrix4x4>();

        /// <summary>
        /// Rest pose of one driven child, recorded in world space during setup, plus its weights
        /// over helper bones. Normal is the child's forward axis and Tangent its right axis, with
        /// handedness 1.
        /// </summary>
        private struct VirtualVertexInfo
        {
            public Transform Bone;
            public Vector3 Position;
            public Vector3 Normal;
            public Vector4 Tangent;

            public BoneWeight VirtualBoneWeights;
        }

        private struct VirtualBoneInfo
        {
            public int VertexIndex;
            public Matrix4x4 BindPose;
        }

        /// <summary>
        /// Runs after animation each frame so the children follow this frame's mesh pose; it does
        /// nothing until Init has finished.
        /// </summary>
        public void LateUpdate()
        {

            if (!IsInit) return;
            if (iSupadate == false) return;
            if (Role)
            {
                Animator animator = Role.GetComponent<Animator>();


                if (animator && animator.runtimeAnimatorController != null) //如果發現無runtimeAnimatorController的Animator會發生異常;
                {
                    UpdateVirtualBones();
                    UpdateVirtualVertices();
                }

            }
        }

        /// <summary>
        /// Must run while Role is in its neutral pose, which Init arranges, because the child
        /// positions and helper bind poses recorded here are the rest pose that all later skinning
        /// is measured from.
        /// </summary>
        public void CreateVirtualBonesAndVertices(string RoleType)
        {

            
            VirtualMeshHelper = new MeshHelper();
            VirtualMeshHelper.Init(Virtual.VirtualSkeletonRenderer, GRID_LENGTH,RoleType);

            int childcount = Mirror.RootBone.transform.childCount;
            for (int i = 0; i < childcount; i++)
            {
                VirtualVertexInfo info = new VirtualVertexInfo();

                info.Bone = Mirror.RootBone.transform.GetChild(i);
                info.Position = info.Bone.position;
                Quaternion rotation = info.Bone.rotation;
                info.Normal = rotation * Vector3.forward;
                Vector3 tangent = rotation * Vector3.right;
                info.Tangent = new Vector4(tangent.x, tangent.y, tangent.z, 1.0f);

                List<int> indices = new List<int>();
                // The four-slot arrays below match VERTEX_COUNT_LIMIT; unused slots keep index -1
                // and distance 0.01.
                VirtualMeshHelper.FindNearestVertexIndices(info.Bone.position, DISTANCE_LIMIT, VERTEX_COUNT_LIMIT, ref indices);

                float[] DistanceArray = new float[4] { 0.01f, 0.01f, 0.01f, 0.01f };
                int[] IndicesArray = new int[4] { -1, -1, -1, -1 };
                // A child with no vertex found gets no entry, so it is never moved afterwards.
                if (indices.Count == 0)
                {
                    continue;
                }
                else
                {
                    for (int j = 0; j < indices.Count; j++)
                    {
                        int VertexIndex = indices[j];
                        // Checks whether an earlier child already made a helper bone for this
                        // vertex, so each vertex gets at most one.
                        int virtualboneindex = _VirtualBones.FindIndex(x => x.VertexIndex == VertexIndex);
                        if (virtualboneindex == -1)
                        {
                            Vector3 newPosition = VirtualMeshHelper.GetVertexPosition(VertexIndex);
                            Vector3 newNormal = VirtualMeshHelper.GetNormal(VertexIndex);
                            Vector3 newBinomral = VirtualMeshHelper.GetBinormal(VertexIndex);
                            // The helper frame has its z axis along GetNormal and its y axis
                            // toward GetBinormal; UpdateVirtualBones rebuilds it the same way, so
                            // the frame stays consistent with the bind pose.
                            Quaternion newRotation = Quaternion.LookRotation(newNormal, newBinomral);

                            Matrix4x4 newMatrix = Matrix4x4.TRS(newPosition, newRotation, Vector3.one);

                            VirtualBoneInfo bInfo = new VirtualBoneInfo();
                            bInfo.VertexIndex = VertexIndex;
                            // Because the inverse rest frame is stored, current frame times
                            // BindPose stays identity until the vertex moves, so a freshly bound
                            // child stays exactly where it is.
                            bInfo.BindPose = newMatrix.inverse;

                            _VirtualBones.Add(bInfo);
                            _VirtualBoneTransform.Add(newMatrix);

                            virtualboneindex = _VirtualBones.Count - 1;
                        }

                        Vector3 posref = VirtualMeshHelper.GetVertexPosition(VertexIndex);
                        DistanceArray[j] = Vector3.Distance(posref, info.Bone.position);
                        IndicesArray[j] = virtualboneindex;

                    }
                    // A child sitting on a vertex gets full weight on entry 0, which is set to that
                    // vertex's helper bone.
                    if (DistanceArray[0] <= float.Epsilon || DistanceArray[1] <= float.Epsilon || DistanceArray[2] <= float.Epsilon || DistanceArray[3] <= float.Epsilon)
                    {
                        // FindIndex returns the first such slot; the other bone indices stay 0,
                        // but with weight 0 they are never read.
                        int nearest = Array.FindIndex(DistanceArray, d => d <= float.Epsilon);
                        info.VirtualBoneWeights.boneIndex0 = IndicesArray[nearest];
                        info.VirtualBoneWeights.weight0 = 1f;
                        info.VirtualBoneWeights.weight1 = 0f;
                        info.VirtualBoneWeights.weight2 = 0f;
                        info.VirtualBoneWeights.weight3 = 0f;

                    }
                    else
                    {
                        // Inverse-square distance weights, normalized to sum to 1, with 0 for
                        // empty slots. Example: vertices at 0.1 and 0.2 give 100 and 25, so the
                        // weights are 0.8 and 0.2.
                        float[] Weights = new float[4]
                        {
                        IndicesArray[0] != -1 ? 1.0f / Mathf.Pow(DistanceArray[0], 2) : 0,
                        IndicesArray[1] != -1 ? 1.0f / Mathf.Pow(DistanceArray[1], 2) : 0,
                        IndicesArray[2] != -1 ?1.0f / Mathf.Pow(DistanceArray[2], 2) : 0,
                        IndicesArray[3] != -1 ? 1.0f / Mathf.Pow(DistanceArray[3], 2) : 0,
                        };

                        float total = Weights[0] + Weights[1] + Weights[2] + Weights[3];

                        // Empty slots keep bone index -1; SkinVertex only indexes a bone whose
                        // weight is positive, so -1 is never looked up.
                        info.VirtualBoneWeights.boneIndex0 = IndicesArray[0];
                        info.VirtualBoneWeights.boneIndex1 = IndicesArray[1];
                        info.VirtualBoneWeights.boneIndex2 = IndicesArray[2];
                        info.VirtualBoneWeights.boneIndex3 = IndicesArray[3];

                        info.VirtualBoneWeights.weight0 = Weights[0] / total;
                        info.VirtualBoneWeights.weight1 = Weights[1] / total;
                        info.VirtualBoneWeights.weight2 = Weights[2] / total;
                        info.VirtualBoneWeights.weight3 = Weights[3] / total;
                    }


                    _VirtualVertices.Add(info);
                }
            }
        }


        /// <summary>
        /// Colors the listed vertices by their position in vertexindexs (first red, then green,
        /// yellow and blue) and all others white. Writing sharedMesh.colors changes the mesh shared
        /// by every renderer that uses it.
        /// </summary>
        public void SetVertexColor(SkinnedMeshRenderer meshrender, List<int> vertexindexs, Color color)
        {
            Color[] colorArray = { Color.red, Color.green, Color.yellow, Color.blue };
            Color[] savecolors = new Color[meshrender.sharedMesh.vertexCount];
            for (int i = 0; i < savecolors.Length; i++)
            {
                if (vertexindexs.Contains(i))
                {
                    savecolors[i] = colorArray[vertexindexs.IndexOf(i)];
                }
                else
                {
                    savecolors[i] = Color.white;
                }
            }
            meshrender.sharedMesh.colors = savecolors;
        }



        /// <summary>
        /// Refreshes the mesh helper's vertex cache, then rebuilds each helper bone's current frame
        /// from its vertex with the same formula used at creation.
        /// </summary>
        public void UpdateVirtualBones()
        {
            VirtualMeshHelper.UpdateCachedVertices();

            for (int i = 0; i < _VirtualBoneTransform.Count; i++)
            {
                int VertexIndex = _VirtualBones[i].VertexIndex;
                Vector3 newPosition = VirtualMeshHelper.GetVertexPosition(VertexIndex);
                Vector3 newNormal = VirtualMeshHelper.GetNormal(VertexIndex);
                Vector3 newBinomral = VirtualMeshHelper.GetBinormal(VertexIndex);
                Quaternion newRotation = Quaternion.LookRotation(newNormal, newBinomral);
                _VirtualBoneTransform[i] = Matrix4x4.TRS(newPosition, newRotation, Vector3.one);
            }
        }

        /// <summary>
        /// Skins each bound child's stored rest pose through the current helper frames and writes
        /// the result to the child's world position and rotation; it follows UpdateVirtualBones so
        /// it uses this frame's helper frames.
        /// </summary>
        public void UpdateVirtualVertices()
        {
            for (int i = 0; i < _VirtualVertices.Count; i++)
            {
                VirtualVertexInfo VertexInfo = _VirtualVertices[i];
                Vector3 ReferPosition = VertexInfo.Position;
                Vector3 ReferNormal = VertexInfo.Normal;
                Vector4 ReferTangent = VertexInfo.Tangent;

                BoneWeight skinBw = VertexInfo.VirtualBoneWeights;
                SkinVertex(ReferPosition, ReferNormal, ReferTangent, skinBw, out ReferPosition, out ReferNormal, out ReferTangent);
                Vector3 t = new Vector3(ReferTangent.x, ReferTangent.y, ReferTangent.z);
                float w = ReferTangent.w;
                // Cross(normal, tangent) rebuilds the up axis: at rest the normal is forward and
                // the tangent is right, and forward × right gives up. So with unmoved helper bones
                // the child's original rotation comes back.
                Vector3 reftangent = (Vector3.Cross(ReferNormal, t) * w);
                Quaternion newRotation = Quaternion.LookRotation(ReferNormal, reftangent);
                VertexInfo.Bone.transform.position = ReferPosition;
                VertexInfo.Bone.transform.rotation = newRotation;

            }
        }

        
        /// <summary>
        /// Blends the products current frame × bind pose of up to four helper bones. Positions use
        /// w = 1 so translation applies, while normals and tangents use w = 0 so only rotation and
        /// scale apply; the tangent's original w is kept. The results are not renormalized.
        /// </summary>
        public void SkinVertex(Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights, out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent)
        {
            Vector4 resultPos = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1);
            List<Matrix4x4> TransformMatrixList = _VirtualBoneTransform;
            List<VirtualBoneInfo> InfoList = _VirtualBones;
            // A bone with zero weight gets identity and contributes nothing, which also keeps the
            // -1 index of an empty slot out of the lists.
            Matrix4x4 bonematrix0 = boneweights.weight0 > 0 ? TransformMatrixList[boneweights.boneIndex0] * InfoList[boneweights.boneIndex0].BindPose : Matrix4x4.identity;
            Matrix4x4 bonematrix1 = boneweights.weight1 > 0 ? TransformMatrixList[boneweights.boneIndex1] * InfoList[boneweights.boneIndex1].BindPose : Matrix4x4.identity;
            Matrix4x4 bonematrix2 = boneweights.weight2 > 0 ? TransformMatrixList[boneweights.boneIndex2] * InfoList[boneweights.boneIndex2].BindPose : Matrix4x4.identity;
            Matrix4x4 bonematrix3 = boneweights.weight3 > 0 ? TransformMatrixList[boneweights.boneIndex3] * InfoList[boneweights.boneIndex3].BindPose : Matrix4x4.identity;

            Vector4 totalskinnedPos0 = boneweights.weight0 > 0 ? bonematrix0 * resultPos : Vector4.zero;
            Vector4 totalskinnedPos1 = boneweights.weight1 > 0 ? bonematrix1 * resultPos : Vector4.zero;
            Vector4 totalskinnedPos2 = boneweights.weight2 > 0 ? bonematrix2 * resultPos : Vector4.zero;
            Vector4 totalskinnedPos3 = boneweights.weight3 > 0 ? bonematrix3 * resultPos : Vector4.zero;
            resultPos = totalskinnedPos0 * boneweights.weight0 + totalskinnedPos1 * boneweights.weight1
                         + totalskinnedPos2 * boneweights.weight2 + totalskinnedPos3 * boneweights.weight3;

            outVertex = (Vector3)resultPos;


            Vector4 resultnormal = new Vector4(InNormal.x, InNormal.y, InNormal.z, 0);

            Vector4 totalskinnedNormal0 = boneweights.weight0 > 0 ? bonematrix0 * resultnormal : Vector4.zero;
            Vector4 totalskinnedNormal1 = boneweights.weight1 > 0 ? bonematrix1 * resultnormal : Vector4.zero;
            Vector4 totalskinnedNormal2 = boneweights.weight2 > 0 ? bonematrix2 * resultnormal : Vector4.zero;
            Vector4 totalskinnedNormal3 = boneweights.weight3 > 0 ? bonematrix3 * resultnormal : Vector4.zero;

            resultnormal = totalskinnedNormal0 * boneweights.weight0 + totalskinnedNormal1 * boneweights.weight1
                         + totalskinnedNormal2 * boneweights.weight2 + totalskinnedNormal3 * boneweights.weight3;

            outNormal = (Vector3)resultnormal;

            float tangentw = InTangent.w;
            Vector4 resultstangent = new Vector4(InTangent.x, InTangent.y, InTangent.z, 0);
            Vector4 totalskinnedTangent0 = boneweights.weight0 > 0 ? bonematrix0 * resultstangent : Vector4.zero;
            Vector4 totalskinnedTangent1 = boneweights.weight1 > 0 ? bonematrix1 * resultstangent : Vector4.zero;
            Vector4 totalskinnedTangent2 = boneweights.weight2 > 0 ? bonematrix2 * resultstangent : Vector4.zero;
            Vector4 totalskinnedTangent3 = boneweights.weight3 > 0 ? bonematrix3 * resultstangent : Vector4.zero;

            resultstangent = totalskinnedTangent0 * boneweights.weight0 + totalskinnedTangent1 * boneweights.weight1
                         + totalskinnedTangent2 * boneweights.weight2 + totalskinnedTangent3 * boneweights.weight3;
            resultstangent.w = tangentw;
            outTangent = resultstangent;

        }

        /// <summary>
        /// Zeroes Role's position and rotation and sets unit scale while binding, then restores
        /// them, so the recorded rest pose doesn't depend on where the avatar stands. IsInit is set
        /// only after binding, which lets LateUpdate start.
        /// </summary>
        public void Init(string RoleType)
        {
            Vector3 tempRolePos = Role.transform.position;
            Quaternion tempRoleQua = Role.transform.rotation;
            Vector3 tempRoleScale = Role.transform.localScale;

            Role.transform.position = Vector3.zero;
            Role.transform.rotation = Quaternion.identity;
            Role.transform.localScale = Vector3.one;

            CreateVirtualBonesAndVertices(RoleType);           
            IsInit = true;

            Role.transform.position = tempRolePos;
            Role.transform.rotation = tempRoleQua;
            Role.transform.localScale = tempRoleScale;
        }

        /// <summary>
        /// Repositions the children on demand with the same two steps as LateUpdate but without its
        /// checks; Init must have run first.
        /// </summary>
        public void AdjustVirtualBone()
        {
            UpdateVirtualBones();
            UpdateVirtualVertices();
        }
    }
}
