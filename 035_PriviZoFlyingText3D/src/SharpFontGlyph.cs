/*
 * Wraps one SharpFontMeshInfo per glyph and exposes its fields read-only. Set fills in the metrics
 * and derives the normalized bounds. SetMeshInfo then attaches the generated mesh, copying its
 * vertices into a working array while wordMesh keeps the originals that scaling and depth read
 * from.
 */
using UnityEngine;


namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 字体轮廓的信息
    /// </summary>
    public class SharpFontGlyph
    {
        /// <summary>
        /// SharpFontMeshInfo is a struct, so meshInfo returns a copy. Calling SetDepth or
        /// ScaleVertices on that copy rewrites the shared vertices array but leaves depth and
        /// scaleFactor in this field unchanged.
        /// </summary>
        private SharpFontMeshInfo _meshInfo = new SharpFontMeshInfo();
        public SharpFontMeshInfo meshInfo { get { return _meshInfo; } }
        public uint glyphIndex { get { return _meshInfo.glyphIndex; } }
        public int resolution { get { return _meshInfo.resolution; } }

        public float xMin { get { return _meshInfo.horiXMin; } }
        public float xMax { get { return _meshInfo.horiXMax; } }
        public float yMin { get { return _meshInfo.horiYMin; } }
        public float yMax { get { return _meshInfo.horiYMax; } }
        public float advanceX { get { return _meshInfo.advanceX; } }
        public float advanceY { get { return _meshInfo.advanceY; } }
        public float horiBearingX { get { return _meshInfo.horiBearingX; } }
        public float horiBearingY { get { return _meshInfo.horiBearingY; } }
        public float vertBearingX { get { return _meshInfo.vertBearingX; } }
        public float vertBearingY { get { return _meshInfo.vertBearingY; } }
        
        public float width  { get { return _meshInfo.width; } }
        public float height { get { return _meshInfo.height; } }

        public float scaleFactor { get { return _meshInfo.scaleFactor; } }
        public float depth { get { return _meshInfo.depth; } }

        public bool haveEdge { get { return _meshInfo.haveEdge; } }
        public float outlineWidth { get { return _meshInfo.outlineWidth; } }
        public float verticeCount { get { return _meshInfo.verticeCount; } }
        public bool isBold { get { return _meshInfo.isBold; } }
        public float size { get { return _meshInfo.size; } }
       
        [System.ObsoleteAttribute("Not support.")]
        public WordArtType wordArtType { get { return _meshInfo.wordArtType; } }
        public WordArtGlyphType wordArtGlyphType { get { return _meshInfo.wordArtGlyphType; } }
        public string familyName { get { return _meshInfo.familyName; } }
        public bool isText2D { get { return _meshInfo.isText2D; } }

        public SharpFontGlyph()
        {
        }
        public void Set(uint glyphIndex, float advanceX, float advanceY,
            float horiBearingX, float horiBearingY, float vertBearingX, float vertBearingY,
            float width, float height, float unitsPerEM, string familyName)
        {
            _meshInfo.glyphIndex = glyphIndex;
            _meshInfo.advanceX = advanceX;
            // A zero vertical advance falls back to the horizontal one.
            _meshInfo.advanceY = advanceY == 0 ? advanceX : advanceY;
            _meshInfo.horiBearingX = horiBearingX;
            _meshInfo.horiBearingY = horiBearingY;
            _meshInfo.vertBearingX = vertBearingX;
            _meshInfo.vertBearingY = vertBearingY;
            _meshInfo.width = width;
            _meshInfo.height = height;

            // Only these eight bounds are divided by unitsPerEM; bearings, width and height are
            // stored as passed. Example: horiBearingX 100, width 600, horiBearingY 800, height
            // 1000 and unitsPerEM 1000 give x from 0.1 to 0.7 and y from -0.2 to 0.8.
            _meshInfo.horiXMin = horiBearingX / unitsPerEM;
            _meshInfo.horiXMax = (horiBearingX + width) / unitsPerEM;
            _meshInfo.horiYMin = (horiBearingY - height) / unitsPerEM;
            _meshInfo.horiYMax = horiBearingY / unitsPerEM;

            _meshInfo.vertXMin = vertBearingX / unitsPerEM;
            _meshInfo.vertXMax = (vertBearingX + width) / unitsPerEM;
            // The vertical bounds add height to vertBearingY, so for a positive height vertYMin
            // ends up above vertYMax.
            _meshInfo.vertYMin = (vertBearingY + height) / unitsPerEM;
            _meshInfo.vertYMax = vertBearingY / unitsPerEM;
            _meshInfo.familyName = familyName;
        }
        public void SetMeshInfo(int resolution, WordMesh wordMesh, bool haveEdge, float outlineWidth, bool isBold, WordArtGlyphType wordArtGlyphType, bool isText2D, float size)
        {
            _meshInfo.resolution = resolution;
            
            // Uses a new array, so later depth and scale writes leave wordMesh.vertices intact as
            // the base.
            _meshInfo.vertices = new Vector3[wordMesh.vertices.Length];
            wordMesh.vertices.CopyTo(_meshInfo.vertices, 0);
            _meshInfo.verticeCount = _meshInfo.vertices.Length;
            _meshInfo.wordMesh = wordMesh;
            
            _meshInfo.triangleCount = wordMesh.triangles.Length;
            _meshInfo.haveEdge = haveEdge;
            _meshInfo.outlineWidth = outlineWidth;
            // -1 makes the next ScaleVertices call run for any real factor, since that method
            // returns early on an equal value.
            _meshInfo.scaleFactor = -1;
            _meshInfo.wordArtGlyphType = wordArtGlyphType;
            _meshInfo.isText2D = isText2D;
            _meshInfo.isBold = isBold;
            _meshInfo.size = size;
        }
    }
}
