/*
 * Holds process-wide, mutable text defaults in static fields and exposes them through get/set
 * properties. Most fields are seeded from Text3DSetting once, when the class is first touched, so
 * later changes to Text3DSetting do not reach them; a few start from fixed values instead.
 * GetTextInfo copies a subset of these fields into a fresh TextInfo, so every later call picks up
 * whatever a caller last set. The obsolete region only forwards reads straight to Text3DSetting
 * and bypasses the stored fields.
 */
using System;
using PriviZo.DataProvider;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
	/// <summary>
	/// 当前文本设置
	/// Initial value from Text3DSetting
	/// </summary>
	public class CurrentTextSetting
	{
		#region 废弃
		[Obsolete("Use Text3DSetting.FontColor")]
		public static Color32 defaultColor {get{ return Text3DSetting.FontColor;}}
		[Obsolete("Use Text3DSetting.BackColor")]
		public static Color32 defaultBackColor {get{ return Text3DSetting.BackColor;}}
		[Obsolete("Use Text3DSetting.HasBackColor")]
		public static bool defaultHasBackColor {get{ return Text3DSetting.HasBackColor;}}
		[Obsolete("Use Text3DSetting.FontName")]
		public static string defaultFontFamilyName {get{ return Text3DSetting.FontName;}}
		[Obsolete("Use Text3DSetting.FontSize")]
		public static float defaultSize {get{ return Text3DSetting.FontSize;}}
		[Obsolete("Use Text3DSetting.Depth")]
		public static float defaultFontDepth {get{ return Text3DSetting.Depth;}}
        /// <summary>
        /// Not obsolete and not read from Text3DSetting: a fixed 72 on every read.
        /// </summary>
        public static float defaultWordArtSize { get { return 72; } }
		[Obsolete("Use Text3DSetting.WordArtDepth")]
		public static float defaultWordArtDepth {get{ return Text3DSetting.WordArtDepth;}}
		[Obsolete("Use Text3DSetting.LineSpacing")]
		public static float defaultLineSpacing {get{ return Text3DSetting.LineSpacing;}}
		[Obsolete("Use Text3DSetting.TextWidth")]
		public static float defaultLineWidth {get{ return Text3DSetting.TextWidth;}}
		[Obsolete("Use Text3DSetting.CharacterSpacing")]
		public static float defaultCharacterSpacing {get{ return Text3DSetting.CharacterSpacing;}}
		[Obsolete("Use Text3DSetting.Justify")]
		public static Justify defaultAlign {get{ return Text3DSetting.Justify;}}
		[Obsolete("Use Text3DSetting.VerticalAlign")]
		public static VerticalAlign defaultVerticalAlign {get{ return Text3DSetting.VerticalAlign;}}
		[Obsolete("Use Text3DSetting.PaddingWidth")]
		public static float defaultHoriHalfTextPadding { get { return Text3DSetting.PaddingWidth; } }
		[Obsolete("Use Text3DSetting.PaddingHeight")]
		public static float defaultVertHalfTextPadding { get { return Text3DSetting.PaddingHeight; } }
		[Obsolete("Use Text3DSetting.OutlineColor")]
		public static Color32 defaultOutlineColor {get{ return Text3DSetting.OutlineColor;}}
		[Obsolete("Use Text3DSetting.OutlineWidth")]
		public static float defaultOutlineWidth {get{ return Text3DSetting.OutlineWidth;}}
		[Obsolete("Use Text3DSetting.TextAdaption")]
		public static TextAdaption defaultTextAdaption {get{ return Text3DSetting.TextAdaption;}}
		[Obsolete("Use Text3DSetting.TextDirection")]
		public static TextDirection defaultTextDirecton { get { return Text3DSetting.TextDirection; } }
		#endregion

		/// <summary>
		/// These properties read and write the private static fields further down. The setters do
		/// no validation, so any value is kept as given and shared by all callers.
		/// </summary>
		public static Color32 Color{get{ return color;}set{color = value;}}
		public static Color32 BackColor {get{ return backColor;}set{backColor = value;}}
		public static string FontFamilyName{get{ return fontFamilyName;}set{fontFamilyName = value;}}
		public static float Size{get{return size;}set{size=value;}}
		public static float FontDepth {get{return fontDepth;}set{fontDepth=value;}}
	 	public static float LineSpacing {get{return lineSpacing;}set{lineSpacing=value;}}
		public static float LineWidth {get{return lineWidth;}set{lineWidth = value;}}
		public static Justify FontAlign {get{return alignType;}set{alignType=value;}}
		/// <summary>
		/// Public fields, not properties. Their starting values match the ones DefaultTextInfo
		/// hard-codes, but neither side reads the other.
		/// </summary>
		public static int defaultEffectBackTypeEnum = 0;
		public static float defaultParticleValue = 0.5f;
		public static TextNumberType textNumberType
		{
			set { _textnumberType = value; }
			get { return _textnumberType; }
		}
		public static Color32 OutlineColor {get{ return outlineColor;}set{ outlineColor = value;}}
		public static float OutlineWidth {get{ return outlineWidth;}set{outlineWidth = value;}}
		public static WordArtType WordArtType {get{ return wordArtType;}set{wordArtType = value;}}
		public static TextAdaption TextAdaption {get{ return textAdaption;}set{textAdaption=value;}}
		public static bool Bold {get{return bold;}set{bold=value;}}
		public static bool Italic {get{return italic;}set{italic=value;}}
		public static bool Underline {get{return underline;}set{underline = value;}}
		public static bool Strike {get{return strike;}set{strike = value;}}
		public static bool Shadow {get{return shadow;}set{shadow= value;}}
		public static bool Sup { get { return sup; } set { sup = value; } }
		public static bool Sub { get { return sub; } set { sub = value; } }
		public static float CharacterSpacing {get{return characterSpacing;}set{characterSpacing = value;}}

		/// <summary>
		/// Colour and back colour start from fixed RGBA values, not from Text3DSetting.FontColor
		/// and BackColor, so they can differ from what the obsolete defaultColor and
		/// defaultBackColor report.
		/// </summary>
		private static Color32 color = new Color32(255, 0, 0, 255);
		private static Color32 backColor = new Color32(147, 126, 238, 255);
		/// <summary>
		/// Static initializers run in this order on first access to the class, capturing
		/// Text3DSetting's values at that moment.
		/// </summary>
		private static string fontFamilyName = Text3DSetting.FontName;
		private static float size = Text3DSetting.FontSize;
		private static TextNumberType _textnumberType = TextNumberType.None;
		private static float fontDepth = Text3DSetting.Depth;
		private static float lineSpacing = Text3DSetting.LineSpacing;
		private static float lineWidth = Text3DSetting.TextWidth;
		private static Color32 outlineColor = Text3DSetting.OutlineColor;
		/// <summary>
		/// Starts at 0 rather than Text3DSetting.OutlineWidth, unlike the outline colour just
		/// above.
		/// </summary>
		private static float outlineWidth = 0f;
        private static WordArtType wordArtType = WordArtType.None;
		private static TextAdaption textAdaption = Text3DSetting.TextAdaption;
		private static bool bold = false;
		private static bool italic = false;
		private static bool underline = false;
		private static bool strike = false;
		private static bool shadow = false;
		private static bool sup = false;
		private static bool sub = false;
		private static float characterSpacing = Text3DSetting.CharacterSpacing;
		private static Justify alignType = Text3DSetting.Justify;

        /// <summary>
        /// Snapshot of the current settings. Each call creates a new TextInfo and a new RichInfo,
        /// so editing the result does not change these statics.
        /// </summary>
        public static TextInfo GetTextInfo()
        {
            TextInfo textInfo = new TextInfo();
            textInfo.text = "";
            // Only size, spacing, colour, font, depth and the underline, strike, bold, italic and
            // shadow flags reach RichInfo. Sup, Sub, outline, word-art, alignment, line spacing
            // and number type are not carried into the result.
            RichInfo richInfo = new RichInfo();
            richInfo.size = size;
            richInfo.characterSpacing = characterSpacing;
            richInfo.color = color;
            richInfo.fontFamilyName = fontFamilyName;
            richInfo.depth = fontDepth;
            richInfo.isUnderline = underline;
            richInfo.isStrike = strike;
            richInfo.isBold = bold;
            richInfo.isItalic = italic;
            richInfo.isShadow = shadow;
            textInfo.richInfo = richInfo;
            // Line width is stored as textWidth. Every other TextInfo field keeps its default,
            // such as columnCount 0 and null padding, unlike in DefaultTextInfo.
            textInfo.backColor = backColor;
            textInfo.textWidth = lineWidth;
            textInfo.textAdaption = textAdaption;
            return  textInfo;
        }
	}
}
