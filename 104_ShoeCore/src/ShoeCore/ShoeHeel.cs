/*
 * Shapes the shoe heel the same way: a heel-length setter scales one configured blend shape, and a
 * heel-width setter splits its 0–1 value at 0.5 between two shapes named by a '|'-separated config
 * entry. Both look the name up in JsonConfigManager by this part type and the setter's morph
 * index, then write the weight on partIns.
 */
using UnityEngine;

namespace ShoeCore
{
    public class ShoeHeel : ShoePart {

        public override string LocalName
        {
            get
            {
                return "鞋跟";
            }
        }

        [CanModify(LocalName = "跟长度", index = 0)]
        public float G_L { set { SetHeightBlendShape(value, 0); } }

        [CanModify(LocalName = "跟宽度", bTwoSide = true, index = 1)]
        public float G_W__G_N { set { SetHeightBlendShape_TwoSide(value, 1); } }


        /// <summary>
        /// Weight is val * 100, so 0.4 gives 40; unlike the two-sided helper, the warning for a
        /// missing shape omits its name.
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
                Debug.LogWarningFormat("The part {0} has not This Type BlendShape", GetType().ToString());
                return;
            }
            partIns.SetBlendShapeWeight(id, val * 100);
        }

        /// <summary>
        /// Below 0.5 only the first name is weighted, from 0.5 up only the last, and the other is
        /// set to 0.
        /// </summary>
        void SetHeightBlendShape_TwoSide(float val, int morphIndex)
        {
            if (partIns == null) {
                Debug.LogWarningFormat("没有对应部件：{0}", LocalName);
                return;
            }
            var tempName = JsonConfigManager.singleton.GetShoePartMorphNameByType(GetType(), morphIndex);
            var names = tempName.Split('|');
            if (val < 0.5f) {
                var id0 = partIns.sharedMesh.GetBlendShapeIndex(names[0]);
                var id1 = partIns.sharedMesh.GetBlendShapeIndex(names[names.Length - 1]);
                if (id0 == -1) {
                    Debug.LogErrorFormat("The part:{0} has not This Type BlendShape:{1}", GetType().ToString(), names[0]);
                    return;
                }
                // val 0.1 gives (0.5 - 0.1) * 200 = 80.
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
                // val 0.9 gives 80 here, mirroring the lower branch.
                partIns.SetBlendShapeWeight(id1, (val - 0.5f) * 200);
                partIns.SetBlendShapeWeight(id0, 0);
            }
        }
    } 
}
