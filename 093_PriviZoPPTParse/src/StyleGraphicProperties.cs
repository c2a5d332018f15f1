/*
 * Collects the graphic attributes of a shape or frame style as raw strings: stroke and arrow
 * markers, fill, text-area alignment and growth, padding, image adjustments, shadow, and several
 * effect and 3D attributes. Each property is an auto-property tagged with the qualified attribute
 * name it corresponds to, except FoMaxWidth and FoMaxHeight, which carry no tag. Related
 * properties are meant to be read in groups: DrawStroke decides whether the dash, width and color
 * values matter, and DrawFill decides which fill companion applies. No value is parsed or
 * validated in this class.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 图形属性,为图形提供描述属性集
	/// Border（Graphic Parameters,图形边框参数）
	/// 用来对图形封闭图形的边框属性进行描述
	/// 大多数属性都是合法的属性ODF绘图元素
    /// </summary>
	public class StyleGraphicProperties
	{
        /// <summary>
        /// 设置draw:stroke="dash"是,他用对draw:stroke-dash属性指定虚线样式的轮廓。
        /// solid
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:stroke")]
        public string DrawStroke
        {
            // ODF values are none, solid or dash; only dash makes DrawStrokeDash relevant, and
            // none makes the width, color, opacity and join settings irrelevant.
            get;
            set;
        }

        /// <summary>
        /// 指的是使用虚线绘制线条,有值时设置有效
        /// 需要与draw:stroke属性配合使用
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:stroke-dash")]
        public string DrawStrokeDash
        {
            // Holds the name of a dash style, not the pattern itself; the pattern is described by
            // a StyleStrokeDash whose drawName matches this value.
            get;
            set;
        }

        /// <summary>
        /// 设置轮廓线条时有效，指的是线条的宽度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "svg:stroke-width")]
        public string DrawStrokeWidth
        {
            // Named DrawStrokeWidth but tagged with the svg: attribute; the value keeps its unit
            // suffix, such as "0.1cm", so the unit must be stripped before converting to a number.
            get;
            set;
        }

        /// <summary>
        /// 设置轮廓线条的颜色
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "svg:stroke-color")]
        public string DrawStrokeColor
        {
            get;
            set;
        }

        /// <summary>
        /// 设置轮廓线条的透明度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "svg:stroke-opacity")]
        public string DrawStrokeOpacity
        {
            // Stored as written in the document, percent sign included if present, so convert it
            // before using it as a fraction.
            get;
            set;
        }

        /// <summary>
        /// 设置轮廓线条时有效
        /// 定义了折线的末端用怎样的拐角方式相连
        /// miter: 通过拐角线连接，明尖连接，miter限制参考svg:stroke-miterlimit属性
        /// round : 圆角连接
        /// bevel斜角连接
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:stroke-linejoin")]
        public string DrawStrokeJoin
        {
            // Tagged draw:stroke-linejoin; the miter choice depends on a miter limit, for which
            // this class has no property.
            get;
            set;
        }

        /// <summary>
        /// 为具方向意义的图形定义一个起始字符（与draw:marker-end属性配合使用）
        /// 使用的一些符号为图形的开始或结尾
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:marker-start")]
        public string DrawMarkerStart
        {
            // Holds a marker name, matched against the DrawName of a StyleMarkerProperties entry;
            // the arrow's shape comes from that entry's path and view box.
            get;
            set;
        }

        /// <summary>
        /// 定义一个开始终点符号的宽度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:marker-start-width")]
        public string DrawMarkerStartWidth
        {
            // Belongs with DrawMarkerStart: a width without a marker name has nothing to size.
            get;
            set;
        }

        /// <summary>
        /// 为具方向意义的图形定义一个终点标记
        /// （与draw:marker-start属性配合使用）
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:marker-end")]
        public string DrawMarkerEnd
        {
            get;
            set;
        }

        /// <summary>
        /// 定义一个终点符号的宽度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:marker-end-width")]
        public string DrawMarkerEndWidth
        {
            get;
            set;
        }
        /// <summary>
        /// 指定填充的类型，该值可能为none，solid，bitmap，gradient，hatch，或者end
        /// </summary>
        /// <value>The fill.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:fill")]
        public string DrawFill
        {
            // Only this value decides which companion applies: solid uses DrawFillColor, gradient
            // uses DrawFillGradientName, and bitmap uses DrawFillImageName together with
            // StyleRepeat and Align.
            get;
            set;
        }
        /// <summary>
        /// 如果draw:fill="solid",则draw:fill-color属性指定使用的填充颜色
        /// </summary>
        /// <value>The color of the draw fill.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-color")]
        public string DrawFillColor
        {
            get;
            set;
        }
        /// <summary>
        /// 设置填充图片的排列样式属性
        /// </summary>
        /// <value>The name of the draw fill image.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-image-name")]
        public string DrawFillImageName
        {
            get;
            set;
        }
        /// <summary>
        /// 如果设置属性draw:fill="gradient"，则draw:fill-gradient-name属性指定
        /// 所使用的渐变填充
        /// </summary>
        /// <value>The name of the draw fill gradient.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-gradient-name")]
        public string DrawFillGradientName
        {
            get;
            set;
        }

        /// <summary>
        /// 设置repeat属性
        /// </summary>
        /// <value>The style repeat.</value>
        [XmlAttributeNode(XmlAttributeName = "style:repeat")]
        public string StyleRepeat
        {
            // ODF values are no-repeat, repeat and stretch, governing how a bitmap fill covers the
            // shape.
            get;
            set;
        }

        /// <summary>
        /// 设置对其参考点
        /// </summary>
        /// <value>The paragraph align.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-image-ref-point")]
        public string Align
        {
            // Named Align but tagged draw:fill-image-ref-point, so it positions the fill image
            // inside the shape rather than aligning a paragraph, despite its value tag.
            get;
            set;
        }

        /// <summary>
        /// 设置文字垂直对其方式
        /// </summary>
        /// <value>The draw text vertical align.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:textarea-vertical-align")]
        public string DrawTextVerticalAlign
        {
            // ODF vertical values are top, middle, bottom and justify; horizontal values are left,
            // center, right and justify. Both place the text area inside the shape.
            get;
            set;
        }

        /// <summary>
        /// 设置文字水平对其方式
        /// </summary>
        /// <value>The draw text horizontal align.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:textarea-horizontal-align")]
        public string DrawTextHorizontalAlign
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:auto-grow-height")]
        public string DrawAutoGrowHeigth
        {
            // A text flag; when "true" the shape's height follows its text, with FoMinHeight as
            // the smallest height it may take.
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:auto-grow-width")]
        public string DrawAutoGrowWidth
        {
            // The width counterpart, paired with FoMinWidth in the same way.
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:fit-to-size")]
        public string DrawFitToSize
        {
            // Held as text, so boolean and keyword forms from different documents pass through
            // unchanged.
            get;
            set;
        }

        /// <summary>
        /// 设置是否允许字符换行或者是自动换行
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:wrap-option")]
        public string FoWrapOption
        {
            // XSL-FO values are wrap and no-wrap.
            get;
            set;
        }

        /// <summary>
        /// 设置文字垂直方向上的最小高度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:min-height")]
        public string FoMinHeight
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:min-width")]
        public string FoMinWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike its neighbours, this and FoMaxHeight carry no XmlAttributeNode tag, so nothing in
        /// this class links them to an attribute name; they hold whatever a caller assigns.
        /// </summary>
        public string FoMaxWidth
        {
            get;
            set;
        }

        public string FoMaxHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文字区域的顶部装饰空间
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:padding-top")]
        public string FoPaddingTop
        {
            // The four padding values are independent lengths with units; each may be null on its
            // own, and no side is derived from another here.
            get;
            set;
        }

        /// <summary>
        /// 设置文字区域的底部装饰空间
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:padding-bottom")]
        public string FoPaddingBottom
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文字区域的垂直左边装饰空间
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:padding-left")]
        public string FoPaddingLeft
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文字区域的垂直右边装饰空间
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:padding-right")]
        public string FoPaddingRight
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图片呈现模式
        /// </summary>
        /// <value>The draw color mode.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:color-mode")]
        public string DrawColorMode
        {
            // ODF values are standard, greyscale, mono and watermark.
            get;
            set;
        }

        /// <value>The draw thresh.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:Thresh")]
        public string DrawThresh
        {
            get;
            set;
        }

        /// <summary>
        /// 设置透明度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:opacity")]
        public string DrawOpacity
        {
            // Separate from DrawImageOpacity: in ODF this one applies to the shape's fill, the
            // other to bitmap content.
            get;
            set;
        }

        /// <summary>
        /// 设置图片透明度
        /// </summary>
        /// <value>The draw image opacity.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:image-opacity")]
        public string DrawImageOpacity
        {
            get;
            set;
        }

        /// <summary>
        /// 明亮度指定调整图像颜色的亮度，图像颜色设置为红、绿、蓝。
        /// 此属性的原始图像中的每个颜色通道强度根据此线性公式变化:new_value = (original_value × 放大倍数) +偏移。
        /// </summary>
        /// <value>The draw luminance.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:luminance")]
        public string DrawLuminance
        {
            // ODF gives this as a signed percentage string, for example "-20%", so the sign and
            // the percent sign must both be handled when converting.
            get;
            set;
        }

        /// <summary>
        /// 对比度属性指定调整图像对比度的图像的颜色颜色设置为红、绿、蓝。
        /// 此属性的原始图像中的每个颜色通道强度根据此线性公式变化:new_value = (original_value × 放大倍数) +偏移。
        /// </summary>
        /// <value>The draw contrast.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:contrast")]
        public string DrawContrast
        {
            // Same text form as DrawLuminance; the two are independent of each other.
            get;
            set;
        }

        /// <summary>
        /// 指定预设的几何形状
        /// </summary>
        /// <value>The draw prstgeom prst.</value>
        [XmlAttributeNode(XmlAttributeName = "draw:prstgeom-prst")]
        public string DrawPrstgeomPrst
        {
            get;
            set;
        }

        /// <summary>
        /// 使用fo:clip属性剪切图形的特定部分
        /// </summary>
        /// <value>The fo clip.</value>
        [XmlAttributeNode(XmlAttributeName = "fo:clip")]
        public string FoClip
        {
            // In ODF the value is auto or rect(top, right, bottom, left), with each side measured
            // inward from the image's own edge.
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:shadow")]
        public string DrawShadow
        {
            // ODF values are visible and hidden; the offset, color and opacity values that follow
            // only matter when the shadow is visible.
            get;
            set;
        }


        [XmlAttributeNode(XmlAttributeName = "draw:shadow-offset-x")]
        public string DrawShadowOffsetX
        {
            // Offsets are lengths with units; a positive x moves the shadow right and a positive y
            // moves it down.
            get;
            set;
        }


        [XmlAttributeNode(XmlAttributeName = "draw:shadow-offset-y")]
        public string DrawShadowOffsetY
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:shadow-color")]
        public string DrawShadowColor
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "draw:shadow-opacity")]
        public string DrawShadowOpacity
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "style:mirror")]
        public string StyleMirror
        {
            // ODF allows none, vertical, horizontal and combinations of these, all kept together
            // as one string.
            get;
            set;
        }

        /// <summary>
        /// 设置图形的填充、线条属性
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "nd:spPr")]
        public string NdSpPr
        {
            // Its value is kept whole as one string, however much it encodes.
            get;
            set;
        }

        /// <summary>
        /// 设置文字的垂直属性
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:textbody-vert")]
        public string DrawTextbodyVert
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的柔化边缘
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:softedge")]
        public string DrawSoftedge
        {
            // These effect and 3D attributes are each kept as one string; nothing in this class
            // splits or checks their contents.
            get;
            set;
        }

        /// <summary>
        /// 设置图形的发光
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:glow")]
        public string DrawGlow
        {
            get;
            set;
        }


        /// <summary>
        /// 设置图形的reflection
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:reflection-switch")]
        public string DrawReflectionSwitch
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的shape3d
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:shape3d")]
        public string DrawShape3d
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的shape3d-camera-prst
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:shape3d-camera-prst")]
        public string DrawShape3dCameraPrst
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的sp3d
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:shape3d-sp3d")]
        public string DrawShape3dSp3d
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的textbody-scene3d
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:textbody-scene3d")]
        public string DrawTextbodyScene3d
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的textbody-sp3d
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:textbody-sp3d")]
        public string DrawTextbodySp3d
        {
            get;
            set;
        }

        /// <summary>
        /// 设置图形的textbody-scene3d_prst
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:textbody-scene3d_prst")]
        public string DrawTextbodyScene3dPrst
        {
            // The underscore in scene3d_prst is part of the tagged attribute name, unlike the
            // hyphens used elsewhere.
            get;
            set;
        }
	}
}
