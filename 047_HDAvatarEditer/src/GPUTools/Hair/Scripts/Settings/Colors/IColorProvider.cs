/*
 * Computes a Color from hair settings and the integer coordinates x and y plus sizeY.
 */
using UnityEngine;

namespace GPUTools.Hair.Scripts.Settings.Colors
{
    /// <summary>
    /// 颜色提供器接口，定义了获取头发颜色的方法。
    /// </summary>
    public interface IColorProvider
    {
        Color GetColor(HairSettings settings, int x, int y, int sizeY);
    }
}
