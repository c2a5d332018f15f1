/*
 * Camera post-process that draws the camera image through a view-canvas shader, using a scale and
 * offset per axis, and converts points between screen pixels and that view. CanvasManager writes
 * the scale, offset and pixel rect. OnRenderImage pushes these values to the material each frame
 * unless isEditable is set. When it is set, the setters write them instead, but only inside the
 * editor. GraphicRaycasterEx calls GetMousePosByCurView to remap pointer positions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CanvasPlugin
{
    [RequireComponent(typeof(Camera))]
    public class ViewCanvasComp : MonoBehaviour
    {
        #region public properties

        /// <summary>
        /// The material is built on first access. A failed shader load leaves it null, and the load
        /// is retried on the next access.
        /// </summary>
        public Material ViewCanvasMt
        {
            get
            {
                if (_viewCanvasMt == null)
                {
                    Shader tmpShader = ResourcesPool.Instance.GetShader("canvasresource.assetbundle", "Custom/ViewCanvasShader", null);
                    if (tmpShader != null)
                    {
                        _viewCanvasMt = new Material(tmpShader);
                    }
                }
                return _viewCanvasMt;
            }
        }

        public float CanvasScaleX
        {
            get
            {
                return _canvasScaleX;
            }
            set
            {
                // The value reaches the material here only in the editor with isEditable set;
                // otherwise OnRenderImage uploads the stored value at render time. The same holds
                // for the other three setters.
                if (Application.isEditor && isEditable)
                {
                    ViewCanvasMt.SetFloat("_ViewCanvasScaleX", value);
                }
                _canvasScaleX = value;
            }
        }

        public float CanvasScaleY
        {
            get
            {
                return _canvasScaleY;
            }
            set
            {
                if (Application.isEditor && isEditable)
                {
                    ViewCanvasMt.SetFloat("_ViewCanvasScaleY", value);
                }
                _canvasScaleY = value;
            }
        }

        public float CanvasOffsetX
        {
            get
            {
                return _canvasOffsetX;
            }
            set
            {
                if (Application.isEditor && isEditable)
                {
                    ViewCanvasMt.SetFloat("_ViewCanvasOffsetX", value);
                }
                _canvasOffsetX = value;
            }
        }

        public float CanvasOffsetY
        {
            get
            {
                return _canvasOffsetY;
            }
            set
            {
                if (Application.isEditor && isEditable)
                {
                    ViewCanvasMt.SetFloat("_ViewCanvasOffsetY", value);
                }
                _canvasOffsetY = value;
            }
        }

        public float CurrentScreenWidth
        {
            get
            {
                return _currentScreenWidth;
            }
            set
            {
                _currentScreenWidth = value;
            }
        }

        public float CurrentPosX
        {
            get
            {
                return _currentPosX;
            }
            set
            {
                _currentPosX = value;
            }
        }

        public float CurrentPosY
        {
            get
            {
                return _currentPosY;
            }
            set
            {
                _currentPosY = value;
            }
        }

        public float CurrentScreenHeight
        {
            get
            {
                return _currentScreenHeight;
            }
            set
            {
                _currentScreenHeight = value;
            }
        }

        public Camera MainCanvasCam
        {
            get
            {
                return _mainCanvasCam;
            }
            set
            {
                _mainCanvasCam = value;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Takes the first entry of Screen.resolutions as the reference aspect and height for
        /// OnRenderImage. With no entries, the defaults of 16:9 and 1200 stay.
        /// </summary>
        void Start()
        {
            Resolution[] resolutions = Screen.resolutions;
            if(resolutions != null && resolutions.Length >= 1)
            {
                _resRatio = ((float)resolutions[0].width) / (float)resolutions[0].height;
                _resHeight = resolutions[0].height;
                Debug.Log($" ## Uni  Output ##  cls:ViewCanvasComp func:Start info: Current Resolution width {resolutions[0].width}");
                Debug.Log($" ## Uni  Output ##  cls:ViewCanvasComp func:Start info: Current Resolution height {resolutions[0].height}");
            }
            Texture tmpTex = ResourcesPool.Instance.GetTexture("canvasresource.assetbundle", "Background", null);
            if (ViewCanvasMt != null)
            {
                ViewCanvasMt.SetTexture("_BackgroundTex", tmpTex);
            }
            _mainCanvasCam = gameObject.GetComponent<Camera>();
        }

        /// <summary>
        /// Writes the fields directly and bypasses the setters. In editable mode the material
        /// therefore keeps its old values, because OnRenderImage does not upload them.
        /// </summary>
        public void Release()
        {
            _canvasScaleX = 1f;
            _canvasScaleY = 1f;
            _canvasOffsetX = 0f;
            _canvasOffsetY = 0f;
        }

        /// <summary>
        /// Maps a screen point into full-view coordinates. The stored rect is top-left based, so
        /// its bottom edge is ScreenHeight - height - top. Example: on a 1920x1080 screen with rect
        /// 480,270,960,540, the bottom is 270, and (960,540) maps to (960-480)*2 = 960 and
        /// (540-270)*2 = 540.
        /// </summary>
        public Vector2 GetMousePosByCurView(float mouseX, float mouseY, float ScreenWidth, float ScreenHeight)
        {
            float tmpScreenWidthCache = _currentScreenWidth;
            float tmpScreenHeightCache = _currentScreenHeight;
            float tmpPosXCache = _currentPosX;
            float tmpPosYCache = ScreenHeight - tmpScreenHeightCache - _currentPosY;

            var tmpPosX = (mouseX - tmpPosXCache) * (ScreenWidth / tmpScreenWidthCache);
            var tmpPosY = (mouseY - tmpPosYCache) * (ScreenHeight / tmpScreenHeightCache);

            return new Vector2(tmpPosX, tmpPosY);
        }

        /// <summary>
        /// Inverse of GetMousePosByCurView. With the same rect, (960,540) gives 960*0.5+480 = 960
        /// and 540*0.5+270 = 540.
        /// </summary>
        public Vector2 GetScreenPos(float screenPosX, float screenPosY, float ScreenWidth, float ScreenHeight)
        {
            float tmpScreenWidthCache = _currentScreenWidth;
            float tmpScreenHeightCache = _currentScreenHeight;
            float tmpPosXCache = _currentPosX;
            float tmpPosYCache = ScreenHeight - tmpScreenHeightCache - _currentPosY;

            var tmpPosX = screenPosX * (tmpScreenWidthCache / ScreenWidth) + tmpPosXCache;
            var tmpPosY = screenPosY * (tmpScreenHeightCache / ScreenHeight) + tmpPosYCache;

            return new Vector2(tmpPosX, tmpPosY);
        }

        /// <summary>
        /// Unlike GetMousePosByCurView, this keeps the top-based Y. It also divides the rect width
        /// by the height ratio cached in the last render pass; with ratio 0.9, a 960-wide rect
        /// counts as about 1066.7 wide.
        /// </summary>
        public Vector2 GetCursorPosByCurView(float cursorX, float cursorY, float ScreenWidth, float ScreenHeight)
        {
            float tmpScreenWidthCache = (_cacheHeightRatio != 0) ? _currentScreenWidth / _cacheHeightRatio : _currentScreenWidth;
            float tmpScreenHeightCache = _currentScreenHeight;
            float tmpPosXCache = _currentPosX;
            float tmpPosYCache = _currentPosY;

            var tmpPosX = (cursorX - tmpPosXCache) * (ScreenWidth / tmpScreenWidthCache);
            var tmpPosY = (cursorY - tmpPosYCache) * (ScreenHeight / tmpScreenHeightCache);

            return new Vector2(tmpPosX, tmpPosY);
        }

        /// <summary>
        /// Without a material, this makes a plain copy. If the camera is unset or either scale is
        /// zero, it blits through the material with whatever values the material already holds.
        /// </summary>
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (ViewCanvasMt != null)
            {
                if (_mainCanvasCam != null && _canvasScaleX != 0 && _canvasScaleY!=0)
                {
                    float tmpResWidthCache = src.width;
                    float tmpResHeighCache = src.height;
                    float tmpResRatioCache = tmpResWidthCache / tmpResHeighCache;
                    var tmpScaleHeight = 1.0f;
                    // When the source aspect differs from the reference, the shader is told how
                    // the height compares with the reference height, else 1. The value is cached
                    // for cursor mapping.
                    if (tmpResRatioCache != _resRatio)
                    {
                        // Example: a 1920x1080 source against a 1920x1200 reference compares
                        // aspects of about 1.78 and 1.6, which differ, so the value is 1080/1200 =
                        // 0.9.
                        tmpScaleHeight = tmpResHeighCache / (float)_resHeight;
                    }
                    ViewCanvasMt.SetFloat("_tex2DScaleX", tmpScaleHeight);
                    _cacheHeightRatio = tmpScaleHeight;

                    if (isEditable == false)
                    {
                        // Clamp stops samples outside 0..1 from wrapping to the opposite edge of
                        // the source.
                        src.wrapMode = TextureWrapMode.Clamp;
                        src.filterMode = FilterMode.Bilinear;

                        ViewCanvasMt.SetTexture("_MainTex", src);

                        ViewCanvasMt.SetFloat("_ViewCanvasScaleX", _canvasScaleX);
                        ViewCanvasMt.SetFloat("_ViewCanvasScaleY", _canvasScaleY);
                        ViewCanvasMt.SetFloat("_ViewCanvasOffsetX", _canvasOffsetX);
                        ViewCanvasMt.SetFloat("_ViewCanvasOffsetY", _canvasOffsetY);
                    }

                    Graphics.Blit(src, dest, ViewCanvasMt);
                    return;
                }
                Graphics.Blit(src, dest, ViewCanvasMt);
                return;
            }
            Graphics.Blit(src, dest);
        }

        #endregion

        #region field

        /// <summary>
        /// These fields are serialized, so values set in the Inspector persist and are used as the
        /// starting scale, offset and material.
        /// </summary>
        [SerializeField]
        private float _canvasScaleX = 1f;
        [SerializeField]
        private float _canvasScaleY = 1f;
        [SerializeField]
        private Material _viewCanvasMt;
        [SerializeField]
        private float _canvasOffsetX = 0f;
        [SerializeField]
        private float _canvasOffsetY = 0f;
        /// <summary>
        /// Pixel rect of the view, top-left based, set by CanvasManager.SetRect and read by the
        /// three mapping methods.
        /// </summary>
        private float _currentScreenWidth;
        private float _currentPosX;
        private float _currentPosY;
        private float _currentScreenHeight;

        /// <summary>
        /// Reference aspect and height; Start replaces them with the first entry of
        /// Screen.resolutions.
        /// </summary>
        private float _resRatio = 16f/9f;
        private float _resWidth = 1920;
        private float _resHeight = 1200;
        /// <summary>
        /// Height ratio from the last render pass, read by GetCursorPosByCurView. A value of 0
        /// makes that method use the raw width.
        /// </summary>
        private float _cacheHeightRatio = 1f;


        private Camera _mainCanvasCam;
        /// <summary>
        /// When true, the setters write to the material in the editor, and OnRenderImage stops
        /// overwriting _MainTex and the four canvas values.
        /// </summary>
        public bool isEditable = false;

        #endregion

        RenderTexture tmpRt = null;
    }
}
