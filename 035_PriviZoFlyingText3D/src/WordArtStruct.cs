using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{

    /// <summary>
    /// Per-glyph outline settings. Serializable, so Unity saves them with the object that owns
    /// them.
    /// </summary>
    [System.Serializable]
    public class WordArtGlyphInfo
    {
        // 加粗值
        public float enlargeValue;
        // z坐标偏移
        public float zOffset;

        //是否是描边
        public bool isWordArtMesh;


    }
    [System.Serializable]
    public class WordArtGlyph
    {
        public WordArtGlyphType type;
        // List of objects that needs a different handling...
        public List<WordArtGlyphInfo> wordArtInfo = new List<WordArtGlyphInfo>();
    }

}
