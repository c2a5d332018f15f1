/*
 * Holds the fill settings for text: the fill type, a colour, a gradient, a texture and an expand
 * value. It can also produce independent copies of them. A new instance starts with
 * FillingType.TrueColor, the FontColor setting, fresh gradient and texture objects, and an expand
 * of 0.
 */
using UnityEngine;
using System;


namespace PriviZo.FlyingText3D
{
    [Serializable]
    /// <summary>
    /// 字体填充类型
    /// </summary>
    public class Filling : ICloneable
    {
        /// <summary>
        /// 填充类型
        /// </summary>
        public FillingType fillingType;
        /// <summary>
        /// 颜色
        /// </summary>
        public Color32 color;
        /// <summary>
        /// 渐变颜色
        /// </summary>
        public GradientColor gradientColor;
        /// <summary>
        /// 图片
        /// </summary>
        public FillingTexture texture;
        /// <summary>
        /// 扩展外边框
        /// </summary>
        public float expand;
        public Filling()
        {
            fillingType = FillingType.TrueColor;
            color = Text3DSetting.FontColor;
            gradientColor = new GradientColor();
            texture = new FillingTexture();
            expand = 0f;
        }

        public object Clone()
        {
            Filling filling = new Filling();
            filling.fillingType = fillingType;
            filling.color = color;
            // The constructor's default objects are overwritten here. A null gradient or texture
            // stays null in the copy. Otherwise the copy gets its own clone, so edits to the copy
            // never reach the source.
            filling.gradientColor = gradientColor == null ? gradientColor : gradientColor.Clone() as GradientColor;
            filling.texture = texture == null ? texture : texture.Clone() as FillingTexture;
            filling.expand = expand;
            return filling;
        }
    }
}
