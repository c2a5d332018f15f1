/*
 * Shapes the shoe face through write-only float properties whose setters pass a morph index to one
 * of two helpers. Each helper asks JsonConfigManager for the blend-shape name configured for this
 * part type and index, finds it on partIns's shared mesh and writes a weight. Single-sided morphs
 * scale linearly, while two-sided morphs split the 0–1 range at 0.5 between two opposing shapes.
 */
using UnityEngine;

namespace ShoeCore
{
    public class ShoeFace : ShoePart
    {
        public override string LocalName
        {
            get
            {
                return "鞋面";
            }
        }

        /// <summary>
        /// The attribute index equals the morph index its setter passes, and bTwoSide marks the
        /// setters routed to the two-sided helper.
        /// </summary>
        [CanModify(LocalName = "前端高度", bTwoSide = true, index = 0)]
        public float F_H__F_L { set { SetHeightBlendShape_TwoSide(value, 0); } }
        [CanModify(LocalName = "后端高度", bTwoSide = true, index = 1)]
        public float B_H__B_L { set { SetHeightBlendShape_TwoSide(value, 1); } }
        [CanModify(LocalName = "后端变宽", index = 2)]
        public float B_Width { set { SetHeightBlendShape(value, 2); } }
        [CanModify(LocalName = "前端宽度", bTwoSide = true, index = 3)]
        public float F_N__F_W { set { SetHeightBlendShape_TwoSide(value, 3); } }
        [CanModify(LocalName = "鞋头长度", bTwoSide = true, index = 4)]
        public float H_Low__H_Heigt { set { SetHeightBlendShape_TwoSide(value, 4); } }

        /// <summary>
        /// Maps val onto a 0–100 weight, so 0.3 gives 30; a missing part or a name the mesh lacks
        /// (index -1) only logs a warning and leaves weights unchanged.
        /// </summary>
        void SetHeightBlendShape(float val, int morphIndex)
        {
            if (partIns == null)
            {
                Debug.LogWarningFormat("没有对应部件：{0}", LocalName);
                return;
            }
            var name = JsonConfigManager.singleton.GetShoePartMorphNameByType(GetType(), morphIndex);
            var id = partIns.sharedMesh.GetBlendShapeIndex(name);
            if (id == -1) {
                Debug.LogWarningFormat("The part:{0} has not This Type BlendShape:{1}", GetType().ToString(), name);
                return;
            }
            partIns.SetBlendShapeWeight(id, val * 100);
        }

        void SetHeightBlendShape_TwoSide(float val, int morphIndex)
        {
            if (partIns == null) {
                Debug.LogWarningFormat("没有对应部件：{0}", LocalName);
                return;
            }
            var tempName = JsonConfigManager.singleton.GetShoePartMorphNameByType(GetType(), morphIndex);
            // The configured name holds shape names separated by '|'; the first serves values
            // below 0.5 and the last serves the rest.
            var names = tempName.Split('|');
            if (val < 0.5f) {
                var id0 = partIns.sharedMesh.GetBlendShapeIndex(names[0]);
                var id1 = partIns.sharedMesh.GetBlendShapeIndex(names[names.Length - 1]);
                if (id0 == -1) {
                    Debug.LogErrorFormat("The part:{0} has not This Type BlendShape:{1}", GetType().ToString(), names[0]);
                    return;
                }
                // The active side rises as val moves away from 0.5, so 0.2 gives (0.5 - 0.2) * 200
                // = 60, and the opposite shape is zeroed.
                partIns.SetBlendShapeWeight(id0, (0.5f - val) * 200);
                partIns.SetBlendShapeWeight(id1, 0);
            }
            else {
                var id1 = partIns.sharedMesh.GetBlendShapeIndex(names[names.Length - 1]);
                var id0 = partIns.sharedMesh.GetBlendShapeIndex(names[0]);
                if (id1 == -1) {
                    Debug.LogErrorFormat("The part:{0} has not This Type BlendShape:{1}", GetType().ToString(), names[names.Length - 1]);
                    return;
                }
                // 0.75 gives 50 and 1 gives 100; exactly 0.5 lands here and leaves both shapes at
                // 0.
                partIns.SetBlendShapeWeight(id1, (val - 0.5f) * 200);
                partIns.SetBlendShapeWeight(id0, 0);
            }
        }
    }
}
