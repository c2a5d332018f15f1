/*
 * Keeps a live copy of a skinned "bone mesh" in which every vertex acts as a virtual bone. Init
 * reads the mesh data through CommonUtility.GetSkinWorldData, builds a KD-tree over the positions,
 * stores frame 0 of each blendshape as deltas, and records one VirtualBoneInfo per vertex. The
 * bind matrix of each bone is the inverse of its starting frame. Each frame, UpdateVirtualBone
 * applies the weighted shape deltas to the mesh data and skins it to world space through the
 * renderer's real bones. It then rebuilds every bone frame from position, normal and binormal. The
 * nearest-vertex queries let other code attach skin vertices to these bones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonUtility;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UniRx;

namespace VirtualBoneSystem
{
    //需要保证网格的顶点顺序是不变的
    public class BoneMeshHelper
    {
        /// <summary>
        /// Built once in Init from the positions of that moment. Per-frame updates never rebuild
        /// it, so queries always match against the Init-time shape.
        /// </summary>
        public KDTree WholeMeshTree = null;
        /// <summary>
        /// For each sub-mesh, the sorted distinct vertex indices it uses. Position i in a list is
        /// point i of that sub-mesh's tree, which is how tree results are mapped back to whole-mesh
        /// indices.
        /// </summary>
        private Dictionary<int, List<int>> subMeshIndexs = new();
        private Dictionary<int, KDTree> subMeshTrees = new();

        /// <summary>
        /// The renderer, plus working arrays that hold the current per-vertex data.
        /// UpdateCachedVertices replaces all four arrays each frame.
        /// </summary>
        private SkinnedMeshRenderer _BoneMeshSkin;
        private Vector3[] _Vertices;
        private Vector3[] _Normals;
        private Vector4[] _Tangents;
        private BoneWeight[] _BoneWeights;

        public Mesh CachedMesh => _BoneMeshSkin.sharedMesh;

        /// <summary>
        /// One entry per mesh blendshape, added in shape-index order. UpdateCachedVertices looks
        /// entries up by the mesh's shape index, so the two must stay aligned.
        /// </summary>
        public List<DeltaBlendShapes> Blendshapes = new();
        /// <summary>
        /// One entry per bone-mesh vertex, added in vertex order, so list index equals VertexIndex.
        /// Weight data elsewhere stores these list indices as bone indices.
        /// </summary>
        public List<VirtualBoneInfo> VirtualBones = new();

        public void Init(SkinnedMeshRenderer VirtualBoneSkin)
        {
            _BoneMeshSkin = VirtualBoneSkin;
            CommonUtility.CommonUtility.GetSkinWorldData(_BoneMeshSkin, out _Vertices, out _Normals, out _Tangents,
                out _BoneWeights);
            var VerticesCount = _BoneMeshSkin.sharedMesh.vertexCount;

            // Every vertex goes into the tree, so whole-mesh queries can return any vertex index.
            WholeMeshTree = new KDTree(_Vertices, 64);
            //保存最基础形态的BoneMesh
            for (var i = 0; i < CachedMesh.blendShapeCount; i++)
            {
                var _name = CachedMesh.GetBlendShapeName(i);
                var deltaVerticesForBlendShape = new Vector3[VerticesCount];
                var deltaNormalsForBlendShape = new Vector3[VerticesCount];
                var deltaTangentsForBlendShape = new Vector3[VerticesCount];

                // Only frame 0 of each shape is kept. Shapes with several frames are stored by
                // their first frame alone.
                CachedMesh.GetBlendShapeFrameVertices(i, 0, deltaVerticesForBlendShape, deltaNormalsForBlendShape,
                    deltaTangentsForBlendShape);
                var DeltaBlendShape = new DeltaBlendShapes(_name, deltaVerticesForBlendShape, deltaNormalsForBlendShape,
                    deltaTangentsForBlendShape);
                Blendshapes.Add(DeltaBlendShape);
            }

            // BindPose is the inverse of the starting frame. Until the mesh moves, BoneTrans *
            // BindPose is the identity, so attached vertices stay where they were bound.
            for (var i = 0; i < VerticesCount; i++)
            {
                var WorldMatrix = CurrentBoneMatrix(i);
                VirtualBones.Add(new VirtualBoneInfo { VertexIndex = i, BindPose = WorldMatrix.inverse, BoneTrans = WorldMatrix});
            }
        }

        /// <summary>
        /// Runs the full Init first, because the sub-mesh trees are built from the _Vertices array
        /// that Init fills.
        /// </summary>
        public void Init_SubMesh(SkinnedMeshRenderer VirtualBoneSkin)
        {
            Init(VirtualBoneSkin);
            
            var SubMeshCount = VirtualBoneSkin.sharedMesh.subMeshCount;
            for (var meshIndex = 0; meshIndex < SubMeshCount; meshIndex++)
            {
                // Example: a sub-mesh with triangles [2,0,1,2,1,3] yields the list [0,1,2,3]. Its
                // tree point 3 is therefore vertex 3.
                var StepTotal = VirtualBoneSkin.sharedMesh.GetTriangles(meshIndex).Distinct().ToList();
                StepTotal.Sort();
                var TargetMeshVertices = StepTotal.Select(x => _Vertices[x]).ToArray();

                subMeshIndexs.Add(meshIndex, StepTotal);
                subMeshTrees.Add(meshIndex, new KDTree(TargetMeshVertices, 32));
            }
        }

        #region VirtualBone

        //@VirtualSkin 每帧调用
        public void UpdateVirtualBone()
        {
            // The vertices must be refreshed first, because the bone frames are rebuilt from the
            // arrays that UpdateCachedVertices leaves behind.
            UpdateCachedVertices();
            UpdateCacheBones();
        }

        //shape顶点信息
        private void UpdateCachedVertices()
        {
            // Each frame starts again from the mesh's stored rest data, so deltas and skinning are
            // applied to fresh arrays rather than piling up on last frame's result.
            _Vertices = CachedMesh.vertices;
            _Normals = CachedMesh.normals;
            _Tangents = CachedMesh.tangents;
            _BoneWeights = CachedMesh.boneWeights;

            var VerticesCount = VirtualBones.Count;

            for (int blendShapeIndex = 0; blendShapeIndex < CachedMesh.blendShapeCount; blendShapeIndex++)
            {
                // Renderer weights run from 0 to 100. Example: a weight of 50 gives 0.5, so a
                // delta of (0, 0.02, 0) moves the vertex by (0, 0.01, 0). Shapes at zero weight
                // are skipped.
                var Weight = _BoneMeshSkin.GetBlendShapeWeight(blendShapeIndex) * 0.01f;
                if (Weight <= float.Epsilon)
                    continue;

                //DeltaShapes
                var deltaVerticesForBlendShape = Blendshapes[blendShapeIndex].deltapos;
                var deltaNormalsForBlendShape = Blendshapes[blendShapeIndex].deltanor;
                var deltaTangentsForBlendShape = Blendshapes[blendShapeIndex].deltatan;

                //对目标顶点计算变形
                for (int vertexIndex = 0; vertexIndex < VerticesCount; vertexIndex++)
                {
                    // VirtualBones holds every vertex, so this loop covers the whole mesh. The
                    // bone's VertexIndex selects which array slot receives the delta.
                    var TargetVertex = VirtualBones[vertexIndex].VertexIndex;
                    _Vertices[TargetVertex] += deltaVerticesForBlendShape[TargetVertex] * Weight;
                    _Normals[TargetVertex] += deltaNormalsForBlendShape[TargetVertex] * Weight;
                    _Tangents[TargetVertex] =
                        TangentAdd(_Tangents[TargetVertex], deltaTangentsForBlendShape[TargetVertex] * Weight);
                }
            }


            // An empty bone-weight array means the mesh has no skinning. In that case only the
            // renderer's transform is applied.
            var doskin = _BoneWeights.Length != 0;
            if (doskin)
            {
                //如果没有绑定 _BoneWeights[vertexIndex]为都为0
                for (int VertexIndex = 0; VertexIndex < _Vertices.Length; VertexIndex++)
                {
                    // Each vertex is replaced in place by its linearly blended world-space result.
                    SkinToWorld(_Vertices[VertexIndex], _Normals[VertexIndex], _Tangents[VertexIndex],
                        _BoneWeights[VertexIndex],
                        out var Ver, out var Nor, out var Tan);
                    _Vertices[VertexIndex] = Ver;
                    _Normals[VertexIndex] = Nor;
                    _Tangents[VertexIndex] = Tan;
                }
            }
            else
            {
                var l2w = _BoneMeshSkin.transform.localToWorldMatrix;
                for (int VertexIndex = 0; VertexIndex < _Vertices.Length; VertexIndex++)
                {
                    _Vertices[VertexIndex] = l2w.MultiplyPoint(_Vertices[VertexIndex]);
                    _Normals[VertexIndex] = l2w.MultiplyVector(_Normals[VertexIndex]);
                    // The implicit Vector3 conversion drops w before the transform. Rebuilding
                    // from a zero vector that keeps the original w preserves the handedness sign.
                    _Tangents[VertexIndex] = TangentAdd(new Vector4(0f, 0f, 0f, _Tangents[VertexIndex].w),
                        l2w.MultiplyVector(_Tangents[VertexIndex]));
                }
            }
        }

        /// <summary>
        /// Must run after UpdateCachedVertices, because CurrentBoneMatrix reads the arrays it
        /// refreshed.
        /// </summary>
        private void UpdateCacheBones()
        {
            //计算这帧的骨骼状态 Root骨骼预先摆放好位置以及旋转
            foreach (var bone in VirtualBones)
                bone.BoneTrans = CurrentBoneMatrix(bone.VertexIndex);
        }

        #endregion

        #region basic method

        /// <summary>
        /// Adds only xyz. The w handedness sign of the original tangent passes through unchanged.
        /// </summary>
        public Vector4 TangentAdd(Vector4 Tangent, Vector3 deltaTangent)
        {
            return new Vector4(Tangent.x + deltaTangent.x, Tangent.y + deltaTangent.y, Tangent.z + deltaTangent.z,
                Tangent.w);
        }

        #endregion

        #region get Method

        public Vector3 GetVertexPosition(int VertexIndex)
        {
            return _Vertices[VertexIndex];
        }

        public Vector3 GetNormal(int VertexIndex)
        {
            return _Normals[VertexIndex];
        }

        /// <summary>
        /// The cross product of normal and tangent, scaled by the tangent's w (±1), so mirrored
        /// tangent frames flip the binormal.
        /// </summary>
        public Vector3 GetBinormal(int VertexIndex)
        {
            Vector3 tangent = new Vector3(_Tangents[VertexIndex].x, _Tangents[VertexIndex].y, _Tangents[VertexIndex].z);
            float flipped = _Tangents[VertexIndex].w;
            return Vector3.Cross(_Normals[VertexIndex], tangent) * flipped;
        }

        /// <summary>
        /// With TargetSubMesh at -1, the caller's list goes straight to the whole-mesh query.
        /// Otherwise the sub-mesh tree is searched, and its local results are translated to
        /// whole-mesh indices and appended with Add.
        /// </summary>
        public void FindKNearestVertexIndices(Vector3 Position, ref List<int> VertexIndices, int k = 4,
            int TargetSubMesh = -1)
        {
            var result = new KDQuery(2048);
            if (TargetSubMesh == -1)
                result.KNearest(WholeMeshTree, Position, k, VertexIndices, null);
            else
            {
                var subKNearest = new List<int>();
                // These results are positions within the sub-mesh's sorted index list, not mesh
                // vertex indices.
                result.KNearest(subMeshTrees[TargetSubMesh], Position, k, subKNearest, null);
                var Indexs = subMeshIndexs[TargetSubMesh];

                foreach (var t in subKNearest)
                    VertexIndices.Add(Indexs[t]);
            }
        }

        /// <summary>
        /// Debug aid that places a tiny sphere at a world position.
        /// </summary>
        private void ShowPoint(Vector3 position, string otherName = "")
        {
            var T = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            T.name = otherName;
            T.transform.position = position;
            T.transform.localScale = Vector3.one * 0.005f;
        }

        /// <summary>
        /// Builds a unit-scale frame at the vertex: the forward axis is the normal and the up axis
        /// is the binormal.
        /// </summary>
        private Matrix4x4 CurrentBoneMatrix(int VirtualBoneVertexIndex)
        {
            //计算当前每个顶点的位置A姿态 但不一定是对应的顶点编号(因为我改了plugin_data)
            var Position = GetVertexPosition(VirtualBoneVertexIndex);
            var Normal = GetNormal(VirtualBoneVertexIndex);
            var Binormal = GetBinormal(VirtualBoneVertexIndex);
            var Rotation = Quaternion.LookRotation(Normal, Binormal);

            //存储骨骼顶点的姿态(uma默认姿态) 这些骨骼顶点在做Blendshapes时需要再次经过动态计算
            var Bone = Matrix4x4.TRS(Position, Rotation, Vector3.one);
            return Bone;
        }

        /// <summary>
        /// Linear blend skinning with up to four influences. Each bone contributes
        /// bone.localToWorldMatrix * bindpose, scaled by its weight. A weight of zero skips that
        /// bone, so its index is never read. Example: weights 0.75 and 0.25 give 0.75*m0*V +
        /// 0.25*m1*V. An all-zero BoneWeight yields the zero vector.
        /// </summary>
        private void SkinToWorld(Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights,
            out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent)
        {
            var V = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1f);
            var bones = _BoneMeshSkin.bones;
            var bindposes = _BoneMeshSkin.sharedMesh.bindposes;

            Matrix4x4 m0 = boneweights.weight0 > 0.0
                ? bones[boneweights.boneIndex0].localToWorldMatrix * bindposes[boneweights.boneIndex0]
                : Matrix4x4.identity;
            Matrix4x4 m1 = boneweights.weight1 > 0.0
                ? bones[boneweights.boneIndex1].localToWorldMatrix * bindposes[boneweights.boneIndex1]
                : Matrix4x4.identity;
            Matrix4x4 m2 = boneweights.weight2 > 0.0
                ? bones[boneweights.boneIndex2].localToWorldMatrix * bindposes[boneweights.boneIndex2]
                : Matrix4x4.identity;
            Matrix4x4 m3 = boneweights.weight3 > 0.0
                ? bones[boneweights.boneIndex3].localToWorldMatrix * bindposes[boneweights.boneIndex3]
                : Matrix4x4.identity;


            var blendVertex0 = boneweights.weight0 > 0.0 ? m0 * V : Vector4.zero;
            var blendVertex1 = boneweights.weight1 > 0.0 ? m1 * V : Vector4.zero;
            var blendVertex2 = boneweights.weight2 > 0.0 ? m2 * V : Vector4.zero;
            var blendVertex3 = boneweights.weight3 > 0.0 ? m3 * V : Vector4.zero;

            //用4个骨骼权重叠加得到结果
            V = blendVertex0 * boneweights.weight0 +
                blendVertex1 * boneweights.weight1 +
                blendVertex2 * boneweights.weight2 +
                blendVertex3 * boneweights.weight3;
            outVertex = V;

            // w is 0 for normals and tangents, so translation is ignored and only rotation and
            // scale apply. Results are not renormalized.
            var NVector = new Vector4(InNormal.x, InNormal.y, InNormal.z, 0);
            var blendNormal0 = boneweights.weight0 > 0.0 ? m0 * NVector : Vector4.zero;
            var blendNormal1 = boneweights.weight1 > 0.0 ? m1 * NVector : Vector4.zero;
            var blendNormal2 = boneweights.weight2 > 0.0 ? m2 * NVector : Vector4.zero;
            var blendNormal3 = boneweights.weight3 > 0.0 ? m3 * NVector : Vector4.zero;
            NVector = blendNormal0 * boneweights.weight0 +
                      blendNormal1 * boneweights.weight1 +
                      blendNormal2 * boneweights.weight2 +
                      blendNormal3 * boneweights.weight3;
            outNormal = NVector;

            var flipped = InTangent.w;
            var Tangent = new Vector4(InTangent.x, InTangent.y, InTangent.z, 0);
            var blendTangent0 = boneweights.weight0 > 0.0 ? m0 * Tangent : Vector4.zero;
            var blendTangent1 = boneweights.weight1 > 0.0 ? m1 * Tangent : Vector4.zero;
            var blendTangent2 = boneweights.weight2 > 0.0 ? m2 * Tangent : Vector4.zero;
            var blendTangent3 = boneweights.weight3 > 0.0 ? m3 * Tangent : Vector4.zero;
            Tangent = blendTangent0 * boneweights.weight0 +
                      blendTangent1 * boneweights.weight1 +
                      blendTangent2 * boneweights.weight2 +
                      blendTangent3 * boneweights.weight3;
            // The blend overwrites w, so the original handedness sign is put back.
            Tangent.w = flipped;
            outTangent = Tangent;
        }

        #endregion Method

        /// <summary>
        /// Per-vertex position, normal and tangent deltas for one blendshape frame. The constructor
        /// stores the given array references.
        /// </summary>
        public class DeltaBlendShapes
        {
            public readonly string blendShapeName;
            public Vector3[] deltapos;
            public Vector3[] deltanor;
            public Vector3[] deltatan;

            public DeltaBlendShapes(string blendShapeName, Vector3[] deltapos, Vector3[] deltanor,
                Vector3[] deltatan)
            {
                this.blendShapeName = blendShapeName;
                this.deltapos = deltapos;
                this.deltanor = deltanor;
                this.deltatan = deltatan;
            }
        }
    }
}
