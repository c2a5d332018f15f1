using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 边边界数据
    /// </summary>
    class DynamicModelBounds
    {
        /// <summary>
        /// 模型根节点
        /// </summary>
        public Transform root;
        /// <summary>
        /// 包围盒
        /// </summary>
        public Vector3 minLocalPoint;
        /// <summary>
        /// Both points are in the root's local space. They hold meaning only once isSetData is
        /// true.
        /// </summary>
        public Vector3 maxLocalPoint;
        /// <summary>
        /// 是否第一被设置数据了
        /// </summary>
        public bool isSetData = false;
    }
}
