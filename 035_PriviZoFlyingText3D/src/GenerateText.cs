/*
 * Builds Unity GameObjects that display laid-out 3D text. GetObjectCombine prepares the TextRoot,
 * CharRoot and EffectRoot children and lays out the attribute into lines and words. It then walks
 * every word of every line, adding glyph vertices, UVs, colors and per-material triangle lists
 * into batches kept under 65000 vertices. It writes those batches to meshes and builds a second
 * mesh set for italic, sup/sub, underline, strike and shadow effects, followed by number labels
 * and formula or emoji quads. Static material caches are shared for the length of one build and
 * emptied in its finally block. UpdateObjectCombine moves the existing vertices instead of
 * rebuilding, and texture fills can finish loading later through _poolLoadingTexture.
 */
using PriviZo.FlyingText3D;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// Every member is static, so the temp material collections below act as one shared workspace
    /// per build. Number labels are built by calling GetObjectCombine again, but only after the
    /// outer call has already created its text and effect meshes. The nested call's clearing of
    /// those caches therefore comes after the outer call has stopped reading them.
    /// </summary>
    public class GenerateText
    {
        /// <summary>
        /// TextRoot的名称
        /// </summary>
        public const string TextRoot = "TextRoot";

        /// <summary>
        /// CharRoot的名称
        /// </summary>
        public const string CharRoot = "CharRoot";

        /// <summary>
        /// NonCharRoot的名称
        /// </summary>
        public const string NonCharRoot = "NonCharRoot";

        /// <summary>
        /// EffectRoot的名称
        /// </summary>
        public const string EffectRoot = "EffectRoot";

        /// <summary>
        /// 标明序号节点名称
        /// </summary>
        public const string TextNumberRoot = "TextNumberRoot";

        /// <summary>
        /// 荧光笔代码
        /// </summary>
        public const string HightlightRoot = "HightlightRoot";

        /// <summary>
        /// 背景颜色
        /// </summary>
        public const string BackColorRoot = "BackColorRoot";

        /// <summary>
        /// 合并MeshInfo时使用的对象
        /// </summary>
        private static List<MaterialInfo> tempMainMat = new List<MaterialInfo>();

        /// <summary>
        /// 合并MeshInfo时使用的对象
        /// </summary>
        private static List<MaterialInfo> tempEdgeMat = new List<MaterialInfo>();

        /// <summary>
        /// 艺术字
        /// </summary>
        private static Dictionary<WordArtType, Material> tempWordArtMat = new Dictionary<WordArtType, Material>();

        /// <summary>
        /// 渐变颜色材质
        /// </summary>
        private static Dictionary<GradientColor, LineMaterialInfo> tempMainGradientMat = new Dictionary<GradientColor, LineMaterialInfo>();

        /// <summary>
        /// 渐变颜色材质
        /// </summary>
        private static Dictionary<GradientColor, LineMaterialInfo> tempEdgeGradientMat = new Dictionary<GradientColor, LineMaterialInfo>();

        /// <summary>
        /// 纹理材质
        /// </summary>
        private static Dictionary<FillingTexture, LineMaterialInfo> tempMainTextureMat = new Dictionary<FillingTexture, LineMaterialInfo>();

        /// <summary>
        /// 纹理材质
        /// </summary>
        private static Dictionary<FillingTexture, LineMaterialInfo> tempEdgeTextureMat = new Dictionary<FillingTexture, LineMaterialInfo>();

        /// <summary>
        /// 组合文字信息
        /// </summary>
        private struct CombineTextInfo
        {
            /// <summary>
            /// mesh信息
            /// </summary>
            public List<MeshInfo> meshInfos;

            /// <summary>
            /// mesh列表
            /// </summary>
            public List<TextObjectInfo.MeshObjectInfo> meshs;

            /// <summary>
            /// 富文本信息
            /// </summary>
            public List<RichTextInfo> richTextInfos;
        }

        /// <summary>
        /// 富文本信息
        /// </summary>
        private struct RichTextInfo
        {
            /// <summary>
            /// 文本信息
            /// </summary>
            public WordInfo wordInfo;

            /// <summary>
            /// mesh下标
            /// </summary>
            public int meshIdex;

            /// <summary>
            /// 当前顶点数量
            /// </summary>
            public int vertStartIndex;

            /// <summary>
            /// 当前行号
            /// </summary>
            public int lineIndex;
        }

        /// <summary>
        /// 非文字信息
        /// </summary>
        private struct NonCharInfo
        {
            /// <summary>
            /// 文本信息
            /// </summary>
            public WordInfo wordInfo;

            /// <summary>
            /// 行
            /// </summary>
            public LineInfo line;
        }

        /// <summary>
        /// 材质信息
        /// </summary>
        private struct MaterialInfo
        {
            /// <summary>
            /// 材质
            /// </summary>
            public Material mat;

            /// <summary>
            /// 三角面
            /// </summary>
            public List<int> tris;

            /// <summary>
            /// 材质路径
            /// </summary>
            public string matPath;
        }

        /// <summary>
        /// 材质使用的行
        /// </summary>
        private struct LineMaterialInfo
        {
            /// <summary>
            /// 行
            /// </summary>
            public int lineIndex;

            /// <summary>
            /// 材质
            /// </summary>
            public Material mat;

            /// <summary>
            /// 横向重复
            /// </summary>
            public bool repeat;
        }

        /// <summary>
        /// MeshInfo
        /// </summary>
        private struct MeshInfo
        {
            /// <summary>
            /// 顶点
            /// </summary>
            public List<Vector3> vertices;

            /// <summary>
            /// uv
            /// </summary>
            public List<Vector2> uvs;

            /// <summary>
            /// 颜色
            /// </summary>
            public List<Color32> colors;

            /// <summary>
            /// 材质信息
            /// </summary>
            public List<MaterialInfo> mats;
        }

        /// <summary>
        /// 标明序号的生成信息
        /// </summary>
        private struct GenerateTextNumberInfo
        {
            /// <summary>
            /// CreateTextNumber first builds every label and copies these per-line values here,
            /// then positions the labels in a second loop. That loop reads only this snapshot and
            /// the label's own TextObjectInfo.
            /// </summary>
            public GameObject textNumberObj;
            /// <summary>
            /// This is the first word of the numbered line, or null when the line has no words; the
            /// label then falls back to the text-wide size, font and depth.
            /// </summary>
            public WordInfo wordInfo;
            public LineInfo oldLineInfo;
            public float lineHeight;
            public float lineMaxWidth;
            public int columnIndex;
            public int paragraphIndex;
            /// <summary>
            /// CreateTextNumber sets this to 0 for every label, so it adds nothing to the positions
            /// computed from it.
            /// </summary>
            public float paddingBottom;
            public float textNumberWidth;
            public float linePositionX;
            public float linePositionY;
            public float currentLineMin;
            public float paddingLeft;
            public float lineLeftEmpty;
        }

        /// <summary>
        /// 根据字体信息获取GameObject对象
        /// </summary>
        /// <param name="text">输入文字</param>
        /// <param name="txtAttribute">文本属性</param>
        /// <returns>文字的模型对象</returns>
        [Obsolete("Please use GetObjectCombine replace.")]
        public static GameObject GetObject(string text, Attribute txtAttribute)
        {
            // Reads the string from txtAttribute.text rather than from the text argument. The null
            // parent makes GetObjectCombine create a new "3DText" root object.
            return GetObjectCombine(null, txtAttribute.text, txtAttribute);
        }

        /// <summary>
        /// 更新一个文字的显示内容。主要解决动画过程中修改文字的过程。
        /// </summary>
        /// <param name="textObject"></param>
        /// <param name="text"></param>
        /// <param name="txtAttribute"></param>
        /// <returns></returns>
        [Obsolete("Please don't use this.")]
        public static GameObject UpdateObject(GameObject textObject, string text, Attribute txtAttribute)
        {
            // Returns the object unchanged; no mesh or layout work is done.
            return textObject;
        }

        /// <summary>
        /// 根据字体信息在指定父对象上生成文字
        /// </summary>
        /// <param name="goParent">父对象，可以为null</param>
        /// <param name="text">输入的文字</param>
        /// <param name="txtAttribute">文本属性</param>
        /// <param name="addComponent"></param>
        public static GameObject GetObjectCombine(GameObject goParent, string text, Attribute txtAttribute, bool addComponent = true)
        {
            // Missing padding or paragraphExtend objects are replaced by defaults on the caller's
            // attribute, because Location, TryIndent and the label code read their fields
            // directly.
            if (txtAttribute.padding == null)
            {
                txtAttribute.padding = new Padding();
                Log.LogWarning("Attribute's padding is null.");
            }

            if (txtAttribute.paragraphExtend == null)
            {
                txtAttribute.paragraphExtend = new ParagraphExtend();
                Log.LogWarning("Attribute's paragraphExtend is null.");
            }

            // Any exception is logged and goParent is still returned, possibly half built. The
            // finally block runs in every case and empties the material caches and the gradient
            // texture cache, drops unused textures and unloads assets, so each call starts with
            // empty caches.
            try
            {
                // 去掉文字中的'\0'；
                text = text.Replace("\0", "");

                // 生成文字信息的脚本对象
                TextObjectInfo textInfo = null;

                // These are the three containers: glyph meshes go under charRoot, effect meshes
                // under effectRoot, and number labels and non-character quads directly under
                // textRoot.
                Transform textRoot = null;
                Transform charRoot = null;
                Transform effectRoot = null;

                // 判断父对象是否为空，若为空则创建TextRoot
                if (goParent == null)
                {
                    // With no parent, a new "3DText" object is made with a fresh TextRoot that
                    // holds CharRoot and EffectRoot, each given its tag and layer by
                    // Tools.SetTagLayer.
                    goParent = new GameObject("3DText");

                    textRoot = new GameObject(TextRoot).transform;
                    textRoot.SetParent(goParent.transform, false);

                    Tools.SetTagLayer(textRoot.gameObject);

                    charRoot = new GameObject(CharRoot).transform;
                    charRoot.SetParent(textRoot, false);

                    Tools.SetTagLayer(charRoot.gameObject);

                    effectRoot = new GameObject(EffectRoot).transform;
                    effectRoot.SetParent(textRoot, false);

                    Tools.SetTagLayer(effectRoot.gameObject);
                }
                else
                {
                    // With an existing parent, its TextObjectInfo is reused when present, and each
                    // missing root is created, so the mesh objects stored on that component can be
                    // recycled by ReuseMesh.
                    textInfo = goParent.GetComponent<TextObjectInfo>();

                    var parent = goParent.transform;

                    textRoot = parent.Find(TextRoot);
                    if (textRoot == null)
                    {
                        textRoot = new GameObject(TextRoot).transform;
                        textRoot.SetParent(parent, false);

                        Tools.SetTagLayer(textRoot.gameObject);

                        charRoot = new GameObject(CharRoot).transform;
                        charRoot.SetParent(textRoot, false);

                        Tools.SetTagLayer(charRoot.gameObject);

                        effectRoot = new GameObject(EffectRoot).transform;
                        effectRoot.SetParent(textRoot, false);

                        Tools.SetTagLayer(effectRoot.gameObject);
                    }
                    else
                    {
                        charRoot = textRoot.Find(CharRoot);
                        if (charRoot == null)
                        {
                            charRoot = new GameObject(CharRoot).transform;
                            charRoot.SetParent(textRoot, false);

                            Tools.SetTagLayer(charRoot.gameObject);
                        }

                        effectRoot = textRoot.Find(EffectRoot);
                        if (effectRoot == null)
                        {
                            effectRoot = new GameObject(EffectRoot).transform;
                            effectRoot.SetParent(textRoot, false);

                            Tools.SetTagLayer(effectRoot.gameObject);
                        }

                        // Before rebuilding, the old glyph and effect children are cleared and the
                        // old NonCharRoot is removed. It is detached before Destroy because Unity
                        // defers Destroy to the end of the frame, and a still-attached object
                        // would be found by later Find calls such as the one in
                        // UpdateObjectCombine.
                        var nonCharRoot = textRoot.Find(NonCharRoot);
                        Tools.DestroyChild(charRoot);
                        Tools.DestroyChild(effectRoot);
                        if (nonCharRoot != null)
                        {
                            nonCharRoot.parent = null;
                            UnityEngine.Object.Destroy(nonCharRoot.gameObject);
                        }
                    }

                    // The parent's local rotation is copied into the attribute before
                    // IsClockwise90 reads the attribute on the next line.
                    txtAttribute.localRotation = parent.localEulerAngles;
                }

                bool isClockwise90 = Tools.IsClockwise90(txtAttribute);

                // A newly added TextObjectInfo is registered with TexturePool; an existing one is
                // assumed to be registered already.
                if (textInfo == null)
                {
                    textInfo = goParent.AddComponent<TextObjectInfo>();
                    TexturePool.AddTextInfo(textInfo);
                }

                // Drops the textures the previous build attached to this text, because formula and
                // fill textures are added again during this build.
                textInfo.ClearTexture();

                // Runs the layout conversion on the attribute. It is passed by ref, so the
                // reference may be replaced, and it is stored on textInfo only after TryIndent.
                // That way textInfo sees the final, possibly shrunk layout.
                TextDataConversionUtility.Conversion(ref txtAttribute);

                TryIndent(ref txtAttribute, 1);

                textInfo.attribute = txtAttribute;     // 保存文本输入属性

                Vector3 addPos; //坐标偏移量
                Vector2 linePositionOffset;  // 行坐标偏移量
                // addPos is the anchor and padding offset subtracted from every generated vertex;
                // linePositionOffset is the vertical-alignment shift added to every line's
                // position below.
                Location(textInfo, out addPos, out linePositionOffset);


                textInfo.addPos = addPos; //保存坐标偏移量

                var combineTextInfo = new CombineTextInfo();

                combineTextInfo.meshInfos = new List<MeshInfo>();
                combineTextInfo.meshs = new List<TextObjectInfo.MeshObjectInfo>();
                combineTextInfo.richTextInfos = new List<RichTextInfo>();

                List<Vector3> verticals = null;      // 世界顶点
                List<Vector2> uvs = null;            // UV
                List<Color32> colors = null;
                List<MaterialInfo> mats = null;
                List<NonCharInfo> nonChar = null;
                // maxVertCount starts above the 65000 limit so that the first word with vertices
                // takes the split branch, which allocates the first batch's lists. From then on it
                // holds the current batch's vertex count, which is also the offset added to the
                // next word's triangle indices. Example: a first word of 200 vertices gives 200 +
                // 65536 ≥ 65000, so the lists are created and maxVertCount resets to 0.
                int maxVertCount = 65536;            // vertices数量

                int[] triangles = null;     // 三角面
                Vector3[] thisVerts;

                #region 计算uv
                Vector2 uv = Vector2.zero;
                Vector3 position = Vector3.zero;             // 顶点坐标

                // A zero width or height is replaced by 1 so that the reciprocal UV factors below
                // cannot divide by zero.
                var containerWidth = textInfo.realWidth == 0 ? 1 : textInfo.realWidth;
                var containerHeight = textInfo.realHeight == 0 ? 1 : textInfo.realHeight;

                // The overflow space is added on the axis that lines run along (height for
                // vertical directions, width otherwise), so UVs also cover glyphs that stick out
                // past the box.
                if (FlyingText.IsVertical(textInfo.textDirection))
                {
                    containerHeight += textInfo.lineMaxOverflowSpace;
                }
                else
                {
                    containerWidth += textInfo.lineMaxOverflowSpace;
                }

                // Face UVs are planar over the container. With a width of 200, uvX is 0.005, so a
                // vertex at x = -100 with zero uvOffset gets u = -100 * 0.005 + 0.5 = 0.
                var uvX = 1 / containerWidth;
                var uvY = 1 / containerHeight;

                // The shift from UVPositionOffset centres the planar UV mapping on the actual line
                // extents and alignment rather than on the vertex origin.
                var uvOffset = UVPositionOffset(textInfo.attribute);
                #endregion


                // Lines are walked in order, and so are words within a line. The order in which
                // richTextInfos and nonChar entries are recorded matters: the effect pass and
                // UpdateObjectCombine read them back in that same order.
                for (int i = 0; i < textInfo.lineInfos.Count; i++)
                {
                    // The LineInfo objects are changed in place, so the alignment shift stays in
                    // textInfo.lineInfos for later readers such as CreateTextNumber.
                    LineInfo lineInfo = textInfo.lineInfos[i];

                    //应偏移行间位置差
                    lineInfo.positionX += linePositionOffset.x;
                    lineInfo.positionY += linePositionOffset.y;

                    #region Per letter
                    for (int j = 0; j < lineInfo.wordInfos.Count; j++)
                    {
                        WordInfo comp = lineInfo.wordInfos[j];
                        // Formula and emoji entries are set aside with their line for
                        // CreateNonChar, and the loop skips their mesh work; only Char entries go
                        // on.
                        switch (comp.charType)
                        {
                            case CharType.Char:
                                break;
                            case CharType.Formula:
                            case CharType.Emoji:
                                {
                                    if (nonChar == null)
                                    {
                                        nonChar = new List<NonCharInfo>();
                                    }

                                    nonChar.Add(new NonCharInfo() { wordInfo = comp, line = lineInfo });
                                }
                                continue;
                        }

                        // Separate-edge glyphs put their side vertices in their own colour and
                        // submesh range. haveWordArt is true only for word-art types that need an
                        // effect material, so Filling and SimpleTangent are excluded.
                        bool isSeperateEdge = IsSeperateEdge(textInfo, comp);
                        bool haveWordArt = (comp.wordArtType != WordArtType.None && comp.wordArtType != WordArtType.Filling && comp.wordArtType != WordArtType.SimpleTangent);

                        // Works from the glyph data the layout attached to the word; its vertex
                        // count decides whether the current batch has room.
                        SharpFontMeshInfo tempMeshInfo = comp.glyphData;

                        // 当前顶点数
                        int vertCount = tempMeshInfo.verticeCount;
                        // 判断是否超过 65000 顶点数限制
                        if ((vertCount > 0 && vertCount + maxVertCount >= 65000) || textInfo.splitWord)
                        {
                            // Only non-empty batches are kept. A batch opened for a word that
                            // turns out to have no vertices is dropped at the next split.
                            if (verticals != null && verticals.Count > 0)
                            {
                                MeshInfo meshInfo = new MeshInfo();
                                meshInfo.vertices = verticals;
                                meshInfo.uvs = uvs;
                                meshInfo.colors = colors;
                                meshInfo.mats = mats;
                                combineTextInfo.meshInfos.Add(meshInfo);
                            }

                            maxVertCount = 0;          // 重置
                            verticals = new List<Vector3>();
                            uvs = new List<Vector2>();
                            colors = new List<Color32>();
                            mats = new List<MaterialInfo>();
                        }

                        // prevMeshIndex is the number of stored batches, which equals the index
                        // the current batch will have once it is stored. prevMaxVertCount is where
                        // this word's vertices begin inside that batch. The rich-text pass uses
                        // both to find the word's vertices in the finished mesh.
                        int prevMeshIndex = combineTextInfo.meshInfos.Count;
                        int prevMaxVertCount = maxVertCount;

                        // Only words with vertices and a drawable character get geometry;
                        // whitespace and control characters fall to the warning branch, which
                        // stays silent for them.
                        if (vertCount > 0 && IsCanCreateMesh(comp.generateCharacter))
                        {
                            #region 根据传人的长宽缩放
                            // 2D glyphs are rescaled by the ratio of the wanted size to the
                            // glyph's stored size. Example: size 24 on glyph data built at 48
                            // scales the vertices by 0.5.
                            if (comp.glyphData.isText2D)
                            {
                                tempMeshInfo.ScaleVertices(comp.size / tempMeshInfo.size);
                            }
                            else
                            {
                                // 3D glyphs reuse vertices from VerticePool for the same
                                // character, depth, size and boldness. On a miss, the glyph is
                                // scaled, extruded to the word's depth when depth is positive and
                                // different, and then added to the pool for later words.
                                VerticePool.VerticeInfo verticeInfo;
                                if (VerticePool.Get(comp.generateCharacter, comp.depth, comp.generateSize, comp.isBold, tempMeshInfo, out verticeInfo))
                                {
                                    tempMeshInfo.vertices = verticeInfo.vertices;
                                    tempMeshInfo.depth = verticeInfo.depth;
                                    tempMeshInfo.scaleFactor = verticeInfo.scaleFactor;
                                }
                                else
                                {
                                    if (tempMeshInfo.scaleFactor != comp.generateSize) tempMeshInfo.ScaleVertices(comp.generateSize);
                                    if (comp.depth > 0 && tempMeshInfo.depth != comp.depth)     // 深度属性
                                        tempMeshInfo.SetDepth(comp.depth);

                                    VerticePool.Add(comp.generateCharacter, tempMeshInfo);
                                }
                            }


                            // The copy keeps the rotation and the position math below from
                            // changing the pooled or cached vertex array.
                            thisVerts = new Vector3[tempMeshInfo.vertices.Length];
                            tempMeshInfo.vertices.CopyTo(thisVerts, 0);
                            // Vertical and rotated directions turn the glyph about its own pivot
                            // before it is placed at its word position.
                            RotateWord(textInfo.textDirection, isClockwise90, lineInfo.lineSpacing, comp, thisVerts);

                            #endregion
                            //--------------------------------------------------------------------------------------
                            #region 轮廓线与艺术字的三角面

                            triangles = tempMeshInfo.triangles;
                            // The glyph's triangle array is split into ranges. Triangles before
                            // wordArtTriangleStartIndex are the word-art edge part, the ones up to
                            // edgeTriangleStartIndex are the face, and the rest up to
                            // triangleCount are the sides. Each index is raised by maxVertCount so
                            // that it points into the shared batch.
                            if (isSeperateEdge || haveWordArt)
                            {
                                List<int> tris;
                                // A glyph built without a word-art triangle range is handled as
                                // plain text even when a word-art type is set.
                                if (haveWordArt && tempMeshInfo.wordArtTriangleStartIndex < 0) haveWordArt = false;

                                if (haveWordArt)
                                {
                                    int wordArtCount = tempMeshInfo.wordArtTriangleStartIndex;
                                    // The material for the first range is looked up by path in
                                    // tempEdgeMat, so every glyph with the same word-art type
                                    // shares one material instance and one submesh per batch.
                                    string matPath = GetWordArtEdgeMatName(haveWordArt, comp.wordArtType, comp.hasHyperlink);
                                    Material mat = GetMatFromList(tempEdgeMat, matPath);
                                    // The word-art flag passed on is cleared when the plain edge
                                    // material was chosen or the rich word-art type is Filling or
                                    // SimpleTangent. The gradient or texture fill path then
                                    // applies; otherwise the word-art material is used as it is.
                                    tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling, textInfo, i,
                                        (matPath != StringDefine.EDGE_MAT && comp.charInfo.richInfo.wordArtType != WordArtType.Filling && comp.charInfo.richInfo.wordArtType != WordArtType.SimpleTangent) ? haveWordArt : false,
                                        matPath, ref mat,
                                        tempMainGradientMat, tempMainTextureMat);

                                    // Caches the material instance under its path so the next
                                    // glyph's GetMatFromList returns it. GetTrisByMat can then
                                    // find the existing submesh instead of adding one.
                                    AddMatToList(tempEdgeMat, mat, matPath);

                                    for (int k = 0; k < wordArtCount; k++) tris.Add(triangles[k] + maxVertCount);
                                    // The face range goes to the fill material when the rich
                                    // info's word-art type is Filling; otherwise it goes to the
                                    // per-type effect material from GetTrisByWordArt.
                                    if (comp.charInfo.richInfo.wordArtType == WordArtType.Filling)
                                        tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling, textInfo, i, false, StringDefine.TEXT_3D_MAINT, ref mat, tempMainGradientMat, tempMainTextureMat);
                                    else tris = GetTrisByWordArt(mats, textInfo.realWidth, textInfo.realHeight, comp.wordArtType, tempWordArtMat);
                                    for (int k = tempMeshInfo.wordArtTriangleStartIndex; k < tempMeshInfo.edgeTriangleStartIndex; k++) tris.Add(triangles[k] + maxVertCount);
                                }
                                else
                                {
                                    // Without word art, the face triangles (everything before the
                                    // side range) go to the shared main material, or to a gradient
                                    // or texture material when the fill asks for one.
                                    int textEndIndex = tempMeshInfo.edgeTriangleStartIndex;
                                    Material mat = GetMatFromList(tempMainMat, StringDefine.TEXT_3D_MAINT);
                                    tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling, textInfo, i, haveWordArt, StringDefine.TEXT_3D_MAINT, ref mat, tempMainGradientMat, tempMainTextureMat);
                                    AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAINT);

                                    for (int k = 0; k < textEndIndex; k++)
                                    {
                                        tris.Add(triangles[k] + maxVertCount);
                                    }
                                }

                                // With separate edges, the side range gets its own submesh and
                                // outline fill; otherwise it joins the face submesh chosen above.
                                if (isSeperateEdge)
                                {
                                    // An explicit outline fill forces the plain edge material so
                                    // its gradient or texture can apply; otherwise the word-art
                                    // edge material is chosen, which is also the plain edge when
                                    // there is no word art.
                                    var edgeMatPath = (comp.charInfo.richInfo.outlineFilling.fillingType != FillingType.None) ? StringDefine.EDGE_MAT : GetWordArtEdgeMatName(haveWordArt, comp.wordArtType, comp.hasHyperlink);
                                    var edgeMat = GetMatFromList(tempEdgeMat, edgeMatPath);
                                    var edgeTris = GetTrisByMat(mats, comp.charInfo.richInfo.outlineFilling, textInfo, i,
                                        (edgeMatPath != StringDefine.EDGE_MAT && comp.charInfo.richInfo.wordArtType != WordArtType.Filling) ? haveWordArt : false,
                                        edgeMatPath, ref edgeMat,
                                        tempEdgeGradientMat, tempEdgeTextureMat);
                                    AddMatToList(tempEdgeMat, edgeMat, edgeMatPath);
                                    for (int k = tempMeshInfo.edgeTriangleStartIndex; k < tempMeshInfo.triangleCount; k++) edgeTris.Add(triangles[k] + maxVertCount);
                                }
                                else
                                {
                                    for (int k = tempMeshInfo.edgeTriangleStartIndex; k < tempMeshInfo.triangleCount; k++) tris.Add(triangles[k] + maxVertCount);
                                }
                            }
                            else
                            {
                                // 2D glyphs use the material of their 2D font under the
                                // TEXT_3D_MAIN_2D path; the pooled 3D main material is the
                                // fallback when Font2D has no font of that name.
                                if (comp.glyphData.isText2D)
                                {
                                    // The font lookup here picks the material. The same font is
                                    // looked up again after the vertex loop to append the glyph's
                                    // UVs.
                                    var fontObj = Font2D.GetFont(comp.generateFontName);
                                    if (fontObj == null)
                                    {
                                        Material mat = GetMatFromList(tempMainMat, StringDefine.TEXT_3D_MAINT);
                                        var tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling,
                                            textInfo, i, haveWordArt, StringDefine.TEXT_3D_MAINT, ref mat, tempMainGradientMat,
                                            tempMainTextureMat);
                                        AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAINT);
                                        for (int k = 0, length = tempMeshInfo.triangleCount; k < length; k++)
                                        {
                                            tris.Add(triangles[k] + maxVertCount);
                                        }
                                    }
                                    else
                                    {
                                        var mat = fontObj.material;
                                        var tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling,
                                            textInfo, i, haveWordArt, StringDefine.TEXT_3D_MAIN_2D, ref mat,
                                            tempMainGradientMat,
                                            tempMainTextureMat);
                                        AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAIN_2D);
                                        for (int k = 0, length = tempMeshInfo.triangleCount; k < length; k++)
                                        {
                                            tris.Add(triangles[k] + maxVertCount);
                                        }
                                    }
                                }
                                else
                                {
                                    // The plain 3D case sends every triangle of the glyph into the
                                    // main material's submesh.
                                    Material mat = GetMatFromList(tempMainMat, StringDefine.TEXT_3D_MAINT);
                                    var tris = GetTrisByMat(mats, comp.charInfo.richInfo.textFilling, textInfo, i, haveWordArt, StringDefine.TEXT_3D_MAINT, ref mat, tempMainGradientMat, tempMainTextureMat);
                                    AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAINT);
                                    for (int k = 0, length = tempMeshInfo.triangleCount; k < length; k++)
                                    {
                                        tris.Add(triangles[k] + maxVertCount);
                                    }
                                }
                            }
                            #endregion
                            //--------------------------------------------------------------------------------------

                            float scale = comp.hasSupSub ? 0.618f : 1; // 上下标缩小比例
                            // depthScale maps side vertices' z onto U. With depth 2, a z of 1
                            // gives u = 1 * 0.5 + 0.5 = 1 and a z of -1 gives 0. A depth of 0 uses
                            // scale 1 to avoid dividing by zero.
                            float depth = comp.depth;
                            float depthScale;
                            if (depth == 0)
                                depthScale = 1;
                            else depthScale = 1 / depth;

                            // In Accumulation layout each glyph is centred in a slot 1.25 times
                            // the height of the line's tallest character. Example: rect height 40
                            // gives a 50-unit slot; a glyph 30 wide at scale factor 1 is shifted
                            // by (50 - 30) / 2 = 10.
                            float paddingX = 0;
                            if (textInfo.textDirection == TextDirection.Accumulation)
                            {
                                paddingX = (lineInfo.maxLineHeightChar.rectFont.height * 1.25f - comp.glyphData.width * comp.scaleFactor) * 0.5f;
                            }

                            // The first edgeVerticeStartIndex vertices are the face and the rest
                            // are the sides. Without separate edges every vertex counts as face,
                            // so it takes the fill colour and a planar UV.
                            int surfaceCount = (isSeperateEdge) ? tempMeshInfo.edgeVerticeStartIndex : vertCount;
                            // Computed once per word, because every face vertex of the word gets
                            // the same colour.
                            var fillingColor = CalcFillingColor(comp.hyperlinkInfo, comp.charInfo.richInfo.textFilling, haveWordArt, false, new Color32());
                            // Sup/sub glyphs are scaled by 0.618, then moved to the word's
                            // position plus its mesh offsets, and finally moved by -addPos so the
                            // anchor ends up at the origin.
                            for (int k = 0; k < vertCount; k++)
                            {
                                float x = thisVerts[k].x * scale + comp.positionX + paddingX + comp.meshOffset.x + comp.textMeshOffsetX;
                                float y = thisVerts[k].y * scale + comp.positionY + comp.meshOffset.y + comp.verticalTextMeshOffsetY;

                                position.x = x - addPos.x;    // 计算偏移位置
                                position.y = y - addPos.y;    // 计算偏移位置
                                position.z = thisVerts[k].z - addPos.z;

                                verticals.Add(position);    // 顶点赋值

                                // 2D glyphs get one colour per vertex here, but no UVs; their
                                // atlas UVs are appended after this loop.
                                if (comp.glyphData.isText2D)
                                {
                                    colors.Add(fillingColor);
                                }
                                else
                                {
                                    // Face vertices get a colour and planar UVs over the
                                    // container. Side vertices get U from their depth and V from
                                    // their height, and their colours are added in the loop
                                    // further down, so colours stay in step with vertices.
                                    if (k < surfaceCount)   // 表面  
                                    {
                                        colors.Add(fillingColor);
                                        uv.x = (position.x + uvOffset.x) * uvX + 0.5f;
                                        uv.y = (position.y + uvOffset.y) * uvY + 0.5f;
                                    }
                                    else // 3D轮廓
                                    {
                                        uv.x = thisVerts[k].z * depthScale + 0.5f;
                                        uv.y = (position.y + uvOffset.y) * uvY + 0.5f;
                                    }

                                    uvs.Add(uv);
                                }
                            }

                            // Appends the 2D glyph's atlas UVs from its font character, which line
                            // up with the vertices added above.
                            if (comp.glyphData.isText2D)
                            {
                                var fontObj = Font2D.GetFont(comp.generateFontName);
                                if (fontObj != null)
                                {
                                    var font2DChar = fontObj.GetChar(comp.character, comp.isBold);
                                    if (font2DChar != null)
                                    {
                                        uvs.AddRange(font2DChar.uvs);
                                    }
                                }
                            }

                            // The side vertices' colours are added only in the separate-edge case.
                            // Otherwise surfaceCount already equals vertCount, so every vertex got
                            // its colour in the first loop.
                            int backgroundCount = (isSeperateEdge) ? vertCount : 0; // 轮廓顶点数量
                            // The outline colour uses the outline fill, and for a true-colour fill
                            // it takes the word's outlineFilling colour.
                            fillingColor = CalcFillingColor(comp.hyperlinkInfo, comp.charInfo.richInfo.outlineFilling, haveWordArt, true, comp.outlineFilling.color);
                            for (int k = surfaceCount; k < backgroundCount; k++)
                            {
                                colors.Add(fillingColor);
                            }

                            // Both the vertex count of the current batch and the index offset for
                            // the next word's triangles.
                            maxVertCount = verticals.Count;    // 下一次生成mesh的存储起始下标
                        }
                        else
                        {
                            // Only characters that should have produced geometry are reported; a
                            // whitespace word without vertices is expected.
                            if (IsCanCreateMesh(comp.generateCharacter))
                            {
                                Log.LogWarning(string.Format("Can't create word {0} mesh.", comp.generateCharacter));
                            }
                        }

                        // Words that carry any rich effect are recorded for the effect pass,
                        // except a space that is followed on the line only by spaces or newlines.
                        // Example: in an underlined "a b  \n", 'a', 'b' and the inner space are
                        // recorded, while the two trailing spaces are skipped, so no underline
                        // runs past the last visible character.
                        if (comp.character != '\n' && (comp.isBold || comp.isItalic || comp.isShadow || comp.isUnderline || comp.isStrike || comp.hasSupSub || comp.hasHyperlink))
                        {
                            bool isNeedCalcRichText = true;
                            // A non-space word is always recorded. A space is recorded only if
                            // some later word on the line is not a plain space or newline.
                            if (comp.generateCharacter == ' ')
                            {
                                for (int k = j + 1; k < lineInfo.wordInfos.Count; k++)
                                {
                                    if (lineInfo.wordInfos[k].charType != CharType.Char || !(lineInfo.wordInfos[k].generateCharacter == ' ' || lineInfo.wordInfos[k].character == '\n'))
                                    {
                                        isNeedCalcRichText = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                isNeedCalcRichText = false;
                            }

                            if (!isNeedCalcRichText)
                            {
                                RichTextInfo temp = new RichTextInfo();

                                temp.meshIdex = prevMeshIndex;
                                temp.vertStartIndex = prevMaxVertCount;
                                temp.wordInfo = comp;
                                temp.lineIndex = i;
                                combineTextInfo.richTextInfos.Add(temp);
                            }
                        }

                        // The glyph's vertex arrays are released once copied. The effect pass
                        // later reads only glyphData.verticeCount and the finished mesh's
                        // vertices.
                        comp.glyphData.vertices = null;
                        comp.glyphData.baseVertices = null;
                    }
                    #endregion
                }

                // The last open batch is stored here, since batches are otherwise stored only when
                // a later word forces a split.
                if (verticals != null && verticals.Count > 0)
                {
                    MeshInfo meshInfo = new MeshInfo();
                    meshInfo.vertices = verticals;
                    meshInfo.uvs = uvs;
                    meshInfo.colors = colors;
                    meshInfo.mats = mats;
                    combineTextInfo.meshInfos.Add(meshInfo);
                }

                //如果goParent已经是由Mesh的，就重用
                ReuseMesh(textInfo.wordMeshObjectInfo, combineTextInfo);

                // The list that ReuseMesh filled becomes the text's current word meshes, which
                // UpdateObjectCombine later walks.
                textInfo.wordMeshObjectInfo = combineTextInfo.meshs;

                // Creates one "Text N" object per batch under CharRoot, sharing the reused Mesh
                // objects.
                CreateGameObjectAndSetMesh(charRoot, textInfo, combineTextInfo, textInfo.material, "Text");
                #region Rich text effect

                // The cursor moves forward across all meshes. richTextInfos were recorded in glyph
                // order, so their mesh indices never decrease, and one pass covers them all.
                int richInfoIndex = 0;

                // This second combine set gathers effect geometry; its lists are created on first
                // use inside DealRichTextEffect.
                CombineTextInfo combineRichTextInfo = new CombineTextInfo();

                // The loop goes over the finished Unity meshes so that italic, sup/sub and shadow
                // can read or change the vertices actually written.
                for (int i = 0; i < combineTextInfo.meshs.Count; i++)
                {
                    if (combineTextInfo.richTextInfos.Count > 0)
                    {
                        // A mesh's vertex array is fetched only when some word in it needs vertex
                        // edits or shadow copies, and it is written back once after all its words.
                        Vector3[] vertices = null;
                        for (; richInfoIndex < combineTextInfo.richTextInfos.Count; richInfoIndex++)
                        {
                            RichTextInfo currentRitchInfo = combineTextInfo.richTextInfos[richInfoIndex];

                            // 换了一个MESH
                            if (currentRitchInfo.meshIdex > i)
                                break;

                            // Entries for earlier meshes cannot occur here, because the cursor
                            // already passed them; entries for later meshes stop the inner loop.
                            if (currentRitchInfo.meshIdex == i)
                            {
                                WordInfo wordInfo = currentRitchInfo.wordInfo;

                                // Words without glyph vertices have no vertex range to slant,
                                // shift or shadow, but they can still get underline or strike
                                // geometry.
                                bool isEmptyWord = (wordInfo.glyphData.verticeCount <= 0);

                                if ((wordInfo.isItalic || wordInfo.hasSupSub) && !isEmptyWord)
                                {
                                    if (vertices == null)
                                    {
                                        vertices = combineTextInfo.meshs[i].mesh.vertices;
                                    }
                                }

                                if (IsCanCreateMesh(wordInfo.generateCharacter))
                                {
                                    // 斜体
                                    if (wordInfo.isItalic && !isEmptyWord)
                                    {
                                        // Italic slants the word's vertices starting at its
                                        // recorded start index inside this mesh's array.
                                        RichTextEffect.Italic(vertices, currentRitchInfo.vertStartIndex, textInfo, wordInfo);
                                    }


                                    // Applies the sup/sub vertical shift to the same vertex range,
                                    // using the text's vertical or horizontal orientation.
                                    if (!isEmptyWord)
                                        RichTextEffect.UpDownWord(vertices, currentRitchInfo.vertStartIndex, FlyingText.IsVertical(textInfo.textDirection), wordInfo);
                                }

                                // The effect order is underline or hyperlink, then strike, then
                                // shadow. UpdateObjectCombine walks the effect meshes in this same
                                // order.
                                if (wordInfo.isUnderline || wordInfo.isStrike || wordInfo.isShadow || wordInfo.hasHyperlink)
                                {
                                    Vector3[] effectVerticals;
                                    int[] effectTriangles;
                                    Color32[] effectColors;
                                    if (wordInfo.isUnderline || wordInfo.hasHyperlink)
                                    {
                                        bool underlineIsSup;
                                        int[] trianglesEdge;
                                        int[] trianglesWordArt;

                                        // For a word that is not a subscript, the underline takes
                                        // its metrics from the largest-size word in the run of
                                        // non-subscript neighbours, scanning both ways until a
                                        // subscript is found. Example: in underlined "x²", the
                                        // superscript '²' borrows the metrics of the larger 'x',
                                        // so both sit on the same underline.
                                        WordInfo maxHigthTempWord = currentRitchInfo.wordInfo;
                                        if (maxHigthTempWord.supSubOffsetPercent >= 0)
                                        {
                                            LineInfo lineInfo = textInfo.lineInfos[currentRitchInfo.lineIndex];
                                            int lineIndex = lineInfo.wordInfos.IndexOf(currentRitchInfo.wordInfo);
                                            if (lineIndex != -1)
                                            {
                                                for (int k = lineIndex - 1; k >= 0; k--)
                                                {
                                                    if (lineInfo.wordInfos[k].supSubOffsetPercent < 0)
                                                    {
                                                        break;
                                                    }

                                                    if (lineInfo.wordInfos[k].generateSize > maxHigthTempWord.generateSize)
                                                    {
                                                        maxHigthTempWord = lineInfo.wordInfos[k];
                                                    }
                                                }

                                                for (int k = lineIndex + 1; k < lineInfo.wordInfos.Count; k++)
                                                {
                                                    if (lineInfo.wordInfos[k].supSubOffsetPercent < 0)
                                                    {
                                                        break;
                                                    }

                                                    if (lineInfo.wordInfos[k].generateSize > maxHigthTempWord.generateSize)
                                                    {
                                                        maxHigthTempWord = lineInfo.wordInfos[k];
                                                    }
                                                }
                                            }
                                        }

                                        // Tells the underline builder whether this word's
                                        // underline run is a superscript run; see
                                        // IsUnserLineHaveSup.
                                        underlineIsSup = IsUnserLineHaveSup(combineTextInfo, richInfoIndex, wordInfo);

                                        // Works on a field copy so the borrowed metrics can be
                                        // mixed with this word's own fill, colours, depth and
                                        // hyperlink without changing the word in the line.
                                        var tempWordInfoForUnder = Tools.CopyField(maxHigthTempWord, new WordInfo());

                                        tempWordInfoForUnder.textFilling = currentRitchInfo.wordInfo.textFilling;
                                        tempWordInfoForUnder.outlineFilling = currentRitchInfo.wordInfo.outlineFilling;
                                        tempWordInfoForUnder.underLineColor = currentRitchInfo.wordInfo.underLineColor;
                                        tempWordInfoForUnder.wordArtGlyphType = currentRitchInfo.wordInfo.wordArtGlyphType;
                                        tempWordInfoForUnder.wordArtType = currentRitchInfo.wordInfo.wordArtType;
                                        tempWordInfoForUnder.padding = currentRitchInfo.wordInfo.padding;
                                        tempWordInfoForUnder.depth = currentRitchInfo.wordInfo.depth;
                                        tempWordInfoForUnder.hyperlinkInfo = currentRitchInfo.wordInfo.hyperlinkInfo;

                                        // The width passed in is the word's own width, so the
                                        // underline covers this word only even when the height
                                        // comes from a neighbour.
                                        DealUnderline(textInfo, tempWordInfoForUnder, currentRitchInfo.wordInfo.width, currentRitchInfo.lineIndex, true, underlineIsSup, out effectVerticals, out effectTriangles, out trianglesEdge, out trianglesWordArt, out effectColors);
                                        // The per-effect vertex count is stored on the word so
                                        // that UpdateObjectCombine knows how many effect vertices
                                        // to shift for it.
                                        wordInfo.richEffectVerticeCount[RichTextTagType.Underline] = effectVerticals.Length;
                                        DealRichTextEffect(textInfo, addPos, ref combineRichTextInfo, currentRitchInfo, effectVerticals, effectTriangles, trianglesEdge, trianglesWordArt, effectColors, true, null);
                                    }

                                    // The strike line uses the word's own metrics, with no
                                    // borrowing from neighbours.
                                    if (wordInfo.isStrike)
                                    {
                                        int[] trianglesEdge, trianglesWordArt;
                                        DealStrikeline(textInfo, currentRitchInfo.wordInfo, currentRitchInfo.lineIndex, false, false, out effectVerticals, out effectTriangles, out trianglesEdge, out trianglesWordArt, out effectColors);
                                        wordInfo.richEffectVerticeCount[RichTextTagType.Strike] = effectVerticals.Length;
                                        DealRichTextEffect(textInfo, addPos, ref combineRichTextInfo, currentRitchInfo, effectVerticals, effectTriangles, trianglesEdge, trianglesWordArt, effectColors, true, null);
                                    }
                                    if (IsCanCreateMesh(wordInfo.generateCharacter))
                                    {
                                        // 绘制投影
                                        if (wordInfo.isShadow && !isEmptyWord)
                                        {
                                            // The shadow copies the word's final vertices from the
                                            // mesh, after italic and sup/sub, which are already in
                                            // text space. That is why DealRichTextEffect gets
                                            // addPosition false for it.
                                            int vertIndex = currentRitchInfo.vertStartIndex;
                                            if (vertices == null)
                                            {
                                                vertices = combineTextInfo.meshs[i].mesh.vertices;
                                            }
                                            Vector3[] baseVertices = new Vector3[wordInfo.glyphData.verticeCount];
                                            for (int j = 0; j < baseVertices.Length; j++) baseVertices[j] = vertices[vertIndex++];
                                            Vector2[] shadowUvs;
                                            RichTextEffect.Shadow(wordInfo, baseVertices, out effectTriangles, out shadowUvs, out effectColors);
                                            wordInfo.richEffectVerticeCount[RichTextTagType.Shadow] = baseVertices.Length;
                                            DealRichTextEffect(textInfo, addPos, ref combineRichTextInfo, currentRitchInfo, baseVertices, effectTriangles, null, null, effectColors, false, shadowUvs);
                                        }
                                    }
                                }
                            }
                        }

                        // Writes the edited vertex array back once per mesh, after every word in
                        // it has been handled.
                        if (vertices != null)
                        {
                            combineTextInfo.meshs[i].mesh.vertices = vertices;
                        }
                    }
                }

                // When no effect was recorded, combineRichTextInfo.meshs stays null, and
                // CreateGameObjectAndSetMesh then creates nothing.
                textInfo.richEffectMeshObjectInfo = combineRichTextInfo.meshs;
                // Adds one MeshObjectInfo per effect batch into combineRichTextInfo.meshs, the
                // same list object just stored on textInfo.
                ReuseMesh(textInfo.richEffectMeshObjectInfo, combineRichTextInfo);

                // Creates one "RichEffect N" object per effect batch under EffectRoot.
                CreateGameObjectAndSetMesh(effectRoot, textInfo, combineRichTextInfo, textInfo.richEffectMaterial, "RichEffect");

                #endregion


                // Number labels are built after both mesh sets, because building each label runs a
                // nested GetObjectCombine that clears the shared caches.
                textInfo.textNumberObj = CreateTextNumber(textInfo);
                if (textInfo.textNumberObj != null)
                {
                    textInfo.textNumberObj.transform.SetParent(textRoot, false);
                }

                #region NonCharMesh
                // Formula and emoji quads collected during the glyph pass are built last and
                // placed under TextRoot.
                var nonObject = CreateNonChar(textInfo, nonChar);
                if (nonObject != null)
                {
                    nonObject.transform.SetParent(textRoot, false);
                }
                #endregion

                // Nested label builds pass false, so only the outer text gets a box collider.
                if (addComponent)
                {
                    // 计算Collider
                    FlyingText.CalcBoxCollider(textInfo);
                }
            }
            catch (Exception e)
            {
                // Errors do not propagate; the caller gets goParent whatever state it reached.
                Log.LogError(e);
            }
            finally
            {
                // 清除材质
                ClearTempMat();

                // 清除渐变颜色缓存
                GradientTexturePool.Clear();

                // 清除没被使用的纹理
                TexturePool.RefreshTexturePool();

                // 调用Unity自带的卸载资源，释放引用的资源
                FlyingText.UnloadUnusedAssets();
            }

            return goParent;
        }

        /// <summary>
        /// 清理临时变量，主要是缓存的材质。
        /// </summary>
        private static void ClearTempMat()
        {
            // Empties every cache, so material instances from one build cannot be matched by the
            // next build's lookups.
            tempMainMat.Clear();
            tempEdgeMat.Clear();
            tempWordArtMat.Clear();
            tempMainGradientMat.Clear();
            tempEdgeGradientMat.Clear();
            tempMainTextureMat.Clear();
            tempEdgeTextureMat.Clear();
        }

        /// <summary>
        /// 重用Mesh对象
        /// </summary>
        /// <param name="wordMeshObjectInfo">之前的Mesh对象</param>
        /// <param name="combineTextInfo">现在生成好的Mesh数据</param>
        private static void ReuseMesh(List<TextObjectInfo.MeshObjectInfo> wordMeshObjectInfo, CombineTextInfo combineTextInfo)
        {
            // New batches take over old MeshObjectInfo entries by position, after DoMeshClear.
            // Extra new batches get fresh entries, and extra old ones are destroyed and removed
            // from the old list. Example: 3 old meshes and 2 new batches reuse entries 0 and 1 and
            // destroy entry 2.
            var meshCount = 0;

            // A null old list counts as empty, so every batch gets a fresh MeshObjectInfo.
            if (wordMeshObjectInfo == null)
            {
                wordMeshObjectInfo = new List<TextObjectInfo.MeshObjectInfo>();
            }


            // combineTextInfo.meshs must already be a list whenever meshInfos is non-null, because
            // entries are added to it here.
            if (combineTextInfo.meshInfos != null)
            {
                for (; meshCount < combineTextInfo.meshInfos.Count; meshCount++)
                {
                    TextObjectInfo.MeshObjectInfo meshObjectInfo;
                    // Reused entries keep their Mesh object, and the caller then fills that mesh
                    // with new data.
                    if (wordMeshObjectInfo.Count > meshCount)
                    {
                        meshObjectInfo = wordMeshObjectInfo[meshCount];
                        meshObjectInfo.DoMeshClear();
                        combineTextInfo.meshs.Add(wordMeshObjectInfo[meshCount]);
                    }
                    else
                    {
                        combineTextInfo.meshs.Add(new TextObjectInfo.MeshObjectInfo().Init());
                    }

                }
            }


            // Removing at the same index keeps meshCount pointing at the next surplus entry until
            // the old list is exactly as long as the new batch list.
            while (meshCount < wordMeshObjectInfo.Count)
            {
                var meshObjectInfo = wordMeshObjectInfo[meshCount];
                meshObjectInfo.Destroy();
                wordMeshObjectInfo.RemoveAt(meshCount);
            }

            wordMeshObjectInfo = combineTextInfo.meshs;
        }

        /// <summary>
        /// 根据MeshObjectInfo创建GameObejct
        /// </summary>
        /// <param name="goParent">父节点对象</param>
        /// <param name="textInfo"></param>
        /// <param name="combineTextInfo"></param>
        /// <param name="defaultMaterial">Mesh的材质</param>
        /// <param name="gameObjectName">GameObjectName</param>
        private static void CreateGameObjectAndSetMesh(Transform goParent, TextObjectInfo textInfo, CombineTextInfo combineTextInfo, Material defaultMaterial, string gameObjectName)
        {
            // meshs and meshInfos are walked in parallel by index, so ReuseMesh must have run on
            // this combine info first.
            if (combineTextInfo.meshs == null)
            {
                return;
            }

            for (int i = 0; i < combineTextInfo.meshs.Count; i++)
            {
                var meshObject = combineTextInfo.meshs[i];

                // Vertices are set before UVs, colours and triangles. Unity rejects triangle
                // indices beyond the vertex array and UV or colour arrays whose length differs
                // from the vertex count.
                meshObject.mesh.vertices = combineTextInfo.meshInfos[i].vertices.ToArray();
                meshObject.mesh.uv = combineTextInfo.meshInfos[i].uvs.ToArray();
                meshObject.mesh.colors32 = combineTextInfo.meshInfos[i].colors.ToArray();

                // Each MaterialInfo becomes one submesh at the same index, and the renderer's
                // material array follows that order.
                var matCount = combineTextInfo.meshInfos[i].mats.Count;
                Material[] mats = new Material[matCount];

                meshObject.mesh.subMeshCount = matCount;

                for (int j = 0; j < matCount; j++)
                {
                    meshObject.mesh.SetTriangles(combineTextInfo.meshInfos[i].mats[j].tris.ToArray(), j);
                    mats[j] = combineTextInfo.meshInfos[i].mats[j].mat;
                }

                // Bounds and normals are recomputed after all submeshes are set, because both
                // depend on the final vertices and triangles.
                meshObject.mesh.RecalculateBounds();
                meshObject.mesh.RecalculateNormals();

                // Each batch gets a new object named with its one-based number, for example "Text
                // 1" or "RichEffect 2".
                var go = new GameObject(string.Format("{0} {1}", gameObjectName, i + 1), typeof(MeshFilter), typeof(MeshRenderer));

                go.GetComponent<MeshFilter>().mesh = meshObject.mesh;
                var mr = go.GetComponent<MeshRenderer>();
                mr.receiveShadows = Text3DSetting.ReceiveShadows;
                mr.materials = mats;

                go.transform.SetParent(goParent, false);

                Tools.SetTagLayer(go);
            }
        }

        /// <summary>
        /// 根据字体信息更新一个文字的显示
        /// </summary>
        /// <param name="goParent">需要更新的对象</param>
        /// <param name="text">输入文字</param>
        /// <param name="txtAttribute">文本属性</param>
        public static GameObject UpdateObjectCombine(GameObject goParent, string text, Attribute txtAttribute)
        {
            // Moves an existing text to a new layout without rebuilding meshes. Each word's
            // vertices are shifted by the change in its position and by the change in anchor
            // offset. This assumes the words, their order and their vertex counts match the
            // previous build, so that position is the only difference.
            var textInfo = goParent.GetComponent<TextObjectInfo>();

            if (textInfo == null)
            {
                textInfo = goParent.AddComponent<TextObjectInfo>();
            }

            // A copy of the old line list is taken before conversion, so old word positions can be
            // compared with new ones.
            List<LineInfo> oldLines = new List<LineInfo>(textInfo.lineInfos);

            if (oldLines == null) return GetObjectCombine(goParent, text, txtAttribute);

            #region 重新计算坐标偏移量
            // The previous anchor offset is kept so only the change needs to be applied to
            // vertices.
            Vector3 oldPos = textInfo.addPos;
            TextDataConversionUtility.Conversion(ref txtAttribute);
            textInfo.attribute = txtAttribute;     // 保存文本输入属性

            Vector3 addPos; //坐标偏移量
            Vector2 linePositionOffset;  // 行坐标偏移量
            Location(textInfo, out addPos, out linePositionOffset);

            // The vertex correction is -(new addPos - old addPos). Example: addPos moving from
            // (10,5,0) to (12,5,0) shifts every vertex by (-2,0,0), on top of each word's own
            // position change.
            textInfo.addPos = addPos; //保存坐标偏移量
            #endregion


            //增量坐标算出了，将所有顶点或父节点根据这个增量坐标重新计算位置

            Vector3 margValue = -(addPos - oldPos);

            // Cursors through the old build: line and word positions in the old layout, a vertex
            // index inside the currently loaded word mesh, and that mesh's index, where -1 means
            // none loaded yet.
            var oldLineIndex = 0;
            var oldWordIndex = 0;
            var oldVertIndex = 0;
            int currentMeshIndex = -1;


            Mesh wordMesh = null;
            Vector3[] vertices = null;
            Vector2[] uv = null;

            // A second set of cursors walks the effect meshes in the order underline, strike,
            // shadow per word.
            var oldRichMeshIndex = 0;
            var currentRichMeshIndex = -1;
            Mesh richMesh = null;
            Vector3[] richVertices = null;
            Vector2[] richUv = null;
            // NonCharRoot's children are visited in creation order, which matches the order in
            // which non-character words appear in the old layout.
            Transform nonCharRoot = goParent.transform.Find(string.Format("{0}/{1}", TextRoot, NonCharRoot));
            int nonCharIndex = 0;


            // New lines get the same alignment shift GetObjectCombine applies, so word positions
            // are comparable.
            for (int i = 0; i < textInfo.lineInfos.Count; i++)
            {
                LineInfo currentLineInfo = textInfo.lineInfos[i];

                #region 相对对齐比例

                //应偏移行间位置差
                currentLineInfo.positionX += linePositionOffset.x;
                // The alignment shift changes the new LineInfo in place, as it does during a full
                // build.
                currentLineInfo.positionY += linePositionOffset.y;

                #endregion

                // Each new word advances the old-word cursor until it finds the matching entry,
                // and the next search resumes just after that entry.
                for (int j = 0; j < currentLineInfo.wordInfos.Count; j++)
                {
                    WordInfo currentWordInfo = currentLineInfo.wordInfos[j];

                    // An old non-character word also counts as a match; it moves the next
                    // NonCharRoot child instead of glyph vertices.
                    bool isFind = false;
                    for (; oldLineIndex < oldLines.Count; oldLineIndex++)
                    {
                        LineInfo oldLineInfo = oldLines[oldLineIndex];
                        for (; oldWordIndex < oldLineInfo.wordInfos.Count; oldWordIndex++)
                        {
                            WordInfo oldWord = oldLineInfo.wordInfos[oldWordIndex];
                            // Every old character word passed over shifts a vertex range sized by
                            // the current word's vertex count, and only drawable characters shift
                            // anything, matching how glyph meshes were filled.
                            if (oldWord.charType == CharType.Char)
                            {
                                if (IsCanCreateMesh(currentWordInfo.generateCharacter))
                                {
                                    OffsetMeshVerticesPosition(textInfo.wordMeshObjectInfo, currentWordInfo, oldWord, currentWordInfo.glyphData.verticeCount, margValue, ref oldVertIndex, ref currentMeshIndex, ref wordMesh, ref vertices, ref uv);
                                }

                                // Words are matched by their layout index. On a match, the word's
                                // effect vertex counts are carried over and its effect ranges are
                                // shifted in append order.
                                if (oldWord.index == currentWordInfo.index)
                                {
                                    // Carrying the counts forward lets the next update find the
                                    // same effect vertex counts on the new word objects.
                                    currentWordInfo.richEffectVerticeCount = oldWord.richEffectVerticeCount;
                                    if (currentWordInfo.isUnderline)
                                    {
                                        int vertCount;
                                        currentWordInfo.richEffectVerticeCount.TryGetValue(RichTextTagType.Underline, out vertCount);
                                        OffsetMeshVerticesPosition(textInfo.richEffectMeshObjectInfo, currentWordInfo, oldWord, vertCount, margValue, ref oldRichMeshIndex, ref currentRichMeshIndex, ref richMesh, ref richVertices, ref richUv);
                                    }

                                    if (currentWordInfo.isStrike)
                                    {
                                        int vertCount;
                                        currentWordInfo.richEffectVerticeCount.TryGetValue(RichTextTagType.Strike, out vertCount);
                                        OffsetMeshVerticesPosition(textInfo.richEffectMeshObjectInfo, currentWordInfo, oldWord, vertCount, margValue, ref oldRichMeshIndex, ref currentRichMeshIndex, ref richMesh, ref richVertices, ref richUv);
                                    }
                                    if (currentWordInfo.isShadow && IsCanCreateMesh(currentWordInfo.generateCharacter))
                                    {
                                        int vertCount;
                                        currentWordInfo.richEffectVerticeCount.TryGetValue(RichTextTagType.Shadow, out vertCount);
                                        OffsetMeshVerticesPosition(textInfo.richEffectMeshObjectInfo, currentWordInfo, oldWord, vertCount, margValue, ref oldRichMeshIndex, ref currentRichMeshIndex, ref richMesh, ref richVertices, ref richUv);
                                    }
                                    isFind = true;
                                    break;
                                }
                            }
                            else
                            {
                                // The quad keeps its mesh and only has its vertices moved by the
                                // word's position change plus the anchor correction.
                                if (nonCharRoot != null)
                                {
                                    var nonChar = nonCharRoot.GetChild(nonCharIndex++);
                                    var meshFilter = nonChar.GetComponent<MeshFilter>();

                                    var vers = meshFilter.mesh.vertices;
                                    // Quad vertices are offset by the same word-position delta
                                    // plus anchor correction that glyph vertices get.
                                    var off = new Vector3(currentWordInfo.positionX - oldWord.positionX, currentWordInfo.positionY - oldWord.positionY, 0) + margValue;

                                    for (int k = 0; k < vers.Length; k++)
                                    {
                                        vers[k] += off;
                                    }

                                    meshFilter.mesh.vertices = vers;
                                }

                                isFind = true;
                                break;
                            }
                        }


                        // After a match the old-word cursor steps past it. If the old line is used
                        // up without a match, the search moves on to the next old line starting at
                        // word 0.
                        if (isFind)
                        {
                            oldWordIndex++;
                            break;
                        }

                        oldWordIndex = 0;
                    }

                }
            }

            // OffsetMeshVerticesPosition writes a mesh back only when it moves on to the next one,
            // so the last loaded word mesh is flushed here.
            if (oldVertIndex > 0)
            {
                wordMesh.vertices = vertices;
                wordMesh.uv = uv;
                wordMesh.RecalculateBounds();
            }

            // Flushes the last loaded effect mesh in the same way.
            if (oldRichMeshIndex > 0)
            {
                richMesh.vertices = richVertices;
                richMesh.uv = richUv;
                richMesh.RecalculateBounds();
            }

            // DestroyImmediate is used so that CreateTextNumber's Find does not see the old label
            // root within the same frame.
            if (textInfo.textNumberObj != null)
            {
                UnityEngine.Object.DestroyImmediate(textInfo.textNumberObj);
                textInfo.textNumberObj = null;
                FlyingText.UnloadUnusedAssets();
            }

            // Labels are rebuilt from the new layout instead of shifted, and attached under
            // TextRoot.
            textInfo.textNumberObj = CreateTextNumber(textInfo);
            if (textInfo.textNumberObj != null)
            {
                textInfo.textNumberObj.transform.SetParent(goParent.transform.Find(TextRoot), false);
            }

            FlyingText.CalcBoxCollider(textInfo);

            return goParent;
        }

        /// <summary>
        /// 创建标明序号
        /// </summary>
        /// <param name="textInfo"></param>
        private static GameObject CreateTextNumber(TextObjectInfo textInfo)
        {
            // Builds one text object per numbered line by running GetObjectCombine on a derived
            // attribute, then moves all of them into place under a new TextNumberRoot. An existing
            // root is detached before Destroy so it is not found again during the deferred
            // destroy.
            if (textInfo != null)
            {
                var textRoot = textInfo.transform.Find(TextRoot);
                var oldTextNumber = textRoot.Find(TextNumberRoot);
                if (oldTextNumber != null)
                {
                    oldTextNumber.SetParent(null);
                    GameObject.Destroy(oldTextNumber.gameObject);
                }

                // Label objects are created first and positioned in a second loop, because
                // positioning needs each label's measured realWidth, realHeight and addPos.
                var infos = new List<GenerateTextNumberInfo>();
                var flag = false;
                var attribute = textInfo.attribute;

                for (int i = 0; i < textInfo.lineInfos.Count; i++)
                {
                    var lineInfo = textInfo.lineInfos[i];
                    if (lineInfo.numberType != TextNumberType.None)
                    {
                        // The settings shared by all labels are applied once, on the first
                        // numbered line.
                        if (!flag)
                        {
                            attribute.material = textInfo.attribute.material;
                            attribute.richEffectMaterial = textInfo.attribute.richEffectMaterial;
                            attribute.edgeMaterial = textInfo.attribute.edgeMaterial;

                            // The size along the line-stacking axis is set to 0, and line width is
                            // unlimited, so a label is never wrapped or cut. The anchor is
                            // UpperRight, indent padding is removed and the minimum size is
                            // cleared.
                            if (FlyingText.IsVertical(textInfo.textDirection))
                            {
                                attribute.textWidth = 0;
                            }
                            else
                            {
                                attribute.textHeight = 0;
                            }

                            // AdaptionByWord also keeps TryIndent's shrinking, which applies only
                            // to IndentWhenOverflowed, away from labels.
                            attribute.isInfinityLineWidth = true;
                            attribute.textAdaption = TextAdaption.AdaptionByWord;
                            attribute.paragraphInfo = new List<Paragraph>();
                            attribute.richInfo = new RichInfo();
                            attribute.richInfo.SetDefautValue();
                            attribute.richInfo.textFilling.color = new Color32(0, 0, 0, 255);
                            attribute.anchor = TextAnchor.UpperRight;
                            // paragraphExtend is cloned before paddingLeft is zeroed, so the
                            // object taken from the source attribute keeps its padding.
                            attribute.paragraphExtend = attribute.paragraphExtend.Clone() as ParagraphExtend;
                            attribute.paragraphExtend.paddingLeft = 0;
                            attribute.minSize = Vector2.zero;
                            flag = true;
                        }

                        // Each label takes its line's number colour as the default fill.
                        attribute.richInfo.textFilling.color = lineInfo.numberColor;

                        WordInfo sizeWordInfo = null;
                        // Size, font and depth come from the line's first word, with the line's
                        // number font name winning when set; an empty line falls back to the
                        // text-wide values.
                        if (lineInfo.wordInfos.Count > 0)
                        {
                            sizeWordInfo = lineInfo.wordInfos[0];
                            attribute.richInfo.size = sizeWordInfo.generateSize;
                            attribute.richInfo.fontFamilyName = string.IsNullOrEmpty(lineInfo.numberFontName) ? sizeWordInfo.fontFamilyName : lineInfo.numberFontName;
                            attribute.richInfo.depth = sizeWordInfo.depth;
                        }
                        else
                        {
                            // An empty numbered line is logged, and the label is still built, with
                            // only the text-wide defaults.
                            Debug.LogWarning(string.Format("Create Text Number: Line {0} haven't word info.", i));
                            attribute.richInfo.size = textInfo.fontSize;
                            attribute.richInfo.fontFamilyName = string.IsNullOrEmpty(lineInfo.numberFontName) ? textInfo.fontFamilyName : lineInfo.numberFontName;
                            attribute.richInfo.depth = textInfo.depth;
                        }

                        // The label's single paragraph copies the source paragraph's attributes
                        // with numbering off, no left padding and left justify. One character is
                        // added per character of the number string.
                        if (sizeWordInfo != null)
                        {
                            var parentParagraph = textInfo.paragraphInfo[lineInfo.paragraphIndex];
                            attribute.paragraphInfo = new List<Paragraph>();
                            var paragraphInfo = new Paragraph();
                            paragraphInfo.CopyAttributeFrom(parentParagraph);
                            paragraphInfo.textNumberInfo.NumberType = TextNumberType.None;
                            paragraphInfo.paragraphExtend.numberType = TextNumberType.None;
                            paragraphInfo.paragraphExtend.paddingLeft = 0;
                            paragraphInfo.paragraphExtend.justify = Justify.Left;
                            attribute.paragraphInfo.Add(paragraphInfo);

                            // Each label character is a clone of the first word's CharInfo with
                            // its style reset and its hyperlink cleared.
                            for (int j = 0; j < lineInfo.textNumberStr.Length; j++)
                            {
                                var charInfo = (CharInfo)sizeWordInfo.charInfo.Clone();
                                charInfo.charStr = lineInfo.textNumberStr[j];
                                charInfo.charType = CharType.Char;
                                charInfo.ResetRichInfo();          // 取消替换样式
                                charInfo.hyperlinkInfo = new CharHyperlinkInfo();
                                // The label size scales the word's size by numberHeight. Example:
                                // size 24 with numberHeight 0.8 gives 19.2.
                                charInfo.richInfo.size = sizeWordInfo.generateSize * lineInfo.numberHeight;
                                charInfo.richInfo.fontFamilyName = string.IsNullOrEmpty(lineInfo.numberFontName) ? sizeWordInfo.fontFamilyName : lineInfo.numberFontName;

                                // A number colour with alpha 0 means the label inherits the word's
                                // word art and fills; any other colour gives plain solid fills in
                                // that colour.
                                if (lineInfo.numberColor.a == 0)
                                {
                                    charInfo.richInfo.wordArtType = sizeWordInfo.wordArtType;
                                    charInfo.richInfo.wordArtGlyphType = sizeWordInfo.wordArtGlyphType;
                                    charInfo.richInfo.textFilling = sizeWordInfo.textFilling.Clone() as Filling;
                                    charInfo.richInfo.outlineFilling = sizeWordInfo.outlineFilling.Clone() as Filling;
                                }
                                else
                                {
                                    charInfo.richInfo.wordArtType = WordArtType.None;
                                    charInfo.richInfo.wordArtGlyphType = WordArtGlyphType.None;
                                    charInfo.richInfo.textFilling = new Filling() { color = lineInfo.numberColor };
                                    charInfo.richInfo.outlineFilling = new Filling() { color = lineInfo.numberColor };
                                }

                                // Projected numbers also inherit bold and italic. Shadow and
                                // strike are inherited in both cases.
                                if (lineInfo.isProjectNumber)
                                {
                                    charInfo.richInfo.isBold = sizeWordInfo.isBold;
                                    charInfo.richInfo.isItalic = sizeWordInfo.isItalic;
                                    charInfo.richInfo.isShadow = sizeWordInfo.isShadow;
                                    charInfo.richInfo.isStrike = sizeWordInfo.isStrike;
                                }
                                else
                                {
                                    charInfo.richInfo.isShadow = sizeWordInfo.isShadow;
                                    charInfo.richInfo.isStrike = sizeWordInfo.isStrike;
                                }

                                paragraphInfo.InsertCharInfo(charInfo, paragraphInfo.charCount);
                            }
                        }

                        // The nested build returns its own "3DText" root, named after the number
                        // string; false skips its collider.
                        var textNumberGo = GetObjectCombine(null, lineInfo.textNumberStr, attribute, false);
                        textNumberGo.name = lineInfo.textNumberStr;
                        // Stores the label with a snapshot of its line's values for the
                        // positioning pass.
                        GenerateTextNumberInfo temp = new GenerateTextNumberInfo();
                        temp.textNumberObj = textNumberGo;
                        temp.wordInfo = sizeWordInfo;
                        temp.oldLineInfo = lineInfo;
                        temp.lineHeight = lineInfo.height;
                        temp.lineMaxWidth = lineInfo.lineMaxWidth;
                        temp.columnIndex = lineInfo.columnIndex;
                        temp.paragraphIndex = lineInfo.paragraphIndex;
                        temp.paddingBottom = 0;
                        temp.textNumberWidth = lineInfo.textNumberWidth;
                        temp.linePositionX = lineInfo.positionX;
                        temp.linePositionY = lineInfo.positionY;
                        temp.currentLineMin = lineInfo.currentLineMin;
                        temp.paddingLeft = lineInfo.paddingLeft;
                        temp.lineLeftEmpty = lineInfo.lineLeftEmpty;
                        infos.Add(temp);
                    }
                }

                // All labels are placed under one TextNumberRoot and moved by editing mesh
                // vertices rather than transforms.
                if (infos.Count > 0)
                {
                    var lineObj = new GameObject(TextNumberRoot);
                    Tools.SetTagLayer(lineObj);
                    for (int i = 0; i < infos.Count; i++)
                    {
                        var info = infos[i];

                        info.textNumberObj.transform.SetParent(lineObj.transform, false);
                        var temp = info.textNumberObj.GetComponent<TextObjectInfo>();

                        float linePositionX = 0;
                        float linePositionY = 0;
                        SharpFontInfo font = info.wordInfo != null ? FlyingText.GetGenerateFont(info.wordInfo.generateCharacter, info.wordInfo.fontFamilyName) : null;

                        // The base position depends on direction. Horizontal puts the label's
                        // right edge at the line's start x and lifts it by its height minus its
                        // first line's minimum. The vertical kinds place it from the line's y plus
                        // the label height. Rotate270 adds the column offset and left spacing, and
                        // Accumulation also centres it in the line height.
                        switch (textInfo.textDirection)
                        {
                            // Horizontal example: a line starting at x = 100 with a label 30 wide
                            // gives linePositionX = 70.
                            case TextDirection.Horizontal:
                                linePositionX = info.linePositionX - temp.realWidth;
                                linePositionY = temp.realHeight - temp.lineInfos[0].currentLineMin;
                                break;
                            case TextDirection.Vertical:
                                linePositionX = info.linePositionY + temp.realHeight;
                                break;
                            case TextDirection.Rotate90:
                                linePositionX = info.linePositionY + temp.realHeight;
                                break;
                            // Rotate270 derives the label position from its column. Each column
                            // occupies lineMaxWidth plus the text's columnInterval.
                            case TextDirection.Rotate270:
                                linePositionX = info.columnIndex * (info.lineMaxWidth + textInfo.columnInterval);
                                linePositionX += info.paddingLeft + info.lineLeftEmpty - temp.realHeight;
                                break;
                            case TextDirection.Accumulation:
                                linePositionX = info.linePositionY + temp.realHeight;
                                linePositionY += (info.lineHeight - temp.realWidth) * 0.5f;
                                break;
                            default:
                                break;
                        }

                        // First-line and hanging indents move the label by the part of the indent
                        // that the number does not fill. Example: measurement 40 and number width
                        // 25 give 15, which is subtracted in Horizontal and Rotate270 and added in
                        // the other directions.
                        float paddingLeft = 0;
                        switch (textInfo.paragraphInfo[info.paragraphIndex].paragraphExtend.specialFormatType)
                        {
                            case SpecialFormat.FirstLineIndent:
                            case SpecialFormat.HangingIndent:
                                float paragraphIndent = 0;
                                // When the number is at least as wide as the indent, the indent
                                // adds no movement.
                                if (textInfo.paragraphInfo[info.paragraphIndex].paragraphExtend.measurementsValue > info.textNumberWidth)
                                {
                                    paragraphIndent = textInfo.paragraphInfo[info.paragraphIndex].paragraphExtend.measurementsValue - info.textNumberWidth;
                                }
                                switch (textInfo.textDirection)
                                {
                                    case TextDirection.Horizontal:
                                    case TextDirection.Rotate270:
                                        linePositionX -= paragraphIndent;
                                        break;
                                    case TextDirection.Vertical:
                                    case TextDirection.Rotate90:
                                    case TextDirection.Accumulation:
                                        linePositionX += paragraphIndent;
                                        break;
                                    default:
                                        break;
                                }
                                paddingLeft += paragraphIndent;
                                break;
                            default:
                                break;
                        }

                        // When the first word is struck through and the label stands off by an
                        // indent gap, a separate strike segment as wide as that gap is built. It
                        // is placed under the label root so the strike line runs across the gap;
                        // Accumulation is left out.
                        if (info.wordInfo != null && info.wordInfo.isStrike && paddingLeft > 0 && textInfo.textDirection != TextDirection.Accumulation)
                        {
                            RichTextInfo currentRitchInfo = new RichTextInfo();
                            currentRitchInfo.wordInfo = info.wordInfo.Clone() as WordInfo;
                            // The cloned word is moved to the start of the gap and given the gap
                            // as its width, along the axis the text runs.
                            switch (textInfo.textDirection)
                            {
                                case TextDirection.Horizontal:
                                    currentRitchInfo.wordInfo.positionX -= paddingLeft;
                                    currentRitchInfo.wordInfo.width = paddingLeft;
                                    break;
                                case TextDirection.Vertical:
                                case TextDirection.Rotate90:
                                    currentRitchInfo.wordInfo.positionY += currentRitchInfo.wordInfo.width;
                                    currentRitchInfo.wordInfo.width = paddingLeft;
                                    break;
                                case TextDirection.Rotate270:
                                    currentRitchInfo.wordInfo.positionY -= paddingLeft;
                                    currentRitchInfo.wordInfo.width = paddingLeft;
                                    break;
                                default:
                                    break;
                            }

                            currentRitchInfo.meshIdex = 0;
                            currentRitchInfo.vertStartIndex = 0;
                            currentRitchInfo.lineIndex = 0;

                            CombineTextInfo combineRichTextInfo = new CombineTextInfo();
                            Vector3[] verticals;
                            int[] triangles, trianglesEdge, trianglesWordArt;
                            Color32[] colors;
                            DealStrikeline(textInfo, currentRitchInfo.wordInfo, currentRitchInfo.lineIndex, false, false, out verticals, out triangles, out trianglesEdge, out trianglesWordArt, out colors);
                            currentRitchInfo.wordInfo.richEffectVerticeCount[RichTextTagType.Strike] = verticals.Length;
                            DealRichTextEffect(textInfo, textInfo.addPos, ref combineRichTextInfo, currentRitchInfo, verticals, triangles, trianglesEdge, trianglesWordArt, colors, true, null);

                            // A null old list gives the segment fresh MeshObjectInfo objects,
                            // independent of the text's own effect meshes.
                            ReuseMesh(null, combineRichTextInfo);
                            CreateGameObjectAndSetMesh(lineObj.transform, textInfo, combineRichTextInfo, textInfo.richEffectMaterial, "TextNumberPaddingLine");
                        }

                        // Both line mesh offsets are taken so that the label's first line lines up
                        // with the source line's offset.
                        var targetLinePositionOffset = (Vector3)TextDataConversionUtility.CalcLineWordMeshOffset(attribute.textDirection, info.oldLineInfo);
                        var sourceLinePositionOffset = (Vector3)TextDataConversionUtility.CalcLineWordMeshOffset(attribute.textDirection, temp.lineInfos[0]);
                        // Applies the same vertical-alignment slack the main text uses. Horizontal
                        // uses the middle or lower share of box height minus real height;
                        // Rotate270 also adds half of the label's box height.
                        switch (textInfo.textDirection)
                        {
                            case TextDirection.Horizontal:
                                switch (textInfo.verticalAlign)
                                {
                                    case VerticalAlign.Middle:
                                    case VerticalAlign.MiddleCenter:
                                        linePositionY += (textInfo.GetTextBoxHeight() - textInfo.realHeight) * 0.5f;
                                        break;
                                    case VerticalAlign.Lower:
                                    case VerticalAlign.LowerCenter:
                                        linePositionY += (textInfo.GetTextBoxHeight() - textInfo.realHeight);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case TextDirection.Rotate270:
                                linePositionY += (textInfo.GetTextBoxHeight() - textInfo.realHeight + temp.GetTextBoxHeight() * 0.5f);
                                break;
                            default:
                                break;
                        }

                        // The label's vertices had its own addPos subtracted. Adding it back and
                        // subtracting the parent's addPos puts them in the parent text's local
                        // frame, and the direction-specific position follows.
                        Vector3 localPosition;
                        switch (textInfo.textDirection)
                        {
                            case TextDirection.Horizontal:
                                localPosition = -textInfo.addPos + temp.addPos + new Vector3(linePositionX, info.linePositionY + linePositionY + info.paddingBottom, 0);
                                break;
                            case TextDirection.Rotate270:
                                localPosition = -textInfo.addPos + temp.addPos + new Vector3(info.wordInfo.positionX + linePositionY - info.paddingBottom, linePositionX, 0);
                                break;
                            default:
                                localPosition = -textInfo.addPos + temp.addPos + new Vector3(info.wordInfo.positionX + linePositionY + info.paddingBottom, linePositionX, 0);
                                break;
                        }

                        // Ends with the difference between the source line's and the label's mesh
                        // offsets.
                        localPosition += targetLinePositionOffset - sourceLinePositionOffset;

                        // Every mesh of the label (text and effect batches) is shifted the same
                        // way, and bounds are refreshed for culling.
                        var meshFilterArray = info.textNumberObj.GetComponentsInChildren<MeshFilter>();

                        for (int k = 0; k < meshFilterArray.Length; k++)
                        {
                            var vertices = meshFilterArray[k].mesh.vertices;
                            for (int j = 0; j < vertices.Length; j++)
                            {
                                vertices[j] += localPosition;
                            }

                            meshFilterArray[k].mesh.vertices = vertices;
                            meshFilterArray[k].mesh.RecalculateBounds();
                        }
                    }

                    return lineObj;
                }
            }

            return null;
        }

        /// <summary>
        /// 创建非文字符
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="nonChar"></param>
        private static GameObject CreateNonChar(TextObjectInfo textInfo, List<NonCharInfo> nonChar)
        {
            // Creates a NonCharRoot with one textured quad per formula or emoji word; it returns
            // null when there is none. A formula whose texture is not found in TexturePool, or an
            // emoji without atlas data or atlas texture, is skipped.
            GameObject rootGameobject = null;
            if (nonChar != null && nonChar.Count > 0)
            {
                rootGameobject = new GameObject(NonCharRoot);
                Tools.SetTagLayer(rootGameobject);
                for (int j = 0; j < nonChar.Count; j++)
                {
                    // Char entries never reach this list; the case is a no-op.
                    switch (nonChar[j].wordInfo.charType)
                    {
                        case CharType.Char:
                            break;
                        case CharType.Formula:
                            // From texture pool or from local path.
                            Texture2D texture;
                            // A found formula texture is also registered on textInfo, so its
                            // lifetime is tracked along with the text.
                            if (TexturePool.GetTexture(nonChar[j].wordInfo.extendStr, out texture))
                            {
                                textInfo.AddTexture(nonChar[j].wordInfo.extendStr, texture);

                                List<Vector3> points;
                                float rotateAngle;

                                CalcTextureMeshInfo(textInfo, nonChar[j], texture.width, texture.height, out points, out rotateAngle);

                                // The rotation is written to the material fetched from the pool.
                                // The texture and tiling are then set through
                                // meshRenderer.material, which Unity returns as a per-renderer
                                // copy.
                                Material material = ObjectPool<Material>.Get(StringDefine.TEXTURE_MAT);

                                SetTextureRotate(material, rotateAngle);

                                // The four corners come from CalcTextureMeshInfo, in text-local
                                // space.
                                GameObject lineMesh = ConvexPolygonPlaneMesh.CreateMesh(points, material, Color.white, true, 3001);
                                Tools.SetTagLayer(lineMesh);

                                lineMesh.name = nonChar[j].wordInfo.extendStr;

                                var meshRenderer = lineMesh.GetComponent<MeshRenderer>();
                                meshRenderer.material.SetTexture("_MainTex", texture);
                                lineMesh.transform.SetParent(rootGameobject.transform, false);
                            }
                            break;
                        case CharType.Emoji:
                            Rect emojiRect;
                            // Emoji quads use the rect of their atlas entry, sized with
                            // ParseEmojiRealSize from that rect and the atlas texture.
                            if (EmojiProxy.TryGetEmojiData(nonChar[j].wordInfo.charInfo.extendStr, out emojiRect))
                            {
                                var emojiTexture = Text3DSetting.GetEmojiTexture();
                                if (emojiTexture != null)
                                {
                                    var emojiTextureSize = EmojiProxy.ParseEmojiRealSize(emojiRect, emojiTexture);

                                    List<Vector3> points;
                                    float rotateAngle;
                                    CalcTextureMeshInfo(textInfo, nonChar[j], emojiTextureSize.x, emojiTextureSize.y, out points, out rotateAngle);

                                    Material material = ObjectPool<Material>.Get(StringDefine.TEXTURE_MAT);

                                    SetTextureRotate(material, rotateAngle);

                                    GameObject lineMesh = ConvexPolygonPlaneMesh.CreateMesh(points, material, Color.white, true, 3001);
                                    Tools.SetTagLayer(lineMesh);

                                    lineMesh.name = nonChar[j].wordInfo.extendStr;

                                    var meshRenderer = lineMesh.GetComponent<MeshRenderer>();

                                    meshRenderer.material.SetTexture("_MainTex", emojiTexture);
                                    // Tiling and offset pick the emoji's atlas rect. At 0° the
                                    // rect is used as it is; at 90° and 270° width and height swap
                                    // and the offset is mirrored to match the shader rotation.
                                    if (rotateAngle == 0)
                                    {
                                        meshRenderer.material.SetTextureScale("_MainTex", new Vector2(emojiRect.width, emojiRect.height));
                                        meshRenderer.material.SetTextureOffset("_MainTex", new Vector2(emojiRect.x, emojiRect.y));
                                    }
                                    else if (rotateAngle == 90)
                                    {
                                        // At 90°, a rect at x 0.25, y 0.5 with size 0.25 × 0.25
                                        // gives scale (0.25, 0.25) and offset (0.5, 1 - 0.25 -
                                        // 0.25) = (0.5, 0.5).
                                        meshRenderer.material.SetTextureScale("_MainTex", new Vector2(emojiRect.height, emojiRect.width));
                                        meshRenderer.material.SetTextureOffset("_MainTex", new Vector2(emojiRect.y, 1 - emojiRect.x - emojiRect.width));
                                    }
                                    else if (rotateAngle == 270)
                                    {
                                        // At 270° the offset becomes (1 - y - height, x).
                                        meshRenderer.material.SetTextureScale("_MainTex", new Vector2(emojiRect.height, emojiRect.width));
                                        meshRenderer.material.SetTextureOffset("_MainTex", new Vector2(1 - emojiRect.y - emojiRect.height, emojiRect.x));
                                    }

                                    lineMesh.transform.SetParent(rootGameobject.transform, false);
                                }
                            }
                            break;
                    }
                }
            }
            return rootGameobject;
        }

        /// <summary>
        /// 计算纹理Mesh所需要的数据
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="nonChar"></param>
        /// <param name="textureWidth"></param>
        /// <param name="textureHeight"></param>
        /// <param name="points"></param>
        /// <param name="rotateAngle"></param>
        private static void CalcTextureMeshInfo(TextObjectInfo textInfo, NonCharInfo nonChar, float textureWidth, float textureHeight, out List<Vector3> points, out float rotateAngle)
        {
            // The four corners are returned in the order top-left, top-right, bottom-right,
            // bottom-left, with anchor addPos removed. Every corner sits 0.09 units along -z from
            // the text's z anchor. An unknown direction leaves the list empty and the angle 0.
            float addDepth = -0.09f;
            points = new List<Vector3>(4);
            rotateAngle = 0;
            switch (textInfo.textDirection)
            {
                // Horizontal quads are texture width × height and placed on the word's font
                // baseline (rectFont.yMin).
                case TextDirection.Horizontal:
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureHeight + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + nonChar.wordInfo.rectFont.yMin, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureWidth + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureHeight + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + nonChar.wordInfo.rectFont.yMin, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureWidth + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + nonChar.wordInfo.rectFont.yMin, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + nonChar.wordInfo.rectFont.yMin, -textInfo.addPos.z + addDepth));
                    break;
                // For Vertical and Rotate90 the texture is turned by 90°, so its width runs along
                // y and its height along x. Only Vertical adds the baseline offset.
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                    var offsety = textInfo.textDirection == TextDirection.Vertical ? nonChar.wordInfo.rectFont.yMin : 0;
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsety, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsety, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsety, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsety, -textInfo.addPos.z + addDepth));
                    rotateAngle = 90;
                    break;
                // Accumulation centres the quad in a 1.25× rect-height slot, as glyphs are centred
                // in the build loop, and uses the baseline offset and a 90° rotation.
                case TextDirection.Accumulation:
                    float paddingX = 0;
                    if (textInfo.textDirection == TextDirection.Accumulation)
                    {
                        paddingX = (nonChar.wordInfo.rectFont.height * 1.25f - nonChar.wordInfo.height) * 0.5f;
                    }
                    var offsetA = nonChar.wordInfo.rectFont.yMin;
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x + paddingX, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsetA, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x + paddingX, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsetA, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x + paddingX, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsetA, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x + paddingX, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y + offsetA, -textInfo.addPos.z + addDepth));
                    rotateAngle = 90;
                    break;
                // Rotate270 swaps the axes like the vertical kinds, with no baseline offset and a
                // 270° shader rotation.
                case TextDirection.Rotate270:
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, textureWidth + nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(textureHeight + nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y, -textInfo.addPos.z + addDepth));
                    points.Add(new Vector3(nonChar.wordInfo.positionX + nonChar.wordInfo.meshOffset.x - textInfo.addPos.x, nonChar.wordInfo.positionY + nonChar.wordInfo.meshOffset.y - textInfo.addPos.y, -textInfo.addPos.z + addDepth));
                    rotateAngle = 270;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 偏移mesh的顶点位置数据
        /// </summary>
        /// <param name="meshList"></param>
        /// <param name="newWordInfo"></param>
        /// <param name="oldWordInfo"></param>
        /// <param name="vertCount"></param>
        /// <param name="addPosDelta"></param>
        /// <param name="vertIndex"></param>
        /// <param name="meshIndex"></param>
        /// <param name="mesh"></param>
        /// <param name="vertices"></param>
        /// <param name="uv"></param>
        private static void OffsetMeshVerticesPosition(List<TextObjectInfo.MeshObjectInfo> meshList, WordInfo newWordInfo, WordInfo oldWordInfo, int vertCount, Vector3 addPosDelta, ref int vertIndex, ref int meshIndex, ref Mesh mesh, ref Vector3[] vertices, ref Vector2[] uv)
        {
            // A new mesh is loaded when none is loaded yet or the cursor reaches the last vertex
            // of the current one; the current mesh is written back first. When no further mesh
            // exists the call returns without shifting. Example: 100 vertices with the cursor at
            // 99 gives 100 <= 100, so the next mesh is loaded.
            if (meshIndex == -1 || vertices.Length <= vertIndex + 1)
            {
                if (meshIndex != -1)
                {
                    mesh.vertices = vertices;
                    mesh.uv = uv;
                    mesh.RecalculateBounds();
                }

                if (meshList != null && meshIndex + 1 < meshList.Count)
                {
                    mesh = meshList[++meshIndex].mesh;
                    vertices = mesh.vertices;
                    uv = mesh.uv;
                    vertIndex = 0;
                }
                else
                {
                    return;
                }
            }

            // The shift is the word's position change plus the anchor correction, with z changed
            // only by the correction.
            var off = new Vector3(newWordInfo.positionX - oldWordInfo.positionX, newWordInfo.positionY - oldWordInfo.positionY, 0) + addPosDelta;

            // The vertex cursor is a ref parameter, so after the loop it points just past this
            // word's range for the next call.
            for (int i = vertIndex + vertCount; vertIndex < i; vertIndex++)
            {
                vertices[vertIndex] += off;
                uv[meshIndex].x = vertices[vertIndex].x;
                uv[meshIndex].y = vertices[vertIndex].y;
            }
        }

        /// <summary>
        /// 处理富文本
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="addPos"></param>
        /// <param name="combineTextInfo"></param>
        /// <param name="richTextInfo"></param>
        /// <param name="verticals"></param>
        /// <param name="triangles"></param>
        /// <param name="edgeTriangles"></param>
        /// <param name="wordArtTriangles"></param>
        /// <param name="colors"></param>
        /// <param name="addPosition"></param>
        /// <param name="uv"></param>
        private static void DealRichTextEffect(
            TextObjectInfo textInfo, Vector3 addPos, ref CombineTextInfo combineTextInfo, RichTextInfo richTextInfo,
            Vector3[] verticals, int[] triangles, int[] edgeTriangles, int[] wordArtTriangles,
            Color32[] colors, bool addPosition, Vector2[] uv)
        {
            // Appends one effect's geometry to the last effect batch. The batch list and the meshs
            // list are created on first use. have2DUV records whether real UVs were passed in,
            // before missing UVs are generated below.
            bool have2DUV = (uv != null);
            if (combineTextInfo.meshInfos == null)
            {
                combineTextInfo.meshInfos = new List<MeshInfo>();

                MeshInfo meshInfo = new MeshInfo();

                meshInfo.vertices = new List<Vector3>();
                meshInfo.uvs = new List<Vector2>();
                meshInfo.colors = new List<Color32>();
                meshInfo.mats = new List<MaterialInfo>();
                combineTextInfo.meshInfos.Add(meshInfo);

                combineTextInfo.meshs = new List<TextObjectInfo.MeshObjectInfo>();
            }

            // 拿到当前Mesh下标
            int currentMeshIndex = combineTextInfo.meshInfos.Count - 1;

            // 拿到当前Mesh 顶点数量
            int vertCount = combineTextInfo.meshInfos[currentMeshIndex].vertices.Count;

            // A new batch opens when the effect would pass 65000 vertices, or when splitWord is
            // set and the current batch already has vertices.
            if (vertCount + verticals.Length > 65000 || (vertCount != 0 && textInfo.splitWord))
            {
                MeshInfo meshInfo = new MeshInfo();

                meshInfo.vertices = new List<Vector3>();
                meshInfo.uvs = new List<Vector2>();
                meshInfo.colors = new List<Color32>();
                meshInfo.mats = new List<MaterialInfo>();
                combineTextInfo.meshInfos.Add(meshInfo);

                currentMeshIndex++;
                vertCount = 0;
            }

            // The triangle arrays are changed in place to index into the batch, so they must not
            // be reused afterwards.
            OffsetTriangles(triangles, vertCount);

            #region 处理UV
            // Without supplied UVs a planar mapping over the text size is made: u = x / realWidth
            // and v = y / realHeight + 0.5. Example: realWidth 200 and x = 50 give u = 0.25.
            if ((uv == null || uv.Length == 0) && verticals != null)
            {
                uv = new Vector2[verticals.Length];
                float realWidth = textInfo.realWidth == 0 ? 1f : textInfo.realWidth;
                float realHeight = textInfo.realHeight == 0 ? 1f : textInfo.realHeight;
                float uvX = 1f / realWidth;
                float uvY = 1f / realHeight;
                for (int j = 0; j < verticals.Length; j++)
                {
                    // With addPosition the effect's vertices are word-local, so they are moved to
                    // the word's position and then by -addPos, in place, before the UVs are
                    // computed.
                    if (addPosition)
                    {
                        verticals[j].x += richTextInfo.wordInfo.positionX;
                        verticals[j].y += richTextInfo.wordInfo.positionY;
                        verticals[j] -= addPos;
                        uv[j].x = verticals[j].x * uvX;
                        uv[j].y = verticals[j].y * uvY + 0.5f;
                    }
                    else
                    {
                        uv[j].x = verticals[j].x * uvX;
                        uv[j].y = verticals[j].y * uvY + 0.5f;
                    }
                }
            }
            #endregion

            #region 根据富文本类型为绘制的富文本灌入材质，存储UV，彩色，和三角形面索引
            // A non-null word-art triangle array from the line builder marks the effect as word
            // art.
            var hasWordArt = (wordArtTriangles != null);

            combineTextInfo.meshInfos[currentMeshIndex].vertices.AddRange(verticals);

            if (uv != null)
                combineTextInfo.meshInfos[currentMeshIndex].uvs.AddRange(uv);

            if (colors != null)
                combineTextInfo.meshInfos[currentMeshIndex].colors.AddRange(colors);

            // Edge triangles go to the outline material, using the same word-art and fill rules as
            // glyph edges.
            if (edgeTriangles != null)
            {
                OffsetTriangles(edgeTriangles, vertCount);

                var matPath = GetWordArtEdgeMatName(hasWordArt, richTextInfo.wordInfo.wordArtType, richTextInfo.wordInfo.hasHyperlink);
                var mat = GetMatFromList(tempEdgeMat, matPath);
                var tris = GetTrisByMat(combineTextInfo.meshInfos[currentMeshIndex].mats, richTextInfo.wordInfo.charInfo.richInfo.outlineFilling, textInfo, richTextInfo.lineIndex,
                    (matPath != StringDefine.EDGE_MAT && richTextInfo.wordInfo.wordArtType != WordArtType.Filling && richTextInfo.wordInfo.wordArtType != WordArtType.SimpleTangent) ? hasWordArt : false,
                    matPath, ref mat,
                    tempEdgeGradientMat, tempEdgeTextureMat);
                tris.AddRange(edgeTriangles);

                AddMatToList(tempEdgeMat, mat, matPath);
            }

            // For word art, the main effect triangles take the word-art edge-named material and
            // the word-art triangles take the per-type effect material.
            if (hasWordArt)
            {
                var matPath = GetWordArtEdgeMatName(hasWordArt, richTextInfo.wordInfo.wordArtType, richTextInfo.wordInfo.hasHyperlink);
                var mat = GetMatFromList(tempMainMat, matPath);
                var tris = GetTrisByMat(combineTextInfo.meshInfos[currentMeshIndex].mats, richTextInfo.wordInfo.charInfo.richInfo.textFilling, textInfo, richTextInfo.lineIndex,
                    (matPath != StringDefine.EDGE_MAT && richTextInfo.wordInfo.wordArtType != WordArtType.Filling && richTextInfo.wordInfo.wordArtType != WordArtType.SimpleTangent) ? hasWordArt : false,
                    matPath, ref mat,
                    tempMainGradientMat, tempMainTextureMat);
                tris.AddRange(triangles);

                AddMatToList(tempMainMat, mat, matPath);

                // The word-art indices are offset only here, just before they are added.
                OffsetTriangles(wordArtTriangles, vertCount);
                tris = GetTrisByWordArt(combineTextInfo.meshInfos[currentMeshIndex].mats, textInfo.realWidth, textInfo.realHeight, richTextInfo.wordInfo.wordArtType, tempWordArtMat);
                tris.AddRange(wordArtTriangles);
            }
            else
            {
                // A shadow of a 2D glyph arrives with atlas UVs and is drawn with the 2D font
                // material; everything else uses the main 3D material or its fill variant.
                if (richTextInfo.wordInfo.glyphData.isText2D && have2DUV)
                {
                    var fontObj = Font2D.GetFont(richTextInfo.wordInfo.generateFontName);
                    if (fontObj == null)
                    {
                        Material mat = GetMatFromList(tempMainMat, StringDefine.TEXT_3D_MAINT);
                        var tris = GetTrisByMat(combineTextInfo.meshInfos[currentMeshIndex].mats, richTextInfo.wordInfo.charInfo.richInfo.textFilling,
                            textInfo, richTextInfo.lineIndex, hasWordArt, StringDefine.TEXT_3D_MAINT, ref mat,
                            tempMainGradientMat,
                            tempMainTextureMat);
                        AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAINT);

                        tris.AddRange(triangles);
                    }
                    else
                    {
                        var mat = fontObj.material;
                        var tris = GetTrisByMat(combineTextInfo.meshInfos[currentMeshIndex].mats, richTextInfo.wordInfo.charInfo.richInfo.textFilling,
                            textInfo, richTextInfo.lineIndex, hasWordArt, StringDefine.TEXT_3D_MAIN_2D, ref mat,
                            tempMainGradientMat,
                            tempMainTextureMat);
                        AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAIN_2D);
                        tris.AddRange(triangles);
                    }
                }
                else
                {
                    Material mat = GetMatFromList(tempMainMat, StringDefine.TEXT_3D_MAINT);
                    var tris = GetTrisByMat(combineTextInfo.meshInfos[currentMeshIndex].mats, richTextInfo.wordInfo.charInfo.richInfo.textFilling, textInfo, richTextInfo.lineIndex, hasWordArt, StringDefine.TEXT_3D_MAINT, ref mat, tempMainGradientMat, tempMainTextureMat);
                    AddMatToList(tempMainMat, mat, StringDefine.TEXT_3D_MAINT);
                    tris.AddRange(triangles);
                }
            }


            #endregion
        }

        /// <summary>
        /// 偏移三角形顶点下表
        /// </summary>
        /// <param name="triangles"></param>
        /// <param name="currentMeshVertCount"></param>
        private static void OffsetTriangles(int[] triangles, int currentMeshVertCount)
        {
            // Offsets every index in place by the batch's existing vertex count. Example: [0,1,2]
            // with 300 vertices already present becomes [300,301,302]. A null array is ignored.
            if (triangles != null)
            {
                for (int i = 0; i < triangles.Length; i++)
                {
                    triangles[i] += currentMeshVertCount;
                }
            }
        }

        /// <summary>
        /// 处理删除线富文本
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="wordInfo"></param>
        /// <param name="lineIndex"></param>
        /// <param name="isUnderline"></param>
        /// <param name="underlineIsSup"></param>
        /// <param name="verticals"></param>
        /// <param name="triangles"></param>
        /// <param name="edgeTriangles"></param>
        /// <param name="wordArtTriangles"></param>
        /// <param name="colors"></param>
        private static void DealStrikeline(TextObjectInfo textInfo, WordInfo wordInfo, int lineIndex, bool isUnderline, bool underlineIsSup, out Vector3[] verticals, out int[] triangles, out int[] edgeTriangles, out int[] wordArtTriangles, out Color32[] colors)
        {
            // The strike line is sized from the word's own width and height and from the line's
            // tallest character. isUnderline false selects strike placement in
            // RichTextEffect.UnderStrikeLine.
            FlyingText.UnderStrikelineWordInfo currentLineWord = new FlyingText.UnderStrikelineWordInfo();
            currentLineWord.width = wordInfo.width;
            currentLineWord.height = wordInfo.height;
            currentLineWord.depth = wordInfo.depth;
            currentLineWord.minY = wordInfo.rectFont.yMin;
            currentLineWord.wordInfo = wordInfo;
            currentLineWord.maxLineWordInfo = textInfo.lineInfos[lineIndex].maxLineHeightChar;
            RichTextEffect.UnderStrikeLine(currentLineWord, isUnderline, underlineIsSup, textInfo.textDirection, textInfo.zAnchor, out verticals, out triangles, out edgeTriangles, out wordArtTriangles, out colors);
        }

        /// <summary>
        /// 处理下滑线富文本
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="wordInfo"></param>
        /// <param name="wordWidth"></param>
        /// <param name="lineIndex"></param>
        /// <param name="isUnderline"></param>
        /// <param name="underlineIsSup"></param>
        /// <param name="verticals"></param>
        /// <param name="triangles"></param>
        /// <param name="edgeTriangles"></param>
        /// <param name="wordArtTriangles"></param>
        /// <param name="colors"></param>
        private static void DealUnderline(TextObjectInfo textInfo, WordInfo wordInfo, float wordWidth, int lineIndex, bool isUnderline, bool underlineIsSup, out Vector3[] verticals, out int[] triangles, out int[] edgeTriangles, out int[] wordArtTriangles, out Color32[] colors)
        {
            // This is the same as DealStrikeline except that the width is passed in, so an
            // underline can use a neighbour's metrics while keeping this word's width.
            FlyingText.UnderStrikelineWordInfo currentLineWord = new FlyingText.UnderStrikelineWordInfo();
            currentLineWord.width = wordWidth;
            currentLineWord.height = wordInfo.height;
            currentLineWord.depth = wordInfo.depth;
            currentLineWord.minY = wordInfo.rectFont.yMin;
            currentLineWord.wordInfo = wordInfo;
            currentLineWord.maxLineWordInfo = textInfo.lineInfos[lineIndex].maxLineHeightChar;
            RichTextEffect.UnderStrikeLine(currentLineWord, isUnderline, underlineIsSup, textInfo.textDirection, textInfo.zAnchor, out verticals, out triangles, out edgeTriangles, out wordArtTriangles, out colors);
        }

        /// <summary>
        /// 根据对齐方式与当前坐标计算相差多少
        /// </summary>
        /// <param name="textInfo"></param>
        /// <param name="offsetPos">位置偏移</param>
        /// <param name="linePositionOffset">行的偏移</param>
        public static void Location(TextObjectInfo textInfo, out Vector3 offsetPos, out Vector2 linePositionOffset)
        {
            // The anchor ratio times the box size gives the offset that later moves the anchor
            // point to the origin. Example: width 300, height 100, MiddleCenter gives (150, -50),
            // then padding.left is subtracted from x and padding.top added to y.
            offsetPos = Vector3.zero;
            linePositionOffset = Vector2.zero;

            float textWidth = textInfo.width;
            float textHeight = textInfo.height;

            #region 添加偏移量

            // The ratios are 0, 0.5 or 1 in x and 0, -0.5 or -1 in y, because y runs downward from
            // the top edge.
            Vector2 anchorRatio = GetAnchorRatio(textInfo.anchor);
            offsetPos.x = textWidth * anchorRatio.x;
            offsetPos.y = textHeight * anchorRatio.y;
            offsetPos.x -= textInfo.padding.left;
            offsetPos.y += textInfo.padding.top;

            // Half of the deepest word's depth shifts z for Front or Back anchoring; any other
            // zAnchor, or depth 0, leaves z at 0.
            var maxDepth = 0f;
            for (int index = 0; index < textInfo.lineInfos.Count; index++)
            {
                var line = textInfo.lineInfos[index];
                for (int wordindex = 0; wordindex < line.wordInfos.Count; wordindex++)
                {
                    if (line.wordInfos[wordindex].depth > maxDepth) maxDepth = line.wordInfos[wordindex].depth;
                }
            }

            // Example: a maximum depth of 4 gives z = -2 for Front and 2 for Back.
            if (maxDepth > 0)
            {
                switch (textInfo.zAnchor)
                {
                    case ZAnchor.Front:
                        offsetPos.z = -maxDepth * 0.5f;
                        break;
                    case ZAnchor.Back:
                        offsetPos.z = maxDepth * 0.5f;
                        break;
                }
            }

            #endregion

            #region 根据分栏或对齐方式偏移行坐标
            // Vertical alignment moves the whole text within its box by part of the slack, and the
            // opposite shift goes to the lines, so line positions and vertex positions stay
            // consistent.
            switch (textInfo.textDirection)
            {
                case TextDirection.Horizontal:
                    {
                        // Example: height 100, vertical padding 10 and real height 60 give slack
                        // 30. Middle adds 15 to offset y and shifts lines by -15; Lower uses the
                        // full 30.
                        var slackSpace = textInfo.height - textInfo.padding.Vertical - textInfo.realHeight; //在x方向上的多余空间
                        switch (textInfo.verticalAlign)
                        {
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                offsetPos.y += slackSpace * 0.5f;
                                linePositionOffset = new Vector2(0, -slackSpace * 0.5f);
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                offsetPos.y += slackSpace;
                                linePositionOffset = new Vector2(0, -slackSpace);
                                break;
                        }

                        break;
                    }
                case TextDirection.Rotate270:
                    // Rotate270 uses the width slack only when the content is narrower than the
                    // box, and its signs are the opposite of the other vertical directions.
                    if (textInfo.realWidth < textInfo.width - textInfo.padding.Horizontal)
                    {
                        var slackSpace = textInfo.width - textInfo.padding.Horizontal - textInfo.realWidth; //在y方向上的多余空间
                        switch (textInfo.verticalAlign)
                        {
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                offsetPos.x -= slackSpace * 0.5f;
                                linePositionOffset = new Vector2(slackSpace * 0.5f, 0);
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                offsetPos.x -= slackSpace;
                                linePositionOffset = new Vector2(slackSpace, 0);
                                break;
                        }
                    }
                    break;
                default:
                    {
                        // The remaining directions run lines along y, so the slack is taken from
                        // the width and applied along x.
                        var slackSpace = textInfo.width - textInfo.padding.Horizontal - textInfo.realWidth; //在y方向上的多余空间
                        switch (textInfo.verticalAlign)
                        {
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                offsetPos.x += slackSpace * 0.5f;
                                linePositionOffset = new Vector2(-slackSpace * 0.5f, 0);
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                offsetPos.x += slackSpace;
                                linePositionOffset = new Vector2(-slackSpace, 0);
                                break;
                        }
                    }
                    break;
            }

            #endregion

            return;
        }

        /// <summary>
        /// 获取比率
        /// </summary>
        /// <param name="anchor"></param>
        /// <returns></returns>
        private static Vector2 GetAnchorRatio(TextAnchor anchor)
        {
            // Any anchor not listed, like UpperLeft, gives (0,0).
            Vector2 comparedAnchor = Vector2.zero; //对齐参考量
            switch (anchor)
            {
                case TextAnchor.UpperLeft:
                    // 这是默认的参考对齐位置：左顶对齐
                    break;
                case TextAnchor.UpperCenter:
                    comparedAnchor.x = 0.5f;
                    break;
                case TextAnchor.UpperRight:
                    comparedAnchor.x = 1.0f;
                    break;
                case TextAnchor.MiddleLeft:
                    comparedAnchor.y = -0.5f;
                    break;
                case TextAnchor.MiddleCenter:
                    comparedAnchor.x = 0.5f;
                    comparedAnchor.y = -0.5f;
                    break;
                case TextAnchor.MiddleRight:
                    comparedAnchor.x = 1.0f;
                    comparedAnchor.y = -0.5f;
                    break;
                case TextAnchor.LowerLeft:
                    comparedAnchor.y = -1.0f;
                    break;
                case TextAnchor.LowerCenter:
                    comparedAnchor.x = 0.5f;
                    comparedAnchor.y = -1.0f;
                    break;
                case TextAnchor.LowerRight:
                    comparedAnchor.x = 1.0f;
                    comparedAnchor.y = -1.0f;
                    break;
                default:
                    break;
            }

            return comparedAnchor;
        }

        /// <summary>
        /// 判断一个字符能否生成模型。
        /// </summary>
        /// <param name="character"></param>
        /// <returns></returns>
        public static bool IsCanCreateMesh(char character)
        {
            // Newline, tab, space, ideographic space (U+3000), NUL and carriage return have no
            // geometry; any other character is treated as drawable.
            if (character == '\n' || character == '\t' || character == ' ' || character == '\u3000' || character == '\0' || character == '\r')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 基于字符旋转坐标
        /// </summary>
        /// <param name="textDirection"></param>
        /// <param name="isClockwise90"></param>
        /// <param name="wordInfo">单字信息</param>
        /// <param name="thisVerts">当前字的顶点</param>
        private static void RotateWord(TextDirection textDirection, bool isClockwise90, float lineSpacing, WordInfo wordInfo, Vector3[] thisVerts)
        {
            // Turns a glyph's vertices in place for rotated layouts. Horizontal and Accumulation
            // leave them unchanged.
            switch (textDirection)
            {
                case TextDirection.Horizontal:
                    break;
                // In Vertical layout only glyphs that must lie sideways are rotated: every glyph
                // when isClockwise90 holds, otherwise those selected by
                // FlyingText.IsRoateInVertical.
                case TextDirection.Vertical:
                    //当行内切换方向时，单排特定字符需要翻转90度处理
                    if (isClockwise90 || FlyingText.IsRoateInVertical(wordInfo))
                    {
                        RotateAngle(wordInfo, thisVerts, 90, new Vector3(wordInfo.glyphData.advanceX * wordInfo.scaleFactor, wordInfo.rectFont.yMin, 0), new Vector3(wordInfo.rectFont.yMin * 0.5f, 0));
                    }
                    break;
                case TextDirection.Rotate90:
                    // Rotate90 pivots about the glyph's scaled advance and baseline and adds no
                    // offset afterwards.
                    RotateAngle(wordInfo, thisVerts, 90, new Vector3(wordInfo.glyphData.advanceX * wordInfo.scaleFactor, wordInfo.rectFont.yMin, 0), Vector3.zero);
                    break;
                case TextDirection.Rotate270:
                    // Rotate270 pivots about the baseline and then moves the glyph right by the
                    // line height times the line spacing, keeping it inside its column.
                    RotateAngle(wordInfo, thisVerts, 270, new Vector3(0, wordInfo.rectFont.yMin, 0), new Vector3(wordInfo.wordLineHeight * lineSpacing, 0, 0));
                    break;
                case TextDirection.Accumulation:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 旋转某个字符中所有顶点坐标
        /// </summary>
        /// <param name="wordInfo">单字信息</param>
        /// <param name="thisVerts">当前字的顶点</param>
        private static void RotateAngle(WordInfo wordInfo, Vector3[] thisVerts, float angle, Vector3 anchoPos, Vector3 offset)
        {
            // Rotating about Vector3.back turns points clockwise in the x-y plane as seen from -z.
            // Example: with a zero pivot and 90°, the point (1,0,0) becomes (0,-1,0).
            Quaternion localRotation = Quaternion.AngleAxis(angle, Vector3.back);

            for (int j = 0; j < thisVerts.Length; j++)
            {
                // Each vertex is moved so the pivot is at the origin, rotated, and then moved by
                // the offset.
                thisVerts[j] = localRotation * (thisVerts[j] - anchoPos) + offset;
            }
        }

        /// <summary>
        /// 计算Word使用的材质
        /// </summary>
        /// <returns></returns>
        private static Material GetWordArtMaterial()
        {
            // Returns the pooled word-art material itself, not a copy.
            return ObjectPool<Material>.Get(StringDefine.WORD_ART_MAT);
        }

        /// <summary>
        /// 得到艺术字效果材质
        /// </summary>
        /// <param name="wordArtType"></param>
        /// <param name="width">文本宽</param>
        /// <param name="height">文本高</param>
        /// <returns></returns>
        private static Material GetWordArtEffectMaterial(WordArtType wordArtType, float width, float height)
        {
            // Each call instantiates a new copy, so the caller caches one per type;
            // GetTrisByWordArt does this per build. Texture tiling is scaled to the text size;
            // None and any type not listed give null.
            Material mat = null;
            switch (wordArtType)
            {
                case WordArtType.Magma:
                    {
                        mat = Material.Instantiate(ObjectPool<Material>.Get(StringDefine.ART_MAGMA_MAT));
                        // Magma tiling is width / textureWidth × 9 / WordArtTextureScale. Example:
                        // width 512, texture 256, setting 9 gives 2.
                        ScaleTexture("_MainTex", width, height, mat, new Vector2(9f / Text3DSetting.WordArtTextureScale, 9f / Text3DSetting.WordArtTextureScale));
                        ScaleTexture("_BlendTex", width, height, mat, new Vector2(9f / Text3DSetting.WordArtTextureScale, 9f / Text3DSetting.WordArtTextureScale));
                        ScaleTexture("_BlendTex2", width, height, mat, new Vector2(9f / Text3DSetting.WordArtTextureScale, 9f / Text3DSetting.WordArtTextureScale));
                        break;
                    }
                case WordArtType.Neon:
                    {
                        mat = Material.Instantiate(ObjectPool<Material>.Get(StringDefine.ART2_NEON_MAIN_MAT));
                        ScaleTexture("_mainTex", width, height, mat, new Vector2(10.5f / Text3DSetting.WordArtTextureScale, 10.5f / Text3DSetting.WordArtTextureScale));
                        ScaleTexture("_Tex2", width, height, mat, new Vector2(10.5f / Text3DSetting.WordArtTextureScale, 10.5f / Text3DSetting.WordArtTextureScale));

                        break;
                    }
                case WordArtType.Filling:
                case WordArtType.SimpleTangent:
                    mat = Material.Instantiate(ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAINT));
                    break;
                case WordArtType.Crystal:
                    {
                        mat = Material.Instantiate(ObjectPool<Material>.Get(StringDefine.ART_CRYSTAL_MAIN_MAT));
                        // Crystal needs a CameraForOutLine on the text camera and adds one when
                        // the camera exists without it.
                        if (Text3DSetting.TextCamera != null)
                        {
                            if (Text3DSetting.TextCamera.GetComponent<CameraForOutLine>() == null)
                            {
                                Text3DSetting.TextCamera.gameObject.AddComponent<CameraForOutLine>();
                            }
                        }
                    }
                    break;
            }
            return mat;
        }

        /// <summary>
        /// 纹理缩放大小处理
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="material"></param>
        private static void ScaleTexture(string propertyName, float width, float height, Material material, Vector2 scale)
        {
            // Skipped when the shader lacks the property or no texture is assigned, so materials
            // without these slots do not fail.
            if (material.HasProperty(propertyName))
            {
                Texture texture = material.GetTexture(propertyName);
                if (texture != null)
                {
                    // The scale is given in texture pixels per text unit, times the extra factor
                    // in each axis.
                    material.SetTextureScale(propertyName, new Vector2(width / texture.width * scale.x, height / texture.height * scale.y));
                }
            }
        }

        /// <summary>
        /// 当前行是否拥有上标
        /// </summary>
        /// <param name="combineTextInfo"></param>
        /// <param name="richtextInfosIndex"></param>
        /// <param name="wordInfo"></param>
        /// <returns></returns>
        private static bool IsUnserLineHaveSup(CombineTextInfo combineTextInfo, int richtextInfosIndex, WordInfo wordInfo)
        {
            // The result starts true only for a superscript word (positive sup/sub offset). It
            // then checks the adjacent recorded neighbours on both sides. An underlined or
            // hyperlinked neighbour with offset 0 turns it false, a superscript one keeps it true,
            // and the scan stops at the first non-underlined, non-adjacent or non-superscript
            // neighbour. Example: underlined "x²" gives false for '²'; a lone underlined
            // superscript gives true.
            bool isUnderlineSup = (wordInfo.supSubOffsetPercent > 0);
            int currentIndex = wordInfo.index;
            if (isUnderlineSup)
            {
                // A neighbour counts as adjacent only if its word index is exactly as far from
                // this word's index as its list position is.
                for (int i = richtextInfosIndex - 1; i >= 0; i--)
                {
                    var richInfo = combineTextInfo.richTextInfos[i];
                    if (richInfo.wordInfo.index + richtextInfosIndex - i == currentIndex)
                    {
                        if (richInfo.wordInfo.isUnderline || richInfo.wordInfo.hasHyperlink)
                        {
                            if (richInfo.wordInfo.supSubOffsetPercent > 0)
                            {
                                isUnderlineSup = true;
                            }
                            else
                            {
                                // A subscript neighbour ends the scan without changing the result;
                                // a neighbour with offset 0 ends it and sets false.
                                if (richInfo.wordInfo.supSubOffsetPercent >= 0)
                                    isUnderlineSup = false;
                                break;
                            }
                        }
                        else break;
                    }
                    else break;
                }
            }

            // The forward scan runs only if the backward scan left the result true.
            if (isUnderlineSup)
            {
                for (int i = richtextInfosIndex + 1; i < combineTextInfo.richTextInfos.Count; i++)
                {
                    var richInfo = combineTextInfo.richTextInfos[i];
                    if (richInfo.wordInfo.index - i + richtextInfosIndex == currentIndex)
                    {
                        if (richInfo.wordInfo.isUnderline || richInfo.wordInfo.hasHyperlink)
                        {
                            if (richInfo.wordInfo.supSubOffsetPercent > 0)
                            {
                                isUnderlineSup = true;
                            }
                            else
                            {
                                if (richInfo.wordInfo.supSubOffsetPercent >= 0)
                                    isUnderlineSup = false;
                                break;
                            }
                        }
                        else break;
                    }
                    else break;
                }
            }

            return isUnderlineSup;
        }

        internal static Color32 CalcFillingColor(CharHyperlinkInfo hyperlinkInfo, Filling filling, bool haveWordArt, bool hasOutline, Color32 outlineColor)
        {
            Color32 fillingColor;
            // With word art, a fill of type None keeps its own colour and every other type gives
            // white, so the word-art material shows unchanged.
            if (haveWordArt)
            {
                fillingColor = (filling.fillingType == FillingType.None ? filling.color : new Color32(255, 255, 255, 255));
            }
            else
            {
                // Without word art: None gives transparent black, TrueColor gives the outline
                // colour for outline vertices and the fill colour otherwise, and gradient or
                // texture fills give white so the material texture shows through.
                switch (filling.fillingType)
                {
                    case FillingType.None:
                        fillingColor = new Color32(0, 0, 0, 0);
                        break;
                    case FillingType.TrueColor:
                        {
                            fillingColor = hasOutline ? outlineColor : filling.color;
                        }
                        break;
                    default:
                        fillingColor = new Color32(255, 255, 255, 255);
                        break;
                }
            }
            // Hyperlinks replace the colour with the clicked or normal link colour, and an alpha
            // of 0 in either means the CharHyperlinkInfo default.
            if (hyperlinkInfo.hasHyperlink)
            {
                if (hyperlinkInfo.isClicked)
                {
                    if (hyperlinkInfo.clickColor.a == 0)
                    {
                        fillingColor = CharHyperlinkInfo.ClickedColor;
                    }
                    else
                    {
                        fillingColor = hyperlinkInfo.clickColor;
                    }
                }
                else
                {
                    if (hyperlinkInfo.normalColor.a == 0)
                    {
                        fillingColor = CharHyperlinkInfo.NormalColor;
                    }
                    else
                    {
                        fillingColor = hyperlinkInfo.normalColor;
                    }
                }
            }
            return fillingColor;
        }

        /// <summary>
        /// 获取文字OutLine的材质
        /// </summary>
        /// <param name="haveWordArt"></param>
        /// <param name="wordType"></param>
        /// <param name="hasHyperlink"></param>
        /// <returns></returns>
        private static string GetWordArtEdgeMatName(bool haveWordArt, WordArtType wordType, bool hasHyperlink)
        {
            // Only Neon, Crystal and SimpleTangent without a hyperlink have their own edge
            // material; everything else, and no word art, uses the plain edge material.
            if (haveWordArt)
            {
                switch (wordType)
                {
                    case WordArtType.None:
                        break;
                    case WordArtType.Magma:
                        break;
                    case WordArtType.Neon:
                        return StringDefine.ART2_NEON_EDGE_MAT;
                    case WordArtType.Crystal:
                        return StringDefine.ART_CRYSTAL_MAIN_MAT;
                    case WordArtType.Filling:
                        break;
                    case WordArtType.SimpleTangent:
                        if (!hasHyperlink)
                            return StringDefine.ART_SIMPLE_TANGENT_EDGE_MAT;
                        break;
                }
            }

            return StringDefine.EDGE_MAT;
        }

        /// <summary>
        /// 得到一个Mat的Tris，如果没有添加一个，返回空
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="filling">颜色填充属性</param>
        /// <param name="textInfo">解析的富文本后的文本，主要用于获取单个字符的行数</param>
        /// <param name="lineIndex">行数</param>
        /// <param name="haveWordArt">文本是否拥有艺术字效果</param>
        /// <param name="matPath">材质的路径</param>
        /// <param name="mainMat">参考的传入材质，如果该属性没有意义，可不传</param>
        /// <param name="gradientMat"></param>
        /// <param name="textureMat"></param>
        /// <returns></returns>
        private static List<int> GetTrisByMat(List<MaterialInfo> mats, Filling filling, TextObjectInfo textInfo, int lineIndex, bool haveWordArt, string matPath, ref Material mainMat, Dictionary<GradientColor, LineMaterialInfo> gradientMat, Dictionary<FillingTexture, LineMaterialInfo> textureMat)
        {
            // A gradient or texture fill gets a material keyed by that fill. None, TrueColor, a
            // null fill or word art use the plain material for matPath, and true colours come from
            // vertex colours.
            if (filling != null && !haveWordArt)
            {
                switch (filling.fillingType)
                {
                    case FillingType.None:
                        return GetTrisByMat(mats, matPath, ref mainMat);
                    case FillingType.TrueColor:
                        break;
                    case FillingType.GradientColor:
                        return GetTrisByGradient(mats, filling.gradientColor, matPath, textInfo, lineIndex, gradientMat);
                    case FillingType.Texture:
                        return GetTrisByTexture(mats, filling.texture, matPath, textInfo, lineIndex, textureMat);
                }
            }

            // Also reached for TrueColor, which breaks out of the switch.
            return GetTrisByMat(mats, matPath, ref mainMat);
        }


        /// <summary>
        /// 得到一个Mat的Tris，如果没有添加一个，返回空
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="matPath"></param>
        /// <param name="mainMat">参考的材质</param>
        /// <returns></returns>
        private static List<int> GetTrisByMat(List<MaterialInfo> mats, string matPath, ref Material mainMat)
        {
            // Returns the submesh already using this exact material instance in the batch.
            // Otherwise it appends a new submesh, so glyphs with the same material share one
            // submesh per batch.
            if (mainMat != null)
            {
                for (int i = 0; i < mats.Count; i++)
                {
                    if (mats[i].mat == mainMat)
                    {
                        return mats[i].tris;
                    }
                }
            }

            // With no material given, a copy of the pooled material at matPath is made and
            // returned through ref, so the caller can cache that copy with AddMatToList. If the
            // pool has nothing, the submesh's material stays null.
            if (mainMat == null)
            {
                mainMat = ObjectPool<Material>.Get(matPath);
                if (mainMat != null)
                {
                    mainMat = Material.Instantiate(mainMat);
                }
            }

            // A known material that is not yet in this batch, for example after a split, gets a
            // new submesh entry that uses the same instance.
            MaterialInfo matinfo = new MaterialInfo();
            matinfo.mat = mainMat;
            matinfo.tris = new List<int>();
            mats.Add(matinfo);

            return matinfo.tris;
        }

        /// <summary>
        /// 根据艺术字类型得到相应的三角形列表
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="wordArtType"></param>
        /// <returns></returns>
        private static List<int> GetTrisByWordArt(List<MaterialInfo> mats, float textWidth, float textHeight, WordArtType wordArtType, Dictionary<WordArtType, Material> wordArtMat)
        {
            // Effect materials are cached per word-art type for the build, and each batch gets its
            // own submesh entry for them.
            Material mat;
            wordArtMat.TryGetValue(wordArtType, out mat);

            if (mat != null)
            {
                for (int i = 0; i < mats.Count; i++)
                {
                    if (mats[i].mat == mat)
                    {
                        return mats[i].tris;
                    }
                }
            }

            // The first use of a type creates its material with the text's real size for tiling
            // and caches it.
            if (mat == null)
            {
                mat = GetWordArtEffectMaterial(wordArtType, textWidth, textHeight);
                wordArtMat[wordArtType] = mat;
            }

            MaterialInfo matinfo = new MaterialInfo();
            matinfo.mat = mat;
            matinfo.tris = new List<int>();
            mats.Add(matinfo);

            return matinfo.tris;
        }

        /// <summary>
        /// 得到渐变带子的三角面列表
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="gradient"></param>
        /// <param name="matPath"></param>
        /// <param name="textInfo"></param>
        /// <param name="lineIndex"></param>
        /// <param name="gradientMat"></param>
        /// <returns></returns>
        private static List<int> GetTrisByGradient(List<MaterialInfo> mats, GradientColor gradient, string matPath, TextObjectInfo textInfo, int lineIndex, Dictionary<GradientColor, LineMaterialInfo> gradientMat)
        {
            // Reuses a cached gradient material when its colours match and it is marked repeat or
            // belongs to the same line. Materials created here are not marked repeat, so each line
            // with a gradient gets its own material.
            LineMaterialInfo mat = new LineMaterialInfo();

            foreach (var tm in gradientMat)
            {
                // The cache is scanned linearly with EqualGradientColor rather than looked up by
                // key, so separate but equal gradient objects still match.
                if ((tm.Value.repeat == true || (!tm.Value.repeat && lineIndex == tm.Value.lineIndex)) && Tools.EqualGradientColor(tm.Key, gradient))
                {
                    mat = tm.Value;
                    break;
                }
            }

            if (mat.mat != null)
            {
                for (int i = 0; i < mats.Count; i++)
                {
                    if (mats[i].mat == mat.mat)
                    {
                        return mats[i].tris;
                    }
                }
            }

            // A new gradient material is a copy of the pooled TEXT_3D_MAINT material with a
            // gradient texture, mapped to this one line by MaterialTextureAndAdjustUV.
            if (mat.mat == null)
            {
                mat = new LineMaterialInfo();
                var orgMaterial = ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAINT);
                if (orgMaterial != null)
                {
                    mat.mat = Material.Instantiate(orgMaterial);
                }

                mat.lineIndex = lineIndex;
                mat.repeat = false;
                MaterialTextureAndAdjustUV(textInfo, mat.mat, lineIndex, GradientColorUtility.GetLinearGradientColorTexture(gradient, 0, 32, 32), Align.UpLeft, false, Vector2.one, Vector2.zero);
                // Keyed by the gradient object, so another line using the same gradient object
                // replaces this entry.
                gradientMat[gradient] = mat;
            }

            MaterialInfo matinfo = new MaterialInfo();
            matinfo.mat = mat.mat;
            matinfo.tris = new List<int>();
            mats.Add(matinfo);

            return matinfo.tris;
        }

        /// <summary>
        /// 得到纹理的三角面列表
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="texture"></param>
        /// <param name="matPath"></param>
        /// <param name="textInfo"></param>
        /// <param name="lineIndex"></param>
        /// <param name="textureMat"></param>
        /// <returns></returns>
        private static List<int> GetTrisByTexture(List<MaterialInfo> mats, FillingTexture texture, string matPath, TextObjectInfo textInfo, int lineIndex, Dictionary<FillingTexture, LineMaterialInfo> textureMat)
        {
            // Reuses a cached texture material only for the same line and an equal texture
            // description.
            LineMaterialInfo mat = new LineMaterialInfo();

            foreach (var tm in textureMat)
            {
                if (lineIndex == tm.Value.lineIndex && Tools.EqualTexture(tm.Key, texture))
                {
                    if (_poolLoadingTexture.ContainsKey(matPath))
                    {
                        var fillingMat = new FillingTextureMaterial() { mat = mat.mat, lineIndex = mat.lineIndex, repeat = texture.repeat, path = texture.path, align = texture.align, offset = texture.offset, scale = texture.scale };
                        _poolLoadingTexture[matPath].Add(fillingMat);
                    }

                    mat = tm.Value;
                    break;
                }
            }

            // A cached material already in this batch returns its submesh; otherwise a submesh
            // entry is added at the end.
            if (mat.mat != null)
            {
                for (int i = 0; i < mats.Count; i++)
                {
                    if (mats[i].mat == mat.mat)
                    {
                        return mats[i].tris;
                    }
                }
            }

            // A new texture material is copied from the pooled material at matPath and tinted with
            // the fill's alpha through _Color.
            if (mat.mat == null)
            {
                mat = new LineMaterialInfo();
                var orgMaterial = ObjectPool<Material>.Get(matPath);
                if (orgMaterial != null)
                {
                    mat.mat = Material.Instantiate(orgMaterial);
                }

                mat.lineIndex = lineIndex;
                mat.repeat = texture.repeat;

                // The texture is searched for in ObjectPool, then TexturePool (which also
                // registers it on textInfo), then textInfo's own textures; only then is a file
                // load started.
                var textureCache = ObjectPool<Texture2D>.Get(texture.path);
                if (textureCache == null)
                {
                    if (TexturePool.GetTexture(texture.path, out textureCache))
                    {
                        textInfo.AddTexture(texture.path, textureCache);
                        MaterialTextureAndAdjustUV(textInfo, mat.mat, lineIndex, textureCache, texture.align, texture.repeat, texture.scale, texture.offset);
                    }
                    else if (textInfo.GetTexture(texture.path, out textureCache))
                    {
                        MaterialTextureAndAdjustUV(textInfo, mat.mat, lineIndex, textureCache, texture.align, texture.repeat, texture.scale, texture.offset);
                    }
                    else
                    {
                        var tempMat = new FillingTextureMaterial()
                        {
                            mat = mat.mat,
                            lineIndex = mat.lineIndex,
                            repeat = mat.repeat,
                            path = texture.path,
                            scale = texture.scale,
                            align = texture.align,
                            offset = texture.offset
                        };
                        // On Windows players and editors the file is loaded right away; elsewhere
                        // a coroutine task loads it, and the material shows its texture once the
                        // load finishes.
                        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                        {
                            SetMaterialTextureOnWindows(textInfo, tempMat);
                        }
                        else
                        {
                            ND3DPPTCommon.Task.CreateTask(SetMaterialTexture(textInfo, tempMat), true);
                        }

                    }
                }
                else
                {
                    MaterialTextureAndAdjustUV(textInfo, mat.mat, lineIndex, textureCache, texture.align, texture.repeat, texture.scale, texture.offset);
                }

                // Alpha comes from the fill; colour stays white so vertex colours and texture
                // decide the tint.
                mat.mat.SetColor("_Color", new Color(1, 1, 1, texture.alpha));

                // Stored under the fill object for the rest of the build.
                textureMat[texture] = mat;
            }

            MaterialInfo matinfo = new MaterialInfo();
            matinfo.mat = mat.mat;
            matinfo.tris = new List<int>();
            mats.Add(matinfo);

            return matinfo.tris;
        }

        /// <summary>
        /// Assigns the texture and sets its tiling and offset from the text direction and whether
        /// the texture repeats across the whole text or is fitted to one line. The shader rotation
        /// is then set to 0, 90 or 270 to match.
        /// </summary>
        private static void MaterialTextureAndAdjustUV(TextObjectInfo textInfo, Material mat, int lineIndex, Texture2D texture, Align align, bool repeat, Vector2 textureScale, Vector2 textureOffset)
        {
            mat.SetTexture("_MainTex", texture);

            var alignRatio = GetAlignRatio(align);

            // The user scale is inverted, with 0 read as 1. Example: a scale of 2 gives a ratio of
            // 0.5, so half as many tiles appear.
            var textureScaleRatio = new Vector2(textureScale.x == 0 ? 1 : 1 / textureScale.x, textureScale.y == 0 ? 1 : 1 / textureScale.y);

            switch (textInfo.textDirection)
            {
                case TextDirection.Horizontal:
                    {
                        Vector2 scale = Vector2.one;
                        Vector2 offset = Vector2.zero;
                        // Repeat mode tiles across the whole text. Example: real width 400,
                        // texture width 100 and scale 1 give 4 tiles across.
                        if (repeat)
                        {
                            var info = textInfo.lineInfos[lineIndex];
                            scale.x = textInfo.realWidth / texture.width * textureScaleRatio.x;
                            scale.y = textInfo.realHeight / texture.height * textureScaleRatio.y;
                            // Horizontal offsets are measured from the smallest left gap of any
                            // line, so every line's texture starts from the same left edge.
                            float minLineLeft = float.MaxValue;
                            for (int i = 0; i < textInfo.lineInfos.Count; i++)
                            {
                                if (textInfo.lineInfos[i].lineLeftEmpty < minLineLeft)
                                {
                                    minLineLeft = textInfo.lineInfos[i].lineLeftEmpty;
                                }
                            }
                            // CalcTextureOffset aligns the tiling to this line's width and left
                            // gap plus the user offset, with the align ratio in x.
                            offset.x = CalcTextureOffset(textInfo.realWidth, texture.width / textureScaleRatio.x, info.width, info.lineLeftEmpty - minLineLeft + textureOffset.x, alignRatio.x);

                            // offsetY is the distance from the bottom of the text to the bottom of
                            // this line: the real height minus every line up to and including this
                            // one.
                            var offsetY = textInfo.realHeight;
                            for (int i = 0; i <= lineIndex; i++)
                            {
                                offsetY -= textInfo.lineInfos[i].height;
                            }
                            offset.y = CalcTextureOffset(textInfo.realHeight, texture.height / textureScaleRatio.y, info.height, offsetY + textureOffset.y, alignRatio.y);
                        }
                        else
                        {
                            var heigth = 0f;
                            for (int i = lineIndex + 1; i < textInfo.lineInfos.Count; i++)
                            {
                                heigth += textInfo.lineInfos[i].height;
                            }
                            // The fractional part of the height below, measured in line heights,
                            // sets how far the texture band must slide to land on this line.
                            var temp = heigth / textInfo.lineInfos[lineIndex].height;
                            offset.y = Mathf.CeilToInt(temp) - temp;
                            scale.y = textInfo.realHeight / textInfo.lineInfos[lineIndex].height;
                        }


                        mat.SetTextureScale("_MainTex", scale);
                        mat.SetTextureOffset("_MainTex", offset);

                        SetTextureRotate(mat, 0);
                    }
                    break;
                // The vertically laid-out directions swap the roles of texture width and height,
                // stack lines along x and rotate the shader by 90°.
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Accumulation:
                    {
                        Vector2 scale = Vector2.one;
                        Vector2 offset = Vector2.zero;

                        if (repeat)
                        {
                            var info = textInfo.lineInfos[lineIndex];
                            scale.x = textInfo.realWidth / texture.height * textureScaleRatio.y;
                            scale.y = textInfo.realHeight / texture.width * textureScaleRatio.x;
                            var offsetX = textInfo.realWidth;
                            for (int i = 0; i <= lineIndex; i++)
                            {
                                offsetX -= textInfo.lineInfos[i].height;
                            }
                            offset.x = CalcTextureOffset(textInfo.realWidth, texture.height / textureScaleRatio.y, info.height, offsetX + textureOffset.y, alignRatio.y);
                            float minLineLeft = float.MaxValue;
                            for (int i = 0; i < textInfo.lineInfos.Count; i++)
                            {
                                if (textInfo.lineInfos[i].lineLeftEmpty < minLineLeft)
                                {
                                    minLineLeft = textInfo.lineInfos[i].lineLeftEmpty;
                                }
                            }
                            // Along the line the offset is measured from the top, using the
                            // negated x align ratio.
                            offset.y = CalcTextureOffset(textInfo.realHeight, texture.width / textureScaleRatio.x, info.width, textInfo.realHeight - (info.lineLeftEmpty - minLineLeft) - textureOffset.x, -alignRatio.x);
                        }
                        else
                        {
                            // Per-line mode sums the heights of the following lines along x, as
                            // the horizontal case does along y.
                            var width = 0f;
                            for (int i = lineIndex + 1; i < textInfo.lineInfos.Count; i++)
                            {
                                width += textInfo.lineInfos[i].height;
                            }
                            scale.x = textInfo.realWidth / textInfo.lineInfos[lineIndex].height;
                            var temp = width / textInfo.lineInfos[lineIndex].height;
                            offset.x = Mathf.CeilToInt(temp) - temp;
                        }

                        mat.SetTextureScale("_MainTex", scale);
                        mat.SetTextureOffset("_MainTex", offset);

                        SetTextureRotate(mat, 90);
                    }
                    break;
                // Rotate270 counts lines from the other side, so the offset sums lines up to this
                // one and uses the negated y align ratio.
                case TextDirection.Rotate270:
                    {
                        Vector2 scale = Vector2.one;
                        Vector2 offset = Vector2.zero;

                        if (repeat)
                        {
                            var info = textInfo.lineInfos[lineIndex];
                            scale.x = textInfo.realWidth / texture.height * textureScaleRatio.y;
                            scale.y = textInfo.realHeight / texture.width * textureScaleRatio.x;

                            var offsetX = 0f;
                            for (int i = 0; i <= lineIndex; i++)
                            {
                                offsetX += textInfo.lineInfos[i].height;
                            }
                            // The user offset in y is subtracted here rather than added, because
                            // the axis is reversed.
                            offset.x = CalcTextureOffset(textInfo.realWidth, texture.height / textureScaleRatio.y, info.height, offsetX - textureOffset.y, -alignRatio.y);
                            float maxLineRight = float.MaxValue;
                            for (int i = 0; i < textInfo.lineInfos.Count; i++)
                            {
                                if (textInfo.lineInfos[i].lineLeftEmpty < maxLineRight)
                                {
                                    maxLineRight = textInfo.lineInfos[i].lineLeftEmpty;
                                }
                            }
                            offset.y = CalcTextureOffset(textInfo.realHeight, texture.width / textureScaleRatio.x, info.width, info.lineLeftEmpty - maxLineRight + textureOffset.x, alignRatio.x);
                        }
                        else
                        {
                            var width = 0f;
                            for (int i = 0; i < lineIndex; i++)
                            {
                                width += textInfo.lineInfos[i].height;
                            }
                            scale.x = textInfo.realWidth / textInfo.lineInfos[lineIndex].height;
                            offset.x = width / textInfo.lineInfos[lineIndex].height;
                            // Only the fractional part matters, because whole tiles repeat.
                            offset.x = 1 - (offset.x - Mathf.FloorToInt(offset.x));
                        }

                        mat.SetTextureScale("_MainTex", scale);
                        mat.SetTextureOffset("_MainTex", offset);

                        SetTextureRotate(mat, 270);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All lengths are first divided by the container size. The result works out to 1 -
        /// padding/textureSize + align × (1 - drawWidth/textureSize).
        /// </summary>
        private static float CalcTextureOffset(float containerWidth, float textureSize, float drawAreaWidth, float drawAreaPadding, float alignRatio)
        {
            // Example: container 400, texture 100, padding 50, align 0 give (0.25 - 0.125) / 0.25
            // = 0.5.
            float librScale = textureSize / containerWidth;
            float libpRatio = drawAreaPadding / containerWidth;
            float v = (librScale - libpRatio) / librScale;
            float drawScale = drawAreaWidth / containerWidth;
            // Align moves the offset by the part of the texture not covered by the draw area.
            // Example: texture 100, draw width 80 and align 0.5 add 0.5 × 0.2 = 0.1.
            v += (librScale - drawScale) * alignRatio / librScale;

            return v;
        }

        /// <summary>
        /// 获取比率
        /// </summary>
        /// <param name="align"></param>
        /// <returns></returns>
        private static Vector2 GetAlignRatio(Align align)
        {
            // The y ratio is 1 for the top row and 0 for the bottom row. UpLeft and any unknown
            // value give (0,1).
            Vector2 ret;
            switch (align)
            {
                case Align.UpLeft:
                default:
                    {
                        ret.x = 0;
                        ret.y = 1;
                        break;
                    }
                case Align.Up:
                    {
                        ret.x = 0.5f;
                        ret.y = 1;
                        break;
                    }
                case Align.UpRight:
                    {
                        ret.x = 1;
                        ret.y = 1;
                        break;
                    }
                case Align.Left:
                    {
                        ret.x = 0;
                        ret.y = 0.5f;
                        break;
                    }
                case Align.Center:
                    {
                        ret.x = 0.5f;
                        ret.y = 0.5f;
                        break;
                    }
                case Align.Right:
                    {
                        ret.x = 1;
                        ret.y = 0.5f;
                        break;
                    }
                case Align.LowerLeft:
                    {
                        ret.x = 0;
                        ret.y = 0;
                        break;
                    }
                case Align.Lower:
                    {
                        ret.x = 0.5f;
                        ret.y = 0;
                        break;
                    }
                case Align.LowerRight:
                    {
                        ret.x = 1;
                        ret.y = 0;
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Converts degrees to radians for shaders with a _Radians property (90 gives about
        /// 1.5708); other materials are left unchanged.
        /// </summary>
        private static void SetTextureRotate(Material mat, float angle)
        {
            if (mat != null)
            {
                if (mat.HasProperty("_Radians"))
                {
                    mat.SetFloat("_Radians", angle * Mathf.Deg2Rad);
                }
            }
        }

        /// <summary>
        /// 从列表中根据下标得到材质
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="matPath"></param>
        /// <returns></returns>
        private static Material GetMatFromList(List<MaterialInfo> mats, string matPath)
        {
            // Returns the first cached material stored under this path, or null so the caller will
            // create one.
            if (mats != null)
            {
                for (int j = 0; j < mats.Count; j++)
                {
                    if (mats[j].matPath == matPath)
                    {
                        return mats[j].mat;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 将一个字符材质添加都一个列表
        /// </summary>
        /// <param name="mats"></param>
        /// <param name="mat"></param>
        /// <param name="matPath"></param>
        private static void AddMatToList(List<MaterialInfo> mats, Material mat, string matPath)
        {
            // The first material stored for a path wins, and null materials are never cached, so a
            // failed pool lookup is tried again next time.
            if (mats != null && mat != null)
            {
                var have = false;
                for (int j = 0; j < mats.Count; j++)
                {
                    if (mats[j].matPath == matPath)
                    {
                        have = true;
                        break;
                    }
                }

                // When the path is already present the new material is not stored.
                if (!have)
                {
                    MaterialInfo matinfo = new MaterialInfo();
                    matinfo.mat = mat;
                    matinfo.matPath = matPath;
                    mats.Add(matinfo);
                }
            }
        }

        /// <summary>
        /// Texture path mapped to the materials waiting for it. An entry exists only while a file
        /// load for that path is running, and all of its materials get the texture when the load
        /// finishes.
        /// </summary>
        private static Dictionary<string, List<FillingTextureMaterial>> _poolLoadingTexture = new Dictionary<string, List<FillingTextureMaterial>>();

        /// <summary>
        /// Holds what MaterialTextureAndAdjustUV needs to map the texture once it has loaded.
        /// </summary>
        private struct FillingTextureMaterial
        {
            public Material mat;
            public int lineIndex;
            public bool repeat;
            public string path;
            public Vector2 scale;
            public Align align;
            public Vector2 offset;
        }
        /// <summary>
        /// Loads the texture file synchronously and applies it to every material queued for its
        /// path. The queue entry is removed afterwards.
        /// </summary>
        private static void SetMaterialTextureOnWindows(TextObjectInfo textInfo, FillingTextureMaterial fillingMat)
        {

            // A null path is logged and nothing is queued.
            if (fillingMat.path == null)
            {
                Log.LogError("FlyingText: FillingTexture path is null.");
                return;
            }
            // ConvertPath may rewrite the file path, but the queue key stays the original path, so
            // lookups from other calls still match.
            string path = fillingMat.path;
            if (Text3DSetting.ConvertPath != null)
            {
                path = Text3DSetting.ConvertPath(path);
            }
            // The material is queued under its path before loading, so the apply step also reaches
            // this material.
            if (_poolLoadingTexture.ContainsKey(fillingMat.path))
            {
                _poolLoadingTexture[fillingMat.path].Add(fillingMat);
            }
            else
            {
                _poolLoadingTexture[fillingMat.path] = new List<FillingTextureMaterial>();
                _poolLoadingTexture[fillingMat.path].Add(fillingMat);
            }
            // On Windows the raw bytes are decoded through IlLoader; elsewhere WWWUtility loads
            // the texture synchronously, and a failed load leaves the materials untextured.
            if (PlatformUtility.IsWindows)
            {
                try
                {
                    var source = System.IO.File.ReadAllBytes(path);
                    Texture2D tempTexture2D;
                    if (IlLoader.LoadTexture2DFromByteArray(source, source.Length, out tempTexture2D))
                    {
                        SetMaterialTexture(textInfo, fillingMat, tempTexture2D);
                    }
                    else
                    {
                        Log.LogError("Can't load texture. Texture path is " + path);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e);
                }
            }
            else
            {
                // A null result is ignored without logging.
                var tex = WWWUtility.LoadTextureSync(path);
                if (tex != null)
                    SetMaterialTexture(textInfo, fillingMat, tex);
            }

            // The load has finished, so the path no longer counts as pending.
            if (_poolLoadingTexture.ContainsKey(fillingMat.path))
            {
                _poolLoadingTexture.Remove(fillingMat.path);
            }
        }
        /// <summary>
        /// Coroutine variant. If a load for the same path is already running, the material only
        /// joins its queue, and the running load applies the texture to it.
        /// </summary>
        private static IEnumerator SetMaterialTexture(TextObjectInfo textInfo, FillingTextureMaterial fillingMat)
        {
            var path = fillingMat.path;

            if (Text3DSetting.ConvertPath != null)
            {
                path = Text3DSetting.ConvertPath(path);
            }

            // Joining an existing queue ends this coroutine at once.
            if (_poolLoadingTexture.ContainsKey(fillingMat.path))
            {
                _poolLoadingTexture[fillingMat.path].Add(fillingMat);
                yield break;
            }

            _poolLoadingTexture[fillingMat.path] = new List<FillingTextureMaterial>();
            _poolLoadingTexture[fillingMat.path].Add(fillingMat);

            if (!path.StartsWith("file:///"))
            {
                path = "file:///" + path;
            }

            // Yielding the WWW suspends the coroutine until the request completes.
            WWW www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                SetMaterialTexture(textInfo, fillingMat, www.texture);
            }
            else
            {
                Log.LogError(www.error);
            }

            // The queue entry is removed whether or not the load succeeded.
            if (_poolLoadingTexture.ContainsKey(fillingMat.path))
            {
                _poolLoadingTexture.Remove(fillingMat.path);
            }
        }

        /// <summary>
        /// Applies a loaded texture to every non-null material queued for its path. It then
        /// registers the texture with textInfo and TexturePool so later builds find it without
        /// loading.
        /// </summary>
        private static void SetMaterialTexture(TextObjectInfo textInfo, FillingTextureMaterial fillingMat, Texture2D texture)
        {
            if (texture != null && textInfo != null)
            {
                List<FillingTextureMaterial> fillingList = null;
                _poolLoadingTexture.TryGetValue(fillingMat.path, out fillingList);

                // With no queue entry for the path nothing is applied or registered.
                if (fillingList != null)
                {
                    for (int i = 0; i < fillingList.Count; i++)
                    {
                        if (fillingList[i].mat != null)
                        {
                            MaterialTextureAndAdjustUV(textInfo, fillingList[i].mat, fillingList[i].lineIndex, texture, fillingList[i].align, fillingList[i].repeat, fillingList[i].scale, fillingList[i].offset);
                        }
                    }

                    // Registration happens once per load, not once per queued material.
                    textInfo.AddTexture(fillingMat.path, texture);

                    TexturePool.AddTexture(fillingMat.path, texture);
                }
            }
        }

        /// <summary>
        /// 2D glyphs never get separate edges. 3D glyphs get them when the outline is expanded,
        /// when the text asks for separate edges, or when any word art other than Filling is set.
        /// </summary>
        private static bool IsSeperateEdge(TextObjectInfo textInfo, WordInfo wordInfo)
        {
            var isSeperateEdge = (!wordInfo.glyphData.isText2D && ((wordInfo.outlineFilling.expand > 0) || textInfo.separateEdge || (wordInfo.wordArtType != WordArtType.None && wordInfo.wordArtType != WordArtType.Filling)));
            return isSeperateEdge;
        }

        /// <summary>
        /// Only for IndentWhenOverflowed: sums the line heights and, while they do not fit the box
        /// with padding, scales every font size by 0.93, runs the layout conversion again and
        /// checks again. totalScale builds up across the recursion: after two shrinks it is 0.8649.
        /// </summary>
        private static void TryIndent(ref Attribute attribute, float totalScale)
        {
            if (attribute.textAdaption == TextAdaption.IndentWhenOverflowed)
            {
                // Lines with fixed spacing keep their top and bottom padding unscaled; only their
                // content height is multiplied by the scale already applied.
                float totalHeigth = 0;
                for (int i = 0; i < attribute.lineInfos.Count; i++)
                {
                    if (attribute.lineInfos[i].fixedLineSpacing)
                    {
                        totalHeigth += attribute.lineInfos[i].paddingTop + attribute.lineInfos[i].paddingBottom;
                        totalHeigth += (attribute.lineInfos[i].height - attribute.lineInfos[i].paddingTop - attribute.lineInfos[i].paddingBottom) * totalScale;
                    }
                    else
                    {
                        totalHeigth += attribute.lineInfos[i].height;
                    }
                }

                // Vertical texts stack lines along the width, so they are compared with textWidth
                // plus horizontal padding; other texts with textHeight plus vertical padding.
                bool flag = false;

                if (FlyingText.IsVertical(attribute.textDirection))
                {
                    flag = totalHeigth + attribute.padding.Horizontal > attribute.textWidth;
                }
                else
                {
                    flag = totalHeigth + attribute.padding.Vertical > attribute.textHeight;
                }

                // Example: three 40-high lines (120) in a 100-high box with no padding overflow,
                // so sizes shrink by 7% and the check runs again.
                if (flag)
                {
                    // Both the default size and every character's own size are scaled, so styled
                    // runs shrink together.
                    totalScale *= 0.93f;
                    RichInfo info = attribute.richInfo;
                    info.size = info.size * 0.93f;
                    for (int j = 0; j < attribute.paragraphInfo.Count; j++)
                    {
                        for (int k = 0; k < attribute.paragraphInfo[j].charInfos.Count; k++)
                        {
                            info = attribute.paragraphInfo[j].charInfos[k].richInfo;
                            info.size = info.size * 0.93f;
                        }
                    }

                    // Conversion must run again so the line heights read on the next pass reflect
                    // the smaller sizes.
                    TextDataConversionUtility.Conversion(ref attribute);

                    // The next pass continues from the scale already applied.
                    TryIndent(ref attribute, totalScale);
                }
            }
        }

        /// <summary>
        /// Builds background highlight meshes for characters with a non-clear background colour,
        /// sending runs to GenerateHighlight when the colour changes or the run ends. Existing
        /// highlight objects are reused in order, and any left over are destroyed. Null text info
        /// or paragraphs are logged and ignored.
        /// </summary>
        internal static void Generate3DTextHighlightColor(TextObjectInfo textObjectInfo)
        {
            if (textObjectInfo == null)
            {
                Debug.LogError("Can't Generate3DTextHighlightColor, because textObjectInfo is null.");
                return;
            }

            if (textObjectInfo.paragraphInfo == null)
            {
                Debug.LogError("Can't Generate3DTextHighlightColor, because textObjectInfo.paragraphInfo is null.");
                return;
            }

            // tempIndex counts how many existing highlight children have been reused so far.
            var tempIndex = 0;
            Transform[] tempTranArray = null;
            // The existing HightlightRoot children are snapshotted before any new highlight is
            // added.
            Transform temTran = textObjectInfo.transform.Find(string.Format("{0}/{1}", TextRoot, HightlightRoot));

            if (temTran != null)
            {
                tempTranArray = new Transform[temTran.childCount];
                for (int i = 0; i < tempTranArray.Length; i++)
                {
                    tempTranArray[i] = temTran.GetChild(i);
                }
            }


            // Character indices are made text-wide by adding the character counts of earlier
            // paragraphs. Example: paragraphs of 5 and 3 characters put index 1 of the second
            // paragraph at 6.
            var prevColor = (Color32)Color.clear;
            int startIndex = int.MinValue + 1;
            var prevCharIndex = 0;
            bool isFinish = false;

            // prevCharIndex grows by each paragraph's character count once that paragraph is done.
            for (int i = 0; i < textObjectInfo.paragraphInfo.Count; i++)
            {
                var charCount = textObjectInfo.paragraphInfo[i].charCount;

                for (int j = 0; j < charCount; j++)
                {
                    CharInfo charInfo = textObjectInfo.paragraphInfo[i].charInfos[j];


                    // isFinish is true while a run of background-coloured characters is open;
                    // prevColor is its colour.
                    if (charInfo != null && charInfo.richInfo.backgroundColor != Color.clear)
                    {
                        if (!isFinish)
                        {
                            isFinish = true;
                            prevColor = charInfo.richInfo.backgroundColor;
                            startIndex = charInfo.index + prevCharIndex;
                        }

                        // A colour change closes the open run at the current character and records
                        // that character's index as the next start.
                        if (!ColorCompare(prevColor, charInfo.richInfo.backgroundColor))
                        {
                            isFinish = false;

                            GenerateHighlight(textObjectInfo, ref tempIndex, tempTranArray, ref temTran, startIndex, prevCharIndex, charInfo, prevColor);

                            startIndex = charInfo.index + prevCharIndex;
                        }
                    }
                    else
                    {
                        // A character without a background closes any open run.
                        if (isFinish)
                        {
                            isFinish = false;
                            GenerateHighlight(textObjectInfo, ref tempIndex, tempTranArray, ref temTran, startIndex, prevCharIndex, charInfo, prevColor);
                        }
                    }
                }

                prevCharIndex += charCount;
            }

            // A run still open at the end is closed with the last character of the last paragraph.
            if (isFinish)
            {
                isFinish = false;
                var endCharParagraphInfo = textObjectInfo.paragraphInfo[textObjectInfo.paragraphInfo.Count - 1];
                var endCharInfo = endCharParagraphInfo.charInfos[endCharParagraphInfo.charCount - 1];
                GenerateHighlight(textObjectInfo, ref tempIndex, tempTranArray, ref temTran, startIndex, prevCharIndex, endCharInfo, prevColor);
            }

            // Highlight objects beyond those reused this time are destroyed.
            if (tempTranArray != null)
            {
                for (; tempIndex < tempTranArray.Length; tempIndex++)
                {
                    GameObject.Destroy(tempTranArray[tempIndex].gameObject);
                }
            }
        }

        /// <summary>
        /// Creates HightlightRoot under TextRoot on first use, and hands the root back through ref
        /// so later runs reuse it.
        /// </summary>
        private static void GenerateHighlight(TextObjectInfo textObjectInfo, ref int index, Transform[] hightTranArray, ref Transform hightlightRoot, int recodeIndex, int prevCharIndex, CharInfo charInfo, Color32 color)
        {
            // The root is created lazily, so texts without highlights get no HightlightRoot.
            if (hightlightRoot == null)
            {
                hightlightRoot = new GameObject(HightlightRoot).transform;
                hightlightRoot.SetParent(textObjectInfo.transform.Find(TextRoot), false);
            }

            Transform temHightlight = null;
            // The next unused existing highlight object is handed over for reuse, and the shared
            // index moves forward.
            if (hightTranArray != null)
            {
                if (index < hightTranArray.Length)
                {
                    temHightlight = hightTranArray[index++];
                }
            }

            // The end index is the given character's text-wide index plus one. SetParent keeps the
            // world position the mesh builder gave it.
            GameObject go = GenerateHightlightMesh.HightlightWord(textObjectInfo, recodeIndex, charInfo.index + prevCharIndex + 1, temHightlight?.gameObject, color);

            // 设置父对象
            go.transform.SetParent(hightlightRoot, true);
        }

        /// <summary>
        /// Compares all four channels exactly, with no tolerance.
        /// </summary>
        private static bool ColorCompare(Color32 a, Color32 b)
        {
            return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        }

        /// <summary>
        /// Computes the shift added to vertex positions before planar UV mapping, so the texture is
        /// centred on the actual line extents rather than the box. An alignment correction is added
        /// unless the border adjusts automatically.
        /// </summary>
        internal static Vector2 UVPositionOffset(Attribute attribute)
        {
            Vector2 offset = Vector2.zero;
            // Horizontal and any other direction not listed use the default case, which measures
            // along x.
            switch (attribute.textDirection)
            {
                // The line reaching furthest right and the line starting furthest left are found.
                // x is half the difference between the right line's right gap plus overflow and
                // the left line's left gap.
                default:
                    {
                        float maxLineRight = Single.MinValue;
                        float minLineLeft = Single.MaxValue;
                        float lineLeft = attribute.lineInfos.Count > 0 ? Single.MaxValue : 0;
                        LineInfo maxLine = null;
                        LineInfo minLine = null;
                        for (int j = 0; j < attribute.lineInfos.Count; j++)
                        {
                            LineInfo line = attribute.lineInfos[j];
                            if (line.lineLeftEmpty < lineLeft)
                            {
                                lineLeft = line.lineLeftEmpty;
                            }
                            // The right extent includes the line's padding and overflow, so
                            // overflowing lines count.
                            if (line.positionX + line.paddingLeft + line.width + line.overflowSpaceWidth > maxLineRight)
                            {
                                maxLineRight = line.positionX + line.paddingLeft + line.width + line.overflowSpaceWidth;
                                maxLine = line;
                            }
                            if (line.positionX < minLineLeft)
                            {
                                minLineLeft = line.positionX;
                                minLine = line;
                            }
                        }
                        // With no lines both stay null and the offset stays zero.
                        if (maxLine != null && minLine != null)
                        {
                            offset.x = (maxLine.lineRightEmpty + maxLine.overflowSpaceWidth - minLine.lineLeftEmpty) * 0.5f;
                        }
                        break;
                    }

                // Vertical directions measure lines along y: the line with the highest y and the
                // one reaching lowest set a y offset from their gaps.
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Accumulation:
                    {
                        float maxLinePosition = Single.MinValue;
                        float minLinePosition = Single.MaxValue;
                        float lineLeft = attribute.lineInfos.Count > 0 ? Single.MaxValue : 0;
                        LineInfo maxLine = null;
                        LineInfo minLine = null;
                        for (int j = 0; j < attribute.lineInfos.Count; j++)
                        {
                            LineInfo line = attribute.lineInfos[j];
                            if (line.lineLeftEmpty < lineLeft)
                            {
                                lineLeft = line.lineLeftEmpty;
                            }
                            if (line.positionY > maxLinePosition)
                            {
                                maxLinePosition = line.positionY;
                                maxLine = line;
                            }
                            if (line.positionY - line.paddingLeft - line.width - line.overflowSpaceWidth < minLinePosition)
                            {
                                minLinePosition = line.positionY - line.paddingLeft - line.width + line.overflowSpaceWidth;
                                minLine = line;
                            }
                        }
                        if (maxLine != null && minLine != null)
                        {
                            offset.y = -(minLine.lineRightEmpty + minLine.overflowSpaceWidth - maxLine.lineLeftEmpty) * 0.5f;
                        }
                        break;
                    }
                // Rotate270 measures along y as well, but takes both gaps without overflow and
                // with the opposite pairing.
                case TextDirection.Rotate270:
                    {
                        float maxLineRight = Single.MinValue;
                        float minLineLeft = Single.MaxValue;
                        float lineLeft = attribute.lineInfos.Count > 0 ? Single.MaxValue : 0;
                        LineInfo maxLine = null;
                        LineInfo minLine = null;
                        for (int j = 0; j < attribute.lineInfos.Count; j++)
                        {
                            LineInfo line = attribute.lineInfos[j];
                            if (line.lineLeftEmpty < lineLeft)
                            {
                                lineLeft = line.lineLeftEmpty;
                            }
                            if (line.positionY + line.paddingLeft + line.width + line.overflowSpaceWidth > maxLineRight)
                            {
                                maxLineRight = line.positionY + line.paddingLeft + line.width + line.overflowSpaceWidth;
                                maxLine = line;
                            }
                            if (line.positionY < minLineLeft)
                            {
                                minLineLeft = line.positionY;
                                minLine = line;
                            }
                        }
                        if (maxLine != null && minLine != null)
                        {
                            offset.y = (minLine.lineRightEmpty - maxLine.lineLeftEmpty) * 0.5f;
                        }
                        break;
                    }
            }

            #region 根据分栏或对齐方式偏移行坐标

            // Skipped when the border adjusts automatically, since there is then no slack between
            // the content and the box.
            if (!attribute.isAutoAdjustBorder)
            {
                // Upper alignment uses the full slack, Middle half and Lower none; an unlisted
                // value counts as Upper.
                float alignFactor = 1.0f;
                //居中与靠下对齐，需要对水平方向下文字进行偏移校正
                switch (attribute.verticalAlign)
                {
                    case VerticalAlign.Upper:
                    case VerticalAlign.UpperCenter:
                        alignFactor = 1;
                        break;
                    case VerticalAlign.Middle:
                    case VerticalAlign.MiddleCenter:
                        alignFactor = 0.5f;
                        break;
                    case VerticalAlign.Lower:
                    case VerticalAlign.LowerCenter:
                        alignFactor = 0;
                        break;
                    default:
                        alignFactor = 1;
                        break;
                }

                // The slack is multiplied by the anchor ratio on the relevant axis. Example:
                // Horizontal with height 100, no padding, real height 60 and Middle gives 20, and
                // MiddleLeft's y ratio of -0.5 makes the correction -10.
                switch (attribute.textDirection)
                {
                    case TextDirection.Horizontal:
                        {
                            var slackSpace = (attribute.textHeight - attribute.padding.Vertical - attribute.realHeight) * alignFactor; //在x方向上的多余空间
                            var ratio = GetAnchorRatio(attribute.anchor);
                            // Because the ratio is 0 for Upper anchors, those anchors get no
                            // vertical correction whatever the alignment.
                            slackSpace *= ratio.y;
                            offset.y += slackSpace;
                        }
                        break;
                    case TextDirection.Rotate270:
                        {
                            var slackSpace = (attribute.textWidth - attribute.padding.Horizontal - attribute.realWidth) * alignFactor;//在y方向上的多余空间
                            var ratio = GetAnchorRatio(attribute.anchor);
                            slackSpace *= ratio.x;
                            offset.x += slackSpace;
                        }
                        break;
                    default:
                        {
                            var slackSpace = (attribute.textWidth - attribute.padding.Horizontal - attribute.realWidth) * alignFactor;//在y方向上的多余空间
                            var ratio = GetAnchorRatio(attribute.anchor);
                            slackSpace *= -ratio.x;
                            offset.x += slackSpace;
                        }
                        break;
                }
            }

            #endregion

            return offset;
        }
    }
}
