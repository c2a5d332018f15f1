/*
 * Text content of a shape, cell or annotation with its block-level settings, the paragraphs
 * sitting in textParagraphInfoList. Initialisers give the text-wide defaults: Calibri and 宋体
 * fonts, colour "#000000", size 18, position "0% 100%", wrapping on, one column and box sizing
 * driven by content.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	/// <summary>
	/// The paragraph list starts empty rather than null; textOrientation, textInfoLayout and
	/// fillType have no initialiser, so they start at their enum's zero value.
	/// </summary>
	public class TextStandardInfo
	{
		// 段落数据集合
		public List<TextParagraphInfo> textParagraphInfoList = new List<TextParagraphInfo>();
        //是否是页脚
        public bool isHeadFoot;
		// 是否自动换行
		public bool isAutoChangeLine = true;
		// 文本列数
		public int textColumnNumber = 1;
		// 文本行间距
		public float lineHeight = 1f;
		// 断句样式
		public string lineBreakStyle = "normal";
		// 文本缩放
		public float fontScale = 1f;
		// 文本列间距
		public float textColumnSpace;
		// 是否启用预设变形效果
		public bool prstTxWarp;
		// 垂直排列
		public TextOrientationType textOrientation;
		// 字间距
		public float letterSpacing;
		// 文本缩进
		public float textIndent;
		// 文本内容
		public string textContent;
		// 文本语言
		public string textLanguage;
		// 默认西文字体
		public string textFont = "Calibri";
		// 默认中文字体字体
		public string textFontAsian = "宋体";
		// 是否斜体
		public bool isTextItalic;
		// 是否带有删除线
		public bool isTextStrikethrough;
		// 是否阴影
		public bool isTextShadowed;
		// 是否带有下划线
		public bool isTextUnderLine;
		// 是否粗体
		public bool isTextBold;
		// 文本默认前景色
		public string textColor = "#000000";
		// 文本默认背景色
		public string textBackGroundColor = String.Empty;
		// 文本默认位置 上标/下标 eg. "0% 100%"
		public string textPosition = "0% 100%";
		// 文本默认大小
		public float textFontSize = 18f;
		// 自动换行
		public bool wrapOption = true;
		// 设置文本框随文字调整大小，区分形状调整大小的方式
		public TextBoxArrangementType textBoxArrangementType = TextBoxArrangementType.ChangeTextBoxByContent;
		// 设置文本垂直布局
		public TextVerticalLayoutType textInfoLayout;
		// 是否是特效文字
		public bool isSpecialText;
        // 水平排列
        public string textHorizontalAlign;
        // 垂直排列
        public string textVerticalAlign;
        // 文本变换
        public string textTransform;
        // 填充类型
        public FillType fillType;
        /// <summary>
        /// Beside fillType, only names and a path describe a fill here; unlike the graphic items,
        /// no FillInfo struct is stored.
        /// </summary>
        public string fillImageName;
        public string fillImagePath;
        public string DrawFillGradientName;
    }
}
