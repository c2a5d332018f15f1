/*
 * Edits angle-bracket rich text (color, size, b, i and the other names TagType knows) through a
 * per-character view instead of the raw string. ParseString strips recognized tags out of the text
 * and records each one as a TagData placed before a plain-character position. GetEveryCharRichTag
 * expands that list into one CharTagInfo per character, holding the tags around that character.
 * The public editing methods change those per-character lists, SimplifyRichTag rebuilds a balanced
 * tag list from them, and JoinTag writes the result back out. Selection and caret positions arrive
 * as indices into the rich string and are moved to plain indices and back with
 * ConvertRichIndexToNormalIndex and ConvertNormalIndexToRichIndex; all methods are static and keep
 * no state between calls.
 */
using System.Collections.Generic;
using System.Text;

namespace PriviZo.FlyingText3D
{
    public class CmdRichText
    {
        /// <summary>
        /// These are the delimiters that ParseString and both index converters look for; any text
        /// between them counts as a tag, whether or not its name is recognized.
        /// </summary>
        public const char leftTagChar = '<';
        public const char rightTagChar = '>';
        /// <summary>
        /// Replacement characters that EncodeUserTag uses for a '&lt;' or '&gt;' typed by the user.
        /// No parsing routine here searches for them, so such brackets stay plain characters until
        /// DeEncodeUserTag turns them back.
        /// </summary>
        public const char leftUserTagChar = (char)2;
        public const char rightUserTagChar = (char)3;
        public const char leftUserTagChar2 = (char)4;
        public const char rightUserTagChar2 = (char)5;
        /// <summary>
        /// Replaces every '&lt;' and '&gt;' in user input with the two replacement characters, so
        /// ParseString will not take the input for tags; DeEncodeUserTag(string) undoes it.
        /// </summary>
        public static string EncodeUserTag(string text)
        {

            text = text.Replace(leftTagChar, leftUserTagChar);
            text = text.Replace(rightTagChar, rightUserTagChar);

            return text;
        }
        /// <summary>
        /// Single-character form of EncodeUserTag, for mapping input one character at a time; any
        /// other character is returned unchanged.
        /// </summary>
        public static char EncodeUserTag(char c)
        {
            if (c == leftTagChar)
            {
                return leftUserTagChar;
            }
            else if (c == rightTagChar)
            {
                return rightUserTagChar;
            }

            return c;
        }
        /// <summary>
        /// Reverses EncodeUserTag; null or empty input is returned as it came.
        /// </summary>
        public static string DeEncodeUserTag(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = text.Replace(leftUserTagChar, leftTagChar);
                text = text.Replace(rightUserTagChar, rightTagChar);
            }

