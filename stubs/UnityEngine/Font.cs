// Stands in for Unity's UnityEngine.Font: a font known by name; nothing is rasterised, and a character's advance is a plain measure (half the size, the full size for wide CJK characters).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        /// <summary>The size a character is measured at when none is asked for.</summary>
        private int m_FontSize = 16;

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        /// <summary>The advance of c at fontSize: wide (CJK, full-width) characters take the full size, others half.</summary>
        internal static float Advance(char c, int fontSize)
        {
            bool wide = c >= '\u2E80' && !(c >= '\uFF61' && c <= '\uFFDC');
            return wide ? fontSize : fontSize * 0.5f;
        }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { advance = Mathf.RoundToInt(Advance(ch, size > 0 ? size : m_FontSize)) };
            return true;
        }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font(fontname) { m_FontSize = size };
        }

        /// <summary>The font files found in the system's font folders, by file name.</summary>
        public static string[] GetOSInstalledFontNames()
        {
            List<string> names = new List<string>();
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string[] folders =
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(home, ".fonts"), Path.Combine(home, ".local/share/fonts")
            };
            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    string name = Path.GetFileNameWithoutExtension(file);
                    if ((extension == ".ttf" || extension == ".otf" || extension == ".ttc") && !names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
    }
}
