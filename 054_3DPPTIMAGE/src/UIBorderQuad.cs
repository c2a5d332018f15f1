/*
 * Draws a nine-sliced sprite as a UI graphic whose mesh reaches beyond its RectTransform. Each
 * side grows by the sprite border times m_BorderFactor times m_BorderWrapper, plus rectInflate
 * times m_BorderFactor. Borders and getPixelAdjustedRect compute the scaled border and the grown
 * rect, and GenerateSlicedSprite cuts that rect into a 3 by 3 grid of quads using the sprite's
 * border UVs. LateUpdate moves the graphic slightly along z depending on which side faces the main
 * camera. It also re-assigns borderWrapper, which reports the current geometry to OnBorderWrapper
 * and marks the mesh dirty every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
    public class UIBorderQuad : MaskableGraphic
    {
        [SerializeField]
        bool m_FillCenter = true;//是否封住中间
        /// <summary>
        /// Scales the border widths used for vertex positions only; the UVs still come from the
        /// unscaled sprite borders.
        /// </summary>
        [SerializeField, Range(1, 4)]
        float m_BorderFactor = 1;//整个border的图大小因子
        [SerializeField, Range(0, 1)]
        float m_BorderWrapper = 1;//BorderWrapper的图大小因子
        float _BorderWrapper = 0;

        private RectTransform m_RectTrans;
        public RectTransform cachedRectTransform
        {
            get
            {
                if (m_RectTrans == null)
                    m_RectTrans = GetComponent<RectTransform>();
                return m_RectTrans;
            }
        }

        [SerializeField]
        Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }

        public Vector4 m_Borders = Vector4.one * 16;//border 左右边的大小
        public Vector4 rectInflate = Vector4.zero;

        public float offset = 0;//底下为了放置在CustomUIStencil的底下所做的position的offset
        //Border的比例大小
        public float BorderFactor { get { return m_BorderFactor; } set { m_BorderFactor = value; } }
        /// <summary>
        /// Invoked by the borderWrapper setter with the scaled borders, the unexpanded rect and the
        /// new wrapper value.
        /// </summary>
        public OnVoidHandler<Vector4, Rect, float> OnBorderWrapper;
        //顶部  铆定的大小
        public float borderWrapper
        {
            get { return m_BorderWrapper; }
            // Every set, even to the same value, calls OnBorderWrapper and SetAllDirty, so the
            // mesh is rebuilt.
            set
            {
                m_BorderWrapper = value;
                if (OnBorderWrapper != null)
                {
                    OnBorderWrapper(Borders, cachedRectTransform.rect, value);
                }
                SetAllDirty();
            }
        }

        /// <summary>
        /// Only stores the values. The mesh picks them up when LateUpdate next re-assigns
        /// borderWrapper and marks it dirty.
        /// </summary>
        public void SetBorderProperty(bool FillCenter, float BorderFactor, float BorderWrapper)
        {
            m_FillCenter = FillCenter;
            m_BorderFactor = BorderFactor;
            m_BorderWrapper = BorderWrapper;
        }

        /// <summary>
        /// Example: m_Borders of 16 on every side, factor 2 and pixelsPerUnit 1 give 32 on each
        /// side. Without a sprite, or with every m_Borders component at 0, the result is zero.
        /// </summary>
        public Vector4 Borders
        {
            get
            {
                if (hasBorder)
                {
                    Vector4 border = m_Borders;
                    border = ModifyBorderSize(border);
                    border = GetAdjustedBorders(border / pixelsPerUnit, getPixelAdjustedRect);
                    return border;
                }
                return Vector4.zero;
            }
            set
            {
                m_Borders = value;
            }
        }

        //BorderFactor调整BorderSize大小  
        Vector4 ModifyBorderSize(Vector4 border)
        {
            border *= m_BorderFactor;
            return border;
        }

        /// <summary>
        /// 经过像素调整的后的rect大小，可以用作调整的动作和资料制作
        /// </summary>
        Rect getPixelAdjustedRect
        {
            get
            {
                if (hasBorder)
                {
                    Vector4 border = m_Borders;
                    border = ModifyBorderSize(border);
                    var rect = GetPixelAdjustedRect();
                    border = border / pixelsPerUnit;
                    Vector4 sign = Vector4.one;
                    // Example: a 100 by 50 rect at (0,0) with borders 16, factor 1, wrapper 1, no
                    // inflate and pixelsPerUnit 1 becomes a rect at (-16,-16) sized 132 by 82.
                    // Wrapper 0 leaves only the inflate growth. sign is all ones, so it changes
                    // nothing.
                    rect = new Rect(
                        rect.xMin - border.x * m_BorderWrapper - rectInflate.x * m_BorderFactor * sign.x,
                        rect.yMin - border.y * m_BorderWrapper - rectInflate.y * m_BorderFactor * sign.y,
                        rect.width + (border.x + border.z) * m_BorderWrapper + (rectInflate.x * sign.x + rectInflate.z * sign.z) * m_BorderFactor,
                        rect.height + (border.y + border.w) * m_BorderWrapper + (rectInflate.y * sign.y + rectInflate.w * sign.w) * m_BorderFactor);
                    return rect;
                }
                return GetPixelAdjustedRect();
            }
        }
        public bool hasBorder
        {
            get
            {
                return sprite != null && m_Borders.sqrMagnitude > 0.0f;
            }
        }
        /// <summary>
        /// Ratio of the sprite's pixels per unit to the canvas reference, each defaulting to 100. A
        /// 100 ppu sprite on a default canvas gives 1, so borders stay in sprite pixels.
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = 100;
                if (sprite != null)
                {
                    spritePixelsPerUnit = sprite.pixelsPerUnit;
                }

                float referencePixelsPerUnit = 100;
                if (canvas != null)
                {
                    referencePixelsPerUnit = canvas.referencePixelsPerUnit;
                }
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }
        public override Texture mainTexture
        {
            get
            {
                var tex = Texture2D.whiteTexture;
                if (sprite != null)
                    tex = sprite.texture;
                return tex;
            }
        }

        Transform cameraTrans;

        void Start()
        {
            // LateUpdate reads cameraTrans, so a main camera must exist when Start runs.
            cameraTrans = Camera.main.transform;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // A sprite without borders is logged as an error and no slices are generated. Without
            // a sprite, GenerateSlicedSprite clears the mesh to empty.
            if (sprite != null && !hasBorder)
            {
                Debug.LogError("Sprite " + sprite.name + " must contain borders");
            }
            else
                GenerateSlicedSprite(vh);
        }

        void LateUpdate()
        {
            var relate = Vector3.Dot(cachedRectTransform.forward, cameraTrans.forward) > 0 ? -1 : 1;//用来稳定的保持border一直在角度背面比中间的那面低一小点
            var lpos = cachedRectTransform.localPosition;
            lpos.z = offset * relate;
            cachedRectTransform.localPosition = lpos;
            // Assigning the current value runs the setter each frame.
            borderWrapper = m_BorderWrapper;
        }

        /// <summary>
        /// Spans the whole texture, 0 to 1 on both axes.
        /// </summary>
        Vector4 GetOuterUV()
        {
            return new Vector4(0, 0, 1, 1);
        }



        /// <summary>
        /// Inner UVs come from the unscaled m_Borders over the sprite rect size: a 64 by 64 sprite
        /// with 16 px borders gives (0.25, 0.25, 0.75, 0.75). m_BorderFactor changes only vertex
        /// positions, so thicker borders stretch the same texture strip.
        /// </summary>
        Vector4 GetInnerUV()
        {
            Rect r = sprite.rect;
            Vector4 b = m_Borders;
            return new Vector4(
                Mathf.Clamp01(b.x / r.width),
                Mathf.Clamp01(b.y / r.height),
                Mathf.Clamp01((r.width - b.z) / r.width),
                Mathf.Clamp01((r.height - b.w) / r.height)
                );
        }



        Vector4 GetPadding()
        {
            return Vector4.zero;
        }
        private static readonly Vector2[] s_VertScratch = new Vector2[4];
        private static readonly Vector2[] s_UVScratch = new Vector2[4];

        void GenerateSlicedSprite(VertexHelper toFill)
        {
            toFill.Clear();
            if (sprite == null || !hasBorder)
            {
                return;
            }
            Vector4 outer = GetOuterUV();
            Vector4 inner = GetInnerUV();
            var padding = GetPadding();
            Rect rect = getPixelAdjustedRect;
            var border = Borders;
            padding = padding / pixelsPerUnit;
            // GetPadding is zero, so stops 0 and 3 are the grown rect's edges and stops 1 and 2
            // sit one scaled border inside them. All four are then shifted by the rect's origin.
            s_VertScratch[0] = new Vector2(padding.x, padding.y);
            s_VertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);

            s_VertScratch[1].x = border.x;
            s_VertScratch[1].y = border.y;

            s_VertScratch[2].x = rect.width - border.z;
            s_VertScratch[2].y = rect.height - border.w;

            for (int i = 0; i < 4; i++)
            {
                s_VertScratch[i].x += rect.x;
                s_VertScratch[i].y += rect.y;
            }

            s_UVScratch[0] = new Vector2(outer.x, outer.y);
            s_UVScratch[1] = new Vector2(inner.x, inner.y);
            s_UVScratch[2] = new Vector2(inner.z, inner.w);
            s_UVScratch[3] = new Vector2(outer.z, outer.w);
            toFill.Clear();
            // Nine quads, or eight when m_FillCenter is off and the centre cell is skipped.
            for (int x = 0; x < 3; ++x)
            {
                int x2 = x + 1;
                for (int y = 0; y < 3; ++y)
                {
                    if (!m_FillCenter && x == 1 && y == 1)
                        continue;
                    int y2 = y + 1;
                    AddQuad(toFill,
                        new Vector2(s_VertScratch[x].x, s_VertScratch[y].y),
                        new Vector2(s_VertScratch[x2].x, s_VertScratch[y2].y),
                        color,
                        new Vector2(s_UVScratch[x].x, s_UVScratch[y].y),
                        new Vector2(s_UVScratch[x2].x, s_UVScratch[y2].y));
                }
            }
        }

        static void AddQuad(
            VertexHelper vertexHelper,
            Vector2 posMin, Vector2 posMax,
            Color32 color,
            Vector2 uvMin, Vector2 uvMax)
        {
            // Vertices go bottom-left, top-left, top-right, bottom-right from startIndex, and the
            // triangles 0-1-2 and 2-3-0 share the diagonal.
            int startIndex = vertexHelper.currentVertCount;

            vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0), color, new Vector2(uvMin.x, uvMin.y));
            vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0), color, new Vector2(uvMin.x, uvMax.y));
            vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0), color, new Vector2(uvMax.x, uvMax.y));
            vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0), color, new Vector2(uvMax.x, uvMin.y));

            vertexHelper.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
            vertexHelper.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
        }

        Vector4 GetAdjustedBorders(Vector4 border, Rect rect)
        {
            return border;
        }
        [ContextMenu("Test")]
        void Test()
        {
            if (sprite != null)
            {
                Rect rect = GetPixelAdjustedRect();
            }
        }
    }
}
