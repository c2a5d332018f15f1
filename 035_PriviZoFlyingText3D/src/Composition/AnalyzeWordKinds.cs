/*
 * Four word analyzers share one pipeline: size the word, adjust tab and sup/sub widths, then test
 * it against the line. They differ only in how they size a word and compute its line height.
 * Formula and emoji words are sized by two helpers, from a pooled texture or an emoji atlas
 * rectangle, with the font box mapped onto that size; plain characters use font and glyph metrics.
 * AnalyzeAccumulationWord gives each character a cell one font line high and enlarges everything
 * by 1.25. AnalyzeVerticalWord measures along the column and sets offsets for placing the glyph
 * mesh.
 */
using System;
using UnityEngine;

namespace PriviZo.FlyingText3D.Composition
{
    internal sealed class AnalyzeAccumulationWord : AnalyzeWord
    {
        public override bool Analyze(AnalyzeWordData data)
        {
            AnalyzeWordSize(data);
            ProcessWordWidthAndHeight(data);
            return CalcLineWidthAndHeight(data);
        }

        public override void AnalyzeWordSize(AnalyzeWordData data)
        {
            if ((data.wordInfo.charType != CharType.Char) &&
                (data.wordInfo.generateCharacter == Ascii.NULL))
            {
                data.wordInfo.charInfo.charStr = Ascii.SP;
            }

            switch (data.wordInfo.charType)
            {
                case CharType.Char:
                    break;
                case CharType.Formula:
                    new AnalyzeFormulaWordSize().AnalyzeWordSize(data);
                    // Formula and emoji sizes are enlarged by 1.25 after sizing; if the helper
                    // finds nothing, the sizes already on the word are enlarged instead.
                    data.wordInfo.height *= 1.25f;
                    data.wordInfo.width *= 1.25f;
                    data.wordInfo.wordLineHeight *= 1.25f;
                    return;
                case CharType.Emoji:
                    new AnalyzeEmojiWordSize().AnalyzeWordSize(data);
                    data.wordInfo.height *= 1.25f;
                    data.wordInfo.width *= 1.25f;
                    data.wordInfo.wordLineHeight *= 1.25f;
                    return;
            }

            // A character gets a cell one font line high: width is lineHeight × 1.25 × scaleFactor
            // + characterSpacing, floored at 0, whatever the glyph's advance. Height uses the
            // glyph box in rectFont; example: a rectFont height of 20 at lineSpacing 1.2 gives 20
            // × 1.25 × 1.2 = 30.
            data.wordInfo.height = data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.rectFont.height * 1.25f * data.lineSpacing;
            data.wordInfo.width = Mathf.Max(0f, data.thisFont.lineHeight * 1.25f * data.wordInfo.scaleFactor + data.wordInfo.characterSpacing);
            data.wordInfo.wordLineHeight = data.wordInfo.rectFont.height * 1.25f;
        }

        public override float CalcLineHeight(AnalyzeWordData data)
        {
            switch (data.wordInfo.charType)
            {
                case CharType.Char: break;
                case CharType.Formula:
                    // Formula and emoji heights were already enlarged by 1.25 in AnalyzeWordSize
                    // and are enlarged again here. A 40-pixel texture gives a height of 50 and, at
                    // lineSpacing 1, a line height of 62.5.
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing * 1.25f;
                case CharType.Emoji:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing * 1.25f;
            }

            // Plain characters use the same formula as the height set in AnalyzeWordSize, so the
            // two values match.
            return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.rectFont.height * data.lineSpacing * 1.25f;
        }
    }

    internal class AnalyzeEmojiWordSize : IAnalyzeWordSize
    {
        public void AnalyzeWordSize(AnalyzeWordData data)
        {
            Rect emojiRect;
            // The emoji is sized from its atlas rectangle, converted by ParseEmojiRealSize with
            // the emoji texture; if extendStr has no entry, the word is left unchanged.
            if (EmojiProxy.TryGetEmojiData(data.wordInfo.extendStr, out emojiRect))
            {
                var emojiRealSize = EmojiProxy.ParseEmojiRealSize(emojiRect, Text3DSetting.GetEmojiTexture());
                data.wordInfo.width = emojiRealSize.x;
                data.wordInfo.wordLineHeight = data.wordInfo.height = emojiRealSize.y;
                
                data.wordInfo.rectFont = new Rect(0, 0, emojiRealSize.x, emojiRealSize.y);
                // The font's horizontal box is scaled onto the emoji width in proportion. Example:
                // fontXMin -10, fontXMax 90 and width 50 give xMin -5 and xMax 45. yMin and yMax
                // are fontYMin and fontYMax over the font lineHeight, times the height. The four
                // setters replace every edge of the Rect built just above.
                data.wordInfo.rectFont.xMin = (float)(data.thisFont.fontXMin) / (Mathf.Abs(data.thisFont.fontXMin) + data.thisFont.fontXMax) * emojiRealSize.x;
                data.wordInfo.rectFont.xMax = (float)(data.thisFont.fontXMax) / (Mathf.Abs(data.thisFont.fontXMin) + data.thisFont.fontXMax) * emojiRealSize.x;
                data.wordInfo.rectFont.yMin = (float)(data.thisFont.fontYMin) / data.thisFont.lineHeight * emojiRealSize.y;
                data.wordInfo.rectFont.yMax = (float)(data.thisFont.fontYMax) / data.thisFont.lineHeight * emojiRealSize.y;
                // horiYMin comes from the font's minimum times baseScale, not from the emoji size.
                data.wordInfo.glyphData.horiYMin = data.thisFont.fontYMin * data.wordInfo.baseScale;
            }
        }
    }

