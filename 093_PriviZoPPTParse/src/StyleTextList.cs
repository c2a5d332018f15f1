/*
 * Builds a list style from text-list-level nodes, keeping one StyleTextListLevel per level number.
 * AddListLevel parses a node and stores it, and GetListLevel looks levels up later. A static
 * helper returns the ASCII code of a one-character string.
 */
using System;
using System.Collections.Generic;
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 列表样式
	/// 描述了列表的布局、字体格式和编号
    /// </summary>
	public class StyleTextList
	{
		public Dictionary<int,StyleTextListLevel> styleLevelListDicts = new Dictionary<int, StyleTextListLevel>();

        /// <summary>
        /// 内部样式表添加一个列表集合
        /// 如果指定级别列表id存在，则更新，否则插入
        /// </summary>
        public void AddListLevel(NodeElement textListLevelNode)
        {
            StyleTextListLevel styleTextListLevel = new StyleTextListLevel();
            // -1 marks a missing level, so several level-less nodes all land on key -1 and each
            // replaces the one before.
            int listLevel = -1;
            if (textListLevelNode.HasAttribute("text:level"))
            {
                // int.Parse throws FormatException for a non-numeric level, ending the call before
                // anything is stored.
                listLevel = int.Parse(textListLevelNode.AttributeString("text:level"));
            }

            styleTextListLevel.StyleNumSuffix = textListLevelNode.AttributeString("style:num-suffix");

            if (textListLevelNode.HasAttribute("style:num-prefix"))
            {
                styleTextListLevel.StyleNumPrefix = textListLevelNode.AttributeString("style:num-prefix");
            }

            if (textListLevelNode.HasAttribute("style:num-format"))
            {
                // A num-format attribute is what marks the level as numbered; without it
                // IsTextNumber keeps its default of false.
                styleTextListLevel.IsTextNumber = true;
                styleTextListLevel.StyleNumFormat = textListLevelNode.AttributeString("style:num-format");
            }

            styleTextListLevel.TextBulletChar = textListLevelNode.AttributeString("text:bullet-char");

            if (textListLevelNode.HasAttribute("text:start-value"))
            {
                // An absent start value leaves StartValue at 0.
                styleTextListLevel.StartValue = int.Parse(textListLevelNode.AttributeString("text:start-value"));
            }

            if (textListLevelNode.FirstNode("office:binary-data").IsValid())
            {
                styleTextListLevel.TextListImageName = textListLevelNode.FirstNode("office:binary-data").GetValue();
            }

            // Reading through these getters creates both property objects, so every stored level
            // has non-null layout and text properties.
            StylePropertiesReadUtility.ReadListLevelProperties(textListLevelNode.FirstNode("style:list-level-properties"), styleTextListLevel.StyleListLevelProperties);
            StylePropertiesReadUtility.ReadTextProperties(textListLevelNode.FirstNode("style:text-properties"), styleTextListLevel.TextProperties);

            // Indexer assignment replaces an existing level entirely; nothing from the older entry
            // is merged in.
            styleLevelListDicts[listLevel] = styleTextListLevel;
        }

        /// <summary>
        /// 获取指定层级列表样式
        /// </summary>
        /// <param name="level">Level.</param>
        public StyleTextListLevel GetListLevel(int level)
        {
            StyleTextListLevel styleTextListLevel = null;
            // TryGetValue leaves the out value null when the key is missing, so GetListLevel(3)
            // after adding only levels 1 and 2 returns null.
            styleLevelListDicts.TryGetValue(level, out styleTextListLevel);
            return styleTextListLevel;
        }


        public static int Asc(string character)
        {
            if (character.Length == 1)
            {
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

                // ASCIIEncoding turns a non-ASCII character into '?', so "A" gives 65 but "•"
                // gives 63; a string of any other length throws.
                int intAsciiCode = (int)asciiEncoding.GetBytes(character)[0];
                return (intAsciiCode);
            }
            else
            {

                throw new System.Exception("Character is not valid.");

            }

        }
	}
}
