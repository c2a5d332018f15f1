/*
 * Slide comment item: author and time strings plus, through ITexter, a TextStandardInfo that
 * starts as a new instance rather than null.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace PriviZo.PPTParse
{
    public class LOSlideAnnotationData : LOSlideItemData, ITexter
    {
        #region meta信息
        // 批注人
        public string creator;
        // 批注时间
        public string date;
        #endregion

        #region 文本区域
        private TextStandardInfo _textInfo = new TextStandardInfo();
        public TextStandardInfo TextInfo
        {
            get { return _textInfo; }
            set { _textInfo = value; }
        }
        #endregion
    }
}
