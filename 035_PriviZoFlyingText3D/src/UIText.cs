/*
 * Draws the flying-text glyph meshes as a flat UGUI graphic inside a RectTransform. Changing the
 * text, font, size or alignment only marks the graphic dirty. Unity then calls OnPopulateMesh,
 * which writes the rect size and these settings into the Attribute, assembles paragraphs, turns
 * off word-art, runs the conversion and emits each glyph's front-face vertices and triangles.
 * Vertices are shifted by the pivot so the layout origin lands on the rect's top-left corner, and
 * UVs are normalized against the measured text size. The preferred size reported to UGUI is
 * whatever the last rebuild measured, and nothing is drawn until FlyingText has initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PriviZo.FlyingText3D
{
    public class UIText : MaskableGraphic, ILayoutElement
    {
        [TextArea(4, 10)]
        [SerializeField]
        private string m_Text;

        private static Attribute GetDefaultAttribute()
        {
            // Starts from the library's default text settings, then turns off adaption, fixes the
            // resolution at 5 and zeroes all padding, so the text is laid out against the full
            // rect.
            var attbute = FlyingText.ParseToAttribute(TextInfo.DefaultTextInfo());
            attbute.textAdaption = TextAdaption.NoAdaption;
            attbute.resolution = 5;
            attbute.padding.left = attbute.padding.right = attbute.padding.top = attbute.padding.bottom = 0f;
            return attbute;
        }

        /// <summary>
        /// Each instance gets its own default Attribute. OnPopulateMesh overwrites its size, text,
        /// font, fill color and alignment on every rebuild, so only its other settings keep their
        /// serialized values.
        /// </summary>
        [SerializeField]
        private Attribute _textAttribute = GetDefaultAttribute();

        /// <summary>
        /// 组件所有属性封装类
        /// </summary>
        public Attribute textAttribute
        {
            // Replacing the attribute does not mark the graphic dirty; the new settings appear at
            // the next rebuild that something else triggers.
            set
            {
                _textAttribute = value;
            }
            get
            {
                return _textAttribute;
            }
        }

        /// <summary>
        /// The default font is read from Text3DSetting.FontName when the component is constructed.
        /// </summary>
        [SerializeField]
        private string m_FontName = Text3DSetting.FontName;
        /// <summary>
        /// 字体
        /// </summary>
        public string FontName
        {
            get
            {
                return m_FontName;
            }

            set
            {
                // Both mesh and layout are invalidated only when the value really changes, so
                // assigning the same font again costs nothing.
                if (m_FontName != value)
                {
                    m_FontName = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        [SerializeField]
        private float m_Size = Text3DSetting.FontSize;
        /// <summary>
        /// 字体大小
        /// </summary>
        public float Size
        {
            get
            {
                return m_Size;
            }

            set
            {
                if (m_Size != value)
                {
                    m_Size = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string Text
        {
            get
            {
                return m_Text;
            }

            set
            {
                // The texts are compared by value, so switching between null and an empty string
                // still counts as a change; the rebuild that follows draws nothing.
                if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        [SerializeField]
        private Justify m_Align = Justify.Left;
        /// <summary>
        /// 富文本内段落对齐方式
        /// </summary>
        public Justify Align
        {
            get
            {
                return m_Align;
            }

            set
            {
                // An alignment change only requests a vertex rebuild, not a layout pass.
                if (m_Align != value)
                {
                    m_Align = value;
                    SetVerticesDirty();
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // If the font system isn't ready yet, a rebuild is queued for when Text3DSetting
            // reports that initialization is complete, because OnPopulateMesh draws nothing before
            // then.
            if (!FlyingText.IsInitialized)
            {
                Text3DSetting.onInitComplete += (a) =>
                {
                    SetVerticesDirty();
                };
            }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (FlyingText.IsInitialized)
            {
                // The old mesh is cleared first, so null or empty text ends up as an empty
                // graphic.
                toFill.Clear();
                if (string.IsNullOrEmpty(m_Text))
                {
                    return;
                }
                // The rect's current size becomes the layout box on every rebuild, so the layout
                // follows any resize of the RectTransform.
                _textAttribute.textWidth = rectTransform.rect.width;
                _textAttribute.textHeight = rectTransform.rect.height;
                // Old paragraph data is dropped before AssembleParagraphs builds it again from the
                // text. The loop below expects paragraphInfo to be filled again once the call
                // returns.
                _textAttribute.paragraphInfo = null;
                _textAttribute.text = m_Text;
                _textAttribute.richInfo.size = m_Size;
                _textAttribute.richInfo.fontFamilyName = m_FontName;
                // The Graphic's color property becomes the default fill color, so the usual UGUI
                // tint drives the text color.
                _textAttribute.richInfo.textFilling.color = color;// 效果着色
                _textAttribute.paragraphExtend.justify = m_Align;

                TextDataConversionUtility.AssembleParagraphs(ref _textAttribute);

                // This runs between assembly and conversion, so every character enters the
                // conversion with word-art turned off, whatever the rich text asked for.
                _textAttribute.paragraphInfo.ForEach(x =>
                {
                    x.charInfos.ForEach(y =>
                    {
                        y.richInfo.wordArtType = WordArtType.None;//不允许文字效果生效
                        y.richInfo.wordArtGlyphType = WordArtGlyphType.None;//不允许文字效果生效
                    });
                });

                // The line and word data and the realWidth and realHeight values read below are
                // taken after this call.
                TextDataConversionUtility.Conversion(ref _textAttribute);

                var colors = new List<UIVertex>();
                var triangles = new List<int>();

                // A measured size of zero is replaced by 1 so the reciprocals below never divide
                // by zero.
                float w = _textAttribute.realWidth == 0 ? 1 : _textAttribute.realWidth;
                float h = _textAttribute.realHeight == 0 ? 1 : _textAttribute.realHeight;
                float wd = 1 / w;
                float hd = 1 / h;

                var uv = GenerateText.UVPositionOffset(_textAttribute);//零点位置在编辑器中看到的是左上角
                // Example: a 200 by 100 rect with pivot (0.5, 0.5) gives an offset of (-100, 50),
                // the rect's top-left corner in pivot-relative coordinates. With pivot (0, 1) the
                // offset is (0, 0).
                var pivot = rectTransform.pivot;//ui轴点
                //偏移字体到指定容器(从左上角开始计算)
                var offset = new Vector3(-_textAttribute.textWidth * pivot.x, _textAttribute.textHeight * (1 - pivot.y), 0);

                for (int index = 0; index < _textAttribute.lineInfos.Count; index++)
                {
                    var line = _textAttribute.lineInfos[index];
                    for (int lIndex = 0; lIndex < line.wordInfos.Count; lIndex++)
                    {
                        var word = line.wordInfos[lIndex];
                        var info = word.glyphData;
                        // Words without generated geometry add no vertices or triangles.
                        if (info.verticeCount > 0)
                        {
                            // The glyph vertices are rescaled to the word's generateSize when
                            // their current scale differs, before any of them are copied.
                            if (info.scaleFactor != word.generateSize)
                            {
                                info.ScaleVertices(word.generateSize);//恢复缩放
                            }

                            int count = colors.Count;//原始顶点缓存的数量(不包括倒影等顶点)
                            // Only vertices before backVerticeStartIndex are copied, so the back
                            // face and anything stored after it stay out of the flat UI mesh.
                            for (int vIndex = 0; vIndex < info.backVerticeStartIndex; vIndex++)
                            {
                                var v = info.vertices[vIndex];
                                v.x += word.positionX + word.meshOffset.x + word.textMeshOffsetX;//排版脚本计算所得局部坐标,左下角为零点
                                v.y += word.positionY + word.meshOffset.y + word.verticalTextMeshOffsetY;//竖起来时字符可能不完全相同,补充偏移

                                // Example: with a realWidth of 200, a value of -50 for v.x plus
                                // uv.x gives u = -0.25 + 0.5 = 0.25.
                                var uvPos = new Vector2();
                                uvPos.x = ((v.x + uv.x) * wd + 0.5f);//uv转化，字体自采用默认图集，skewRatio，positionX，meshOffset.x，textMeshOffsetX，verticalTextMeshOffsetX影响UV
                                uvPos.y = ((v.y + uv.y) * hd + 0.5f);

                                // The pivot offset is added only after the UV is computed, so UVs
                                // don't depend on the rect's pivot.
                                colors.Add(new UIVertex()
                                {
                                    position = v + offset,
                                    color = word.textFilling.color,
                                    uv0 = uvPos
                                });
                            }

                            // A word's triangle indices refer to its own vertices, so each one is
                            // shifted by count, the number of vertices already in the stream. Only
                            // the first half of the indices before edgeTriangleStartIndex is
                            // taken; for example, an edgeTriangleStartIndex of 120 yields 60
                            // indices, or 20 triangles.
                            int offsetCount = info.edgeTriangleStartIndex / 2;

                            for (int tIndex = 0; tIndex < offsetCount; tIndex++)
                            {
                                triangles.Add(info.triangles[tIndex] + count);
                            }
                        }
                    }
                }

                // All words go into one vertex list and one index list, so the whole text becomes
                // a single mesh for this graphic.
                toFill.AddUIVertexStream(colors, triangles);
            }
            else
            {
                toFill.Clear();
            }
        }

        /// <summary>
        /// A flexible size of -1 tells UGUI layout groups not to hand this element extra space in
        /// either direction.
        /// </summary>
        public virtual float flexibleHeight
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// 文本的可用宽度 仅厂商实现,实际不生效
        /// </summary>
        public virtual float flexibleWidth
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// 排序优先级,当触发排序时调用(UGUI里面的重载排序,新版中通过ExecuteHierarchy暴露公开)
        /// </summary>
        public virtual int layoutPriority
        {
            // With priority 0, another ILayoutElement on the same object with a higher priority
            // overrides these values.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 文本的最小高度
        /// </summary>
        public virtual float minHeight
        {
            // Minimum sizes of 0 let a layout group shrink the rect all the way down.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 文本的最小宽度
        /// </summary>
        public virtual float minWidth
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 优先高度值 
        /// </summary>
        public float preferredHeight
        {
            get
            {
                // Reports the height measured by the most recent OnPopulateMesh; until that runs
                // again after a change, layout groups see the earlier value.
                return _textAttribute.realHeight;
            }
        }

        /// <summary>
        /// 优先宽度值
        /// </summary>
        public float preferredWidth
        {
            get
            {
                return _textAttribute.realWidth;
            }
        }

        /// <summary>
        /// Left empty because the preferred sizes are measured during mesh generation, not here.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }
}
