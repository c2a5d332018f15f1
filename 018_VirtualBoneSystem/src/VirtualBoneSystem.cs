/*
 * Drives VirtualSkin meshes from a BoneMeshHelper. Binding finds up to four nearest bone-mesh
 * vertices for each skin vertex and turns their distances into inverse-square weights. The
 * starting data and the weights are stored on the skin. Refresh first updates the bone frames,
 * then re-skins every bound VirtualSkin and writes the result into its sharedMesh. StartUpdate
 * runs Refresh each frame while bVirtualBoneEffect is true. GetVirtualBoneData and DeserialzeData
 * save and restore the per-vertex binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonUtility;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using UniRx;
using Random = UnityEngine.Random;

namespace VirtualBoneSystem
{
    /// <summary>
    /// 用来处理虚拟骨骼系统，解决glife和dmap的索引不一致重建问题
    /// 如果有需要到新增骨骼的情况，那就不再考虑这个问题了
    /// </summary>
    public class VirtualBoneSystem
    {
        /// <summary>
        /// The number of neighbours sought per skin vertex, matching the four slots of a
        /// BoneWeight.
        /// </summary>
        private const int BONE_MAX_COUNT = 4;

        public List<VirtualSkin> virtualSkins = new List<VirtualSkin>();
        private BoneMeshHelper VirtualBoneHelper;

        //需要根据情况随时Dispose一下 否则不会垃圾回收就一直运行
        private IDisposable updateStream = null;

        /// <summary>
        /// Checked each frame by the StartUpdate subscription. False skips the automatic Refresh,
        /// while explicit Refresh calls still run.
        /// </summary>
        public bool bVirtualBoneEffect = true;

        /// <summary>
        /// DisableUpdate disposes only the subscription stored by the most recent call here.
        /// </summary>
        public void StartUpdate()
        {
            updateStream = Observable.EveryUpdate().Subscribe(_ =>
            {
                if (!bVirtualBoneEffect)
                    return;
                Refresh();
            });
        }

        public void DisableUpdate()
        {
            updateStream?.Dispose();
        }

        /// <summary>
        /// One of the two Init methods must run before binding or Refresh, because both dereference
        /// VirtualBoneHelper.
        /// </summary>
        public void InitVirtualBones(SkinnedMeshRenderer SkinMeshAsBone)
        {
            //初始化虚拟骨骼系统
            VirtualBoneHelper = new BoneMeshHelper();
            VirtualBoneHelper.Init(SkinMeshAsBone);
        }

        public void InitVirtualBones_SubMesh(SkinnedMeshRenderer SkinMeshAsBone)
        {
            //初始化虚拟骨骼系统
            VirtualBoneHelper = new BoneMeshHelper();
            VirtualBoneHelper.Init_SubMesh(SkinMeshAsBone);
        }

        /// <summary>
        /// 找到距离物体最近的A姿态的虚拟骨骼，然后绑定
        /// </summary>
        /// <param name="virtualSKin">需要绑定的物体</param>
        /// <param name="subIndex">是否为子材质</param>
        public void BindVirtualSkinToVirtualBone(VirtualSkin virtualSKin, int subIndex = -1)
        {
            // The skin is added to the list even when it already has vertices, so every call makes
            // it part of each Refresh.
            virtualSkins.Add(virtualSKin);
            //取虚拟皮肤的mesh和对应mesh的矩阵
            var AttachSkin = virtualSKin.virtualSkinRenderer;
            //下面必须进行模型和动作匹配
            //这里不应该判断war_glife ,应该顶点没有被赋值过所以需要赋值
            if (CommonUtility.CommonUtility.IsNullOrEmpty(virtualSKin.virtualVertexs))
            {
                var AttachVertexCount = AttachSkin.sharedMesh.vertices.Length;
                Vector3[] vertices = null, normals = null;
                Vector4[] tangents = null;
                BoneWeight[] boneWeights = null;
                // Positions captured here are the binding pose. UpdateVirtualSkin re-skins these
                // stored values every frame.
                CommonUtility.CommonUtility.GetSkinWorldData(AttachSkin,
                    out vertices, out normals, out tangents, out boneWeights);

                for (var VertexIndex = 0; VertexIndex < AttachVertexCount; VertexIndex++)
                {
                    var VirtualVertexInfo_Vetex = new VirtualVertexInfo_Vetex();
                    VirtualVertexInfo_Vetex.index = VertexIndex;

                    VirtualVertexInfo_Vetex.Position = vertices[VertexIndex];
                    VirtualVertexInfo_Vetex.Normal = normals[VertexIndex];
                    VirtualVertexInfo_Vetex.Tangent = tangents[VertexIndex];

                    // The BoneWeight indices refer to VirtualBones list entries, not to the
                    // renderer's real bones.
                    CaculateBoneWeight(ref VirtualVertexInfo_Vetex, subIndex);
                    virtualSKin.virtualVertexs.Add(VirtualVertexInfo_Vetex);
                }
                
                // The owner is set only on first binding. DmapGetter relies on it to reach this
                // system.
                virtualSKin.owner = this;
            }
            else
            {
                Debug.LogFormat(CommonUtility.CommonUtility.ToGreen("This VirtualSkin has inited{0}"),
                    AttachSkin.name.RemoveCloneString());
            }
        }


        /// <summary>
        /// 计算虚拟皮肤顶点对应的虚拟骨骼权重信息
        /// </summary>
        /// <param name="vvi"></param>
        /// <param name="TargetSubMeshIndex"></param>
        private void CaculateBoneWeight(ref VirtualVertexInfo_Vetex vvi, int TargetSubMeshIndex)
        {
            // Fewer than four results leave the default slots at a distance of 0.01 with index -1.
            // An empty result leaves all weights at zero.
            var VertexIndices = new List<int>();
            VirtualBoneHelper.FindKNearestVertexIndices(vvi.Position, ref VertexIndices, BONE_MAX_COUNT,
                TargetSubMeshIndex);

            var Distance = new float[] { 0.01f, 0.01f, 0.01f, 0.01f };
            var VertexIndice = new int[] { -1, -1, -1, -1 };

            if (VertexIndices.Count == 0)
                return;

            for (var index = 0; index < VertexIndices.Count; index++)
            {
                var vertexIndex = VertexIndices[index];
                var vertexPos = VirtualBoneHelper.GetVertexPosition(vertexIndex);
                Distance[index] = Vector3.Distance(vertexPos, vvi.Position);
                VertexIndice[index] = vertexIndex;
            }

            // A skin vertex lying on a bone vertex takes full weight from the first such bone. The
            // other weights are zero, so their indices are never read.
            if (Distance[0] <= float.Epsilon || Distance[1] <= float.Epsilon || Distance[2] <= float.Epsilon ||
                Distance[3] <= float.Epsilon)
            {
                //如果距离匹配不到 直接赋权到该物体上
                vvi.VirtualBoneWeights.boneIndex0 = VertexIndice[Array.FindIndex(Distance, d => d <= float.Epsilon)];
                vvi.VirtualBoneWeights.weight0 = 1.0f;
                vvi.VirtualBoneWeights.weight1 = 0.0f;
                vvi.VirtualBoneWeights.weight2 = 0.0f;
                vvi.VirtualBoneWeights.weight3 = 0.0f;
                return;
            }

            //皮肤顶点跟随4个最近的虚拟骨骼行动 权重是与离虚拟骨骼顶点的倒数有关 bindpose决定方向
            var f = new[]
            {
                VertexIndice[0] != -1 ? 1 / Mathf.Pow(Distance[0], 2) : 0.0f,
                VertexIndice[1] != -1 ? 1 / Mathf.Pow(Distance[1], 2) : 0.0f,
                VertexIndice[2] != -1 ? 1 / Mathf.Pow(Distance[2], 2) : 0.0f,
                VertexIndice[3] != -1 ? 1 / Mathf.Pow(Distance[3], 2) : 0.0f
            };
            //归一化
            float FSum = f[0] + f[1] + f[2] + f[3];

            // Example: two neighbours at 0.01 and 0.02 give f = 10000 and 2500, so the weights are
            // 0.8 and 0.2. Slots with index -1 get 0 weight, so SkinToWorld never reads them.
            vvi.VirtualBoneWeights.boneIndex0 = VertexIndice[0];
            vvi.VirtualBoneWeights.boneIndex1 = VertexIndice[1];
            vvi.VirtualBoneWeights.boneIndex2 = VertexIndice[2];
            vvi.VirtualBoneWeights.boneIndex3 = VertexIndice[3];
            vvi.VirtualBoneWeights.weight0 = f[0] / FSum;
            vvi.VirtualBoneWeights.weight1 = f[1] / FSum;
            vvi.VirtualBoneWeights.weight2 = f[2] / FSum;
            vvi.VirtualBoneWeights.weight3 = f[3] / FSum;
        }

        /// <summary>
        /// 每帧更新虚拟骨骼系统
        /// </summary>
        public void Refresh()
        {
            // The bone frames must be updated before the skins are re-skinned against them.
            VirtualBoneHelper.UpdateVirtualBone();
            UpdateVirtualSkin();
        }

        /// <summary>
        /// 刷新虚拟骨骼系统
        /// </summary>
        private void UpdateVirtualSkin()
        {
            foreach (var CacheSkin in virtualSkins)
            {
                //第一步 取出对应的虚拟骨骼 以及对应的绑定数据
                var SkinMeshRenderer = CacheSkin.virtualSkinRenderer;
                var vertexcount = CacheSkin.virtualVertexs.Count;

                var vertices = new Vector3[vertexcount];
                var normals = new Vector3[vertexcount];
                var tangents = new Vector4[vertexcount];

                // Skinning yields world positions. This world-to-local matrix brings them back
                // into the renderer's local space before they are written.
                var V2WMatrix = SkinMeshRenderer.worldToLocalMatrix;
                for (var i = 0; i < vertexcount; i++)
                {
                    var virtualVertexInfo = CacheSkin.virtualVertexs[i];
                    var Ver = virtualVertexInfo.Position;
                    var Nor = virtualVertexInfo.Normal;
                    var Tan = virtualVertexInfo.Tangent;
                    var boneweights = virtualVertexInfo.VirtualBoneWeights;
                    //这里不能用local 因为local会造成大量误差 可以进行我写的A和B pose转化 或者自己重新写函数对接R3_MESH的Shape函数
                    SkinToWorld(Ver, Nor, Tan, boneweights, out Ver, out Nor, out Tan);
                    vertices[i] = V2WMatrix.MultiplyPoint3x4(Ver);
                    normals[i] = V2WMatrix.MultiplyVector(Nor);
                    tangents[i] = V2WMatrix * Tan;
                }

                // This writes into the shared mesh asset, so every renderer sharing it sees the
                // change. The normal and tangent recalculation then replaces the arrays assigned
                // just above with values computed from the new triangles.
                SkinMeshRenderer.sharedMesh.vertices = vertices;
                SkinMeshRenderer.sharedMesh.normals = normals;
                SkinMeshRenderer.sharedMesh.tangents = tangents;
                SkinMeshRenderer.sharedMesh.RecalculateBounds();
                SkinMeshRenderer.sharedMesh.RecalculateNormals();
                SkinMeshRenderer.sharedMesh.RecalculateTangents();
            }
        }

        /// <summary>
        /// Same blend as the skinning in BoneMeshHelper, but each matrix is BoneTrans * BindPose of
        /// a virtual bone. At bind time that product is the identity, so vertices keep their stored
        /// position. Zero-weight slots are skipped, so an index of -1 is never used.
        /// </summary>
        private void SkinToWorld(Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights,
            out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent)
        {
            var V = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1f);

            var bones = VirtualBoneHelper.VirtualBones;
            //这一步很关键 需要变动矩阵和Binpose进行运算
            Matrix4x4 m0 = boneweights.weight0 > 0.0
                ? bones[boneweights.boneIndex0].BoneTrans * bones[boneweights.boneIndex0].BindPose
                : Matrix4x4.identity;
            Matrix4x4 m1 = boneweights.weight1 > 0.0
                ? bones[boneweights.boneIndex1].BoneTrans * bones[boneweights.boneIndex1].BindPose
                : Matrix4x4.identity;
            Matrix4x4 m2 = boneweights.weight2 > 0.0
                ? bones[boneweights.boneIndex2].BoneTrans * bones[boneweights.boneIndex2].BindPose
                : Matrix4x4.identity;
            Matrix4x4 m3 = boneweights.weight3 > 0.0
                ? bones[boneweights.boneIndex3].BoneTrans * bones[boneweights.boneIndex3].BindPose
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
            Tangent.w = flipped;
            outTangent = Tangent;
        }


        /// <summary>
        /// 将虚拟骨头数据库序列化提出
        /// </summary>
        /// <returns></returns>
        public VirtualBoneSystemData GetVirtualBoneData()
        {
            // One array per skin, in virtualSkins order. DeserialzeData pairs them back by that
            // same order.
            var Data = new VirtualBoneSystemData();
            for (int i = 0; i < virtualSkins.Count; i++)
                Data.virtualVertices_Vertex.Add(virtualSkins[i].virtualVertexs.ToArray());
            return Data;
        }

        /// <summary>
        /// 从现有数据重建VBS
        /// </summary>
        /// <param name="Data"></param>
        public void DeserialzeData(VirtualBoneSystemData Data, SkinnedMeshRenderer BoneMesh,
            List<VirtualSkin> VirtualSkin)
        {
            //需要预先赋值以及初始化几个变量
            virtualSkins = VirtualSkin;
            // The bone mesh is rebuilt with Init, not Init_SubMesh, so only the whole-mesh tree
            // exists after a restore.
            VirtualBoneHelper = new BoneMeshHelper();
            VirtualBoneHelper.Init(BoneMesh);

            // AddRange appends, so any vertices already on a skin stay ahead of the restored ones.
            // Data needs at least as many entries as there are skins.
            for (int i = 0; i < virtualSkins.Count; i++)
                virtualSkins[i].virtualVertexs.AddRange(Data.virtualVertices_Vertex[i]);
        }


        /// <summary>
        /// Debug aid that places a tiny sphere at a world position.
        /// </summary>
        private void ShowPoint(Vector3 position, string otherName = "")
        {
            var T = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            T.name = otherName;
            T.transform.position = position;
            T.transform.localScale = Vector3.one * 0.002f;
        }

        /// <summary>
        /// Draws a red debug line that lasts 50000 seconds.
        /// </summary>
        private void ShowLine(Vector3 startpos, Vector3 endpos)
        {
            Debug.DrawLine(startpos, endpos, Color.red, 50000);
        }
    }
}
