/*
 * Defines one gradient stop: a Color32 and its position along the gradient. Clone copies both
 * value fields into a new stop, so edits to the copy do not touch the original.
 */
using System;
using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>
    /// 渐变色圆环
    /// </summary>
    [System.Serializable]
    public class GradientAperture : ICloneable
    {
        /// <summary>
        /// 颜色
        /// </summary>
        public Color32 color;
        /// <summary>
        /// 范围为01，为该圆环半径占总半径的长度
        /// </summary>
        public float position;
        public object Clone()
        {
            var gradientAperture = new GradientAperture();
            gradientAperture.position = this.position;
            gradientAperture.color = this.color;
            return gradientAperture;
        }
    }
}
