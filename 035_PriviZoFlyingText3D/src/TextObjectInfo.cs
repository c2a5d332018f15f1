/*
 * Holds a 3D text object's layout and style state as a Unity component, and maps screen positions
 * onto its laid-out words. Most public properties read and write through one Attribute value,
 * while the mesh lists, a bend helper and a per-object texture map sit on the component itself.
 * Hit testing runs as a chain. A screen point is cast as a ray from Text3DSetting.TextCamera onto
 * the plane of the last BoxCollider on the transform. GetMouseOverTextRatio turns the hit into
 * ratios across the padded box, GetWordByRatio turns those ratios into local offsets for each text
 * direction, and GetLineWord walks a line's words to pick one. OnEnable can schedule a deferred
 * rebuild, and OnDestroy unregisters the object from the shared pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using PriviZo.FlyingText3D.Bend;
using UnityEngine;

namespace PriviZo.FlyingText3D {
    /// <summary>
    /// 文本信息.
    /// </summary>
    public class TextObjectInfo : MonoBehaviour {
        /// <summary>
        /// Backing store for most properties below, which keep no state of their own. Replacing it
        /// through attribute or UpdateTextInfo changes all of those properties at once.
        /// </summary>
        private Attribute m_attribute;

        /// <summary>
        /// 文字Mesh信息.
        /// </summary>
        [NonSerialized]
        internal List<MeshObjectInfo> wordMeshObjectInfo;

        /// <summary>
        /// 特效文字Mesh信息
        /// </summary>
        [NonSerialized]
        internal List<MeshObjectInfo> richEffectMeshObjectInfo;

        internal GameObject textNumberObj;

        internal TextBendWhole textBend;

        /// <summary>
        /// 是否改变字体状态判断
        /// </summary>
        internal bool Font2DChange {
            // OnEnable reads this flag, and WaitRefreshText reads it again one frame later, so
            // clearing it in between stops the pending FlyingText.GetObject call.
            get { return m_attribute.Font2DChange; }
            set { m_attribute.Font2DChange = value; }
        }

        /// <summary>
        /// 文本.
        /// </summary>
        public string text {
            get { return m_attribute.text; }
            set { m_attribute.text = value; }
        }

        /// <summary>
        /// 行信息.
        /// </summary>
        public List<LineInfo> lineInfos {
            get { return m_attribute.lineInfos; }
        }

        /// <summary>
        /// 真实文本宽.
        /// </summary>
        public float realWidth {
            // This is the laid-out text extent, as opposed to width, which is the box size.
            // AutoAdjustBorder and GetWordByRatio compare the two.
            get { return m_attribute.realWidth; }
        }

        /// <summary>
        /// 真实文本高.
        /// </summary>
        public float realHeight {
            get { return m_attribute.realHeight; }
        }

        /// <summary>
        /// 增加的位置.
        /// </summary>
        public Vector3 addPos {
            get { return m_attribute.addPos; }
            set { m_attribute.addPos = value; }
        }

        /// <summary>
        /// 文本信息.
        /// </summary>
        public Attribute attribute {
            get { return m_attribute; }
            set { m_attribute = value; }
        }

        /// <summary>
        /// 富文本信息
        /// </summary>
        public RichInfo richInfo {
            get { return m_attribute.richInfo; }
            set { m_attribute.richInfo = value; }
        }

        /// <summary>
        /// 富文本中字体名字
        /// </summary>
        public string fontFamilyName {
            get { return m_attribute.richInfo.fontFamilyName; }
            set { m_attribute.richInfo.fontFamilyName = value; }
        }

        /// <summary>
        /// 富文本中字体大小
        /// </summary>
        public float fontSize {
            get { return m_attribute.richInfo.size; }
            set { m_attribute.richInfo.size = value; }
        }

        /// <summary>
        /// 字体颜色.
        /// </summary>
        public Color32 color {
            get { return m_attribute.richInfo.textFilling.color; }
            set { m_attribute.richInfo.textFilling.color = value; }
        }

        /// <summary>
        /// 字体背景色.
        /// </summary>
        public Color32 backColor {
            get { return m_attribute.backColor; }
            set { m_attribute.backColor = value; }
        }

        /// <summary>
        /// 是否有背景色.
        /// </summary>
        [Obsolete("Please use backColor.a replace.")]
        public bool hasBackColor {
            get { return m_attribute.hasBackColor; }
            set { m_attribute.hasBackColor = value; }
        }

        /// <summary>
        /// 字体是否粗体.
        /// </summary>
        public bool isBold {
            get { return m_attribute.richInfo.isBold; }
            set { m_attribute.richInfo.isBold = value; }
        }

        /// <summary>
        /// 字体是否斜体.
        /// </summary>
        public bool isItalic {
            get { return m_attribute.richInfo.isItalic; }
            set { m_attribute.richInfo.isItalic = value; }
        }

        /// <summary>
        /// 字体是否加阴影.
        /// </summary>
        public bool isShadow {
            get { return m_attribute.richInfo.isShadow; }
            set { m_attribute.richInfo.isShadow = value; }
        }

        /// <summary>
        /// 字体是否加删除线.
        /// </summary>
        public bool isStrike {
            get { return m_attribute.richInfo.isStrike; }
            set { m_attribute.richInfo.isStrike = value; }
        }

        /// <summary>
        /// 字体是否加下划线.
        /// </summary>
        public bool isUnderline {
            get { return m_attribute.richInfo.isUnderline; }
            set { m_attribute.richInfo.isUnderline = value; }
        }

        /// <summary>
        /// 文本方向.
        /// </summary>
        public TextDirection textDirection {
            get { return m_attribute.textDirection; }
            set { m_attribute.textDirection = value; }
        }

        /// <summary>
        /// 文本宽.
        /// </summary>
        public float width {
            get { return m_attribute.textWidth; }
            set {
                // The setter clamps to minSize: with minSize.x at 50, assigning 30 stores 50.
                // Changing minSize later does not re-clamp a width that is already stored.
                if (value < minSize.x) m_attribute.textWidth = minSize.x;
                else m_attribute.textWidth = value;
            }
        }

        /// <summary>
        /// 文本高.
        /// </summary>
        public float height {
            get { return m_attribute.textHeight; }
            set {
                // Same clamp against minSize.y. The getter returns the stored value unchanged.
                if (value < minSize.y) m_attribute.textHeight = minSize.y;
                else m_attribute.textHeight = value;
            }
        }

        /// <summary>
        /// 最大段落宽度.
        /// </summary>
        public float maxWidth {
            get { return m_attribute.maxWidth; }
            set { m_attribute.maxWidth = value; }
        }

        /// <summary>
        /// 文本厚度.
        /// </summary>
        public float depth {
            get { return m_attribute.richInfo.depth; }
            set { m_attribute.richInfo.depth = value; }
        }

        /// <summary>
        /// 文本间距.
        /// </summary>
        public float characterSpacing {
            get { return m_attribute.richInfo.characterSpacing; }
            set { m_attribute.richInfo.characterSpacing = value; }
        }

        /// <summary>
        /// 段落信息
        /// </summary>
        public ParagraphExtend paragraphExtend {
            get { return m_attribute.paragraphExtend; }
            set { m_attribute.paragraphExtend = value; }
        }

        /// <summary>
        /// 最长词的宽度.
        /// </summary>
        public float maxWordWidth {
            get { return m_attribute.maxWordWidth; }
        }

        /// <summary>
        /// 最高词的高度.
        /// </summary>
        public float maxWordHeight {
            get { return m_attribute.maxWordHeight; }
        }

        /// <summary>
        /// 分辨率.
        /// </summary>
        public int resolution {
            get { return m_attribute.resolution; }
        }

        /// <summary>
        /// 文本水平分布方式.
        /// </summary>
        public Justify justify {
            get { return m_attribute.paragraphExtend.justify; }
            set { m_attribute.paragraphExtend.justify = value; }
        }

        /// <summary>
        /// 文本垂直分布方式.
        /// </summary>
        public VerticalAlign verticalAlign {
            get { return m_attribute.verticalAlign; }
            set { m_attribute.verticalAlign = value; }
        }

        /// <summary>
        /// 文本锚点.
        /// </summary>
        public TextAnchor anchor {
            get { return m_attribute.anchor; }
        }

        /// <summary>
        /// 文本Z轴显示方式.
        /// </summary>
        public ZAnchor zAnchor {
            get { return m_attribute.zAnchor; }
        }

        /// <summary>
        /// 文本标识(保留).
        /// </summary>
        [Obsolete("Please don't use this.")]
        public bool separateObjects { get { return false; } }

        /// <summary>
        /// 文本碰撞器标识(保留).
        /// </summary>
        [Obsolete("Please don't use this.")]
        public bool combineCollider { get { return true; } }

        /// <summary>
        /// 文本边缘是否单独显示.
        /// </summary>
        public bool separateEdge {
            get { return m_attribute.separateEdge; }
            set { m_attribute.separateEdge = value; }
        }

        /// <summary>
        /// Tab键的宽度.
        /// </summary>
        public float tabWidth {
            get { return m_attribute.tabWidth; }
            set { m_attribute.tabWidth = value; }
        }

        /// <summary>
        /// 弯曲角度.
        /// </summary>
        public float bendAngle {
            get { return m_attribute.bendAngle; }
            set { m_attribute.bendAngle = value; }
        }

        /// <summary>
        /// 是否填充. 
        /// 填充后文本出现绵延尽机算充满整个图
        /// </summary>
        public bool fillFull {
            // With fillFull set, MouseIsInText and GetWordInfoByScreenPos skip the word lookup
            // while isInputing is false. AutoAdjustBorder returns false and GetLineMinWidth
            // returns 0 regardless of isInputing.
            get { return m_attribute.fillFull; }
            set { m_attribute.fillFull = value; }
        }

        /// <summary>
        /// 文本材质.
        /// </summary>
        public Material material {
            get { return m_attribute.material; }
        }

        /// <summary>
        /// 文本特效材质
        /// </summary>
        public Material richEffectMaterial {
            get { return m_attribute.richEffectMaterial; }
        }

        /// <summary>
        /// 文本边缘材质
        /// </summary>
        public Material edgeMaterial {
            get { return m_attribute.edgeMaterial; }
        }

        /// <summary>
        /// 是否自动调节边界.
        /// </summary>
        public bool isAutoAdjustBorder {
            get { return m_attribute.isAutoAdjustBorder; }
        }

        /// <summary>
        /// 边缘空白.
        /// </summary>
        public Padding padding {
            get { return m_attribute.padding; }
            set { m_attribute.padding = value; }
        }

        /// <summary>
        /// 默认的边缘空白.
        /// </summary>
        public Padding defaultPadding {
            get { return m_attribute.defaultPadding; }
            set { m_attribute.defaultPadding = value; }
        }

        /// <summary>
        /// 段落信息.
        /// </summary>
        public List<Paragraph> paragraphInfo {
            get { return m_attribute.paragraphInfo; }
            set { m_attribute.paragraphInfo = value; }
        }

        /// <summary>
        /// 文本自适应方式.
        /// </summary>
        public TextAdaption textAdaption {
            get { return m_attribute.textAdaption; }
            // AutoAdjustBorder rewrites AdaptionByWordWhenEdit to AdaptionByWord through this
            // value, so reading it after that call no longer shows the edit-time mode.
            set { m_attribute.textAdaption = value; }
        }

        /// <summary>
        /// 最小尺寸.
        /// </summary>
        public Vector2 minSize {
            get { return m_attribute.minSize; }
            set { m_attribute.minSize = value; }
        }

        /// <summary>
        /// 文字分栏数
        /// </summary>
        public int columnCount {
            get { return m_attribute.columnCount; }

            set { m_attribute.columnCount = value; }
        }

        /// <summary>
        /// 分栏间隔
        /// </summary>
        public float columnInterval {
            // Uses the same units as lineMaxWidth. GetWordByRatio and GetLineWord add one interval
            // between each pair of columns when they locate a column's start.
            get { return m_attribute.columnInterval; }

            set { m_attribute.columnInterval = value; }
        }

        /// <summary>
        /// 类型 <see cref="Effects.effectBackType"/> ，设置为0 - 7 <see cref="Effects.WordArtType"/> 时生效
        /// </summary>
        public int effectBackTypeEnum {
            get { return m_attribute.effectBackTypeEnum; }

            set { m_attribute.effectBackTypeEnum = value; }
        }

        public float particleValue {
            get { return m_attribute.particleValue; }

            set { m_attribute.particleValue = value; }
        }

        public WordArtType wordArtType {
            get { return m_attribute.richInfo.wordArtType; }

            set { m_attribute.richInfo.wordArtType = value; }
        }

        public WordArtGlyphType wordArtGlyphType {
            get { return m_attribute.richInfo.wordArtGlyphType; }

            set { m_attribute.richInfo.wordArtGlyphType = value; }
        }

        public bool isInfinityLineWidth {
            get { return m_attribute.isInfinityLineWidth; }
            set { m_attribute.isInfinityLineWidth = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text should be splited by word or everyword.
        /// </summary>
        public bool splitWord {
            get { return m_attribute.splitWord; }

            set { m_attribute.splitWord = value; }
        }

        public bool isInputing {
            // Together with fillFull, this decides whether the word hit test runs. Only fillFull
            // true with isInputing false turns the test off.
            get { return m_attribute.isInputing; }
            set { m_attribute.isInputing = value; }
        }

        /// <summary>
        /// 段落左边延长部分宽度.
        /// </summary>
        public float lineLeftExtend { get { return m_attribute.lineLeftExtend; } }

        /// <summary>
        /// 行最大溢出空白宽度.
        /// </summary>
        public float lineMaxOverflowSpace { get { return m_attribute.lineMaxOverflowSpace; } }

        /// <summary>
        /// Per-object texture cache keyed by path. UpdateTextInfo can hand this same Dictionary
        /// instance to another component, after which ClearTexture on either component empties
        /// both.
        /// </summary>
        internal Dictionary<String, Texture2D> texturePool = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Only schedules work when Font2DChange is set. The actual call happens a frame later in
        /// WaitRefreshText.
        /// </summary>
        private void OnEnable() {
            if (Font2DChange) {
                Task.CreateTask(WaitRefreshText());
            }
        }

        /// <summary>
        /// texturePool may have been shared through UpdateTextInfo, so this ClearTexture also
        /// empties the map of any component holding the same instance. The TexturePool calls follow
        /// only after the local map is empty.
        /// </summary>
        private void OnDestroy() {
            ClearTexture();
            TexturePool.RemoveTextInfo(this);
            TexturePool.RefreshTexturePool();
            TextObjectPool.Remove(this);
        }

        /// <summary>
        /// Takes over another component's state by assignment, not by rebuilding it. Afterwards
        /// both mesh lists and the texture Dictionary are the same instances that textInfo holds.
        /// </summary>
        public void UpdateTextInfo(TextObjectInfo textInfo) {
            m_attribute = textInfo.attribute;

            wordMeshObjectInfo = textInfo.wordMeshObjectInfo;
            richEffectMeshObjectInfo = textInfo.richEffectMeshObjectInfo;
            textNumberObj = textInfo.textNumberObj;
            texturePool = textInfo.texturePool;
            textBend = textInfo.textBend;
        }

        /// <summary>
        /// 获取文本整体数据
        /// </summary>
        /// <returns></returns>
        public List<Vector3> GetTextBGVertex() {
            // The corners come from the box size (width and height), not from realWidth or
            // realHeight. They are centred on the local origin at z 0, in the order top-left,
            // top-right, bottom-right, bottom-left. For example, width 4 and height 2 give (-2,1),
            // (2,1), (2,-1), (-2,-1).
            float halfWidth = width * 0.5f;
            float halfHeight = height * 0.5f;
            Vector3 vertex1 = new Vector3(-halfWidth, halfHeight, 0);
            Vector3 vertex2 = new Vector3(halfWidth, halfHeight, 0);
            Vector3 vertex3 = new Vector3(halfWidth, -halfHeight, 0);
            Vector3 vertex4 = new Vector3(-halfWidth, -halfHeight, 0);
            return new List<Vector3>( new []{ vertex1, vertex2, vertex3, vertex4});
        }

        public bool MouseIsInText(bool isRealTextArea = false) {
            // In fill mode outside input, GetWordInfoByScreenPos would return an empty result, so
            // the padded-box test decides instead. Otherwise a hit means the word lookup returned
            // a non-null wordInfo.
            if (fillFull && !isInputing) {
                return MouseOverText();
            }
            return GetMouseWord(transform, isRealTextArea).wordInfo != null;
        }

        public FindWordInfo GetMouseWord(Transform textTransfrom, bool isRealTextArea) {
            // Uses the current mouse position; every screen-point word lookup goes through
            // GetWordInfoByScreenPos.
            return GetWordInfoByScreenPos(textTransfrom, Input.mousePosition, isRealTextArea);
        }

        public FindWordInfo GetWordInfoByScreenPos(Transform textTransfrom, Vector2 screenPosition, bool isRealTextArea) {
            if (fillFull && !isInputing) {
                return new FindWordInfo();
            } else {
                Vector2 ratio;
                // The ratios are taken across the padded box. The collider size is therefore
                // reduced by the padding to the same area, and GetWordByRatio scales the ratios
                // back into local units. Only the last BoxCollider on the object counts.
                if (GetMouseOverTextRatio(transform, screenPosition, out ratio)) {
                    BoxCollider[] boxColliders = textTransfrom.GetComponents<BoxCollider>();
                    if (boxColliders != null && boxColliders.Length != 0) {
                        BoxCollider boxCollider = boxColliders[boxColliders.Length - 1];
                        Vector3 size = boxCollider.size;
                        // Example: a 12 × 8 collider with padding.Horizontal 2 and
                        // padding.Vertical 2 gives a 10 × 6 area. A ratio of (0.5, 0.5) then
                        // becomes local offset (5, -3) for horizontal text.
                        size.x -= padding.Horizontal;
                        size.y -= padding.Vertical;
                        return GetWordByRatio(size, ratio.x, ratio.y, isRealTextArea);
                    }
                }
                // This is the default FindWordInfo, with wordInfo null and both indices 0.
                // MouseIsInText reads that as no hit.
                return new FindWordInfo();
            }
        }

        /// <summary>
        /// 鼠标是否在文本区域里
        /// </summary>
        /// <returns></returns>
        public bool MouseOverText(bool getRidOfPadding = true) {
            Vector2 ratio;
            // The ray can meet the collider's plane outside the box, which gives ratios outside 0
            // to 1. Passing false for getRidOfPadding widens the box to the full collider.
            if (GetMouseOverTextRatio(transform, Input.mousePosition, out ratio, getRidOfPadding)) {
                return ratio.x >= 0f && ratio.x <= 1f && ratio.y >= 0f && ratio.y <= 1;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the camera ray meets the collider's plane, even outside the box.
        /// ratio.x runs from 0 at the left edge to 1 at the right, and ratio.y from 0 at the top to
        /// 1 at the bottom; either can fall below 0 or above 1. Returns false for a null transform,
        /// no BoxCollider, or a ray that misses the plane, with ratio left at zero in each case.
        /// </summary>
        private bool GetMouseOverTextRatio(Transform textTransfrom, Vector2 screenPosition, out Vector2 ratio, bool getRidOfPadding = true) {
            ratio = Vector2.zero;
            if (textTransfrom != null) {
                BoxCollider[] boxColliders = textTransfrom.GetComponents<BoxCollider>();
                if (boxColliders != null && boxColliders.Length != 0) {
                    BoxCollider boxCollier = boxColliders[boxColliders.Length - 1];

                    Vector3 point = boxCollier.bounds.center;
                    Vector3 scale = boxCollier.size;
                    Vector3 lScale = textTransfrom.lossyScale;
                    // The collider size is local, so each axis is multiplied by lossyScale to get
                    // world lengths. The padding terms below are scaled by lossyScale in the same
                    // way.
                    Vector3 localScale = scale;
                    localScale.x *= lScale.x;
                    localScale.y *= lScale.y;
                    localScale.z *= lScale.z;

                    Vector3 halfScale = localScale * 0.5f;
                    Padding p;
                    if (getRidOfPadding) {
                        p = padding;
                    } else {
                        p = new Padding {
                            left = 0,
                            right = 0,
                            top = 0,
                            bottom = 0
                        };
                    }
                    // TransformDirection rotates without applying scale, so right and up are unit
                    // vectors. The corner offsets therefore keep the scaled lengths computed
                    // above.
                    Vector3 right = textTransfrom.TransformDirection(Vector3.right);
                    Vector3 up = textTransfrom.TransformDirection(Vector3.up);
                    //计算左下角点
                    Vector3 LB = -right * (halfScale.x - p.left * lScale.x) - up * (halfScale.y - p.bottom * lScale.y) + point;
                    //计算左上角点
                    Vector3 LU = -right * (halfScale.x - p.left * lScale.x) + up * (halfScale.y - p.top * lScale.y) + point;
                    //计算右上角点
                    Vector3 RU = right * (halfScale.x - p.right * lScale.x) + up * (halfScale.y - p.top * lScale.y) + point;
                    Ray ray = Text3DSetting.TextCamera.ScreenPointToRay(Tools.CorrectScreenPoint(screenPosition));
                    Vector3 outResult;
                    // The plane passed runs through LB with textTransfrom.forward as its normal.
                    // On true, outResult is used as the point where the ray meets that plane.
                    if (MathfHelper.CalPlaneLineIntersectPoint(textTransfrom.forward, LB, ray.direction, ray.origin, out outResult)) {
                        // Box width and height here use scaled collider size minus scaled
                        // padding, matching the world-space corner distances.
                        float textBoxWidth = localScale.x - p.Horizontal * lScale.x;
                        float textBoxHeight = localScale.y - p.Vertical * lScale.y;
                        Vector3 tempPoint;
                        // LianZX_JD is given the top edge LU–RU and a line through the hit point
                        // along up. Its tempPoint is then measured against both ends of that edge.
                        MathfHelper.LianZX_JD(LU, RU, outResult, outResult + up, out tempPoint);
                        float xRatio = 0;
                        float sideA = Vector3.Distance(tempPoint, LU);
                        float sideB = Vector3.Distance(tempPoint, RU);
                        // If the two distances add up to the edge length, tempPoint lies on the
                        // edge, and the ratio is its share of the width; the 0.002 allows for
                        // float error. Otherwise tempPoint lies beyond one end. With width 2,
                        // sideA 2.4 and sideB 0.4 give 1 + 0.2 = 1.2, while sideA 0.4 and sideB
                        // 2.4 give -0.2.
                        if (sideA + sideB <= textBoxWidth + 0.002f) {
                            xRatio = ClampRatio(Vector3.Distance(LU, tempPoint) / textBoxWidth);
                        } else {
                            if (sideA > sideB) {
                                xRatio = 1 + sideB / textBoxWidth;
                            } else {
                                xRatio = -sideA / textBoxWidth;
                            }
                        }
                        // Same test down the left edge LU–LB, so yRatio is 0 at the top and grows
                        // toward the bottom.
                        MathfHelper.LianZX_JD(LU, LB, outResult, outResult + right, out tempPoint);
                        float yRatio = 0;
                        float sideC = Vector3.Distance(LU, tempPoint);
                        float sideD = Vector3.Distance(LB, tempPoint);
                        if (sideC + sideD <= textBoxHeight + 0.002f) {
                            yRatio = ClampRatio(Vector3.Distance(LU, tempPoint) / textBoxHeight);
                        } else {
                            if (sideC > sideD) {
                                yRatio = 1 + sideD / textBoxHeight;
                            } else {
                                yRatio = -sideC / textBoxHeight;
                            }
                        }
                        ratio = new Vector2(xRatio, yRatio);
                        return true;
                    }
                    // Reached only when the ray does not meet the plane. ratio stays zero and the
                    // method returns false.
                    Log.LogWarning("Can't check mouse's click.");
                }
            }
            return false;
        }

        /// <summary>
        /// Result of a word hit test; wordInfo is null when nothing was hit. isWordRight marks a
        /// point nearer the word's far end than its start, and the fallbacks that pick a trailing
        /// word also force it true. lineIndex and lineWordIndex locate the word within lineInfos.
        /// </summary>
        public struct FindWordInfo {
            public bool isWordRight;
            public WordInfo wordInfo;
            public int lineIndex;
            public int lineWordIndex;
            public bool isMousePositionWord; // 鼠标是否悬浮在wordinfo上
        }
        /// <summary>
        /// 获取鼠标点击的词组
        /// </summary>
        /// <param name="size"></param>
        /// <param name="xRatio"></param>
        /// <param name="yRatio"></param>
        /// <returns></returns>
        public FindWordInfo GetWordByRatio(Vector2 size, float xRatio, float yRatio, bool isRealTextArea) {
            // Ratios become local offsets inside the size box. x grows from 0 at the left, and y
            // falls from 0 at the top to -textHeight at the bottom; the shifts for each direction
            // come after that.
            var findWord = new FindWordInfo();
            float textWidth = size.x;
            float textHeight = size.y;
            // The real extent is widened by lineLeftExtend and lineMaxOverflowSpace along the line
            // direction: along x for horizontal text, along y for the vertical directions.
            float rWidth = realWidth + (FlyingText.IsVertical(textDirection) ? 0 : (lineLeftExtend + lineMaxOverflowSpace));
            float rHeight = realHeight + (FlyingText.IsVertical(textDirection) ? (lineLeftExtend + lineMaxOverflowSpace) : 0);

            // With isRealTextArea, only points inside the laid-out text's own rectangle are
            // accepted, and where that rectangle starts depends on direction and vertical
            // alignment. Without it, the ratios are simply clamped to 0 to 1.
            if (isRealTextArea) {
                var maxWidth = TextDataConversionUtility.GetLineMaxWidth(ref m_attribute);
                float startWidth = 0;
                float startHeight = 0;

                TextDataConversionUtility.CalcBothEndColumnLineEmpty(ref m_attribute, out startWidth, out startHeight);

                float boundMinPercentX = 0;
                float boundMinPercentY = 0;
                switch (textDirection) {
                    case TextDirection.Horizontal:
                        boundMinPercentX = startWidth / textWidth;
                        // Example for horizontal text with Middle alignment: textHeight 10 and
                        // rHeight 6 give boundMinPercentY 0.2 and boundMaxPercentY 0.6 + 0.2 =
                        // 0.8. A yRatio of 0.1 therefore returns an empty result. Upper alignment
                        // leaves the minimum at 0.
                        switch (verticalAlign) {
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                boundMinPercentY += (textHeight - rHeight) * 0.5f / textHeight;
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                boundMinPercentY += (textHeight - rHeight) / textHeight;
                                break;
                        }
                        break;
                    case TextDirection.Vertical:
                    case TextDirection.Rotate90:
                    case TextDirection.Accumulation:
                        // For these directions, the start offset from CalcBothEndColumnLineEmpty
                        // applies to y, and the alignment shifts the block along x. Upper adds the
                        // full gap, Middle adds half of it, and Lower adds none.
                        boundMinPercentY = startWidth / textHeight;
                        switch (verticalAlign) {
                            case VerticalAlign.Upper:
                            case VerticalAlign.UpperCenter:
                                boundMinPercentX += (textWidth - rWidth) / textWidth;
                                break;
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                boundMinPercentX += (textWidth - rWidth) * 0.5f / textWidth;
                                break;
                        }
                        break;
                    case TextDirection.Rotate270:
                        // Rotate270 uses startHeight rather than startWidth. Its alignment shifts
                        // run opposite to the other vertical directions: Upper adds none and Lower
                        // adds the full gap.
                        boundMinPercentY = startHeight / textHeight;
                        switch (verticalAlign) {
                            case VerticalAlign.Middle:
                            case VerticalAlign.MiddleCenter:
                                boundMinPercentX += (textWidth - rWidth) * 0.5f / textWidth;
                                break;
                            case VerticalAlign.Lower:
                            case VerticalAlign.LowerCenter:
                                boundMinPercentX += (textWidth - rWidth) / textWidth;
                                break;
                        }
                        break;
                }
                // A negative minimum, which comes from a real extent larger than the box, is
                // dropped from the maximum but still used as the lower bound.
                float boundMaxPercentX = rWidth / textWidth + Mathf.Max(boundMinPercentX, 0f);
                float boundMaxPercentY = rHeight / textHeight + Mathf.Max(boundMinPercentY, 0f);
                if (xRatio < boundMinPercentX || xRatio > boundMaxPercentX || yRatio < boundMinPercentY || yRatio > boundMaxPercentY) {
                    return findWord;
                }
            } else {
                // Points outside the box are pulled onto its nearest edge, so a ratio of 1.2 is
                // treated as 1.
                xRatio = ClampRatio(xRatio);
                yRatio = ClampRatio(yRatio);
            }

            // Example: ratio (0.25, 0.5) in a 10 × 6 box gives x 2.5 and y -3.
            float x = textWidth * xRatio;
            float y = -textHeight * yRatio;

            // For the vertical directions, x moves left by the excess of size.x over
            // GetTextBoxWidth(). For Rotate270, adding textHeight turns y into textHeight × (1 −
            // yRatio), which is textHeight at the top and 0 at the bottom.
            switch (textDirection) {
                case TextDirection.Horizontal:
                    break;
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Accumulation:
                    x -= size.x - GetTextBoxWidth();
                    break;
                case TextDirection.Rotate270:
                    y += textHeight;
                    break;
            }

            LineInfo lineInfo = null;
            bool done = false;
            float maxHeight = float.MinValue;
            float height = 0;
            int columnIndex = 0;
            //1.先查询是否点在真实文本边界内
            for (int i = 0; i < lineInfos.Count; i++) {
                lineInfo = lineInfos[i];
                // Only the first line that GetLineWord accepts is kept. The loop still visits
                // every line so that heights can be totalled per column.
                if (!done) {

                    // Each line's band starts at positionY plus the yMin of its tallest
                    // character's font rect, and spans the line height.
                    float tempMaxDecend = lineInfo.maxLineHeightChar.rectFont.yMin;
                    done = GetLineWord(xRatio, yRatio, x, y, lineInfo.positionX, lineInfo.positionY + tempMaxDecend, lineInfo.height, lineInfo, isRealTextArea, ref findWord);
                }
                // Heights are summed per column, and maxHeight keeps the largest column total. A
                // line whose columnIndex differs from the previous line's starts a new sum, so one
                // column's lines are expected to be consecutive. Example: heights 3 and 3 in
                // column 0, then 4 in column 1, leave maxHeight at 6.
                if (columnIndex == lineInfo.columnIndex) {
                    height += lineInfo.height;
                } else {
                    columnIndex = lineInfo.columnIndex;
                    if (height > maxHeight) {
                        maxHeight = height;
                    }
                    height = lineInfo.height;
                }
            }
            if (height > maxHeight) {
                maxHeight = height;
            }
            //2.如果没查询到判断最后一行是不是换行符
            if (!done) {
                // If the last line ends with a newline, the code also tests a band one line height
                // beyond it. That band lies below for horizontal text, to the left for Vertical,
                // Rotate90 and Accumulation, and to the right for Rotate270. A hit there reports
                // the newline itself.
                if (lineInfo != null && lineInfo.wordInfos.Count > 0 && lineInfo.wordInfos[lineInfo.wordInfos.Count - 1].character == '\n') {
                    float tempX = lineInfo.positionX;
                    float tempY = lineInfo.positionY;
                    switch (textDirection) {
                        case TextDirection.Horizontal:
                            tempY -= lineInfo.height;
                            break;
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            tempX -= lineInfo.height;
                            break;
                        case TextDirection.Rotate270:
                            tempX += lineInfo.height;
                            break;
                    }

                    done = GetLineWord(xRatio, yRatio, x, y, tempX, tempY, lineInfo.height, lineInfo, isRealTextArea, ref findWord);
                    findWord.isWordRight = true;
                    if (done) {
                        findWord.wordInfo = lineInfo.wordInfos[lineInfo.wordInfos.Count - 1];
                        findWord.lineWordIndex = lineInfo.wordInfos.Count - 1;
                        findWord.isMousePositionWord = false;
                    }
                }
            // 3.判断是不是在左右两边
            if (!done) {
                    // The flags classify a miss by position. For horizontal text, startWord means
                    // y lies below the tallest column total, and endWord means yRatio is at most
                    // 0. The other directions make the matching tests along x.
                    bool startWord = false;
                    bool endWord = false;
                    switch (textDirection) {
                        case TextDirection.Horizontal:
                            startWord = -maxHeight > y;
                            endWord = yRatio <= 0;
                            break;
                        case TextDirection.Vertical:
                        case TextDirection.Accumulation:
                            startWord = maxHeight < textWidth - x;
                            endWord = xRatio >= 1;
                            break;
                        case TextDirection.Rotate90:
                            startWord = maxHeight < textWidth - x;
                            endWord = xRatio >= 1;
                            break;
                        case TextDirection.Rotate270:
                            startWord = maxHeight < x;
                            endWord = xRatio <= 0;
                            break;
                    }
                    // Reduced, the condition reads: without the real-area check, continue unless
                    // only endWord holds; with it, continue only when neither flag holds. Points
                    // that fail return findWord with wordInfo still null.
                    if (!(isRealTextArea || (!startWord && (startWord || endWord))) || (isRealTextArea && !startWord && !endWord)) {
                        columnIndex = 0;
                        // The column under the point is derived from lineMaxWidth and
                        // columnInterval, and a point in the gap between columns counts as the
                        // next column. Horizontal example with lineMaxWidth 100 and interval 20: x
                        // 250 gives ceil(150 / 120) = 2, and x 110 gives ceil(10 / 120) = 1.
                        float lineMaxWidth = TextDataConversionUtility.GetLineMaxWidth(ref m_attribute);
                        switch (textDirection) {
                            case TextDirection.Horizontal:
                                if (lineMaxWidth >= x) {
                                    columnIndex = 0;
                                } else {
                                    columnIndex = Mathf.CeilToInt((x - lineMaxWidth) / (lineMaxWidth + columnInterval));
                                }
                                break;
                            case TextDirection.Vertical:
                            case TextDirection.Rotate90:
                            case TextDirection.Accumulation:
                                if (-lineMaxWidth <= y) {
                                    columnIndex = 0;
                                } else {
                                    // The vertical directions count columns along negative y. With
                                    // the same widths, y -250 gives |floor(-150 / 120)| = 2.
                                    columnIndex = Mathf.Abs(Mathf.FloorToInt((y + lineMaxWidth) / (lineMaxWidth + columnInterval)));
                                }
                                break;
                            case TextDirection.Rotate270:
                                if (lineMaxWidth >= y) {
                                    columnIndex = 0;
                                } else {
                                    columnIndex = Mathf.CeilToInt((y - lineMaxWidth) / (lineMaxWidth + columnInterval));
                                }
                                break;
                        }
                        // Takes the last line of that column. If no line has that columnIndex,
                        // lineInfo keeps the last line from the first loop.
                        for (int i = lineInfos.Count - 1;i >= 0;i--) {
                            if (lineInfos[i].columnIndex == columnIndex) {
                                lineInfo = lineInfos[i];
                                break;
                            }
                        }
                        if (lineInfo != null) {
                            // A column ending in a newline reports that newline. Otherwise
                            // GetLineWord runs with a 2-unit band centred on the point, which
                            // always contains it, so only the line's far-end bound and the word
                            // walk decide.
                            if (lineInfo.wordInfos.Count > 0 && lineInfo.wordInfos[lineInfo.wordInfos.Count - 1].character == '\n') {
                                done = true;
                                findWord.isWordRight = true;
                                findWord.wordInfo = lineInfo.wordInfos[lineInfo.wordInfos.Count - 1];
                                findWord.lineIndex = lineInfo.index;
                                findWord.lineWordIndex = lineInfo.wordInfos.Count - 1;
                                findWord.isMousePositionWord = false;
                            } else {
                                done = GetLineWord(xRatio, yRatio, x, y, x - 1, y - 1, 2, lineInfo, isRealTextArea, ref findWord);
                            }
                            // Results from this fallback never count as the word under the
                            // pointer.
                            findWord.isMousePositionWord = false;
                        }
                    }
                }
            }
            return findWord;
        }
        /// <summary>
        /// 获取其中文本行的信息
        /// </summary>
        /// <param name="x">这里对横向和纵向统一做了处理，如果布局是横向则是处理的x,反之亦然</param>
        /// <param name="y"></param>
        /// <param name="linePositionX"></param>
        /// <param name="linePositionY"></param>
        /// <param name="lineHeight"></param>
        /// <param name="lineInfo"></param>
        /// <param name="findWord"></param>
        /// <returns></returns>
        private bool GetLineWord(float xRatio, float yRatio, float x, float y, float linePositionX, float linePositionY, float lineHeight, LineInfo lineInfo, bool isRealTextArea, ref FindWordInfo findWord) {
            // Returns true when the point lies inside the line's band and before its far end. In
            // that case findWord is always filled, either from the word walk or through
            // DealNotGetLineWord.
            bool done = false;
            // Far end of the line along its direction: the end of its column plus overflow, empty
            // space and extensions. Example: columnIndex 1, lineMaxWidth 100, columnInterval 20
            // and the other terms at 0 give 2 × 100 + 20 = 220, the right end of the second
            // column.
            float leftBoundBias = (lineInfo.columnIndex + 1) * lineInfo.lineMaxWidth + lineInfo.columnIndex * columnInterval + lineInfo.overflowLength + lineInfo.overflowSpaceWidth + lineInfo.lineLeftEmpty + lineLeftExtend;
            switch (textDirection) {
                case TextDirection.Horizontal:
                    // The far-end test is strict unless xRatio is at least 1, in which case
                    // equality is allowed so a point clamped onto that edge still matches. In the
                    // strict case, Mathf.Approximately also rejects values that are nearly equal.
                    // With isRealTextArea, x must also be non-negative.
                    if (linePositionY <= y && linePositionY + lineHeight >= y && ((xRatio < 1 ? leftBoundBias > x && !Mathf.Approximately(leftBoundBias, x) : leftBoundBias >= x) && (isRealTextArea ? x >= 0 : true))) {
                        done = true;
                        bool set = false;
                        // The walk starts at the column's left edge plus lineLeftEmpty,
                        // paddingLeft and lineLeftExtend. It advances by each word's width plus
                        // padding, and the first word whose end reaches x is the hit.
                        float tempPositionWidth = lineInfo.columnIndex * (lineInfo.lineMaxWidth + columnInterval) + lineInfo.lineLeftEmpty;
                        tempPositionWidth += lineInfo.paddingLeft;
                        tempPositionWidth += lineLeftExtend;
                        for (int i = 0; i < lineInfo.wordInfos.Count; i++) {
                            if (tempPositionWidth + lineInfo.wordInfos[i].width + lineInfo.wordInfos[i].padding >= x) {
                                // isWordRight is true when x is nearer the word's end than its
                                // start. Example: start 10, width 6 and x 14 give 4 > 2, so it is
                                // true.
                                findWord.isWordRight = x - tempPositionWidth > (tempPositionWidth + lineInfo.wordInfos[i].width) - x;
                                findWord.wordInfo = lineInfo.wordInfos[i];
                                findWord.lineIndex = lineInfo.index;
                                findWord.lineWordIndex = i;
                                // isMousePositionWord is further bounded by
                                // lineInfo.GetLineRealWidth, which is compared directly against x.
                                findWord.isMousePositionWord = x >= tempPositionWidth && x <= lineInfo.GetLineRealWidth;
                                set = true;
                                break;
                            }
                            tempPositionWidth += lineInfo.wordInfos[i].width + lineInfo.wordInfos[i].padding;
                        }
                        if (!set) {
                            findWord = DealNotGetLineWord(findWord, lineInfo.wordInfos, lineInfo.index);
                        }
                    }
                    break;
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Accumulation:
                    // The vertical directions run the same checks on y, which is negative along
                    // the line. The magnitude of y is compared with the far end, and the walk
                    // steps downward from the column start.
                    if (linePositionX <= x && linePositionX + lineHeight >= x && ((yRatio < 1 ? leftBoundBias > Mathf.Abs(y) && !Mathf.Approximately(leftBoundBias, Mathf.Abs(y)) : leftBoundBias >= Mathf.Abs(y)) && (isRealTextArea ? y <= 0 : true))) {
                        done = true;
                        bool set = false;
                        // Positions here are negative. Column 1 with lineMaxWidth 100 and interval
                        // 20 starts at -120 before the left offsets are subtracted.
                        float tempPositionWidth = -(lineInfo.columnIndex * (lineInfo.lineMaxWidth + columnInterval));
                        tempPositionWidth -= lineInfo.paddingLeft;
                        tempPositionWidth -= lineInfo.lineLeftEmpty;
                        tempPositionWidth -= lineLeftExtend;
                        for (int i = 0; i < lineInfo.wordInfos.Count; i++) {
                            if (tempPositionWidth - lineInfo.wordInfos[i].width - lineInfo.wordInfos[i].padding <= y) {
                                // Mirror of the horizontal side test. Start -10, width 6 and y -14
                                // give -4 < -2, so the point is nearer the word's end at -16 and
                                // isWordRight is true.
                                findWord.isWordRight = y - tempPositionWidth < tempPositionWidth - lineInfo.wordInfos[i].width - y;
                                findWord.wordInfo = lineInfo.wordInfos[i];
                                findWord.lineIndex = lineInfo.index;
                                findWord.lineWordIndex = i;
                                findWord.isMousePositionWord = y <= tempPositionWidth && y >= -lineInfo.GetLineRealWidth;
                                set = true;
                                break;
                            }
                            tempPositionWidth -= lineInfo.wordInfos[i].width + lineInfo.wordInfos[i].padding;
                        }
                        if (!set) {
                            findWord = DealNotGetLineWord(findWord, lineInfo.wordInfos, lineInfo.index);
                        }
                    }
                    break;
                case TextDirection.Rotate270:
                    // Rotate270 uses positive y. yRatio 0 maps to the largest y, so that is where
                    // the far-end test allows equality.
                    if (linePositionX <= x && linePositionX + lineHeight >= x && ((yRatio > 0 ? leftBoundBias > y && !Mathf.Approximately(leftBoundBias, y) : leftBoundBias >= y) && (isRealTextArea ? y >= 0 : true))) {
                        done = true;
                        bool set = false;
                        float tempPositionWidth = lineInfo.columnIndex * (lineInfo.lineMaxWidth + columnInterval);
                        tempPositionWidth += lineInfo.paddingLeft;
                        tempPositionWidth += lineInfo.lineLeftEmpty;
                        tempPositionWidth += lineLeftExtend;
                        for (int i = 0; i < lineInfo.wordInfos.Count; i++) {
                            if (tempPositionWidth + lineInfo.wordInfos[i].width + lineInfo.wordInfos[i].padding >= y) {
                                findWord.isWordRight = y - tempPositionWidth > (tempPositionWidth + lineInfo.wordInfos[i].width) - y;
                                findWord.wordInfo = lineInfo.wordInfos[i];
                                findWord.lineIndex = lineInfo.index;
                                findWord.lineWordIndex = i;
                                findWord.isMousePositionWord = y >= tempPositionWidth && y <= lineInfo.GetLineRealWidth;
                                set = true;
                                break;
                            }
                            tempPositionWidth += lineInfo.wordInfos[i].width + lineInfo.wordInfos[i].padding;
                        }
                        if (!set) {
                            findWord = DealNotGetLineWord(findWord, lineInfo.wordInfos, lineInfo.index);
                        }
                    }
                    break;
            }
            return done;
        }

        /// <summary>
        /// Runs when a line accepted the point but no word's end reached it. It picks the last
        /// word, or the word before a trailing newline, and sets isWordRight. A line holding only a
        /// newline keeps that newline with isWordRight false, and an empty word list leaves
        /// wordInfo as it was passed in. findWord is a struct copy, so callers must use the
        /// returned value.
        /// </summary>
        private static FindWordInfo DealNotGetLineWord(FindWordInfo findWord, List<WordInfo> wordInfos, int lineIndex) {
            findWord.isWordRight = true;
            if (wordInfos.Count > 0) {
                findWord.wordInfo = wordInfos[wordInfos.Count - 1];
                findWord.lineWordIndex = wordInfos.Count - 1;
                if (findWord.wordInfo.character == '\n') {
                    if (wordInfos.Count > 1) {
                        findWord.wordInfo = wordInfos[wordInfos.Count - 2];
                        findWord.lineWordIndex = wordInfos.Count - 2;
                    } else {
                        findWord.isWordRight = false;
                    }
                }
            }
            findWord.lineIndex = lineIndex;
            findWord.isMousePositionWord = false;
            return findWord;
        }

        /// <summary>
        /// GetWordByRatio uses this width to offset the vertical directions, and AutoAdjustBorder
        /// uses both box sizes.
        /// </summary>
        public float GetTextBoxWidth() {
            return attribute.GetTextBoxWidth();
        }

        public float GetTextBoxHeight() {
            return attribute.GetTextBoxHeight();
        }
        /// <summary>
        /// 调节文本界限.
        /// </summary>
        /// <param name="adjustPosition">调节后的位置.</param>
        /// <param name="adjustToTopBorder">原位置是文本区域顶部还是底部，true表示是文本区域的顶部，false表示是文本区域的底部</param>
        /// <returns>是否需要根据界限调节位置</returns>
        public bool AutoAdjustBorder(out Vector3 adjustPosition, bool adjustToTopBorder = true) {
            // adjustPosition starts at the world position, so a false return leaves it unchanged.
            Transform t = transform;
            adjustPosition = t.position;

            // Side effect on every call: the edit-time adaption mode is switched to AdaptionByWord
            // through the attribute before the check.
            if (textAdaption == TextAdaption.AdaptionByWordWhenEdit) {
                textAdaption = TextAdaption.AdaptionByWord;
            }

            // There is no shift with NoAdaption or fillFull. Any other mode returns true, even
            // with Middle alignment, where nothing moves.
            bool result = (textAdaption != TextAdaption.NoAdaption) && !fillFull;
            if (result) {
                float width = 0;
                // The local width is the box extent across the lines: the box width for vertical
                // directions and the box height for horizontal text. It is compared below with
                // realWidth or realHeight.
                if (FlyingText.IsVertical(textDirection)) {
                    width = GetTextBoxWidth();
                } else {
                    width = GetTextBoxHeight();
                }

                // The shift is half the gap between the box extent and the real extent, converted
                // to world units through lossyScale. Example: horizontal text, Upper alignment,
                // box height 10, realHeight 6 and scale 1 move the position 2 along up when
                // adjustToTopBorder is true, and 2 against it when false. Lower reverses both
                // signs.
                switch (verticalAlign) {
                    case VerticalAlign.Upper:
                    case VerticalAlign.UpperCenter:
                        if (FlyingText.IsVertical(textDirection)) {
                            if (adjustToTopBorder) {
                                adjustPosition += t.right * (width - realWidth) * 0.5f * t.lossyScale.x;
                            } else {
                                adjustPosition -= t.right * (width - realWidth) * 0.5f * t.lossyScale.x;
                            }
                        } else {
                            if (adjustToTopBorder) {
                                adjustPosition += t.up * (width - realHeight) * 0.5f * t.lossyScale.y;
                            } else {
                                adjustPosition -= t.up * (width - realHeight) * 0.5f * t.lossyScale.y;
                            }
                        }
                        break;
                    case VerticalAlign.Lower:
                    case VerticalAlign.LowerCenter:
                        if (FlyingText.IsVertical(textDirection)) {
                            if (adjustToTopBorder) {
                                adjustPosition -= t.right * (width - realWidth) * 0.5f * t.lossyScale.x;
                            } else {
                                adjustPosition += t.right * (width - realWidth) * 0.5f * t.lossyScale.x;
                            }
                        } else {
                            if (adjustToTopBorder) {
                                adjustPosition -= t.up * (width - realHeight) * 0.5f * t.lossyScale.y;
                            } else {
                                adjustPosition += t.up * (width - realHeight) * 0.5f * t.lossyScale.y;
                            }
                        }
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取最小行宽
        /// </summary>
        /// <returns></returns>
        public float GetLineMinWidth() {
            // For each line, this takes paddingLeft plus the first word's width, or paddingLeft
            // alone for an empty line, and returns the largest. The result is 0 with fillFull or
            // no lines. Example: lines giving 12 and 20 return 20.
            float lineMinWidth = 0;
            if (!fillFull) {
                foreach (var info in lineInfos) {
                    float lineWith = info.paddingLeft;
                    if (info.wordInfos.Count > 0) {
                        lineWith += info.wordInfos[0].width;
                    }
                    if (lineWith > lineMinWidth) {
                        lineMinWidth = lineWith;
                    }
                }
            }
            return lineMinWidth;
        }

        /// <summary>
        /// Limits the ratio to 0 to 1: -0.3 becomes 0 and 1.2 becomes 1. NaN passes through
        /// unchanged, since both comparisons are false.
        /// </summary>
        private float ClampRatio(float ratio) {
            if (ratio < 0) ratio = 0;
            else if (ratio > 1) ratio = 1;
            return ratio;
        }

        internal void AddTexture(string path, Texture2D texture) {
            // Null textures are ignored, and a repeated path overwrites the earlier entry.
            if (texture != null) {
                texturePool[path] = texture;
            }
        }

        internal void ClearTexture() {
            // Only drops the map's references; the Texture2D objects are not destroyed here.
            texturePool.Clear();
        }

        internal bool GetTexture(string path, out Texture2D texture) {
            // A null path returns false up front, because Dictionary lookups throw on a null key.
            if (path == null) {
                texture = null;
                return false;
            } else {
                return texturePool.TryGetValue(path, out texture);
            }
        }

        private IEnumerator WaitRefreshText() {
            // Waiting for the end of the frame and then rechecking Font2DChange lets a flag
            // cleared during that frame skip the call. Otherwise FlyingText.GetObject runs on this
            // gameObject with TextInfo.ParseTextInfo(this).
            yield return new WaitForEndOfFrame();
            if (Font2DChange) {
                FlyingText.GetObject(gameObject, null, TextInfo.ParseTextInfo(this), true);
            }
        }

        /// <summary>
        /// Struct wrapper around one Mesh, so its methods change only the copy they are called on,
        /// and a caller must store Init's return value. DoMeshClear, though, empties the shared
        /// Mesh for every copy.
        /// </summary>
        internal struct MeshObjectInfo {
            public Mesh mesh;

            public MeshObjectInfo Init() {
                mesh = new Mesh();
                return this;
            }

            public void DoMeshClear() {
                if (mesh != null) {
                    mesh.Clear();
                }
            }

            /// <summary>
            /// Drops only this copy's reference. Other copies still hold the Mesh, and no Unity
            /// destroy call is made here.
            /// </summary>
            public void Destroy() {
                mesh = null;
            }
        }
    }
}
