/*
 * Maps each word of split 3D rich text to the child transforms generated for it, and lists the
 * words that produce any geometry. Both methods walk lines and words in order and apply the same
 * rules. A char gets a mesh child when it can create a mesh and has vertices. It also gets one
 * effect child per underline/link, strike or meshed shadow, unless it comes after the line's last
 * non-blank word or is a newline. Each non-char gets one child. CollectWordsGameObject assumes the
 * children under CharRoot, NonCharRoot and EffectRoot follow that same order.
 */
using PriviZo.FlyingText3D;
using System.Collections.Generic;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// 获取富文本中的文字信息
    /// </summary>
    class Text3DWordUtility
    {
        /// <summary>
        /// 得到每个字对应的GameObject
        /// </summary>
        /// <param name="textObjectInfo"></param>
        /// <returns></returns>
        internal static Dictionary<WordInfo, List<Transform>> CollectWordsGameObject(TextObjectInfo textObjectInfo)
        {
            // Only words that receive at least one transform become keys. Text that is not split,
            // or that has no TextRoot child, returns an empty map.
            Dictionary<WordInfo, List<Transform>> wordsWithGameObjectDic = new Dictionary<WordInfo, List<Transform>>();

            if (textObjectInfo.splitWord)
            {
                Transform textRoot = textObjectInfo.transform.Find("TextRoot");
                if (textRoot != null)
                {
                    Transform charRoot = textRoot.Find("CharRoot");
                    Transform nonCharRoot = textRoot.Find("NonCharRoot");
                    Transform effectRoot = textRoot.Find("EffectRoot");

                    // These indices run on across all lines, so each root's children are numbered
                    // continuously through the whole text.
                    int charMeshIndex = 0;
                    int nonCharMeshIndex = 0;
                    int effectMeshIndex = 0;

                    for (int lineIndex = 0; lineIndex < textObjectInfo.lineInfos.Count; lineIndex++)
                    {
                        LineInfo lineInfo = textObjectInfo.lineInfos[lineIndex];
                        //找到该行可产生网格的文字下标，用于下划线、删除线的添加
                        int singleLineMaxDataIndex = int.MaxValue;
                        for (int index = lineInfo.wordInfos.Count - 1; index >= 0; index--)
                        {
                            if (lineInfo.wordInfos[index].charType != CharType.Char || (lineInfo.wordInfos[index].character != ' ' && lineInfo.wordInfos[index].character != '\n'))
                            {
                                singleLineMaxDataIndex = index;
                                break;
                            }
                        }
                        for (int i = 0; i < lineInfo.wordInfos.Count; i++)
                        {
                            WordInfo wordData = lineInfo.wordInfos[i];
                            List<Transform> meshTransforms = new List<Transform>();
                            if (wordData.charType == CharType.Char)
                            {
                                /// 可生成网格
                                if (GenerateText.IsCanCreateMesh(wordData.character) && wordData.glyphData.verticeCount > 0)
                                {
                                    // Consumes the next CharRoot child. A mismatch between this
                                    // rule and the generated hierarchy shifts every later word's
                                    // mapping.
                                    meshTransforms.Add(charRoot.GetChild(charMeshIndex));
                                    charMeshIndex++;
                                }
                                // 最后可产生网格的文字以后 则不添加动效
                                if (i <= singleLineMaxDataIndex && wordData.character != '\n')
                                {
                                    // 富文本效果个数
                                    int effectCount = GetWordEffectCount(wordData);
                                    for (int j = 0; j < effectCount; j++)
                                    {
                                        // One EffectRoot child is taken per effect, in the same
                                        // count that GetWordEffectCount reports.
                                        meshTransforms.Add(effectRoot.GetChild(effectMeshIndex));
                                        effectMeshIndex++;
                                    }
                                }
                            }
                            else // nonChar
                            {
                                // Every non-char word consumes exactly one NonCharRoot child.
                                meshTransforms.Add(nonCharRoot.GetChild(nonCharMeshIndex));
                                nonCharMeshIndex++;
                            }
                            if (meshTransforms.Count > 0)
                            {
                                wordsWithGameObjectDic[wordData] = meshTransforms;  // 富文本中的每一个字符wordData 对应一组Gameobject  包含富文本效果
                            }
                        }
                    }
                }
            }

            return wordsWithGameObjectDic;
        }
        /// <summary>
        /// 得到3D文字中可产生网格或文字效果的wordinfo列表
        /// </summary>
        /// <param name="textObjectInfo"></param>
        /// <returns></returns>
        internal static List<WordInfo> GetWordInfoWithoutCanGenerate(TextObjectInfo textObjectInfo)
        {
            // The output order follows the text order. A char is listed once even when it has both
            // a mesh and effects.
            List<WordInfo> wordDataList = new List<WordInfo>();

            for (int lineIndex = 0; lineIndex < textObjectInfo.lineInfos.Count; lineIndex++)
            {
                LineInfo lineInfo = textObjectInfo.lineInfos[lineIndex];
                //找到该行可产生网格的文字下标，用于下划线、删除线的添加
                int singleLineMaxDataIndex = int.MaxValue;
                for (int index = lineInfo.wordInfos.Count - 1; index >= 0; index--)
                {
                    if (lineInfo.wordInfos[index].charType != CharType.Char || (lineInfo.wordInfos[index].character != ' ' && lineInfo.wordInfos[index].character != '\n'))
                    {
                        singleLineMaxDataIndex = index;
                        break;
                    }
                }
                for (int i = 0; i < lineInfo.wordInfos.Count; i++)
                {
                    WordInfo wordData = lineInfo.wordInfos[i];
                    if (wordData.charType == CharType.Char)
                    {
                        /// 可生成网格
                        if (GenerateText.IsCanCreateMesh(wordData.character) && wordData.glyphData.verticeCount > 0)
                        {
                            wordDataList.Add(wordData);
                        }
                        // 最后可产生网格的文字以后 则不添加动效
                        if (i <= singleLineMaxDataIndex && wordData.character != '\n')
                        {
                            // 有文字效果但尚未加入列表的字符：添加
                            int effectCount = GetWordEffectCount(wordData);
                            if (effectCount > 0)
                            {
                                // This skips a char already added for its mesh. IndexOf is a
                                // linear search, so the cost grows with the list.
                                int eidx = wordDataList.IndexOf(wordData);
                                if (eidx < 0)
                                {
                                    wordDataList.Add(wordData);
                                }
                            }
                        }
                    }
                    else // nonChar
                    {
                        wordDataList.Add(wordData);
                    }
                }
            }

            return wordDataList;
        }

        /// <summary>
        /// Underline and hyperlink together count as one effect. Shadow counts only for a glyph
        /// that has a mesh. For example, an underlined, struck, shadowed meshable char gives 3, and
        /// a null word gives 0.
        /// </summary>
        private static int GetWordEffectCount(WordInfo wordInfo)
        {
            if (wordInfo == null)
                return 0;
            int count = 0;

            if (wordInfo.isUnderline || wordInfo.hasHyperlink)
                count++;
            if (wordInfo.isStrike)
                count++;

            if (wordInfo.isShadow && GenerateText.IsCanCreateMesh(wordInfo.character) && wordInfo.glyphData.verticeCount > 0)
                count++;

            return count;
        }
    }
}