    internal class AnalyzeFormulaWordSize : IAnalyzeWordSize
    {
        public void AnalyzeWordSize(AnalyzeWordData data)
        {
            Texture2D texture;
            // A formula is sized by the pixel size of the texture TexturePool holds for extendStr,
            // and the font box is mapped the same way as for emoji; without a texture the word is
            // left unchanged.
            if (GetFormulaTexture(data.wordInfo.extendStr, out texture))
            {
                data.wordInfo.width = texture.width;
                data.wordInfo.wordLineHeight = data.wordInfo.height = texture.height;
                data.wordInfo.rectFont = new Rect(0, 0, texture.width, texture.height);
                data.wordInfo.rectFont.xMin = (float)(data.thisFont.fontXMin) / (Mathf.Abs(data.thisFont.fontXMin) + data.thisFont.fontXMax) * texture.width;
                data.wordInfo.rectFont.xMax = (float)(data.thisFont.fontXMax) / (Mathf.Abs(data.thisFont.fontXMin) + data.thisFont.fontXMax) * texture.width;
                data.wordInfo.rectFont.yMin = (float)(data.thisFont.fontYMin) / data.thisFont.lineHeight * texture.height;
                data.wordInfo.rectFont.yMax = (float)(data.thisFont.fontYMax) / data.thisFont.lineHeight * texture.height;
                data.wordInfo.glyphData.horiYMin = data.thisFont.fontYMin * data.wordInfo.baseScale;
            }
        }

        private bool GetFormulaTexture(string formula, out Texture2D texture)
        {
            TexturePool.GetTexture(formula, out texture);

            return texture != null;
        }
    }

    internal sealed class AnalyzeHorizontalWord : AnalyzeWord
    {
        public override bool Analyze(AnalyzeWordData data)
        {
            AnalyzeWordSize(data);
            ProcessWordWidthAndHeight(data);
            return CalcLineWidthAndHeight(data);
        }

        public override void AnalyzeWordSize(AnalyzeWordData data)
        {
            if ((data.wordInfo.charType != CharType.Char) &&
                (data.wordInfo.generateCharacter == Ascii.NULL))
            {
                data.wordInfo.charInfo.charStr = Ascii.SP;
            }

            switch (data.wordInfo.charType)
            {
                case CharType.Char:
                    break;
                case CharType.Formula:
                    new AnalyzeFormulaWordSize().AnalyzeWordSize(data);
                    return;
                case CharType.Emoji:
                    new AnalyzeEmojiWordSize().AnalyzeWordSize(data);
                    return;
            }

            // Width is the scaled glyph advance plus characterSpacing, floored at 0 so negative
            // spacing cannot make it negative. Height is the font line height times scaleFactor
            // times lineSpacing, or the fixed spacing itself.
            data.wordInfo.width = Mathf.Max(0, data.wordInfo.glyphData.advanceX * data.wordInfo.scaleFactor + data.wordInfo.characterSpacing);
            data.wordInfo.height = data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.wordInfo.scaleFactor * data.lineSpacing;
            data.wordInfo.wordLineHeight = data.thisFont.lineHeight * data.wordInfo.scaleFactor;
        }

        public override float CalcLineHeight(AnalyzeWordData data)
        {
            switch (data.wordInfo.charType)
            {
                case CharType.Char: break;
                case CharType.Formula:
                    // Formula and emoji line heights are their texture-based height times
                    // lineSpacing.
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
                case CharType.Emoji:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
            }

            return data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.wordInfo.scaleFactor * data.lineSpacing;
        }
    }

    /// <summary>
    /// Sizes words and line heights with the same formulas as AnalyzeHorizontalWord.
    /// </summary>
    internal sealed class AnalyzeRotateWord : AnalyzeWord
    {
        public override bool Analyze(AnalyzeWordData data)
        {
            AnalyzeWordSize(data);
            ProcessWordWidthAndHeight(data);
            return CalcLineWidthAndHeight(data);
        }