            return text;
        }
        /// <summary>
        /// Single-character reverse of EncodeUserTag(char); other characters pass through
        /// unchanged.
        /// </summary>
        public static char DeEncodeUserTag(char c)
        {
            if (c == leftUserTagChar)
            {
                return leftTagChar;
            }
            else if (c == rightUserTagChar)
            {
                return rightTagChar;
            }

            return c;
        }
        /// <summary>
        /// 文本删除后的处理
        /// </summary>
        public static void GetAfterDeleteText(ref string text, bool isKeyBoardDelete, ref int caretPosition, int selectionAnchorPosition, int selectionFocusPosition)
        {
            //caretPosition 光标所在position
            //selectionAnchorPosition 和 selectionFocusPosition 为选中部分的锚点
            //鍵盤Backspace时，是selectionFocusPosition位置，鍵盤Delete时，是selectionFocusPosition的下一位
            int removeRichStartIndex = 0;
            int removeRichEndIndex = 0;

            // Puts the selection into ascending order, so the removal range below runs from the
            // smaller position to the larger one. The caller's values are not affected because
            // they are passed by value.
            if (selectionAnchorPosition > selectionFocusPosition)
            {
                int tempPosition = selectionAnchorPosition;
                selectionAnchorPosition = selectionFocusPosition;
                selectionFocusPosition = tempPosition;
            }

            if (selectionAnchorPosition == selectionFocusPosition)
            {
                // With a collapsed selection, a true isKeyBoardDelete removes the plain character
                // just after the caret, and false removes the one just before it. All three cases
                // yield a half-open plain-text range from removeRichStartIndex up to
                // removeRichEndIndex; both variables hold plain indices.
                if (isKeyBoardDelete)
                {
                    //删除selectionFocusPosition位置上的字符
                    removeRichStartIndex = ConvertRichIndexToNormalIndex(text, selectionFocusPosition);
                    removeRichEndIndex = removeRichStartIndex + 1;
                }
                else
                {
                    //删除selectionFocusPosition下一位字符
                    removeRichEndIndex = ConvertRichIndexToNormalIndex(text, selectionFocusPosition);
                    // Example: for text "<b>ab</b>" with the caret at rich index 5, just after b,
                    // the conversion gives plain 2, so Backspace removes plain range 1..2, which
                    // is the 'b'.
                    removeRichStartIndex = removeRichEndIndex - 1;
                }
            }
            else
            {
                //删除锚点部分
                removeRichStartIndex = ConvertRichIndexToNormalIndex(text, selectionAnchorPosition);
                // A non-empty selection removes every plain character between the two converted
                // positions; ConvertRichIndexToNormalIndex caps each of them at the plain length.
                removeRichEndIndex = ConvertRichIndexToNormalIndex(text, selectionFocusPosition);
            }

            // Keeps the original string, because ParseString below strips the tags out of text and
            // the early return must put it back.
            string _tempText = text;
            // From here on, text holds only plain characters, and the tagIndex values in the tag
            // list point into it.
            var _listTagData = ParseString(ref text);

            var _listChar = text.ToCharArray();

            // A Backspace before the first character, or a deletion wholly past the last character,
            // leaves the text unchanged.
            if (removeRichStartIndex < 0 || (removeRichStartIndex >= _listChar.Length && removeRichEndIndex >= _listChar.Length))
            {
                text = _tempText;
                return;
            }


            // Passing -1 for both bounds means GetEveryCharRichTag adds no new tag to any
            // character.
            int selectAnchorPos = -1;
            int selectFocusPos = -1;
            // Each character's info carries the ids of the tags around it. This is what lets a tag
            // spanning the removed range come back as one tag afterwards.
            var listCharTagInfo = GetEveryCharRichTag(_listTagData, _listChar, selectAnchorPos, selectFocusPos, RichTextTagType.None, null);

            int removeCount = removeRichEndIndex - removeRichStartIndex;
            // Both new arrays are shorter by the number of removed characters; the guard on index
            // keeps the copy inside them.
            CharTagInfo[] _newlistCharTagInfo = new CharTagInfo[listCharTagInfo.Length - removeCount];
            char[] _newCharList = new char[_newlistCharTagInfo.Length];
            int index = 0;
            // Copies every character outside the removal range together with its tag info. The
            // surviving characters keep their formatting, while tags that covered only removed
            // characters vanish.
            for (int i = 0; i < listCharTagInfo.Length; i++)
            {
                if (!(i >= removeRichStartIndex && i < removeRichEndIndex) && index < _newlistCharTagInfo.Length)
                {
                    _newlistCharTagInfo[index] = listCharTagInfo[i];
                    _newCharList[index] = _listChar[i];
                    index++;
                }
            }

            for (int i = 0; i < _listTagData.Count; i++)
            {
                var itemTag = _listTagData[i];
                if (itemTag.tagIndex > removeRichStartIndex && itemTag.tagIndex <= removeRichEndIndex)
                {
                    itemTag.tagIndex = removeRichStartIndex;
                }
                else if (itemTag.tagIndex > removeRichEndIndex)
                {
                    itemTag.tagIndex -= removeCount;
                }
            }

            // Rebuilds the tag list from the surviving per-character tags, so characters on either
            // side of the gap that shared a tag id are joined under one tag. The selection outputs
            // are not used here.
            SimplifyRichTag(out _listTagData, _newCharList, out selectAnchorPos, out selectFocusPos, _newlistCharTagInfo);

            // The caret conversion below runs on this rebuilt string.
            text = JoinTag(_listTagData, _newCharList).ToString();

            // The caret goes to the rich index of the first position after the removal.
            // ConvertNormalIndexToRichIndex places it before any tags that sit at that boundary.
            caretPosition = ConvertNormalIndexToRichIndex(text, removeRichStartIndex);
        }
        /// <summary>
        /// 搜索前或后面是否存在标签
        /// </summary>
        /// <param name="text"></param>
        /// <param name="deleteIndex">删除字符index,返回处理后的下标</param>
        /// <param name="deleteLength">一起删除的长度</param>
        /// <returns></returns>
        public static bool CheckDeleteTag(string text, ref int deleteIndex, ref int deleteLength)
        {
            // Only a character with '>' right before it and '<' right after it is handled, that
            // is, one wrapped directly by tags. Otherwise false is returned and both ref values
            // stay as passed. deleteIndex is an index into the rich string.
            if (deleteIndex - 1 >= 0 && deleteIndex + 1 < text.Length && text[deleteIndex - 1] == rightTagChar && text[deleteIndex + 1] == leftTagChar)
            {
                var _tempText = text;
                // Parsed from a copy so that text keeps its tags. charTagStartIndex and
                // charTagEndIndex of each TagData give its span in the original string, with the
                // removed recognized tags counted back in.
                List<TagData> listTagData = ParseString(ref _tempText);

                List<TagData> headTagDatas = new List<TagData>();

                // listTagIndex walks the tag list once, in order, alongside i.
                int listTagIndex = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    // Collects every tag, head or tail, that starts exactly at i as i advances. By
                    // the time i reaches deleteIndex, the last collected entry is the tag that
                    // ends right before the character.
                    for (; listTagIndex < listTagData.Count; listTagIndex++)
                    {
                        var tag = listTagData[listTagIndex];

                        if (tag.charTagStartIndex == i)
                        {
                            headTagDatas.Add(tag);
                        }
                        else
                        {
                            break;
                        }
                    }

                    // From here, the tail tags that follow the character are paired outward with
                    // the collected tags. A match needs the same type and a collected tag ending
                    // where the deletion currently begins; it moves deleteIndex back to that tag's
                    // start. Scanning stops at the first head tag, at a tail that is not adjacent,
                    // or at a type mismatch.
                    if (i == deleteIndex)
                    {
                        int totalLength = 0;
                        int backDeleteIndex = 0;

                        bool hasFound = false;

                        for (; listTagIndex < listTagData.Count; listTagIndex++)
                        {
                            var tag = listTagData[listTagIndex];

                            if (tag.isHeadTag)
                            {
                                break;
                            }
                            else
                            {
                                // Adjacency is tested as i + totalLength + 1. The first tail must
                                // start right after the character and a later one right after the
                                // previous tail, with totalLength holding only the length of the
                                // most recently matched tail.
                                if (headTagDatas.Count > 0 && tag.charTagStartIndex == (i + totalLength + 1))
                                {
                                    var headTag = headTagDatas[headTagDatas.Count - 1];
                                    if (headTag.tagType == tag.tagType && headTag.charTagEndIndex == deleteIndex)
                                    {
                                        headTagDatas.RemoveAt(headTagDatas.Count - 1);
                                        deleteIndex -= headTag.charTagEndIndex - headTag.charTagStartIndex;

                                        totalLength = tag.charTagEndIndex - tag.charTagStartIndex;
                                        backDeleteIndex = tag.charTagEndIndex;

                                        hasFound = true;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (hasFound)
                        {
                            // Example: for "<b>x</b>" and deleteIndex 3, the head spans 0..3 and
                            // the tail 4..8, so deleteIndex becomes 0 and deleteLength 8, covering
                            // the whole string.
                            deleteLength = backDeleteIndex - deleteIndex;
                        }

                        return hasFound;
                    }
                }
            }

            return false;
        }


        #region 方案1.获取选中区域内重复标签(标签重叠时处理)
        /// <summary>
        /// 获取在该范围内的标签,标签重叠时，获取最内层标签
        /// </summary>
        /// <param name="richText"></param>
        /// <param name="richStartIndex"></param>
        /// <param name="richEndIndex"></param>
        /// <returns></returns>

        public static List<TagData> GetRangeEffectRichTags(string richText, int richStartIndex, int richEndIndex)
        {
            // Null or empty text returns an empty list. Otherwise the result holds the tag
            // entries, type and value, that every character of the selection shares; for a
            // collapsed selection it holds those on the character right after the caret. The
            // returned TagData fill only tagType and value.
            List<TagData> effectTags = new List<TagData>();

            if (!string.IsNullOrEmpty(richText))
            {
                if (richStartIndex > richEndIndex)
                {
                    int tempPosition = richStartIndex;
                    richStartIndex = richEndIndex;
                    richEndIndex = tempPosition;
                }

                // The bounds come in as rich indices and are turned into plain character
                // positions, each capped at the plain length.
                int startIndex = ConvertRichIndexToNormalIndex(richText, richStartIndex);
                int endIndex = ConvertRichIndexToNormalIndex(richText, richEndIndex);


                var listTagData = ParseString(ref richText);
                var listChar = richText.ToCharArray();
                var listCharTagInfo = GetEveryCharRichTag(listTagData, listChar, richStartIndex, richEndIndex, RichTextTagType.None, null);

                List<RichTextTagType> tagTypes = new List<RichTextTagType>();
                List<string> values = new List<string>();
                List<int> tempInts = new List<int>();

                // Clamped to the valid character range before indexing listCharTagInfo.
                int tempEnd = endIndex <= listCharTagInfo.Length ? endIndex : listCharTagInfo.Length;
                int tmepStart = startIndex >= 0 ? startIndex : 0;

                // A collapsed range reads the tags of the single character at its start, if there
                // is one; a caret at the end of the text yields an empty list.
                if (tmepStart >= tempEnd)
                {
                    if (tmepStart < listCharTagInfo.Length)
                    {
                        var charTagInfo = listCharTagInfo[tmepStart];
                        for (int i = 0; i < charTagInfo.listTagType.Count; i++)
                        {
                            TagData tagData = new TagData();
                            tagData.tagType = charTagInfo.listTagType[i];
                            tagData.value = charTagInfo.listValue[i];
                            effectTags.Add(tagData);
                        }
                    }
                }
                else
                {
                    // The first character seeds the candidate lists. If it has no tags, nothing
                    // can be shared and the loop ends at once.
                    bool isNeedAddTag = true;
                    for (int i = tmepStart; i < tempEnd; i++)
                    {
                        var charTagInfo = listCharTagInfo[i];
                        if (isNeedAddTag)
                        {
                            if (charTagInfo.listTagType.Count == 0)
                            {
                                break;
                            }

                            for (int j = 0; j < charTagInfo.listTagType.Count; j++)
                            {
                                tagTypes.Add(charTagInfo.listTagType[j]);
                                values.Add(charTagInfo.listValue[j]);
                            }

                            isNeedAddTag = false;
                        }
                        else
                        {
                            // Each later character keeps only the candidates it also carries. A
                            // type is looked up by its first occurrence among the candidates and
                            // must carry the same value.
                            tempInts.Clear();

                            for (int j = 0; j < charTagInfo.listTagType.Count; j++)
                            {
                                int index = tagTypes.IndexOf(charTagInfo.listTagType[j]);
                                if (index > -1)
                                {
                                    if (charTagInfo.listValue[j] == values[index])
                                    {
                                        tempInts.Add(index);
                                    }
                                }
                            }

                            for (int j = 0; j < tagTypes.Count;)
                            {
                                if (!tempInts.Contains(j))
                                {
                                    tagTypes.RemoveAt(j);
                                    values.RemoveAt(j);
                                }
                                else
                                {
                                    j++;
                                }
                            }

                            //直接退出
                            if (tagTypes.Count == 0)
                            {
                                // Once no candidate is left, no later character can add one back,
                                // so the scan stops.
                                break;
                            }
                        }
                    }
                }

                // Each remaining candidate becomes a TagData with only tagType and value set.
                for (int i = 0; i < tagTypes.Count; i++)
                {
                    TagData tagData = new TagData();
                    tagData.tagType = tagTypes[i];
                    tagData.value = values[i];
                    effectTags.Add(tagData);
                }
            }

            return effectTags;
        }

        /// <summary>
        /// 清除指定range的指定富文本格式，不指定类型则清除全部
        /// </summary>
        /// <param name="richText"></param>
        /// <param name="richStartIndex"></param>
        /// <param name="richEndIndex"></param>
        /// <param name="clearFormatTagType"></param>
        /// <returns></returns>
        public static string ClearFormatInRange(string richText, ref int richStartIndex, ref int richEndIndex, RichTextTagType clearFormatTagType = RichTextTagType.None)
        {
            // Null or empty text is returned unchanged, and the ref positions are left as passed,
            // not swapped.
            if (!string.IsNullOrEmpty(richText))
            {
                if (richStartIndex > richEndIndex)
                {
                    int tempPosition = richStartIndex;
                    richStartIndex = richEndIndex;
                    richEndIndex = tempPosition;
                }

                // Converted to plain positions before ParseString strips the tags. The same plain
                // positions are used at the end to place the returned selection.
                int startIndex = ConvertRichIndexToNormalIndex(richText, richStartIndex);
                int endIndex = ConvertRichIndexToNormalIndex(richText, richEndIndex);

                var listTagData = ParseString(ref richText);
                var listChar = richText.ToCharArray();
                var listCharTagInfo = GetEveryCharRichTag(listTagData, listChar, richStartIndex, richEndIndex, RichTextTagType.None, null);

                int tempEnd = endIndex <= listCharTagInfo.Length ? endIndex : listCharTagInfo.Length;
                int tmepStart = startIndex >= 0 ? startIndex : 0;

                // Only characters inside the plain range change. The three lists of a CharTagInfo
                // are parallel, so an entry is removed from all of them at the same index.
                for (int i = tmepStart; i < tempEnd; i++)
                {
                    var charTagInfo = listCharTagInfo[i];
                    if (clearFormatTagType == RichTextTagType.None)
                    {
                        charTagInfo.listTagType.Clear();
                        charTagInfo.listValue.Clear();
                        charTagInfo.listId.Clear();
                    }
                    else
                    {
                        // With a specific type, only the first entry of that type on each
                        // character is removed.
                        int tagInex = charTagInfo.listTagType.IndexOf(clearFormatTagType);
                        if (tagInex > -1)
                        {
                            charTagInfo.listTagType.RemoveAt(tagInex);
                            charTagInfo.listValue.RemoveAt(tagInex);
                            charTagInfo.listId.RemoveAt(tagInex);
                        }
                    }
                }

                // Rebuilds balanced tags around the edited characters: a tag that now has a gap is
                // closed before the gap and reopened after it. The selection outputs written here
                // are overwritten just below.
                SimplifyRichTag(out listTagData, listChar, out richStartIndex, out richEndIndex, listCharTagInfo);

                richText = JoinTag(listTagData, listChar).ToString();

                // Returns the original plain range as rich indices into the rebuilt string.
                richStartIndex = ConvertNormalIndexToRichIndex(richText, startIndex);
                richEndIndex = ConvertNormalIndexToRichIndex(richText, endIndex);
            }

            return richText;
        }
        #endregion

        #region 方案2.标签重叠部分不处理
        #region tag操作
        /// <summary>
        /// 生成新的富文本字符串
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tagType"></param>
        /// <param name="newTagStartIndex"></param>
        /// <param name="newTagEndIndex"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string NewRichText(string text, RichTextTagType tagType, string value, ref int selectionAnchorPosition, ref int selectionFocusPosition)
        {
            // Orders the selection; after GetTagData both ref parameters hold the new tag's span
            // in the returned string.
            if (selectionAnchorPosition > selectionFocusPosition)
            {
                int temp = selectionAnchorPosition;

                selectionAnchorPosition = selectionFocusPosition;
                selectionFocusPosition = temp;
            }

            List<TagData> _listTagData;
            char[] _listChar;
            // Applies tagType with value to the selected plain characters. Example: "<b>ab</b>"
            // with selection 3..5 and Italic becomes "<i><b>ab</b></i>", and the selection comes
            // back as 6..8, just inside the opening tags. Inside the selection, a new tag replaces
            // an existing tag of the same type.
            GetTagData(text, tagType, value, ref selectionAnchorPosition, ref selectionFocusPosition, out _listTagData, out _listChar);

            return JoinTag(_listTagData, _listChar).ToString();
        }

        /// <summary>
        /// 获取选中部分富文本该有的标签
        /// </summary>
        /// <returns></returns>
        public static string GetSelectRichText(string text, int selectionAnchorPosition, int selectionFocusPosition)
        {
            // Orders the two positions locally; nothing is passed back to the caller.
            if (selectionAnchorPosition > selectionFocusPosition)
            {
                int temp = selectionAnchorPosition;

                selectionAnchorPosition = selectionFocusPosition;
                selectionFocusPosition = temp;
            }

            int startIndex = ConvertRichIndexToNormalIndex(text, selectionAnchorPosition);
            int endIndex = ConvertRichIndexToNormalIndex(text, selectionFocusPosition);

            var listTagData = ParseString(ref text);
            var listChar = text.ToCharArray();
            var listCharTagInfo = GetEveryCharRichTag(listTagData, listChar, selectionAnchorPosition, selectionFocusPosition, RichTextTagType.None, null);

            // The slice holds exactly the selected plain characters. Both converted ends are
            // capped at the plain length and stay in order, so the size is never negative.
            CharTagInfo[] _tempCharTagInfo = new CharTagInfo[endIndex - startIndex];

            char[] _tempChar = new char[_tempCharTagInfo.Length];
            int tempI = 0;
            for (int i = startIndex; i < listCharTagInfo.Length && i < endIndex; i++)
            {
                _tempCharTagInfo[tempI] = listCharTagInfo[i];
                _tempChar[tempI] = listChar[i];
                tempI++;
            }

            int _newAnchor = -1;
            int _newFocus = -1;
            // Simplifying only the slice closes every tag inside it, so the result is a
            // self-contained rich string for the selection; the position outputs are ignored.
            SimplifyRichTag(out listTagData, _tempChar, out _newAnchor, out _newFocus, _tempCharTagInfo);

            return JoinTag(listTagData, _tempChar).ToString();
        }
        #endregion
        #endregion
        #region commonMehtod

        /// <summary>
        /// 解析used string
        /// </summary>
        /// <param name="text"></param>
        public static List<TagData> ParseString(ref string text)
        {
            // Parses with throwaway selection positions of zero; on return, text holds only its
            // plain characters.
            int mEndIndex = 0;
            int startIndex = 0;
            return ParseString(ref text, ref mEndIndex, ref startIndex);
        }

        // 纯文本字符，放在一个数组里，与tag数量一致
        // index相同的tag(正/反)就拼在一起，如果两个tag数量一样，任然拼一起，如<a><b>1</b>2</a>，可以会变成<a><b>12</a></b>

        //根据新选择的位置，重新计算index（转换index为string【str】中的下标）
        //eg <b>S</b>Encodeory
        //TextPartRoot本身返回的index是2(S的位置)
        //但是string里的index是12
        public static int ConvertNormalIndexToRichIndex(string s, int normalIndex)//m_Text
        {
            if (normalIndex < 0)
                normalIndex = 0;
            ////去掉null,不然会影响光标所在位置
            s = s.Replace("\0", "");
            bool isTag = false;//<i>aa</i>，当前是否在<i>标签里
            int c = 0;//转换次数，也表示当前tag字符数量，剔除了<i></i>等
            bool convert = false;//是否转换，false没转换，true已转换
            // Returns the first rich index, outside any tag, that has exactly normalIndex plain
            // characters before it. c counts the tag characters passed so far, so i - c is the
            // plain count at i. Example: in "<b>S</b>E", plain 0 gives 0 and plain 1 gives 4, just
            // before </b>; a value that is never met gives the length of s.
            for (int i = 0; i < s.Length; i++)
            {
                char tempChar = s[i];
                if (!isTag && normalIndex == i - c)
                {
                    normalIndex = i;
                    convert = true;
                    break;
                }

                if (tempChar == leftTagChar && !isTag)
                {
                    c++;
                    isTag = true;
                }
                else if (tempChar == rightTagChar)
                {
                    c++;
                    isTag = false;
                    // When one tag closes and another opens at once, isTag stays true across the
                    // '<'. The first check in the next pass is skipped, and counting goes straight
                    // into the next tag.
                    if (i < s.Length - 1)
                    {
                        char jumpChar = s[i + 1];
                        if (jumpChar == leftTagChar)
                        {
                            isTag = true;
                        }
                    }
                }
                else if (isTag)
                {
                    c++;
                }
                else
                {
                    if (normalIndex == i - c)
                    {
                        normalIndex = i;
                        convert = true;
                        break;
                    }
                }
            }

            //当偏移下标超出最大长度时，会被重置为c
            //所以当偏移下标大于最大长度时，就不转换
            if (!convert)
                normalIndex = s.Length;

            // The result indexes s with null characters removed, so it lines up with a caller's
            // string only if that string has none.
            return normalIndex;
        }
        //获取转换后的富文本光标位置
        //<color=red>湖</color>北
        public static int ConvertRichIndexToNormalIndex(string s, int richIndex)
        {
            //m_text中去掉null
            s = s.Replace("\0", "");

            // Counts the plain characters before richIndex, skipping everything from '<' to '>'.
            // Example: in "<color=red>a</color>b", rich index 11, before a, gives 0, and rich
            // index 12 gives 1. A richIndex the loop never reaches gives the total plain count.
            int normalIndex = 0;
            bool isTag = false;
            bool convert = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (i == richIndex)
                {
                    richIndex = normalIndex;
                    convert = true;
                    break;
                }

                char tempChar = s[i];
                // A '<' inside a tag does not restart it, and any '>' ends a tag.
                if (tempChar == leftTagChar && !isTag)
                {
                    isTag = true;
                }
                else if (tempChar == rightTagChar)
                {
                    isTag = false;
                }
                else if (!isTag)
                {
                    normalIndex++;
                }
            }

            if (!convert)
                richIndex = normalIndex;

            return richIndex;
        }

        //拼接tag
        public static StringBuilder JoinTag(List<TagData> listTagData, char[] listChar)
        {
            // Writes each tag right before the character at its tagIndex, in list order, so the
            // order of TagData sharing an index decides the nesting in the output. Tags at index
            // listChar.Length go after the last character; a larger index is not written.
            StringBuilder textStringBuilder = new StringBuilder();
            int textCount = listChar.Length;
            for (int i = 0; i < textCount; i++)
            {
                for (int j = 0; j < listTagData.Count; j++)
                {
                    TagData tag = listTagData[j];
                    if (tag.tagIndex == i)
                    {
                        Append(textStringBuilder, tag);
                    }
                }

                textStringBuilder.Append(listChar[i]);

            }

            for (int i = 0; i < listTagData.Count; i++)
            {
                var tag = listTagData[i];
                if (tag.tagIndex == textCount)
                {
                    Append(textStringBuilder, tag);
                }
            }

            return textStringBuilder;
        }

        /// <summary>
        /// Head tags are written with their value, tail tags from their type alone.
        /// </summary>
        static void Append(StringBuilder sb, TagData tagData)
        {
            if (tagData.isHeadTag)
            {
                sb.Append(GetHeadTag(tagData));
            }
            else
            {
                sb.Append(GetTailTag(tagData));
            }
        }

        /// <summary>
        /// 获取标签数据
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tagType"></param>
        /// <param name="newStart"></param>
        /// <param name="newTagEndIndex"></param>
        /// <param name="value"></param>
        /// <param name="listTagData"></param>
        /// <param name="listChar"></param>
        static void GetTagData(string text, RichTextTagType tagType, string value, ref int selectionAnchorPosition, ref int selectionFocusPosition, out List<TagData> listTagData, out char[] listChar)
        {
            // ParseString strips the tags from text and moves both selection positions from rich
            // to plain indices. EveryCharTag then applies the new tag and turns the positions back
            // into rich indices of the rebuilt text.
            listTagData = ParseString(ref text, ref selectionAnchorPosition, ref selectionFocusPosition);
            listChar = text.ToCharArray();


            EveryCharTag(ref listTagData, listChar, ref selectionAnchorPosition, ref selectionFocusPosition, tagType, value);
        }

        /// <summary>
        /// 解析富文本字符串
        /// </summary>
        /// <param name="text"></param>
        /// <param name="listTagData"></param>
        /// <param name="listChar"></param>
        static List<TagData> ParseString(ref string text, ref int selectionAnchorPosition, ref int selectionFocusPosition)
        {
            // Each pass finds the next '<' and the following '>', removes that whole span from
            // text and searches again from the same index. As a result, the tagIndex of each
            // recorded tag is a position in the plain text. Parsing ends at a '<' with no later
            // '>', which leaves the rest as plain text.
            List<TagData> listTagData = new List<TagData>();

            //标签起始下标
            int tagStartIndex = 0;
            //处理text后和字符一一对应的起始下标
            int charTagStartIndex = 0;
            // tagStartIndex is where the next search for '<' begins.
            int start = RichTextTagStartIndex(text, leftTagChar, tagStartIndex);
            int end = 0;

            int newAnchor = selectionAnchorPosition;
            int newFocus = selectionFocusPosition;
            while (start != -1)
            {
                end = RichTextTagStartIndex(text, rightTagChar, start);
                //1.没找到结束标签 2.开始结束设置错误
                if (end == -1 || end < start)
                {
                    break;
                }

                string tarStr = text.Substring(start + 1, end - start - 1);

                // The span is removed whether or not its name is recognized, so unrecognized tags
                // drop out of the text without being recorded.
                text = text.Remove(start, end - start + 1);

                tagStartIndex = start;

                TagData tagData = ParseTag(tarStr);

                if (tagData.tagType != RichTextTagType.None)
                {
                    tagData.tagIndex = start;
                    listTagData.Add(tagData);

                    //移除的标签长度
                    int tagLength = tarStr.Length + 2;


                    // end + charTagStartIndex is the position of this tag's '>' in the original
                    // string, since charTagStartIndex holds the length of recognized tags already
                    // removed. Positions at or past it lose the tag's length. Example: for
                    // "<b>ab</b>" with positions 3 and 5, the first tag shifts both by 3 to 0 and
                    // 2, and the closing tag at 5..8 shifts neither.
                    if (selectionAnchorPosition >= end + charTagStartIndex)
                    {
                        newAnchor -= tagLength;
                    }

                    if (selectionFocusPosition >= end + charTagStartIndex)
                    {
                        newFocus -= tagLength;
                    }

                    // 计算每个tag转换后的string中实际的下标，与charTagInfo的下标对应
                    tagData.charTagStartIndex = charTagStartIndex + start;
                    // Start and exclusive end of the tag in the string as it was before parsing,
                    // counting only recognized tags.
                    tagData.charTagEndIndex = charTagStartIndex + start + tagLength;

                    //string剔除了tag，与charTagInfo对应后需要计算出正确的下标
                    charTagStartIndex += tagLength;
                }

                start = RichTextTagStartIndex(text, leftTagChar, tagStartIndex);
            }

            selectionAnchorPosition = newAnchor;
            selectionFocusPosition = newFocus;

            return listTagData;
        }

        /// <summary>
        /// A thin wrapper over string.IndexOf, where -1 means not found.
        /// </summary>
        static int RichTextTagStartIndex(string text, char findChar, int startIndex)
        {
            return text.IndexOf(findChar, startIndex);
        }

        /// <summary>
        /// 优化纯字符下面的标签
        /// </summary>
        static void EveryCharTag(ref List<TagData> listTagData, char[] listChar, ref int newTagStartIndex, ref int newTagEndIndex, RichTextTagType newTagType, string newTagValue)
        {
            // Expands the tags to per-character form, with the new tag on plain characters
            // newTagStartIndex up to newTagEndIndex, then rebuilds the tag list. On return, the
            // two positions are the new tag's span as rich indices in the rebuilt text.
            CharTagInfo[] listCharTagInfo = GetEveryCharRichTag(listTagData, listChar, newTagStartIndex, newTagEndIndex, newTagType, newTagValue);


            SimplifyRichTag(out listTagData, listChar, out newTagStartIndex, out newTagEndIndex, listCharTagInfo);
        }

        /// <summary>
        /// Turns per-character tag lists back into an ordered TagData list for JoinTag. Characters
        /// are visited left to right: a tag id opens a head when first seen, open tags close when a
        /// character stops carrying one of them, and tags still open close after the last
        /// character. The out positions give the rich span of the characters carrying id -1, or the
        /// end of the text when none do.
        /// </summary>
        static void SimplifyRichTag(out List<TagData> listTagData, char[] listChar, out int newTagStartIndex, out int newTagEndIndex, CharTagInfo[] listCharTagInfo)
        {
            int start = -1;
            int end = -1;

            listTagData = new List<TagData>();
            //储存头标签栈
            Stack<TagData> stackTagData = new Stack<TagData>();

            //tagID
            List<int> listTagId = new List<int>();
            //Dictionary<K, V> : K:tagId,V:TagData
            Dictionary<int, TagData> dicTagType = new Dictionary<int, TagData>();

            //数组length为tag转换后的纯字符长度
            int totalTagLength = 0;//目前一共添加的富文本字符数量，用来计算正确的charTagStartIndex(转换后的下标)
            for (int i = 0; i < listCharTagInfo.Length; i++)
            {
                CharTagInfo charTagInfo = listCharTagInfo[i];
                //从头匹配字符
                if (charTagInfo.listTagType.Count > 0)
                {
                    // Only the first entry of each tag type on a character is kept. Nested tags of
                    // one type therefore collapse to the outer one, and a new tag, which
                    // GetEveryCharRichTag puts first, wins over an older tag of its type.
                    List<RichTextTagType> listInfoTagType = new List<RichTextTagType>();
                    List<int> tempListTagId = new List<int>();

                    List<TagData> headTagDatas = new List<TagData>();

                    for (int k = 0; k < charTagInfo.listTagType.Count; k++)
                    {
                        var tempTagType = charTagInfo.listTagType[k];

                        if (!listInfoTagType.Contains(tempTagType))
                        {
                            listInfoTagType.Add(tempTagType);
                            int tagId = charTagInfo.listId[k];
                            // An id that is not yet open starts a new head at this character; ids
                            // already open continue without writing new text.
                            if (!listTagId.Contains(tagId))
                            {
                                TagData tagData = GetHeadTag(tempTagType, charTagInfo.listValue[k], i);

                                headTagDatas.Add(tagData);
                                listTagId.Add(tagId);
                                dicTagType[tagId] = tagData;
                            }

                            tempListTagId.Add(tagId);
                        }
                    }

                    // Ids that are open but absent from this character must close here.
                    List<int> _lastLayerTags = new List<int>(listTagId.ToArray());
                    for (int k = 0; k < tempListTagId.Count; k++)
                    {
                        var tagId = tempListTagId[k];
                        if (_lastLayerTags.Contains(tagId))
                        {
                            _lastLayerTags.Remove(tagId);
                        }
                    }

                    //有多余的部分要添加尾巴
                    if (_lastLayerTags.Count > 0)
                    {
                        // Ending those ids works by closing every open tag innermost first, since
                        // Stack enumerates from the top, and then reopening at this same character
                        // the tags not being ended, matched by type and value. Reopened tags keep
                        // their ids in listTagId, so later characters continue them.
                        List<TagData> _needRemoveTags = new List<TagData>();
                        for (int k = _lastLayerTags.Count - 1; k >= 0; k--)
                        {
                            var _lastTag = _lastLayerTags[k];
                            listTagId.Remove(_lastTag);
                            if (dicTagType.ContainsKey(_lastTag))
                            {
                                _needRemoveTags.Add(dicTagType[_lastTag]);
                                dicTagType.Remove(_lastTag);
                            }
                        }

                        List<TagData> _tempTags = new List<TagData>();
                        List<TagData> _tempHeadTags = new List<TagData>();
                        foreach (var item in stackTagData)
                        {
                            _tempTags.Add(GetTailTag(item.tagType, i));

                            //方案1 只有都是首次出现，后续appen
                            bool _hadAppend = false;
                            for (int k = 0; k < _needRemoveTags.Count; k++)
                            {
                                if (item.tagType == _needRemoveTags[k].tagType && item.value == _needRemoveTags[k].value)
                                {
                                    _hadAppend = true;
                                    break;
                                }
                            }
                            if (!_hadAppend)
                                _tempHeadTags.Add(GetHeadTag(item.tagType, item.value, i));
                        }


                        // The stack is emptied before the tails are added, so AddTailTagToList
                        // pops nothing; the reopened heads then refill it.
                        stackTagData.Clear();

                        for (int k = 0; k < _tempTags.Count; k++)
                        {
                            totalTagLength = AddTailTagToList(listTagData, stackTagData, totalTagLength, i, _tempTags[k]);
                        }
                        for (int k = 0; k < _tempHeadTags.Count; k++)
                        {
                            var headTag = _tempHeadTags[k];
                            headTag = GetHeadTag(headTag.tagType, headTag.value, i);
                            totalTagLength = AddHeadTagToList(listTagData, stackTagData, totalTagLength, i, headTag);
                        }
                    }

                    // New heads come after the reopened ones, so they nest inside them.
                    for (int k = 0; k < headTagDatas.Count; k++)
                    {
                        totalTagLength = AddHeadTagToList(listTagData, stackTagData, totalTagLength, i, headTagDatas[k]);
                    }

                    // Tracks the selection as the characters carrying id -1, the new tag from
                    // GetEveryCharRichTag. start is this character's rich position after its
                    // opening tags, and end is set just after the last character of the first
                    // unbroken run, before any closing tags. Example: with "<i><b>" written before
                    // plain 0, start is 6.
                    if ((start == -1 || end == -1) && charTagInfo.listId.Contains(-1))
                    {
                        if (start == -1)
                        {
                            start = totalTagLength + i;
                            if (i + 1 < listCharTagInfo.Length)
                            {
                                CharTagInfo next = listCharTagInfo[i + 1];
                                if (!next.listId.Contains(-1))
                                {
                                    end = totalTagLength + i + 1;
                                }
                            }
                            else
                            {
                                end = totalTagLength + i + 1;
                            }

                        }
                        else if (end == -1)
                        {
                            if (i + 1 < listCharTagInfo.Length)
                            {
                                CharTagInfo next = listCharTagInfo[i + 1];
                                if (!next.listId.Contains(-1))
                                {
                                    end = totalTagLength + i + 1;
                                }
                            }
                            else
                            {
                                end = totalTagLength + i + 1;
                            }
                        }
                    }
                }
                else
                {
                    // A character with no tags closes everything still open.
                    totalTagLength = DealNotTailTag(listTagData, stackTagData, listTagId, dicTagType, totalTagLength, i);
                }
            }

            // Closes the tags still open after the last character at index listChar.Length, so
            // JoinTag writes them after the final character.
            totalTagLength = DealNotTailTag(listTagData, stackTagData, listTagId, dicTagType, totalTagLength, listCharTagInfo.Length);

            // Without any id -1 character, the span collapses to the end of the rebuilt text.
            if (start == -1)
            {
                start = totalTagLength + listChar.Length;
                end = start;
            }
            else if (end == -1)
            {
                end = totalTagLength + listChar.Length;
            }

            newTagStartIndex = start;
            newTagEndIndex = end;
        }

        /// <summary>
        /// Builds one CharTagInfo per plain character, listing the tags that enclose it, by
        /// replaying the whole tag list for each character. Heads are pushed, and each tail closes
        /// the head on top of the stack, covering characters from the head's tagIndex up to, but
        /// not including, the tail's. Plain characters in newTagStartIndex up to newTagEndIndex
        /// also get newTagType with id -1.
        /// </summary>
        static CharTagInfo[] GetEveryCharRichTag(List<TagData> listTagData, char[] listChar, int newTagStartIndex, int newTagEndIndex, RichTextTagType newTagType, string newTagValue)
        {
            CharTagInfo[] listCharTagInfo = new CharTagInfo[listChar.Length];
            int tempTagId = -1;//用于新标签的zise，color，bold等

            for (int i = 0; i < listChar.Length; i++)
            {
                CharTagInfo tagInfo = new CharTagInfo();
                tagInfo.listTagType = new List<RichTextTagType>();
                tagInfo.listValue = new List<string>();
                tagInfo.listId = new List<int>();
                tagInfo.charStr = listChar[i];
                listCharTagInfo[i] = tagInfo;

                //太占内存
                Stack<TagData> stackHeadTag = new Stack<TagData>();
                Dictionary<int, int> dicTagId = new Dictionary<int, int>();

                for (int j = 0; j < listTagData.Count; j++)
                {
                    TagData tagData = listTagData[j];
                    if (tagData.isHeadTag)
                    {
                        stackHeadTag.Push(tagData);
                    }
                    else
                    {
                        // A tail with nothing on the stack covers no characters and is passed
                        // over.
                        if (stackHeadTag.Count > 0)
                        {
                            TagData headTag = stackHeadTag.Peek();
                            //判断字符的下标是否在头尾标签下标之内
                            if (i >= headTag.tagIndex && i < tagData.tagIndex)
                            {
                                tagInfo.listTagType.Add(headTag.tagType);
                                tagInfo.listValue.Add(headTag.value);

                                // A tag's id starts as its head's tagIndex but is replaced by the
                                // id of a matching type and value on the previous character. A run
                                // therefore keeps one id even when the source text splits it into
                                // several tags, or when it meets the new tag.
                                int tagId = headTag.tagIndex;
                                if (i > 0)
                                {
                                    CharTagInfo lastCharInfo = listCharTagInfo[i - 1];//内层循环
                                    for (int k = 0; k < lastCharInfo.listTagType.Count; k++)
                                    {
                                        var type = lastCharInfo.listTagType[k];
                                        //内层循环
                                        if (type == headTag.tagType && lastCharInfo.listValue[k] == headTag.value)
                                        {
                                            tagId = lastCharInfo.listId[k];
                                            break;
                                        }
                                    }
                                }

                                // Two tags on one character can reach the same id, for example
                                // heads written back to back. In "<b><i>x</i></b>" both heads sit
                                // at plain 0, so i takes id 0 and b gets -2 - 0 - 1 = -3; later
                                // characters find the same ids through the previous-character
                                // lookup.
                                if (dicTagId.ContainsKey(tagId))
                                {
                                    //此处没有给予tagid提前赋值，防止重复
                                    tagInfo.listId.Add(-2 - tagId - dicTagId[tagId]);

                                    dicTagId[tagId]++;
                                }
                                else
                                {
                                    tagInfo.listId.Add(tagId);
                                    dicTagId[tagId] = 1;
                                }
                            }

                            stackHeadTag.Pop();
                        }
                    }
                }

                // The new tag is skipped when an existing tag on this character already took id -1
                // from the previous character. That tag continues the new one with the same type
                // and value, so the two merge.
                if (i >= newTagStartIndex && i < newTagEndIndex && !dicTagId.ContainsKey(tempTagId))
                {
                    tagInfo.listTagType.Add(newTagType);
                    tagInfo.listValue.Add(newTagValue);
                    tagInfo.listId.Add(tempTagId);
                }

                // Tags were gathered innermost first, as their tails were met, with the new tag
                // last. Reversing the three parallel lists puts them outer first and moves the new
                // tag to the front.
                int length = tagInfo.listTagType.Count / 2;
                for (int j = 0; j < length; j++)
                {
                    RichTextTagType type = tagInfo.listTagType[j];
                    tagInfo.listTagType[j] = tagInfo.listTagType[tagInfo.listTagType.Count - j - 1];
                    tagInfo.listTagType[tagInfo.listTagType.Count - j - 1] = type;

                    string value = tagInfo.listValue[j];
                    tagInfo.listValue[j] = tagInfo.listValue[tagInfo.listValue.Count - j - 1];
                    tagInfo.listValue[tagInfo.listValue.Count - j - 1] = value;

                    int id = tagInfo.listId[j];
                    tagInfo.listId[j] = tagInfo.listId[tagInfo.listId.Count - j - 1];
                    tagInfo.listId[tagInfo.listId.Count - j - 1] = id;
                }
            }

            // Characters after the new range that continued id -1 through a tag of the same type
            // and value get id listChar.Length instead. SimplifyRichTag then does not count them
            // in the selection, while they still share one id and so one tag. The relabelling
            // stops at the first character without -1.
            if (newTagEndIndex >= 0)
            {
                for (int i = newTagEndIndex; i < listCharTagInfo.Length; i++)
                {
                    CharTagInfo tagInfo = listCharTagInfo[i];
                    int j = tagInfo.listId.IndexOf(tempTagId);
                    if (j >= 0)
                    {
                        tagInfo.listId[j] = listCharTagInfo.Length;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return listCharTagInfo;
        }

        /// <summary>
        /// totalTagLength counts the tag characters written so far, so totalTagLength + i is where
        /// this head starts in the rebuilt string; the updated count is returned for the caller to
        /// carry on.
        /// </summary>
        static int AddHeadTagToList(List<TagData> listTagData, Stack<TagData> stackTagData, int totalTagLength, int i, TagData headTag)
        {
            headTag.charTagStartIndex = totalTagLength + i;

            // The length comes from the same text JoinTag will write, so positions computed here
            // match the joined string.
            totalTagLength += GetHeadTag(headTag.tagType, headTag.value).Length;
            headTag.charTagEndIndex = totalTagLength + i;

            listTagData.Add(headTag);
            stackTagData.Push(headTag);

            return totalTagLength;
        }

        /// <summary>
        /// 处理不紧跟头部标签的尾部标签(富文本非标准格式)
        /// </summary>
        /// <param name="listTagData"></param>
        /// <param name="stackTagData"></param>
        /// <param name="listTagId"></param>
        /// <param name="dicTagType"></param>
        /// <param name="totalTagLength"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        static int DealNotTailTag(List<TagData> listTagData, Stack<TagData> stackTagData, List<int> listTagId, Dictionary<int, TagData> dicTagType, int totalTagLength, int i)
        {
            // For the open ids, scans listTagData backward and emits one tail per open id for the
            // latest head of a matching type, then forgets all open ids. Nothing happens when no
            // tag is open.
            if (dicTagType.Count > 0)
            {
                List<int> keys = new List<int>(dicTagType.Keys);

                for (int k = listTagData.Count - 1; k >= 0; k--)
                {
                    TagData tagData = listTagData[k];
                    if (tagData.isHeadTag)
                    {
                        for (int j = 0; j < keys.Count; j++)
                        {
                            RichTextTagType type = dicTagType[keys[j]].tagType;
                            if (tagData.tagType == type)
                            {
                                //如果有，则将尾标签添加进字符中，并清空stackTag和listTagId，并记录下标
                                totalTagLength = AddTailTagToList(listTagData, stackTagData, totalTagLength, i, GetTailTag(type, i));

                                keys.RemoveAt(j);
                                break;
                            }
                        }

                        if (keys.Count == 0)
                        {
                            break;
                        }
                    }
                }

                // Both id records are cleared; the stack shrinks only as far as AddTailTagToList
                // pops matching heads.
                dicTagType.Clear();
                listTagId.Clear();
            }

            return totalTagLength;
        }

        static int AddTailTagToList(List<TagData> listTagData, Stack<TagData> stackTagData, int totalTagLength, int i, TagData tailTag)
        {
            // Tail tags record their rich span the same way heads do. The top of the stack is
            // popped only if it is a head of the same type.
            tailTag.charTagStartIndex = totalTagLength + i;

            totalTagLength += GetTailTag(tailTag.tagType).Length;
            tailTag.charTagEndIndex = totalTagLength + i;

            listTagData.Add(tailTag);

            if (stackTagData.Count > 0)
            {
                var stackTag = stackTagData.Peek();

                if (stackTag.isHeadTag)
                {
                    if (stackTag.tagType == tailTag.tagType)
                    {
                        stackTagData.Pop();
                    }
                }
            }

            return totalTagLength;
        }
        #endregion

        #region 富文本头标签

        /// <summary>
        /// 获取首标签
        /// </summary>
        /// <param name="headTagType"></param>
        /// <param name="value"></param>
        static TagData GetHeadTag(RichTextTagType tagType, string value, int tagIndex)
        {
            // Builds a head TagData placed before plain position tagIndex; its span fields in the
            // rebuilt string are filled later by AddHeadTagToList.
            TagData tagData = new TagData();
            tagData.tagType = tagType;
            tagData.value = value;
            tagData.isHeadTag = true;
            tagData.tagIndex = tagIndex;
            return tagData;
        }
        /// <summary>
        /// 获取首标签
        /// </summary>
        /// <param name="headTagType"></param>
        /// <param name="value"></param>
        static string GetHeadTag(TagData tagData)
        {
            return GetHeadTag(tagData.tagType, (object)tagData.value);
        }
        /// <summary>
        /// 获取首标签
        /// </summary>
        /// <param name="headTagType"></param>
        /// <param name="value"></param>
        public static string GetHeadTag(RichTextTagType tagType, object value)
        {
            // Tags with a value are written as name=value, with the value as given. A type with no
            // case here, such as None, gives an empty string and so adds nothing to the text or to
            // lengths computed from it.
            switch (tagType)
            {
                case RichTextTagType.Color:
                    return string.Format("<color={0}>", value);

                case RichTextTagType.Size:
                    return string.Format("<size={0}>", value);

                case RichTextTagType.Bold:
                    return "<b>";

                case RichTextTagType.Italic:
                    return "<i>";

                case RichTextTagType.Underline:
                    return "<u>";

                case RichTextTagType.Strike:
                    return "<s>";

                case RichTextTagType.Align:
                    return string.Format("<align={0}>", value);

                case RichTextTagType.Kerning:
                    return string.Format("<kerning={0}>", value);

                case RichTextTagType.Shadow:
                    return "<shadow>";

                case RichTextTagType.FontType:
                    return string.Format("<font={0}>", value);

                case RichTextTagType.Depth:
                    return string.Format("<depth={0}>", value);

                case RichTextTagType.Sup:
                    return "<sup>";

                case RichTextTagType.Sub:
                    return "<sub>";

                case RichTextTagType.SupSub:
                    return "<supsub>";
                case RichTextTagType.Caret:
                    return "<caret>";

                // OutlineColor and EdgeColor share one tag name, and TagType reads that name back
                // as EdgeColor.
                case RichTextTagType.OutlineColor:
                case RichTextTagType.EdgeColor:
                    return string.Format("<outline-color={0}>", value);

                case RichTextTagType.OutlineWidth:
                    return string.Format("<outline-width={0}>", value);

                case RichTextTagType.HasOutline:
                    return string.Format("<has-outline={0}>", value);

                case RichTextTagType.WordArtType:
                    return string.Format("<wordArt={0}>", value);
            }

            return "";
        }
        #endregion

        #region 富文本尾标签
        /// <summary>
        /// 获取尾标签
        /// </summary>
        /// <param name="tailTagKey"></param>
        static TagData GetTailTag(RichTextTagType tagType, int tagIndex)
        {
            // Tail TagData carry no value; JoinTag writes them from the type alone.
            TagData tagData = new TagData();
            tagData.tagType = tagType;
            tagData.isHeadTag = false;
            tagData.tagIndex = tagIndex;
            return tagData;
        }
        /// <summary>
        /// 获取尾标签
        /// </summary>
        /// <param name="tailTagKey"></param>
        static string GetTailTag(TagData tagData)
        {
            return GetTailTag(tagData.tagType);
        }
        /// <summary>
        /// 获取尾标签
        /// </summary>
        /// <param name="tailTagKey"></param>
        public static string GetTailTag(RichTextTagType tagType)
        {
            // Covers the same types as GetHeadTag; unmatched types give an empty string.
            switch (tagType)
            {
                case RichTextTagType.Color:
                    return "</color>";

                case RichTextTagType.Size:
                    return "</size>";

                case RichTextTagType.Bold:
                    return "</b>";

                case RichTextTagType.Italic:
                    return "</i>";

                case RichTextTagType.Underline:
                    return "</u>";

                case RichTextTagType.Strike:
                    return "</s>";

                case RichTextTagType.Align:
                    return "</align>";

                case RichTextTagType.Kerning:
                    return "</kerning>";

                case RichTextTagType.Shadow:
                    return "</shadow>";

                case RichTextTagType.FontType:
                    return "</font>";

                case RichTextTagType.Depth:
                    return "</depth>";

                case RichTextTagType.Sup:
                    return "</sup>";

                case RichTextTagType.Sub:
                    return "</sub>";

                case RichTextTagType.SupSub:
                    return "</supsub>";
                case RichTextTagType.Caret:
                    return "</caret>";

                case RichTextTagType.OutlineColor:
                case RichTextTagType.EdgeColor:
                    return "</outline-color>";

                case RichTextTagType.OutlineWidth:
                    return "</outline-width>";

                case RichTextTagType.HasOutline:
                    return "</has-outline>";

                case RichTextTagType.WordArtType:
                    return "</wordArt>";
            }
            return "";
        }
        #endregion

        #region 解析标签
        /// <summary>
        /// 解析标签
        /// </summary>
        /// <param name="tarStr">被解析字符串（去掉<></>的字符串）</param>
        static TagData ParseTag(string tarStr)
        {
            // tarStr is the text between '<' and '>'. Exactly one '=' makes a head with the text
            // after it as value, so "size=12" gives Size with "12". Otherwise, a '/' anywhere
            // makes a tail after leading slashes are trimmed, and anything else is a head without
            // a value. Names TagType does not know give type None, which ParseString discards.
            TagData result = new TagData();

            //headTag
            var part = tarStr.Split('=');

            //每个如果和枚举对应
            if (part.Length == 2)
            {
                result.tagType = TagType(part[0]);
                result.isHeadTag = true;
                result.value = part[1];
            }
            else
            {
                if (tarStr.Contains("/"))
                {
                    result.tagType = TagType(tarStr.TrimStart('/'));
                    result.isHeadTag = false;
                }
                else
                {
                    result.tagType = TagType(tarStr);
                    result.isHeadTag = true;
                    result.value = null;
                }
            }

            return result;
        }

        public static RichTextTagType TagType(string tag)
        {
            // Names must match exactly, case included; anything else maps to None.
            switch (tag)
            {
                case "color":
                    return RichTextTagType.Color;
                case "size":
                    return RichTextTagType.Size;
                case "b":
                    return RichTextTagType.Bold;
                case "i":
                    return RichTextTagType.Italic;
                case "u":
                    return RichTextTagType.Underline;
                case "s":
                    return RichTextTagType.Strike;
                case "align":
                    return RichTextTagType.Align;
                case "kerning":
                    return RichTextTagType.Kerning;
                case "shadow":
                    return RichTextTagType.Shadow;
                case "font":
                    return RichTextTagType.FontType;
                case "depth":
                    return RichTextTagType.Depth;
                case "sup":
                    return RichTextTagType.Sup;
                case "sub":
                    return RichTextTagType.Sub;
                case "supsub":
                    return RichTextTagType.SupSub;
                case "caret":
                    return RichTextTagType.Caret;
                case "outline-color":
                    return RichTextTagType.EdgeColor;
                case "outline-width":
                    return RichTextTagType.OutlineWidth;
                case "has-outline":
                    return RichTextTagType.HasOutline;
                case "wordArt":
                    return RichTextTagType.WordArtType;
                default:
                    return RichTextTagType.None;
            }
        }



        #endregion

        /// <summary>
        /// One opening or closing tag. tagIndex is the plain-character position it is written
        /// before, and charTagStartIndex and charTagEndIndex are its span, end exclusive, in a rich
        /// string, set by ParseString or during rebuilding. value is null for tails and for heads
        /// without a value.
        /// </summary>
        public class TagData
        {
            public RichTextTagType tagType;
            public bool isHeadTag;
            public string value;
            public int tagIndex;
            public int charTagStartIndex;
            public int charTagEndIndex;
        }

        /// <summary>
        /// The tags enclosing one plain character, outer first, as three parallel lists of type,
        /// value and id. Characters sharing an id are covered by one continuous tag when rebuilt,
        /// and -1 marks the tag being newly applied.
        /// </summary>
        public class CharTagInfo
        {
            public char charStr;
            public List<RichTextTagType> listTagType;
            public List<string> listValue;
            public List<int> listId;
        }
    }
}
