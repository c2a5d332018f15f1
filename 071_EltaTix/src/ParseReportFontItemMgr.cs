/*
 * Scans every page of the file named by FileId for text boxes whose characters use a font family
 * missing from the cached FlyingText.FontInfo key list, and groups those characters into one
 * report row per unsupported font with a default replacement font. GetUnsupportedScrollItem builds
 * the rows and also fills _fontItemDic, the map from each unsupported font to the text boxes that
 * use it. GetUnsupportedItemText only reads that map, so it finds nothing until
 * GetUnsupportedScrollItem has run. HasUnsupportedItem answers yes or no without building rows and
 * stops at the first character whose font is not in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using GalroRo;

namespace EltaTix
{
    /// <summary>
    /// 解析报告 - 不支持的字体文本管理类
    /// </summary>
    internal class ParseReportFontItemMgr : ParseReportItemMgrBase<ParseReportFontItemMgr>
    {
        /// <summary>
        /// Keyed by font family name. Only GetUnsupportedScrollItem writes to it, and each text box
        /// is added under one font at most per call.
        /// </summary>
        private Dictionary<string, List<ItemText>> _fontItemDic = new Dictionary<string, List<ItemText>>();
        private List<string> _list;
        /// <summary>
        /// Copies the FontInfo keys into a list on first access and reuses that copy, so fonts
        /// added to FontInfo later are not seen by this instance.
        /// </summary>
        private List<string> _sysFontList
        {
            get
            {
                if (_list == null)
                    _list = FlyingText.FontInfo.Keys.ToList();
                return _list;
            }
        }

        /// <summary>
        /// 通过字体名，获取包含这个字体的ItemText列表
        /// </summary>
        public List<ItemText> GetUnsupportedItemText(string oldFontFamilyName)
        {
            // TryGetValue leaves value null when the font is not a key, so callers get null for
            // supported or never-scanned fonts.
            List<ItemText> value = null;
            _fontItemDic.TryGetValue(oldFontFamilyName, out value);
            return value;
        }

        /// <summary>
        /// 获取不支持的字体信息列表
        /// </summary>
        public List<ParseResultFontItemData> GetUnsupportedScrollItem()
        {
            List<ParseResultFontItemData> list = new List<ParseResultFontItemData>();
            // The lookup uses the FileId given to GetInstance, so the manager only reports on its
            // own file.
            FileInstance fi = FileManager.Instance.GetFileById(FileId);

            for (int index = 0; index < fi.PageCount; index++)
            {
                List<BaseInstance> iList = fi.GetPage(index).ListItems;
                if (iList == null) continue;

                for (int i = 0; i < iList.Count; i++)
                {
                    BaseInstance instance = iList[i];
                    // Only text boxes are checked; every other item on the page is skipped.
                    if (!(instance is ItemText)) continue;
                    ItemText itemText = instance as ItemText;

                    List<CharInfo> charInfoList = itemText.GetAllCharInfo();
                    bool isAddPage = false;//是否已经把改文本框加到Page字典里了
                    foreach (var charInfo in charInfoList)
                    {
                        string fontFamilyName = charInfo.richInfo.fontFamilyName;

                        // The existing row for this font is looked up first; when one is found the
                        // system-font check is skipped, because rows are only created for
                        // unsupported fonts.
                        ParseResultFontItemData fontItemData = list.Find(x => x.oldFontName == fontFamilyName);
                        if (fontItemData == null)
                        {
                            // A font found in the system list gets no row, and its character is
                            // skipped before any bookkeeping.
                            if (!_sysFontList.Contains(fontFamilyName))
                            {
                                fontItemData = new ParseResultFontItemData()
                                {
                                    newFontName = "微软雅黑"
                                };
                                list.Add(fontItemData);
                            }
                            else
                                continue;
                        }
                        // Every character in an unsupported font is added to that font's row, so
                        // one row gathers characters from many text boxes.
                        fontItemData.AddCharInfo(charInfo);

                        //要整理 Dictionary<字体名， 文本框> 时该字体第一个字符对应的文本框 完成此任务
                        if (!isAddPage)
                        {
                            isAddPage = true;
                            // The box is registered only under the font of its first unsupported
                            // character. For example, a box whose characters use unsupported fonts
                            // A and then B adds characters to both rows but is listed only under
                            // A.
                            if (!_fontItemDic.ContainsKey(fontFamilyName))
                            {
                                _fontItemDic[fontFamilyName] = new List<ItemText>();
                            }
                            _fontItemDic[fontFamilyName].Add(itemText);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 判断是否有不支持的字体
        /// </summary>
        public bool HasUnsupportedItem()
        {
            // Unlike GetUnsupportedScrollItem, this check allows for a missing id, file, page,
            // item list or paragraph list, and treats each as having nothing unsupported.
            if (string.IsNullOrEmpty(FileId))
                return false;

            FileInstance fi = FileManager.Instance.GetFileById(FileId);
            if (fi == null)
                return false;

            for (int index = 0; index < fi.PageCount; index++)
            {
                PageInstance pi = fi.GetPage(index);
                if (pi == null) continue;
                List<BaseInstance> iList = pi.ListItems;
                if (iList == null) continue;

                for (int i = 0; i < iList.Count; i++)
                {
                    BaseInstance instance = iList[i];
                    if (instance == null || !(instance is ItemText)) continue;
                    ItemText itemText = instance as ItemText;
                    if (itemText.ParagraphInfo == null) continue;
                    for (int j = 0; j < itemText.ParagraphInfo.Count; j++)
                    {
                        // With the null-conditional, a null paragraph passes a null list, which
                        // the helper treats as having no unsupported font.
                        if (HasUnsupportedFont(itemText.ParagraphInfo[j]?.charInfos))
                            return true;
                    }
                }
            }
            return false;
        }

        private bool HasUnsupportedFont(List<CharInfo> charList)
        {
            // A null character list counts as having no unsupported font.
            if (charList != null)
            {
                for (int i = 0; i < charList.Count; i++)
                {
                    if (HasUnsupportedFont(charList[i]))
                        return true;
                }
            }
            return false;
        }

        private bool HasUnsupportedFont(CharInfo charInfo)
        {
            string rt = charInfo.richInfo.fontFamilyName;
            // Any name not in the cached list counts as unsupported, including a null name.
            return !_sysFontList.Contains(rt);
        }
    }
}
