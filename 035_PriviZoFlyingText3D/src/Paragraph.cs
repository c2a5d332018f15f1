// The 3D text engine's own paragraph (its missing file, written from its callers): the characters of one paragraph
// with its settings (justify, spacing, indent, numbering) and its place in the text.
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    [DataStruct]
    public class Paragraph : ICloneable
    {
        /// <summary>
        /// The paragraph's place in its text.
        /// </summary>
        public int index;

        public List<CharInfo> charInfos = new List<CharInfo>();

        public ParagraphExtend paragraphExtend = new ParagraphExtend();

        public TextNumber textNumberInfo = new TextNumber();

        /// <summary>
        /// Punctuation that may not start or end a line (Chinese typesetting) is kept off those places.
        /// </summary>
        public bool isCtrlCHSHeadAndTail = true;

        /// <summary>
        /// Punctuation may hang past the end of a full line.
        /// </summary>
        public bool isAllowPunctuationOverflow = true;

        /// <summary>
        /// An English phrase may be broken at the end of a line.
        /// </summary>
        public bool isBreakEnPhraseInLineEnd;

        /// <summary>
        /// The paragraph's character range in its whole text, and the id that its paragraph animations name, as an
        /// imported deck gives them (072's import).
        /// </summary>
        public int startIndex;
        public int endIndex;
        public string animationId;

        [Regardless]
        public float beforeParagraphLineSpacing
        {
            get { return paragraphExtend.beforeParagraphLineSpacing; }
            set { paragraphExtend.beforeParagraphLineSpacing = value; }
        }

        [Regardless]
        public float afterParagraphLineSpacing
        {
            get { return paragraphExtend.afterParagraphLineSpacing; }
            set { paragraphExtend.afterParagraphLineSpacing = value; }
        }

        [Regardless]
        public int charCount
        {
            get { return charInfos.Count; }
        }

        [Regardless]
        public Justify justify
        {
            get { return paragraphExtend.justify; }
            set { paragraphExtend.justify = value; }
        }

        [Regardless]
        public float lineSpacing
        {
            get { return paragraphExtend.lineSpacing; }
            set { paragraphExtend.lineSpacing = value; }
        }

        [Regardless]
        public float paddingLeft
        {
            get { return paragraphExtend.paddingLeft; }
            set { paragraphExtend.paddingLeft = value; }
        }

        /// <summary>
        /// Adds the characters at the end.
        /// </summary>
        public void InsertCharInfo(List<CharInfo> infos)
        {
            InsertCharInfo(infos, charInfos.Count);
        }

        public void InsertCharInfo(CharInfo info, int position)
        {
            InsertCharInfo(new List<CharInfo> { info }, position);
        }

        /// <summary>
        /// Puts the characters before the one at position (clamped to the paragraph) and numbers
        /// every character by its place again.
        /// </summary>
        public void InsertCharInfo(List<CharInfo> infos, int position)
        {
            if (infos == null)
            {
                return;
            }
            position = Math.Max(0, Math.Min(position, charInfos.Count));
            charInfos.InsertRange(position, infos);
            Renumber();
        }

        /// <summary>
        /// Removes the characters from start up to, not including, end.
        /// </summary>
        public void DeleteCharInfo(int start, int end)
        {
            start = Math.Max(0, start);
            end = Math.Min(end, charInfos.Count);
            if (end > start)
            {
                charInfos.RemoveRange(start, end - start);
                Renumber();
            }
        }

        /// <summary>
        /// Takes the other paragraph's settings (not its characters or place).
        /// </summary>
        public void CopyAttributeFrom(Paragraph other)
        {
            if (other == null)
            {
                return;
            }
            paragraphExtend = other.paragraphExtend == null ? new ParagraphExtend() : other.paragraphExtend.Clone() as ParagraphExtend;
            textNumberInfo = other.textNumberInfo == null ? new TextNumber() : other.textNumberInfo.Clone() as TextNumber;
            isCtrlCHSHeadAndTail = other.isCtrlCHSHeadAndTail;
            isAllowPunctuationOverflow = other.isAllowPunctuationOverflow;
            isBreakEnPhraseInLineEnd = other.isBreakEnPhraseInLineEnd;
        }

        public object Clone()
        {
            var paragraph = new Paragraph { index = index };
            paragraph.CopyAttributeFrom(this);
            foreach (var info in charInfos)
            {
                paragraph.charInfos.Add(info.Clone() as CharInfo);
            }
            return paragraph;
        }

        private void Renumber()
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                charInfos[i].index = i;
            }
        }
    }
}
