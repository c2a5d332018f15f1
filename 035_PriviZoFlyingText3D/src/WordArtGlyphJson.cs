// The 3D text engine's own word-art style config (its missing file, written from its callers): the layers of each
// word-art glyph type, as Text3DSetting reads them from the text bundle with JsonUtility.
using System.Collections.Generic;

namespace PriviZo.FlyingText3D
{
    [System.Serializable]
    public class WordArtGlyphJson
    {
        public List<WordArtGlyph> wordArtGlyphs = new List<WordArtGlyph>();

        /// <summary>
        /// The layers of a glyph type; null when the config has none.
        /// </summary>
        public WordArtGlyph Get(WordArtGlyphType type)
        {
            return wordArtGlyphs == null ? null : wordArtGlyphs.Find(g => g.type == type);
        }
    }
}
