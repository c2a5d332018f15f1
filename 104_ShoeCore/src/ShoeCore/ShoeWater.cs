/*
 * Exposes one length control for this part whose setter writes a blend-shape weight on partIns,
 * using the shape name JsonConfigManager holds for this part type at index 0.
 */
using UnityEngine;

namespace ShoeCore
{
    public class ShoeWater : ShoePart
    {
        [CanModify(LocalName = "防水台长度", index = 0)]
        public float F_Length { set { SetHeightBlendShape(value, 0); } }
        public override string LocalName
        {
            get
            {
                return "防水";
            }
        }

        /// <summary>
        /// Weight is val * 100, so 0.25 gives 25; a missing part or shape name (index -1) only logs
        /// a warning.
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
    }
}
