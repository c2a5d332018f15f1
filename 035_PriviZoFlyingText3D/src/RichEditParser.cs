using System;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 富文本标签的类型
    /// </summary>
    public enum RichTextTagType
    {
        /// <summary>
        /// None is 0 and every later tag is numbered implicitly, so inserting a member anywhere but
        /// just before Unknow shifts all following values.
        /// </summary>
        None = 0,
        /// <summary>
        /// 颜色
        /// </summary>
        Color,
        /// <summary>
        /// 字体大小
        /// </summary>
        Size,
        /// <summary>
        /// 是否加粗
        /// </summary>
        Bold,
        /// <summary>
        /// 是否斜体
        /// </summary>
        Italic,
        /// <summary>
        /// 是否下划线
        /// </summary>
        Underline,
        /// <summary>
        /// 是否删除线
        /// </summary>
        Strike,
        /// <summary>
        /// 文字的相对垂直方向的位置状态
        /// </summary>
        Align,
        /// <summary>
        /// 文字的字距
        /// </summary>
        Kerning,
        /// <summary>
        /// 是否阴影
        /// </summary>
        Shadow,
        /// <summary>
        /// 字体
        /// </summary>
        FontType,
        /// <summary>
        /// 行距
        /// </summary>
        LineSpacing,
        /// <summary>
        /// 深度
        /// </summary>
        Depth,
        /// <summary>
        /// 上标
        /// </summary>
        Sup,
        /// <summary>
        /// 下标
        /// </summary>
        Sub,
        /// <summary>
        /// 上标下标
        /// </summary>
        SupSub,
        /// <summary>
        /// 光标
        /// </summary>
        Caret,
        /// <summary>
        /// 轮廓颜色（已弃用，使用EdgeColor代替）
        /// </summary>
        [Obsolete("Use EdgeColor replace.")]
        OutlineColor,
        /// <summary>
        /// 描边宽度/轮廓宽度
        /// </summary>
        OutlineWidth,
        /// <summary>
        /// 是否有轮廓（已弃用）
        /// </summary>
        [Obsolete("Don't use this.")]
        HasOutline,
        /// <summary>
        /// 艺术字特有的配置类型标签
        /// </summary>
        WordArtType,
        /// <summary>
        /// 大小写
        /// </summary>
        Case,
        /// <summary>
        /// 描边/轮廓颜色
        /// </summary>
        EdgeColor,
        /// <summary>
        /// 渐变颜色
        /// </summary>
        GradientColor,
        /// <summary>
        /// 轮廓的渐变颜色
        /// </summary>
        EdgeGradientColor,
        /// <summary>
        /// 艺术字特有的声光效果配置类型标签
        /// </summary>
        WordArtGlyphType,
        /// <summary>
        /// 填充类型
        /// </summary>
        FillType,
        /// <summary>
        /// 轮廓的填充类型
        /// </summary>
        EdgeFillType,
        /// <summary>
        /// 填充的贴图
        /// </summary>
        Texture,
        /// <summary>
        /// 轮廓的贴图
        /// </summary>
        EdgeTexture,
        /// <summary>
        /// 填充部分的最小描边宽度（图文混合使用）
        /// </summary>
        MinOutlineWidth,
        /// <summary>
        /// Unknow comes last and takes the value after MinOutlineWidth. Obsolete members above it
        /// keep their slots, so this number does not move.
        /// </summary>
        Unknow,
        Href
    }

 
    /// <summary>
    /// 富文本标签信息结构
    /// </summary>
    public struct RichTagInfo
    {
        /// <summary>
        /// Holds the same pair of fields as InputRichTag, a tag kind with its raw string argument.
        /// </summary>
        public RichTextTagType tagType;
        /// <summary>
        /// Raw text of the tag argument, left as a string for the consumer of the tag to interpret.
        /// </summary>
        public string tagValue;
    }
}
