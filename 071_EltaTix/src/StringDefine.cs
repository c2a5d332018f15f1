namespace EltaTix
{
    /// <summary>
    /// Sprite names for the icons of the color-editing panel. The "_dis" suffix marks the disabled
    /// variant, matching the "_dis"/"_nor" naming used by the menu items.
    /// </summary>
    class StringDefine
    {
        /// <summary>
        /// 颜色编辑面板 图标 箭头
        /// </summary>
        public const string ColorEditIconArrow = "icon_arrow";
        /// <summary>
        /// 颜色编辑面板 图标 箭头(失效)
        /// </summary>
        public const string ColorEditIconArrowDis = "icon_arrow_dis";
        /// <summary>
        /// 颜色编辑面板 图标 颜色
        /// </summary>
        public const string ColorEditIconColor = "icon_color";
        /// <summary>
        /// 颜色编辑面板 图标 渐变
        /// </summary>
        public const string ColorEditIconGradient = "icon_gradient";
        /// <summary>
        /// 颜色编辑面板 图标 线型
        /// </summary>
        public const string ColorEditIconLineType = "icon_line_type";
        /// <summary>
        /// 颜色编辑面板 图标 线宽
        /// </summary>
        public const string ColorEditIconLineWidth = "icon_line_width";
        /// <summary>
        /// 颜色编辑面板 图标 轮廓
        /// </summary>
        public const string ColorEditIconOutline = "icon_outline";
        /// <summary>
        /// 颜色编辑面板 图标 纹理
        /// </summary>
        public const string ColorEditIconTexture = "icon_texture"; 
        /// <summary>
        /// 颜色编辑面板 图标 无填充
        /// </summary>
        public const string ColorEditIconNoneFill= "icon_none_fill";
      }
}
