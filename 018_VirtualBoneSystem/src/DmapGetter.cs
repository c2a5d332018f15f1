/*
 * Bakes blendshape deltas for a VirtualSkin mesh. For each shape on Xuan's first child
 * SkinnedMeshRenderer whose name is in keyNames, it sets the shape to 0 and refreshes the owning
 * VirtualBoneSystem, then reads the target mesh. It sets the shape to 100, refreshes, and reads
 * again. The difference between the two reads is stored as a BlendShapeData. Do runs the bake, and
 * GetResult returns the list built so far.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;


namespace VirtualBoneSystem
{
    #region bakeshape

    /// <summary>
    /// The target must carry a VirtualSkin whose owner is set. Otherwise the constructor leaves vbs
    /// null and Do only logs.
    /// </summary>
    internal class DmapGetter : IOperater<List<BlendShapeData>>
    {
        protected readonly SkinnedMeshRenderer target;
        protected readonly GameObject Xuan;
        protected readonly string[] keyNames;

        private VirtualBoneSystem vbs;

        /// <summary>
        /// Filled by Do. Calling Do again appends another set of entries.
        /// </summary>
        private List<BlendShapeData> result = new List<BlendShapeData>();

        public DmapGetter(SkinnedMeshRenderer target, GameObject Xuan, string[] keyName)
        {
            this.target = target;
            this.Xuan = Xuan;
            keyNames = keyName;
            if (target.GetComponent<VirtualSkin>() == null)
            {
                Debug.LogFormat("此Mesh不是一个virtualSkin 无法生成dmap数据{0}", target.name);
                return;
            }

            vbs = target.GetComponent<VirtualSkin>().owner;
        }

        public void Do()
        {
            if (vbs == null)
            {
                Debug.LogFormat("此Mesh不是一个virtualSkin 无法生成dmap数据{0}", target.name);
                return;
            }

            OnGenerateBlendShape();
        }


        public List<BlendShapeData> GetResult()
        {
            return result;
        }


        #region 保存BlendShapes
        
        private void OnGenerateBlendShape()
        {
            // Stops the per-frame refresh so that only the explicit Refresh calls below change the
            // target mesh. Do leaves the flag false afterwards.
            vbs.bVirtualBoneEffect = false;
            OnGenerateBlendShape(target);
        }
        
        private void OnGenerateBlendShape(SkinnedMeshRenderer partSkin)
        {
            GenerateDefalutBlendShape(partSkin);
        }

        private void GenerateDefalutBlendShape(SkinnedMeshRenderer partSkin)
        {
            // Looked up afresh on each call, so the same first child renderer supplies both the
            // shape names here and the shape indices in CaculateBlendShapeDelta.
            var wareConSkinMesh = Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            var blendShapeCount = wareConSkinMesh.sharedMesh.blendShapeCount;

            for (int i = 0; i < blendShapeCount; i++)
            {
                var blendShapeName = wareConSkinMesh.sharedMesh.GetBlendShapeName(i);
                if (VerifyNameIsTargetKey(blendShapeName))
                {
                    CaculateBlendShapeDelta(blendShapeName, partSkin);
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive linear match. With an empty keyNames, nothing is baked.
        /// </summary>
        private bool VerifyNameIsTargetKey(string name)
        {
            for (int i = 0; i < keyNames.Length; i++)
            {
                if (name.Equals(keyNames[i], StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deltas are read from the target's sharedMesh after each Refresh, so they hold whatever
        /// change that shape causes in the target mesh's local space.
        /// </summary>
        private void CaculateBlendShapeDelta(string blendShapeName, SkinnedMeshRenderer skin)
        {
            var wareConSkinMesh = Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            //根据目标Mesh的顶点数量创建数组
            var Vercount = skin.sharedMesh.vertexCount;
            var deltaVerticesForBlendShape = new Vector3[Vercount];
            var deltaNormalsForBlendShape = new Vector3[Vercount];
            var deltaTangentsForBlendShape = new Vector3[Vercount];
            
            //获取shape索引
            var index = wareConSkinMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
            //重新设置BlendShape权重
            wareConSkinMesh.SetBlendShapeWeight(index, 0f);
            // The rest state must be captured before setting the shape to full weight. Both
            // snapshots have to come from a refreshed mesh.
            vbs.Refresh();

            var vertices2 = skin.sharedMesh.vertices;
            var normals2 = skin.sharedMesh.normals;
            var tangents2 = skin.sharedMesh.tangents;

            wareConSkinMesh.SetBlendShapeWeight(index, 100f);
            vbs.Refresh();

            var vertices = skin.sharedMesh.vertices;
            var normals = skin.sharedMesh.normals;
            var tangents = skin.sharedMesh.tangents;

            //获取差异数据
            for (var i = 0; i < Vercount; i++)
            {
                deltaVerticesForBlendShape[i] = vertices[i] - vertices2[i];
                deltaNormalsForBlendShape[i] = normals[i] - normals2[i];
                // The Vector4 difference is converted to Vector3, so any change in tangent w is
                // dropped.
                deltaTangentsForBlendShape[i] = tangents[i] - tangents2[i];
            }

            // Restores the shape to 0 and refreshes, leaving the target as it was before this
            // shape was baked.
            wareConSkinMesh.SetBlendShapeWeight(index, 0f);
            
            vbs.Refresh();
            result.Add(new BlendShapeData(blendShapeName, 100, deltaVerticesForBlendShape,
                deltaNormalsForBlendShape,
                deltaTangentsForBlendShape));
        }
        #endregion
    }

    /// <summary>
    /// One baked shape: its name, the weight it was captured at, and per-vertex deltas with one
    /// slot per target vertex.
    /// </summary>
    public struct BlendShapeData
    {
        public string name;
        public float Weight;
        public Vector3[] deltaVecs;
        public Vector3[] deltaNormals;
        public Vector3[] deltaTans;

        public BlendShapeData(string name, float Weight, Vector3[] deltaVecs, Vector3[] deltaNormals,
            Vector3[] deltaTans)
        {
            this.name = name;
            this.Weight = Weight;
            this.deltaVecs = deltaVecs;
            this.deltaNormals = deltaNormals;
            this.deltaTans = deltaTans;
        }
    }

    #endregion
}
