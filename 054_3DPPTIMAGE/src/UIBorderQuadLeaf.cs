/*
 * Lays out an animated border around a RectTransform. Four edge strips (top, bottom, left, right)
 * are inset from the frame's sides and tiled with copies of an edge prefab, while lists of corner
 * and edge Images share sprites set through properties. LateUpdate drives everything: each frame
 * it applies BorderFactor as a scale, and when the factor, the transform or the rect size changes
 * it re-insets the strips, rebuilds the tiles, hides clip pieces larger than the frame and calls
 * the static onUpdateLeaf. It then moves each layer a fixed z distance off the frame plane, with
 * the direction depending on which side faces the camera. The tiles created here are owned by this
 * component and destroyed with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///<summary>
///6112 5113跳舞边框
///</summary>
namespace _3DPPT_IMAGE
{
    public class UIBorderQuadLeaf : MonoBehaviour
    {
        //由让页面图层显示在边框图层下面的作用
        public static Action<UIBorderQuadLeaf> onUpdateLeaf;


        RectTransform m_RectTrans;
        /// <summary>
        /// Caches the RectTransform lazily, so GetComponent runs only until it first returns a
        /// component.
        /// </summary>
        public RectTransform cachedRectTransform
        {
            get
            {
                if (m_RectTrans == null)
                    m_RectTrans = GetComponent<RectTransform>();
                return m_RectTrans;
            }
        }
        Transform m_Trans;
        public Transform cachedTransform
        {
            get
            {
                if (m_Trans == null)
                    m_Trans = transform;
                return m_Trans;
            }
        }

        [SerializeField]
        private List<Image> m_Corner0s;    //4个角部跳舞元件
        private Sprite m_Corner0;
        public Sprite corner_0
        {
            get { return m_Corner0; }
            set
            {
                // Setting the same sprite again is skipped; a new sprite goes to every Image in
                // the list, and the other corner and edge_1 setters work the same way.
                if (m_Corner0 != value)
                {
                    m_Corner0 = value;
                    SetImageSprite(m_Corner0s, value);
                }
            }
        }
        [SerializeField]
        private List<Image> m_Corner1s;    //4个角部跳舞元件
        private Sprite m_Corner1;
        public Sprite corner_1
        {
            get { return m_Corner1; }
            set
            {
                if (m_Corner1 != value)
                {
                    m_Corner1 = value;
                    SetImageSprite(m_Corner1s, value);
                }
            }
        }
        [SerializeField]
        private List<Image> m_Corner2s;    //4个角部跳舞元件
        private Sprite m_Corner2;
        public Sprite corner_2
        {
            get { return m_Corner2; }
            set
            {
                if (m_Corner2 != value)
                {
                    m_Corner2 = value;
                    SetImageSprite(m_Corner2s, value);
                }
            }
        }

        [SerializeField]
        private List<Image> m_Edge1s;    // 1的列子
        private Sprite m_Edge1;
        public Sprite edge_1
        {
            get { return m_Edge1; }
            set
            {
                if (m_Edge1 != value)
                {
                    m_Edge1 = value;
                    SetImageSprite(m_Edge1s, value);
                }
            }
        }

        [SerializeField]
        private GameObject m_PrefabEdgeTop;
        private Sprite m_EdgeTop;
        /// <summary>
        /// Edge setters always push, because edge pieces are rebuilt; pieces created later by
        /// FillEdge get this sprite again from FillEdges.
        /// </summary>
        public Sprite edgeTop
        {
            get
            {
                return m_EdgeTop;
            }
            set
            {
                m_EdgeTop = value;
                SetEdgeSprite(m_EdgesTop, value);
            }
        }
        [SerializeField]
        private GameObject m_PrefabEdgeLeft;
        private Sprite m_EdgeLeft;
        public Sprite edgeLeft
        {
            get
            {
                return m_EdgeLeft;
            }
            set
            {
                m_EdgeLeft = value;
                SetEdgeSprite(m_EdgesLeft, value);
            }
        }
        [SerializeField]
        private GameObject m_PrefabEdgeBot;
        private Sprite m_EdgeBot;
        public Sprite edgeBot
        {
            get
            {
                return m_EdgeBot;
            }

            set
            {
                m_EdgeBot = value;
                SetEdgeSprite(m_EdgesBot, value);
            }
        }
        [SerializeField]
        private GameObject m_PrefabEdgeRight;
        private Sprite m_EdgeRight;
        public Sprite edgeRight
        {
            get
            {
                return m_EdgeRight;
            }
            set
            {
                m_EdgeRight = value;
                SetEdgeSprite(m_EdgesRight, value);
            }
        }

        /// <summary>
        /// These are the strips that LateUpdate sizes and insets; FillEdge parents each side's
        /// tiles under its strip.
        /// </summary>
        [SerializeField]
        private RectTransform rectTop;
        [SerializeField]
        private RectTransform rectBot;
        [SerializeField]
        private RectTransform rectLeft;
        [SerializeField]
        private RectTransform rectRight;

        void SetImageSprite(List<Image> images, Sprite sprite)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].sprite = sprite;
            }
        }
        void SetEdgeSprite(List<UIBorderQuadLeafEdge> images, Sprite sprite)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].edgeSprite = sprite;
            }
        }


        /// <summary>
        /// Tiles created by FillEdge, one list per side; they are rebuilt on every layout change
        /// and destroyed in OnDestroy.
        /// </summary>
        List<UIBorderQuadLeafEdge> m_EdgesTop = new List<UIBorderQuadLeafEdge>();
        List<UIBorderQuadLeafEdge> m_EdgesLeft = new List<UIBorderQuadLeafEdge>();
        List<UIBorderQuadLeafEdge> m_EdgesBot = new List<UIBorderQuadLeafEdge>();
        List<UIBorderQuadLeafEdge> m_EdgesRight = new List<UIBorderQuadLeafEdge>();


        /// <summary>
        /// The Range attribute limits only the Inspector; the property setter accepts any value.
        /// </summary>
        [SerializeField, Range(0.5f, 1.0f)]
        private float m_BorderFactor = 1.0f;    //边框缩放系数
        public float BorderFactor
        {
            get { return m_BorderFactor; }
            set
            {
                m_BorderFactor = value;
            }
        }

        void SetImagesLocalZOffset(List<Image> images, float zOffset)
        {
            for (int i = 0; i < images.Count; i++)
            {
                Image image = images[i];
                Vector3 localp = image.transform.localPosition;
                localp.z = zOffset;
                image.transform.localPosition = localp;
            }
        }

        void SetEdgeLocalZOffset(List<UIBorderQuadLeafEdge> images, float zOffset)
        {
            for (int i = 0; i < images.Count; i++)
            {
                UIBorderQuadLeafEdge image = images[i];
                Vector3 localp = image.transform.localPosition;
                localp.z = zOffset;
                image.transform.localPosition = localp;
            }
        }

        /// <summary>
        /// Like the tiles, these transforms get the scale (BorderFactor, BorderFactor, 1) every
        /// frame.
        /// </summary>
        public List<Transform> transformY = new List<Transform>();
        public List<Transform> transformX = new List<Transform>();
        Vector3[] fourCornersArray = new Vector3[4];    //边框四个角的坐标



        //载着边框的时候需要算上的图片前后内移的距离
        public float rectTopInsetFromParentLeft = 106.4f;
        /// <summary>
        /// LateUpdate multiplies each inset by BorderFactor, e.g. at 0.5 the top strip starts 53.2
        /// from the left and stops 58.95 short of the right.
        /// </summary>
        public float rectTopInsetFromParentRight = 117.9f;
        public float rectBotInsetFromParentLeft = 107.09f;
        public float rectBotInsetFromParentRight = 103.7f;
        public float rectLeftInsetFromParentTop = 54.27995f;
        public float rectLeftInserFromParentBot = 102.12f;
        public float rectRightInsetFromParentTop = 90.56003f;
        public float rectRightInserFromParentBot = 53.5f;

        /// <summary>
        /// Distances by which layers are moved off the frame plane; larger values sit further out,
        /// so corner_0 pieces (0.04) lie beyond edge_1 (0.03), corner_1 and corner_2 (0.02) and the
        /// tiled edges (0.01).
        /// </summary>
        public float edge0ZOffset = 0.01f;
        public float edge1ZOffset = 0.03f;
        public float corner0ZOffset = 0.04f;
        public float corner1ZOffset = 0.02f;
        public float corner2ZOffset = 0.02f;


        /// <summary>
        /// These pieces stay active only while the frame, measured in world units, is wider
        /// (horzClip) or taller (vertClip) than the piece itself.
        /// </summary>
        public List<RectTransform> horzClip = new List<RectTransform>();
        public List<RectTransform> vertClip = new List<RectTransform>();
        Vector3[] fourCorners = new Vector3[4];

        Rect lastRect = new Rect();
        /// <summary>
        /// Because this starts at 0, the first LateUpdate rebuilds the layout unless BorderFactor
        /// is 0.
        /// </summary>
        float lastBorderFactor = 0;

        /// <summary>
        /// Overlap between neighbouring tiles in prefab units before scaling: each step along a
        /// strip is (prefab width − constOffset) × BorderFactor.
        /// </summary>
        public int constOffset = 8;

        private Transform cameraTrans;

        void Start()
        {
            // Camera.main must exist when Start runs, because LateUpdate reads this transform
            // every frame.
            cameraTrans = Camera.main.transform;
        }

        void OnDestroy()
        {
            DestroyEdges(m_EdgesTop);
            DestroyEdges(m_EdgesBot);
            DestroyEdges(m_EdgesLeft);
            DestroyEdges(m_EdgesRight);
        }

        void DestroyEdges(List<UIBorderQuadLeafEdge> edges)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                UIBorderQuadLeafEdge edge = edges[i];
                // Entries already destroyed compare equal to null and are skipped; the list is
                // cleared either way.
                if (edge != null)
                    DestroyImmediate(edges[i].gameObject);
            }
            edges.Clear();
        }

        void UpdateScale()
        {
            // z stays 1, so only the size in the frame's plane follows the factor.
            Vector3 localScale = new Vector3(BorderFactor, BorderFactor, 1);
            for (int i = 0; i < transformY.Count; i++)
            {
                transformY[i].localScale = localScale;
            }
            for (int i = 0; i < transformX.Count; i++)
            {
                transformX[i].localScale = localScale;
            }

            UpdateEdgesScale(m_EdgesTop, localScale);
            UpdateEdgesScale(m_EdgesBot, localScale);
            UpdateEdgesScale(m_EdgesLeft, localScale);
            UpdateEdgesScale(m_EdgesRight, localScale);
        }

        void UpdateEdgesScale(List<UIBorderQuadLeafEdge> edges, Vector3 scale)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                edges[i].transform.localScale = scale;
            }
        }
        void LateUpdate()
        {
            // Scale is applied every frame, so transformX, transformY and the tiles follow
            // BorderFactor even when the layout is not rebuilt.
            UpdateScale();

            bool borderFactorChanged = false;
            if (BorderFactor != lastBorderFactor)
            {
                borderFactorChanged = true;
                lastBorderFactor = BorderFactor;
            }

            // hasChanged is reset below, so a moved frame is laid out once rather than on every
            // frame.
            if (borderFactorChanged || cachedTransform.hasChanged || cachedRectTransform.rect != lastRect)
            {
                lastRect = cachedRectTransform.rect;
                cachedTransform.hasChanged = false;


                //修改bes3边框的内移距离
                float borderFactorLeft = rectTopInsetFromParentLeft * BorderFactor;
                float borderFactorRight = rectTopInsetFromParentRight * BorderFactor;
                // Each strip is anchored at one side with the scaled start inset and spans the
                // rest; e.g. width 800 at factor 1 gives the top strip an inset of 106.4 and a
                // width of 800 − 106.4 − 117.9 = 575.7.
                rectTop.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, borderFactorLeft,
                    cachedRectTransform.rect.width - borderFactorLeft - borderFactorRight);
                borderFactorLeft = rectBotInsetFromParentLeft * BorderFactor;
                borderFactorRight = rectBotInsetFromParentRight * BorderFactor;
                rectBot.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, borderFactorLeft,
                    cachedRectTransform.rect.width - borderFactorLeft - borderFactorRight);

                // The vertical strips work the same way, measured from the top edge and using the
                // rect height.
                borderFactorLeft = rectLeftInsetFromParentTop * BorderFactor;
                borderFactorRight = rectLeftInserFromParentBot * BorderFactor;
                rectLeft.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, borderFactorLeft,
                    cachedRectTransform.rect.height - borderFactorLeft - borderFactorRight);
                borderFactorLeft = rectRightInsetFromParentTop * BorderFactor;
                borderFactorRight = rectRightInserFromParentBot * BorderFactor;
                rectRight.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, borderFactorLeft,
                    cachedRectTransform.rect.height - borderFactorLeft - borderFactorRight);

                FillEdges();

                // FillEdge creates tiles at scale one, so scale is applied again here and the new
                // tiles get the factor in the same frame.
                UpdateScale();

                // World corners come as bottom-left, top-left, top-right, bottom-right, so 0→3 is
                // the width and 0→1 the height; after these two values are stored, the array is
                // reused as scratch for each clip piece.
                cachedRectTransform.GetWorldCorners(fourCorners);
                float width = Vector3.Distance(fourCorners[0], fourCorners[3]);
                float height = Vector3.Distance(fourCorners[0], fourCorners[1]);
                for (int i = 0; i < horzClip.Count; i++)
                {
                    horzClip[i].GetWorldCorners(fourCorners);
                    float curWidth = Vector3.Distance(fourCorners[0], fourCorners[3]);
                    horzClip[i].gameObject.SetActive(width > curWidth);
                }
                for (int i = 0; i < vertClip.Count; i++)
                {
                    vertClip[i].GetWorldCorners(fourCorners);
                    float curHeight = Vector3.Distance(fourCorners[0], fourCorners[1]);
                    vertClip[i].gameObject.SetActive(height > curHeight);
                }

                // The callback is static, so one subscriber hears the relayout of every instance
                // and receives the one that changed.
                if (onUpdateLeaf != null)
                {
                    onUpdateLeaf(this);
                }
            }

            // The dot product is positive when the frame and the camera face the same way; the
            // sign then flips every z offset, so the layering looks the same from either side.
            int selfZOffset = Vector3.Dot(cachedRectTransform.forward, cameraTrans.forward) > 0 ? -1 : 1;
            SetImagesLocalZOffset(m_Corner0s, corner0ZOffset * selfZOffset);
            SetImagesLocalZOffset(m_Corner1s, corner1ZOffset * selfZOffset);
            SetImagesLocalZOffset(m_Corner2s, corner2ZOffset * selfZOffset);
            SetImagesLocalZOffset(m_Edge1s, edge1ZOffset * selfZOffset);

            SetEdgeLocalZOffset(m_EdgesTop, edge0ZOffset * selfZOffset);
            SetEdgeLocalZOffset(m_EdgesBot, edge0ZOffset * selfZOffset);
            SetEdgeLocalZOffset(m_EdgesLeft, edge0ZOffset * selfZOffset);
            SetEdgeLocalZOffset(m_EdgesRight, edge0ZOffset * selfZOffset);
        }

        /// <summary>
        /// Each side's tiles are rebuilt and then given the side's current sprite, because fresh
        /// copies carry only the prefab's own sprite.
        /// </summary>
        void FillEdges()
        {
            if (rectTop != null)
            {
                // Top and left pass invert = true, so their tiles run in the opposite direction
                // from those on the bottom and right.
                FillEdge(m_EdgesTop, rectTop, m_PrefabEdgeTop, true, false);
                if (m_EdgeTop != null)
                    SetEdgeSprite(m_EdgesTop, m_EdgeTop);
            }
            if (rectBot != null)
            {
                FillEdge(m_EdgesBot, rectBot, m_PrefabEdgeBot, false, false);
                if (m_EdgeBot != null)
                    SetEdgeSprite(m_EdgesBot, m_EdgeBot);
            }
            if (rectLeft != null)
            {
                FillEdge(m_EdgesLeft, rectLeft, m_PrefabEdgeLeft, true, true);
                if (m_EdgeLeft != null)
                    SetEdgeSprite(m_EdgesLeft, m_EdgeLeft);
            }
            if (rectRight != null)
            {
                FillEdge(m_EdgesRight, rectRight, m_PrefabEdgeRight, false, true);
                if (m_EdgeRight != null)
                    SetEdgeSprite(m_EdgesRight, m_EdgeRight);
            }
        }

        /// <summary>
        /// Gives the first tile's start position. Horizontally, a non-inverted strip starts at the
        /// prefab's scaled width and an inverted one starts one step less, e.g. prefab width 108,
        /// factor 1 and step 100 give x = 108 or 8. Vertically, the start is half the scaled prefab
        /// width, downward when not inverted and upward when inverted.
        /// </summary>
        Vector3 GetEdgeOffset(RectTransform edgeRectTrans, float edgeSize, bool invert, bool vertical)
        {
            Vector3 offset = Vector3.zero;
            if (vertical)
            {
                if (!invert)
                {
                    offset.y = -edgeRectTrans.rect.width * BorderFactor / 2;
                }
                else
                {
                    offset.y = edgeRectTrans.rect.width * BorderFactor / 2;
                }
            }
            else
            {
                if (invert)
                {
                    offset.x = -edgeSize + edgeRectTrans.rect.width * BorderFactor;
                }
                else
                {
                    offset.x = edgeRectTrans.rect.width * BorderFactor;
                }
            }
            return offset;
        }

        /// <summary>
        /// 重新计算边框上的跳动距离和元件
        /// </summary>
        /// <param name="edges"></param>
        /// <param name="restrictRect"></param>
        /// <param name="prefabEdge"></param>
        /// <param name="invert"></param>
        /// <param name="vertical">是否是垂直的</param>
        void FillEdge(List<UIBorderQuadLeafEdge> edges, RectTransform restrictRect, GameObject prefabEdge, bool invert, bool vertical)
        {
            // The old tiles are destroyed first, so a rebuild never stacks copies.
            DestroyEdges(edges);

            RectTransform rectTrans = prefabEdge.GetComponent<RectTransform>();

            float sizeRect = vertical ? restrictRect.rect.height : restrictRect.rect.width;
            // E.g. prefab width 108 with constOffset 8 gives a step of 100, or 50 at factor 0.5.
            float edgeSize = rectTrans.rect.width - constOffset;            
            edgeSize *= BorderFactor;
            // A zero step would divide by zero below, so no tiles are made; the old ones are
            // already gone.
            if (edgeSize == 0)
                return;
            // These are the whole tiles that fit and the number of tiles to create, e.g. a strip
            // of 575.7 with a step of 100 gives exact 5.757, edgeNum 5 and edgePlayNum 6.
            float exactEdgeNum = sizeRect / edgeSize;
            int edgeNum = Mathf.FloorToInt(exactEdgeNum);
            int edgePlayNum = Mathf.CeilToInt(exactEdgeNum);
            Vector3 offset = GetEdgeOffset(rectTrans, edgeSize, invert, vertical);
            int invertNum = invert ? -1 : 1;

            for (int i = 0; i < edgePlayNum; i++)
            {
                GameObject go = Instantiate(prefabEdge);
                // Activating the copy before reading its component lets Awake fill its image
                // field, even if the prefab is stored inactive.
                go.SetActive(true);
                Transform tran = go.transform;
                tran.SetParent(restrictRect.transform, false);
                // Scale is reset to one here, and UpdateScale applies BorderFactor afterwards.
                tran.localScale = Vector3.one;
                Vector3 position = Vector3.zero;
                // Tile i sits i steps from the start offset: horizontal tiles move along +x, or −x
                // when inverted, and vertical tiles move down, or up when inverted.
                if (!vertical)
                    position = new Vector3(edgeSize * i * invertNum, 0, 0) + offset;
                else
                    position = new Vector3(0, -edgeSize * i * invertNum, 0) + offset;
                tran.localPosition = position;

                UIBorderQuadLeafEdge edge = go.GetComponent<UIBorderQuadLeafEdge>();
                edges.Add(edge);
                // Only the last tile is cut: with exact 5.757 the sixth tile (i = 5) fills 0.757.
                // When the length divides evenly, edgeNum equals edgePlayNum, no index reaches it
                // and every tile is whole.
                if (i == edgeNum)
                {
                    edge.image.fillAmount = exactEdgeNum - edgeNum;
                }
            }
        }

        [ContextMenu("Test")]
        void Test()
        {
        }
    }
}
