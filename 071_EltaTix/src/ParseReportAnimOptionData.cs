/*
 * Adds a dropdown option that carries an action type id, and an extension that gathers the
 * character infos of every paragraph of an ItemText into one list, in paragraph order.
 */
using PriviZo;

namespace EltaTix
{
    
    class ParseReportAnimOptionData : UnityEngine.UI.Dropdown.OptionData
    {
        public PriviZo.ActionComponent.ActionTypeID actionTypeId;
    }

    static class ParseReportExtension
    {
        /// <summary>
        /// 获取所有字符信息
        /// </summary>
        public static System.Collections.Generic.List<PriviZo.FlyingText3D.CharInfo> GetAllCharInfo(this PriviZo.FlyingText3D.ItemText.ItemText itemText)
        {
            var list = new System.Collections.Generic.List<PriviZo.FlyingText3D.CharInfo>();
            // A null text, a null paragraph list, a null paragraph or null char infos are skipped,
            // so the result is empty but never null.
            if (itemText != null)
            {
                var paragraphs = itemText.ParagraphInfo;
                if (paragraphs != null)
                {
                    for (int i = 0; i < paragraphs.Count; i++)
                    {
                        var paragraph = paragraphs[i];
                        if (paragraph != null && paragraph.charInfos != null)
                        {
                            list.AddRange(paragraph.charInfos);
                        }
                    }
                }
            }
            return list;
        }
    }
}
