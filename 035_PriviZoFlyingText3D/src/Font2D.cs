/*
 * Keeps one glyph atlas per font name. AddChars merges glyphs keyed by character and bold flag and
 * marks the atlas dirty. Packer rebuilds the texture and writes each glyph's rect. GetChar returns
 * a glyph's entry for rendering. A static registry maps font names to instances. Call AddChars and
 * then Packer before reading rects, texture or material.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 使用打包图集显示文字
    /// </summary>
    internal class Font2D
    {
        /// <summary>
        /// Created on the first AddFont call; null until then.
        /// </summary>
        static Dictionary<string, Font2D> _fonts;

        public string fontName;
        public Texture2D texture;
        public List<Font2DChar> chars;
        public Material material;

        /// <summary>
        /// Dirty flag: set by AddChars whenever the glyph set or a glyph size changes, and cleared
        /// by Packer.
        /// </summary>
        bool haveChange     = false;

        /// <summary>
        /// An incoming glyph whose character and bold flag are new is appended. A match already
        /// stored changes only when the incoming size is larger: Tools.CopyField is called from the
        /// incoming entry onto the stored one. Example: stored 'A' at size 16, incoming 24 updates
        /// it, incoming 12 is ignored. Creating the list sets the dirty flag even when info is
        /// empty.
        /// </summary>
        public void AddChars(List<Font2DChar> info)
        {
            if (info != null)
            {
                if (chars == null)
                {
                    chars = new List<Font2DChar>();
                    haveChange = true;
                }

                for (int i = 0; i < info.Count; ++i)
                {
                    var result = chars.Where(a => { return a.c == info[i].c && a.isBold == info[i].isBold; });
                    if (result.Count() == 0)
                    {
                        chars.Add(info[i]);
                        haveChange = true;
                    }
                    else
                    {
                        Font2DChar c = result.ElementAt(0);
                        if (info[i].size > c.size)
                        {
                            haveChange = true;
                            Tools.CopyField(info[i], c);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Linear search on the character and bold flag; returns null when absent or when nothing
        /// has been added.
        /// </summary>
        public Font2DChar GetChar(char c, bool isBold)
        {
            if (chars != null)
            {
                var result = chars.Where(a => { return a.c == c && a.isBold == isBold; });
                if (result.Count() > 0)
                {
                    return result.ElementAt(0);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when a pack was attempted, which needs a dirty flag and at least one
        /// glyph. It returns true even when packing failed and was logged. The texture starts at
        /// 128x128. The material is an instance of the pooled template, so setting _MainTex does
        /// not touch the shared material. If the template is missing, material stays null and the
        /// lookup runs again on the next pack.
        /// </summary>
        public bool Packer()
        {
            if (chars != null && chars.Count > 0)
            {
                if (haveChange)
                {
                    if (texture == null)
                    {
                        texture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    }
                    if (material == null)
                    {
                        material = ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAIN_2D);
                        if (material != null)
                        {
                            material            = UnityEngine.Object.Instantiate<Material>(material);
                            material.SetTexture("_MainTex", texture);
                        }
                    }

                    Rect[] rects = UITexturePacker.PackTextures(texture, chars, texture.width, texture.height, 2, 8192);
                    // Rects are assigned by index, so they only line up when the packer returns
                    // one per glyph in the order of chars.
                    if (rects != null && chars.Count == rects.Length)
                    {
                        for (int i = 0; i < rects.Length; ++i)
                        {
                            chars[i].rect = rects[i];
                        }
                    }
                    else
                    {
                        Log.LogError("Text3D: Can't pack texture.");
                    }
                    // The dirty flag clears even after a failed pack, so a later call does not
                    // retry until more glyphs change.
                    haveChange = false;
                    return true;
                }
            }
            return false;
        }

        internal void RemoveUnuseCharInfo(List<TextObjectInfo> textInfos)
        {
            if (textInfos != null && textInfos.Count > 0)
            {
                for(int i = 0; i < textInfos.Count; ++i)
                {
                }
            }
        }

        #region Font2D Dic
        /// <summary>
        /// Returns false for null or for a name already registered; an existing entry is never
        /// replaced.
        /// </summary>
        public static bool AddFont(Font2D font)
        {
            if (font != null)
            {
                if (_fonts == null)
                {
                    _fonts = new Dictionary<string, Font2D>();
                }
                if (!_fonts.ContainsKey(font.fontName))
                {
                    _fonts[font.fontName] = font;
                    return true;
                }
            }
            return false;
        }

        public static Font2D GetFont(string fontName)
        {
            if (_fonts != null)
            {
                Font2D font;
                if (_fonts.TryGetValue(fontName, out font))
                {
                    return font;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the registry entry is dropped; the font's texture and material are left as they
        /// are.
        /// </summary>
        public static void RemoveFont(string fontName)
        {
            if (_fonts != null)
            {
                if (_fonts.ContainsKey(fontName))
                {
                    _fonts.Remove(fontName);
                }
            }
        }
        #endregion
    }
}