        public override void AnalyzeWordSize(AnalyzeWordData data)
        {
            if ((data.wordInfo.charType != CharType.Char) &&
                (data.wordInfo.generateCharacter == Ascii.NULL))
            {
                data.wordInfo.charInfo.charStr = Ascii.SP;
            }

            switch (data.wordInfo.charType)
            {
                case CharType.Char:
                    break;
                case CharType.Formula:
                    new AnalyzeFormulaWordSize().AnalyzeWordSize(data);
                    return;
                case CharType.Emoji:
                    new AnalyzeEmojiWordSize().AnalyzeWordSize(data);
                    return;
            }

            data.wordInfo.width = Mathf.Max(0, data.wordInfo.glyphData.advanceX * data.wordInfo.scaleFactor + data.wordInfo.characterSpacing);
            data.wordInfo.height = data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.lineSpacing * data.wordInfo.scaleFactor;
            data.wordInfo.wordLineHeight = data.thisFont.lineHeight * data.wordInfo.scaleFactor;
        }

        public override float CalcLineHeight(AnalyzeWordData data)
        {
            switch (data.wordInfo.charType)
            {
                case CharType.Char: break;
                case CharType.Formula:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
                case CharType.Emoji:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
            }

            return data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.lineSpacing * data.wordInfo.scaleFactor;
        }
    }

    internal sealed class AnalyzeVerticalWord : AnalyzeWord
    {
        public override bool Analyze(AnalyzeWordData data)
        {
            AnalyzeWordSize(data);
            ProcessWordWidthAndHeight(data);
            return CalcLineWidthAndHeight(data);
        }

        public override void AnalyzeWordSize(AnalyzeWordData data)
        {
            if ((data.wordInfo.charType != CharType.Char) &&
                (data.wordInfo.generateCharacter == Ascii.NULL))
            {
                data.wordInfo.charInfo.charStr = Ascii.SP;
            }

            switch (data.wordInfo.charType)
            {
                case CharType.Char:
                    break;
                case CharType.Formula:
                    new AnalyzeFormulaWordSize().AnalyzeWordSize(data);
                    return;
                case CharType.Emoji:
                    new AnalyzeEmojiWordSize().AnalyzeWordSize(data);
                    return;
            }

            // Height follows the font line height as in the other analyzers; width is the extent
            // tested against the line limit.
            data.wordInfo.height = data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.lineSpacing * data.wordInfo.scaleFactor;
            data.wordInfo.wordLineHeight = data.thisFont.lineHeight * data.wordInfo.scaleFactor;

            // Characters that IsRoateInVertical accepts are measured by their horizontal advance.
            // The others use their vertical advance, and verticalTextMeshOffsetY is derived from
            // the font's lowest point and the glyph's height and bearings, then scaled.
            if (FlyingText.IsRoateInVertical(data.wordInfo))
            {
                data.wordInfo.width = Mathf.Max(0, data.wordInfo.glyphData.advanceX * data.wordInfo.scaleFactor + data.wordInfo.characterSpacing);
            }
            else
            {
                data.wordInfo.width = Mathf.Max(0, data.wordInfo.glyphData.advanceY * data.wordInfo.scaleFactor + data.wordInfo.characterSpacing);
                data.wordInfo.verticalTextMeshOffsetY = (data.thisFont.fontYMin - (data.wordInfo.glyphData.horiBearingY - data.wordInfo.glyphData.height - (data.wordInfo.glyphData.advanceY - data.wordInfo.glyphData.vertBearingY - data.wordInfo.glyphData.height))) * data.wordInfo.scaleFactor;
            }
            
            // By default the X offset is a quarter of the scaled absolute vertBearingX. Characters
            // in VerticalOffsetGlyph instead get lineHeight × scale, minus half of lineHeight ×
            // scale plus vertXMax × generateSize, minus that quarter. They also get an extra Y
            // offset from their vertical bearing and advance.
            var roateOffsetX = Mathf.Abs(data.wordInfo.glyphData.vertBearingX) * data.wordInfo.scaleFactor * 0.25f;
            if (Array.IndexOf(FlyingText.VerticalOffsetGlyph, data.wordInfo.generateCharacter) >= 0)
            {
                data.wordInfo.verticalTextMeshOffsetY += ((((data.wordInfo.glyphData).vertBearingY - (((data.wordInfo.glyphData).advanceY - (data.wordInfo.glyphData).height) - (data.wordInfo.glyphData).vertBearingY)) * data.wordInfo.scaleFactor));
                var glyphOffsetX = data.thisFont.lineHeight * data.wordInfo.scaleFactor * 0.5f + (data.wordInfo.glyphData).vertXMax * data.wordInfo.generateSize;
                data.wordInfo.textMeshOffsetX = data.thisFont.lineHeight * data.wordInfo.scaleFactor - glyphOffsetX - roateOffsetX;
            }
            else
            {
                data.wordInfo.textMeshOffsetX = roateOffsetX;
            }
        }

        public override float CalcLineHeight(AnalyzeWordData data)
        {
            switch (data.wordInfo.charType)
            {
                case CharType.Char: break;
                case CharType.Formula:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
                case CharType.Emoji:
                    return data.fixedLineSpacing ? data.lineSpacing : data.wordInfo.height * data.lineSpacing;
            }

            return data.fixedLineSpacing ? data.lineSpacing : data.thisFont.lineHeight * data.lineSpacing * data.wordInfo.scaleFactor;
        }
    }
}
