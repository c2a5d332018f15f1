
/*
 * Keeps a rich copy of copied text alongside the plain system clipboard. Set stores the tagged
 * string and a per-element clone of the paragraph or character list in static fields, writes a
 * tag-stripped string to the system buffer and records its MD5. Get reads the system buffer and
 * returns the stored rich copy only when that hash still matches. Each Set/Get pair fills and
 * reads its own list but shares the string and hash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public class TextClipboard
    {
        private static string clipboard;
        private static List<CharInfo> clipboardListChar;
        private static List<Paragraph> clipboardListParagraph;
        /// <summary>
        /// Hash of the plain text last written to the system buffer; Get compares against it to
        /// tell whether anything else has replaced the clipboard since.
        /// </summary>
        private static string clipboardMD5;

        [System.Obsolete("Please use SetClipboard(string str, List<Paragraph> paragraphs) replace.")]
        public static void SetClipboard(string str, List<CharInfo> listChar)
        {
            clipboard = str;
            clipboardListChar = (listChar == null) ? null : CloneCharInfos(listChar);
            var s = CmdRichText.DeEncodeUserTag(str);
            var len = 0;
            var end = s.Length;
            // Start 0 and end s.Length make the format clearing span the whole string.
            s = CmdRichText.ClearFormatInRange(s, ref len, ref end, RichTextTagType.None);
            GUIUtility.systemCopyBuffer = s;
            clipboardMD5 = Tools.StrToMD5(s);
        }

        [System.Obsolete("Please use GetClipboard(out string str, out List<Paragraph> paragraphs) replace.")]
        public static void GetClipboard(out string str, out List<CharInfo> listChar)
        {
            str = GUIUtility.systemCopyBuffer;
            listChar = null;
            if (Tools.StrToMD5(str) == clipboardMD5)
            {
                str = clipboard;
                listChar = (clipboardListChar == null) ? null : CloneCharInfos(clipboardListChar);
            }
        }

        public static void SetClipboard(string str, List<Paragraph> paragraphs)
        {
            clipboard = str;
            clipboardListParagraph = (paragraphs == null) ? null : CloneParagraphs(paragraphs);
            var s = CmdRichText.DeEncodeUserTag(str);
            var len = 0;
            var end = s.Length;
            s = CmdRichText.ClearFormatInRange(s, ref len, ref end, RichTextTagType.None);
            GUIUtility.systemCopyBuffer = s;
            clipboardMD5 = Tools.StrToMD5(s);
        }

        public static void GetClipboard(out string str, out List<Paragraph> paragraphs)
        {
            str = GUIUtility.systemCopyBuffer;
            paragraphs = null;
            // After a copy in another program the hashes differ, so the caller gets that program's
            // plain text with paragraphs null.
            if (Tools.StrToMD5(str) == clipboardMD5)
            {
                str = clipboard;
                paragraphs = (clipboardListParagraph == null) ? null : CloneParagraphs(clipboardListParagraph);
            }
        }

        /// <summary>
        /// Clones each element so edits the caller makes to the copied or pasted paragraphs cannot
        /// reach the stored copy.
        /// </summary>
        static List<Paragraph> CloneParagraphs(List<Paragraph> paragraphs)
        {
            List<Paragraph> newParagraphs = new List<Paragraph>(paragraphs.Count);
            for (int i = 0; i < paragraphs.Count; i++)
            {
                newParagraphs.Add(paragraphs[i].Clone() as Paragraph);
            }
            return newParagraphs;
        }

        static List<CharInfo> CloneCharInfos(List<CharInfo> listChar)
        {
            List<CharInfo> newList = new List<CharInfo>(listChar.Count);
            for (int i = 0; i < listChar.Count; i++)
            {
                newList.Add(listChar[i].Clone() as CharInfo);
            }

            return newList;
        }
    }
}
