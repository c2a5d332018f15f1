using UnityEngine;
using System.Collections.Generic;

namespace GPUTools.Hair.Scripts.Settings
{
    /// <summary>
    /// 用于定义颜色提供者的类型，不同类型决定了头发颜色的生成方式。
    /// </summary>
    public enum ColorProviderType
    {
        /// <summary>
        /// 根据头发的根部和尖部颜色生成渐变颜色。
        /// </summary>
        RootTip,

        /// <summary>
        /// 从预设的颜色列表中随机选取颜色赋给头发。
        /// </summary>
        List,

        /// <summary>
        /// 从几何纹理中获取颜色。
        /// </summary>
        Geometry
    }
}
