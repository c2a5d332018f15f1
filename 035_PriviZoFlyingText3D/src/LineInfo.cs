// The 3D text engine's own laid-out line (its missing file, written from its callers): the words of one line, its
// size, place, justification and the number label it starts with.
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public class LineInfo
    {
        /// <summary>
        /// The line's place in the text, and the paragraph and column it is in.
        /// </summary>
        public int index;
        public int paragraphIndex;
        public int columnIndex;

        public List<WordInfo> wordInfos = new List<WordInfo>();
        /// <summary>
        /// The tallest word, which sets the line's baseline.
        /// </summary>
        public WordInfo maxLineHeightChar;
        /// <summary>
        /// The line feed that ends the line, if one does.
        /// </summary>
        public WordInfo warpChar;

        public float width;
        public float height;
        public float positionX;
        public float positionY;
        public float lineMaxWidth;
        public float currentLineMin;
        public float lineSpacing;
        public bool fixedLineSpacing;

        public Justify justify;
        public float paddingLeft;
        public float paddingTop;
        public float paddingBottom;
        public float lineLeftEmpty;
        public float lineRightEmpty;
        public float wordSpacing;
        public float overflowSpaceWidth;
        public float overflowLength;
        public int lineEndCantGenerateWordIndex;
        public float lineEndCantGenereateWordWidth;

        public TextNumberType numberType;
        public string textNumberStr;
        public float textNumberWidth;
        public bool isProjectNumber;
        public float numberHeight;
        public Color32 numberColor;
        public string numberFontName;

        /// <summary>
        /// Where the line's last word ends, from the start of the line.
        /// </summary>
        public float GetLineRealWidth
        {
            get { return lineLeftEmpty + paddingLeft + width; }
        }
    }
}
