/*
 * Base for the per-word analyzers. A subclass sizes the word, ProcessWordWidthAndHeight then
 * adjusts tab and superscript or subscript widths, and CalcLineWidthAndHeight tests the width
 * against the line limit. It adds the width to lineWidth only when the word fits.
 */
namespace PriviZo.FlyingText3D.Composition
{
    using UnityEngine;

    internal abstract class AnalyzeWord : IAnalyzeWord, IAnalyzeWordSize
    {
        /// <summary>
        /// 각 문단의 Word를 분석한다
        /// </summary>
        /// <param name="data">분석할 데이터</param>
        public abstract bool Analyze(AnalyzeWordData data);

        /// <summary>
        /// Word의 가로 세로 크기를 변경한다.
        /// </summary>
        public abstract void AnalyzeWordSize(AnalyzeWordData data);

        /// <summary>
        /// Line의 높이를 구한다.
        /// </summary>
        public abstract float CalcLineHeight(AnalyzeWordData data);

        /// <summary>
        /// Word의 Width, Height를 구한다.
        /// </summary>
        public virtual void ProcessWordWidthAndHeight(AnalyzeWordData data)
        {
            // A tab widens to reach the next tab stop, counted from the line start including
            // padding. Example: lineWidth plus padding 130 and tabWidth 50 give 2.6 stops, so the
            // width is 50 - 0.6 × 50 = 20, ending at 150. At exactly 100 the tab takes a full 50.
            if(data.wordInfo.generateCharacter == '\t')
            {
                if(data.attribute.tabWidth > 0)
                {
                    // On a hanging-indent first line, at its very start, the tab keeps the width
                    // AnalyzeWordSize gave it.
                    if( data.indexInParagraph == 0 && data.paragraph.paragraphExtend.specialFormatType == SpecialFormat.HangingIndent && data.paragraph.paddingLeft > 0 && data.lineWidth == 0 )
                    {
                        return;
                    }
                    float lineWidth = data.lineWidth + GetLineLeftPadding(data);
                    var dvalue = lineWidth / data.attribute.tabWidth;
                    int dinteger = Mathf.FloorToInt(dvalue);

                    data.wordInfo.width = data.attribute.tabWidth - (dvalue - dinteger) * data.attribute.tabWidth;
                }
                else
                {
                    data.wordInfo.width = 0;
                }
            }
            else if(data.wordInfo.charType == CharType.Char && data.wordInfo.hasSupSub )
            {
                data.wordInfo.width *= 0.618f;
            }
        }

        /// <summary>
        /// 계산한 라인 폭과 높이를 구한다, 만일 계산했더니 라인 폭을 넘었다면 True를 아니면 False를 구한다
        /// </summary>
        protected virtual bool CalcLineWidthAndHeight(AnalyzeWordData data)
        {
            var isOver = false;

            // With unlimited line width, a word overflows only if attribute.maxWidth is positive.
            // The limit is maxWidth minus the box padding on the axis of the text direction, minus
            // the line padding; when maxWidth is not positive, nothing overflows.
            if(data.attribute.isInfinityLineWidth)
            {
                if(data.attribute.maxWidth > 0)
                {
                    var attributeWidth = data.attribute.maxWidth - (FlyingText.IsVertical(data.attribute.textDirection) ? data.attribute.padding.Vertical : data.attribute.padding.Horizontal) - GetLineLeftPadding(data);

                    float checkWidth = data.wordInfo.width + data.lineWidth;
                    if(checkWidth > attributeWidth && !Mathf.Approximately(checkWidth, attributeWidth))
                    {
                        isOver = true;
                    }
                }
            }
            else
            {
                var lin_width = data.lineMaxWidth - GetLineLeftPadding(data);

                float check = data.wordInfo.width + data.lineWidth;
                // Approximately keeps a word that fits up to rounding error on the line. Callers
                // rely on lineWidth being unchanged after a true result.
                if( check > lin_width && !Mathf.Approximately(check, lin_width))
                {
                    isOver = true;
                }
            }

            if(!isOver)
            {
                data.lineWidth += data.wordInfo.width;
            }
            return isOver;
        }


        protected float GetLineLeftPadding(AnalyzeWordData data)
        {
            if(data.indexInParagraph == 0)
            {
                return data.firstLinePadding;
            }
            else
            {
                return data.otherLinePadding;
            }
        }
    }
}
