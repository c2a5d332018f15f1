/*
 * Owns the inactive full-screen "DrawCanvas" overlay used while placing a new shape, and the
 * geometry of the placing drag. The constructor builds the overlay under ShapeModule's MainCanvas
 * with a MonoSvgDragOrClick on it. StartDragOrClick shows or hides it. OnBeginDrag records Start,
 * CalculateVector2Offset derives Svgscare, SvgTranslate and Center from each drag point, and
 * OnEndDrag resets them. Cursor changes go out through ShapeModuleEvent callbacks.
 */
using UnityEngine;
using UnityEngine.UI;


namespace PriviZo.ShapeComponent
{
    public class SvgDragEvent
    {
        public RectTransform CurrentRect { get; set; }

        private Texture2D _cursorTexture;

        /// <summary>
        /// Multiplies the drag delta to give Svgscare.
        /// </summary>
        public float ScaleFactor = .5f;

        public Vector3 Start = Vector3.zero;

        public Vector2 Center { get; set; }

        //svg对象的缩放比例
        public Vector2 Svgscare = Vector2.one;

        /// <summary>
        /// Holds only signs, +1 or -1 per axis, for the drag direction.
        /// </summary>
        private Vector2 _svgtranslate = Vector3.zero;

        public Vector2 SvgTranslate
        {
            get { return _svgtranslate; }
            set
            {
                _svgtranslate = value;
            }
        }

        private Texture2D CursorTexture
        {
            get
            {
                // Cached once found. A null texture is fetched again on the next read.
                if (_cursorTexture == null)
                {
                    _cursorTexture = ShapeModule.Instance.CursorTexture;
                }
                return _cursorTexture;
            }
        }

        /// <summary>
        /// 初始化画布和组件脚本
        /// </summary>
        public SvgDragEvent()
        {
            InitCanvas();
        }


        private void InitCanvas()
        {
            GameObject canvasObj = new GameObject("DrawCanvas");
            // Made inactive before components are added, so MonoSvgDragOrClick gets no Update or
            // pointer events until StartDragOrClick(true).
            canvasObj.SetActive(false);
            CurrentRect = canvasObj.AddComponent<RectTransform>();
            Image canvasImage = CurrentRect.gameObject.AddComponent<Image>();
            //这个是必须的，不然im鼠标无法点击到此物体上
            canvasImage.color = new Color32(255, 255, 255, 1);
            canvasImage.material = Image.defaultGraphicMaterial;

            canvasObj.transform.SetParent(ShapeModule.Instance.MainCanvas, false);
            //I need to reset offsets so that my object can cover all the screen
            CurrentRect.offsetMin = new Vector2(0, 0);
            // Anchors from (0,0) to (1,1) stretch the rect over its parent, so the offsets set its
            // insets.
            CurrentRect.anchorMin = new Vector2();
            CurrentRect.anchorMax = new Vector2(1, 1);

            //I need to set the position to zero
            canvasObj.transform.localPosition = new Vector3();
            var monoSvgDrag = CurrentRect.gameObject.AddComponent<MonoSvgDragOrClick>();
            // Gives the component this rect so its OnEndDrag can hide the overlay.
            monoSvgDrag.Init(CurrentRect);
            // Replaces the zero offsetMin set above with the viewport insets.
            ResetSize();
            CurrentRect.gameObject.SetActive(false);
            //放到最顶层
            canvasObj.transform.SetAsLastSibling();
        }

        public void OnBeginDrag(Vector3 startpoint)
        {
            ShowCrossCursor();
            Start = startpoint;
        }

        public void OnEndDrag()
        {
            Start = Vector3.zero;
            Svgscare = Vector2.one;
            ResetCursor();
        }

        /// <summary>
        /// 计算SVG出图的缩放和初始位置
        /// </summary>
        /// <param name="endpoint"></param>
        public void CalculateVector2Offset(Vector3 endpoint)
        {
            // Equal points would give zero scale, so the values from the previous point are kept.
            if (Start == endpoint)
                return;
            // Example with ScaleFactor 0.5, Start (100,200) and endpoint (300,50): Svgscare =
            // (200,150)*0.5 = (100,75). SvgTranslate is (-1,1), since 100 > 300 is false and 200 >
            // 50 is true. Center = (400,250)/2 = (200,125).
            Svgscare = new Vector2(-Start.x + endpoint.x, Start.y - endpoint.y) * ScaleFactor;
            int xpos = Start.x > endpoint.x ? 1 : -1;
            int ypos = Start.y > endpoint.y ? 1 : -1;
            _svgtranslate = new Vector2(xpos, ypos);
            var mulfilPos = endpoint + Start;
            Center = new Vector2(mulfilPos.x, mulfilPos.y) / 2;
        }

        public void ResetSize()
        {
            if (CurrentRect != null)
            {
                var cornerPointArea = ShapeModule.Instance.CornerViewPort;
                CurrentRect.offsetMin = cornerPointArea[0];
                // Entry 0 of CornerViewPort sets the lower-left inset. Entry 2 is turned into a
                // negative upper-right inset by subtracting the screen size.
                CurrentRect.offsetMax = new Vector2(cornerPointArea[2].x - Screen.width, cornerPointArea[2].y - Screen.height);
            }
        }

        public void StartDragOrClick(bool isopen)
        {
            CurrentRect.gameObject.SetActive(isopen);
            // Moved to last sibling on both show and hide, so it draws above UI added since.
            CurrentRect.transform.SetAsLastSibling();
        }

        /// <summary>
        /// 显示鼠标图片
        /// </summary>
        public void ShowCrossCursor()
        {
            if (CursorTexture != null)
            {
                // The hotspot is the texture centre, for example (16,16) on a 32×32 cursor.
                ShapeModuleEvent.onShowCursorRightNowEventCallBack.Invoke(ShapeCursorType.TextCrossLine, CursorTexture,
                    new Vector2(CursorTexture.width * 0.5f, CursorTexture.height * 0.5f));
            }
        }

        public void ResetCursor()
        {
            ShapeModuleEvent.OnResetCursorEventCallBack.Invoke(ShapeCursorType.TextCrossLine);
        }
    }
}
