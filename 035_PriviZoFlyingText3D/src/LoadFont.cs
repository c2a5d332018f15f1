/*
 * Turns the font file list from InstallFreetype.GetFontPath, plus optional in-memory font data,
 * into SharpFontInfo entries keyed by display name, and picks the default font. Each file is
 * opened as a FreeType face through one shared static Library. System fonts are kept only when
 * their names appear in Unity's OS-installed font list, and localized full names are read from the
 * SFNT name table so a Chinese name can be shown first. Duplicate display names are dropped.
 * SortFontByName then reorders the survivors, rewriting indexInList and HistoryFont.histroyFonts,
 * and Text3DSetting.FontName is chosen from DefaultFontNameOrder.
 */
using System.Text;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    public class LoadFont
    {
        /// <summary>
        /// Shared FreeType library, created on the first Load and reused by LoadFace and by the
        /// faces built from byte arrays.
        /// </summary>
        internal static Library library = null;

        /// <summary>
        /// 加载字体。需要放在外部启动，不可以多线程。
        /// </summary>
        /// <param name="fonts">自定义字体</param>
        /// <returns></returns>
        public static Dictionary<string, SharpFontInfo> Load(List<byte[]> fontsByte = null)
        {
            List<string> fontPaths = InstallFreetype.GetFontPath(out int ppt3DFontCount, out int systemFontCount);

            Dictionary<string, SharpFontInfo> fileFonts = new Dictionary<string, SharpFontInfo>(fontPaths.Count);
            List<string> displayNames = new List<string>(fontPaths.Count);

            List<string> winFontNames = null;
            // Unity's list of installed font names; both system-font filters below compare against
            // it.
            winFontNames = new List<string> (Font.GetOSInstalledFontNames());

            List<SortByChinese> sortListName = new List<SortByChinese>(fontPaths.Count);

            try
            {
                if (library == null) library = new Library();
            }
            catch (System.Exception exp)
            {
                Log.LogError(exp);
            }
            // Maps each English name (the 0x0409 entry) to the first display name seen for it. The
            // default-font search below looks names up here because DefaultFontNameOrder holds
            // English names.
            Dictionary<string, string> quoteHit = new Dictionary<string, string>(fontPaths.Count);

            int indexInList = 0;
            for (int i = 0; i < fontPaths.Count; i++)
            {
                // The path is round-tripped through the default encoding. Only the face is opened
                // with this converted path; fontPaths[i] keeps the original for SetFont.
                byte[] filePathByte = System.Text.Encoding.Default.GetBytes(fontPaths[i]);
                string filePath = System.Text.Encoding.Default.GetString(filePathByte);

                Face face = LoadFace(filePath);

                // Unreadable files are skipped; LoadFace has already logged the error.
                if (face == null) continue;

                // Entries at or after ppt3DFontCount come from the system folder and must have
                // their FreeType family name in the OS list. Bundled entries skip both this check
                // and the one below.
                if (i >= ppt3DFontCount && !winFontNames.Contains(face.FamilyName))
                {
                    DisposeFace(face);
                    continue;
                }
                Dictionary<int, string> fontNameByLanguageId = null;
                GetFontNames(face, out fontNameByLanguageId);

                // This key always exists because GetFontNames seeds it with FamilyName, though a
                // name-table record for that language may have replaced the value.
                string nameEN = fontNameByLanguageId[0x0409];

                if (i >= ppt3DFontCount)
                {
                    bool isdisp = false;
                    // The system font stays if any collected name, in any language, is in the OS
                    // list.
                    for (int j = 0; j < fontNameByLanguageId.Count; j++)
                    {
                        if (winFontNames.Contains(fontNameByLanguageId.ElementAt(j).Value))
                        {
                            isdisp = true;
                            break;
                        }
                    }
                    if (!isdisp)
                    {
                        // 我们的数据中，制定了特效字体。如果从系统字体中加载到我们数据中制定的字体，那么我们需要丢弃掉。
                        if (FlyingText.SpecificCharacterFontInfo == null || FlyingText.SpecificCharacterFontInfo.family != face.FamilyName)
                        {
                            DisposeFace(face);
                            continue;
                        }
                    }
                }

                string displayName = GetDisplayName(fontNameByLanguageId);
                // 有两个相同的中文名字，直接过滤掉
                if (displayNames.Contains(displayName))
                {
                    DisposeFace(face);
                    continue;
                }

                // The first display name wins for a given English name.
                if (!quoteHit.ContainsKey(nameEN))
                {
                    quoteHit[nameEN] = displayName;
                }
                SharpFontInfo sharpFontInfo = new SharpFontInfo();

                // Passes the unconverted path from the list, not filePath.
                sharpFontInfo.SetFont(face, fontPaths[i], fontNameByLanguageId);

                // This is the load-order index, and SortFontByName renumbers it later. The
                // displayNames check above already removed duplicates, so in this loop the
                // ContainsKey test below always passes.
                sharpFontInfo.indexInList = indexInList++;
                sharpFontInfo.displayName = displayName;

                if (!fileFonts.ContainsKey(displayName))
                {
                    fileFonts[displayName] = sharpFontInfo;
                    displayNames.Add(displayName);
                    SortByChinese sortName = new SortByChinese();
                    sortName.Name = displayName;
                    sortListName.Add(sortName);
                }
                DisposeFace(face);
            }

            //目前我们的数据已经不存内部字体了，所有导出的时候，我们需要传过来
            if (fontsByte != null)
            {
                // On Windows, in-memory fonts whose display name was already loaded from a file
                // are skipped. On other platforms they are processed, and the ContainsKey test
                // below drops them after an index was consumed; SortFontByName's renumbering
                // closes that gap.
                bool needCheck = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
                for (int i =0;i < fontsByte.Count;++i)
                {
                    // Uses face index 0, so only the first face in the data is loaded. These faces
                    // get no OS-name check, and SetFont receives an empty path because there is no
                    // file.
                    Face face = new Face(library, fontsByte[i], 0);
                    InitFace(face);
                    Dictionary<int, string> fontNameByLanguageId = null;
                    GetFontNames(face, out fontNameByLanguageId);
                    string displayName = GetDisplayName(fontNameByLanguageId);
                    string nameEN = fontNameByLanguageId[0x0409];
                    if (needCheck)
                    {
                        if (displayNames.Contains(displayName)) continue;
                    }

                    if (!quoteHit.ContainsKey(nameEN))
                    {
                        quoteHit[nameEN] = displayName;
                    }
                    SharpFontInfo sharpFontInfo = new SharpFontInfo();

                    sharpFontInfo.SetFont(face, "", fontNameByLanguageId);

                    sharpFontInfo.indexInList = indexInList++;
                    sharpFontInfo.displayName = displayName;

                    if (!fileFonts.ContainsKey(displayName))
                    {
                        fileFonts[displayName] = sharpFontInfo;
                        displayNames.Add(displayName);
                        SortByChinese sortName = new SortByChinese();
                        sortName.Name = displayName;
                        sortListName.Add(sortName);
                    }
                }
            }

            Dictionary<string, SharpFontInfo> sortedFontInfo = SortFontByName(fileFonts, sortListName);

            bool finddefault = false;
            //玲珑字库允许默认字体加载不到的情况；
            //因为目前导出的数据，不管制作的那台机器的默认字体是什么，我们的默认字体是不确定的。
            for (int i = 0; i < DefaultFontNameOrder.Length; i++)
            {
                // A match is found when some font's English name equals the candidate. FontName
                // then becomes that font's display name, which is a key of the returned
                // dictionary.
                if (quoteHit.ContainsKey(DefaultFontNameOrder[i]))
                {
                    Text3DSetting.FontName = quoteHit[DefaultFontNameOrder[i]];
                    finddefault = true;
                    break;
                }
            }
            if (!finddefault)
            {
                // quoteHit gains an entry for each font placed in fileFonts, so it is not empty
                // when fonts exist.
                if(sortedFontInfo.Count > 0)
                {
                    Text3DSetting.FontName = quoteHit.ElementAt(0).Value;
                    Log.LogError("默认的字体不存在，选取第一个字体为默认字体");
                }
                else
                {
                    Text3DSetting.FontName = "";
                    Log.LogError("设置默认字体：系统没有字体！");
                }
            }
            Log.LogInfo(string.Format("设置默认字体：{0}", Text3DSetting.FontName));

            return sortedFontInfo;
        }
        /// <summary>
        /// Builds a fresh array on each read, so a caller changing it cannot alter the order seen
        /// by later reads.
        /// </summary>
        public static string[] DefaultFontNameOrder
        {
            get
            {
                return new string[] { "Microsoft YaHei", "SimSun", "SimHei", "KaiTi", "NSimSun", "Calibri", "Arial", "Helvetica" };
            }
        }
        
        private static void DisposeFace(Face face)
        {
            if (face != null)
            {
                face.Dispose();
            }
        }
        /// <summary>
        /// Logs the error and returns null instead of throwing, so Load can skip bad files.
        /// </summary>
        internal static Face LoadFace(string path)
        {
            Face face = null;
            try
            {
                face = new Face(library, path);
                InitFace(face);
            }
            catch (System.Exception exp)
            {
                Log.LogError(exp);
                return null;
            }
            return face;
        }

        /// <summary>
        /// Ensures a charmap is active: the Unicode map if the font has one, otherwise the first
        /// map. Then it sets the character size; both file faces and in-memory faces pass through
        /// here.
        /// </summary>
        internal static void InitFace(Face face)
        {
            if (face.CharMap == null)
            {
                CharMap[] maps = face.CharMaps;
                if (maps != null && maps.Length > 0)
                {
                    bool found = false;
                    for (int charMapIndex = 0; charMapIndex < maps.Length; charMapIndex++)
                    {
                        if (maps[charMapIndex].Encoding == SharpFont.Encoding.Unicode)
                        {
                            face.SelectCharmap(maps[charMapIndex].Encoding);
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        face.SelectCharmap(maps[0].Encoding);
                    }
                }
            }
            // In FreeType, a zero width takes the height's value and a zero horizontal resolution
            // takes the vertical one.
            face.SetCharSize(0, 1024, 0, 72);
        }
       
        /// <summary>
        /// Sorts listSortName using SortByChinese's own comparison, then renumbers the fonts in two
        /// passes. Names whose first character encodes to more than one byte in Encoding.Default (a
        /// Chinese character, for example) get the low indices. Names starting with a one-byte
        /// character (ASCII) follow. Both passes keep the sorted order, and the result dictionary
        /// is filled in that same order.
        /// </summary>
        internal static Dictionary<string, SharpFontInfo> SortFontByName(Dictionary<string, SharpFontInfo> oldFontInfo, List<SortByChinese> listSortName)
        {
            listSortName.Sort();

            int indexInList = 0;

            Dictionary<string, SharpFontInfo> sortFontInfo = new Dictionary<string, SharpFontInfo>();

            Dictionary<int, int> oldNewHistoryIndex = new Dictionary<int, int>();
            for (int i = 0; i < listSortName.Count; i++)
            {
                string firstChar = listSortName[i].Name[0].ToString();

                byte[] nameByte = System.Text.Encoding.Default.GetBytes(firstChar);
                if (nameByte.Length > 1)
                {
                    SharpFontInfo sharpFontInfo = oldFontInfo[listSortName[i].Name];
                    // HistoryFont.histroyFonts holds old indexInList values. This records the
                    // font's new index under the history position of its old index. Old indices
                    // that match no font are dropped, and for a repeated value IndexOf records
                    // only its first position.
                    if (HistoryFont.histroyFonts.Contains(sharpFontInfo.indexInList))
                    {
                        oldNewHistoryIndex[HistoryFont.histroyFonts.IndexOf(sharpFontInfo.indexInList)] = indexInList;
                    }
                    sharpFontInfo.indexInList = indexInList++;
                    sortFontInfo[listSortName[i].Name] = sharpFontInfo;
                }
            }

            for (int i = 0; i < listSortName.Count; i++)
            {
                string firstChar = listSortName[i].Name[0].ToString();
                byte[] nameByte = System.Text.Encoding.Default.GetBytes(firstChar);
                if (nameByte.Length <= 1)
                {
                    SharpFontInfo sharpFontInfo = oldFontInfo[listSortName[i].Name];
                    if (HistoryFont.histroyFonts.Contains(sharpFontInfo.indexInList))
                    {
                        oldNewHistoryIndex[HistoryFont.histroyFonts.IndexOf(sharpFontInfo.indexInList)] = indexInList;
                    }
                    sharpFontInfo.indexInList = indexInList++;
                    sortFontInfo[listSortName[i].Name] = sharpFontInfo;
                }
            }

            // Example: history [5, 2]. The font with old index 5 gets 0 and the one with old index
            // 2 gets 7, giving {0:0, 1:7} and a new history [0, 7] in the original order.
            oldNewHistoryIndex = oldNewHistoryIndex.OrderBy(o => o.Key).ToDictionary(p => p.Key, o => o.Value);
            HistoryFont.histroyFonts = oldNewHistoryIndex.Values.ToList();

            return sortFontInfo;
        }
        /// <summary>
        /// 获取字体的制定路径中名字。显示名优先顺序：微软简体中文，美国英文。(font中的制定顺序可以通过修改DisplayOrder中值的顺序，可以改变优先级。
        /// </summary>
        /// <param name="face"></param>
        internal static void GetFontNames(Face face, out Dictionary<int, string> languageFullName)
        {
            // Seeds the English entry with FreeType's family name. For SFNT fonts it then reads
            // each name record with name ID 4 (full font name), Microsoft platform and encoding ID
            // 1, whose bytes are UTF-16 big-endian, and stores it under its language ID. A later
            // record for the same language, 0x0409 included, overwrites the earlier value;
            // non-SFNT fonts keep only the family name.
            languageFullName = new Dictionary<int, string>();

            languageFullName[0x0409] = face.FamilyName;//以英文为准
            if (face.IsSfnt)
            {
                uint count = face.GetSfntNameCount();
                for (uint i = 0; i < count; i++)
                {
                    SharpFont.TrueType.SfntName sName = face.GetSfntName(i);

                    if (sName.NameId == 4 && sName.PlatformId == SharpFont.TrueType.PlatformId.Microsoft)
                    {
                        if (sName.EncodingId == 1)
                        {
                            byte[] ss = new byte[sName.StringLen];
                            for (int index = 0; index < ss.Length; index++)
                            {
                                // Copies StringLen bytes one at a time from the native memory at
                                // StringPtr.
                                ss[index] = System.Runtime.InteropServices.Marshal.ReadByte(sName.StringPtr, index);
                            }
                            languageFullName[(int)sName.LanguageId] = System.Text.Encoding.BigEndianUnicode.GetString(ss);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 简体中文，繁体中文（台湾），香港，澳门，新加坡
        /// </summary>
        public static int[] DisplayOrder
        {
            get
            {
                return new int[] { 0x804, 0x404, 0xC04, 0x1404, 0x1004 };
            }
        }
        /// <summary>
        /// Takes the first language in DisplayOrder that has a name; for example, names for 0x0409
        /// and 0x404 only give the 0x404 name. A miss leaves TryGetValue's null, so when nothing
        /// matches, the dictionary's first entry is used.
        /// </summary>
        internal static string GetDisplayName(Dictionary<int, string> languageFullName)
        {
            string displayName = string.Empty;
            int[] nameIndex = DisplayOrder;
            for (int i = 0; i < nameIndex.Length; i++)
            {
                if (languageFullName.TryGetValue(nameIndex[i], out displayName))
                    break;
            }
            if (string.IsNullOrEmpty(displayName))
            {
                if (languageFullName.Count > 0)
                {
                    displayName = languageFullName.ElementAt(0).Value;
                }
            }
            return displayName;
        }
    }
}
