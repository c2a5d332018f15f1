/*
 * Parses an emoji atlas description into one static map from emoji string to rect, and answers
 * lookups from that map. Each line of the text holds a key of hex code points joined by '-', then
 * x, y, width and height. Keys are decoded with EmojiUtility.GetConvertedString, so the map holds
 * the emoji characters themselves. ParseEmojiRealSize multiplies a rect by the texture size, so
 * rects are fractions of the atlas. ParseEmoji has to run before EmojiUtility.CheckEmojiChar can
 * match anything through ContainsEmojiData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using System;
using System.Globalization;

namespace PriviZo.FlyingText3D
{

    public class EmojiProxy
    {
        /// <summary>
        /// Static and shared by every caller; its keys are decoded strings, not the hex text from
        /// the source.
        /// </summary>
        static Dictionary<string, Rect> emojiRects = new Dictionary<string, Rect>();

        public static void ParseEmoji(string text)
        {
            // Null or empty input returns before Clear, so the previously parsed map stays in
            // place.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            emojiRects.Clear();
            try
            {
                using (var reader = new StringReader(text))
                {
                    string l;
                    l = reader.ReadLine();
                    // Parsing stops at the end of the text or at the first line of one character
                    // or fewer, so a blank line ends the table.
                    while (l != null && l.Length > 1)
                    {
                        // A line with fewer than five space-separated fields throws. The exception
                        // is logged in the catch below, and entries parsed before that line stay
                        // in the map.
                        var subs = l.Split(' ');
                        var x = float.Parse(subs[1], System.Globalization.CultureInfo.InvariantCulture);
                        var y = float.Parse(subs[2], System.Globalization.CultureInfo.InvariantCulture);
                        var wv = float.Parse(subs[3], System.Globalization.CultureInfo.InvariantCulture);
                        var hv = float.Parse(subs[4], System.Globalization.CultureInfo.InvariantCulture);
                        // A key that repeats overwrites the earlier rect, so the last line for a
                        // key wins.
                        emojiRects[EmojiUtility.GetConvertedString(subs[0])] = new Rect(x, y, wv, hv);
                        l = reader.ReadLine();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
            }
        }

        public static bool TryGetEmojiData(string key, out Rect vale)
        {
            if (emojiRects != null)
            {
                return emojiRects.TryGetValue(key, out vale);
            }
            vale = new Rect();
            return false;
        }

        public static bool ContainsEmojiData(string key)
        {
            if (emojiRects != null)
            {
                return emojiRects.ContainsKey(key);
            }
            return false;
        }

        public static int EmojiCount()
        {
            if (emojiRects != null)
            {
                return emojiRects.Count;
            }
            return 0;
        }

        /// <summary>
        /// ElementAt walks the dictionary on every call, and the index follows the dictionary's
        /// enumeration order. That order is not documented to match the order of the source lines.
        /// </summary>
        public static bool GetEmojiByIndex(int index, out string key, out Rect rect)
        {
            if (emojiRects != null && index >= 0 && index < emojiRects.Count)
            {
                KeyValuePair<string, Rect> pair = emojiRects.ElementAt<KeyValuePair<string, Rect>>(index);
                key = pair.Key;
                rect = pair.Value;
                return true;
            }
            key = string.Empty;
            rect = new Rect();
            return false;
        }

        /// <summary>
        /// Example: a rect width of 0.05 on a 1024-wide texture gives 51.2 pixels. A null texture
        /// yields Vector2.zero.
        /// </summary>
        public static Vector2 ParseEmojiRealSize(Rect rect, Texture2D emojiTexture)
        {
            Vector2 result = Vector2.zero;
            if (emojiTexture != null)
            {
                result.x = rect.width * emojiTexture.width;
                result.y = rect.height * emojiTexture.height;
            }
            return result;
        }
    }
}
