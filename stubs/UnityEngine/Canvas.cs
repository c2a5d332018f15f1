// Stands in for Unity's UnityEngine.Canvas: the root (or a nested sorting layer) of a UI; keeps its placement and sorting state and draws nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float m_ScaleFactor = 1.0f;

        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }

        public bool overrideSorting { get; set; }

        public float planeDistance { get; set; } = 100.0f;

        public bool pixelPerfect { get; set; }

        public float referencePixelsPerUnit { get; set; } = 100.0f;

        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        /// <summary>Set by the root's CanvasScaler; a nested canvas takes its root's.</summary>
        public float scaleFactor
        {
            get { return isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; }
            set { m_ScaleFactor = value; }
        }

        /// <summary>No enabled Canvas above it.</summary>
        internal bool isRootCanvas
        {
            get { return ParentCanvas(this) == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas parent = ParentCanvas(this); parent != null; parent = ParentCanvas(parent))
                {
                    root = parent;
                }
                return root;
            }
        }

        /// <summary>A root canvas over the screen covers it, as Unity keeps it: the screen's size in canvas units, centred, scaled by scaleFactor;
        /// a camera's canvas stands before its camera.</summary>
        internal void FitToScreen()
        {
            RectTransform rect = transform as RectTransform;
            if (rect == null || renderMode == RenderMode.WorldSpace || !isRootCanvas)
            {
                return;
            }
            float scale = scaleFactor > 0.0f ? scaleFactor : 1.0f;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
            if (renderMode == RenderMode.ScreenSpaceOverlay || worldCamera == null)
            {
                rect.localScale = new Vector3(scale, scale, scale);
                rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);
            }
            else if (renderMode == RenderMode.ScreenSpaceCamera)
            {
                // Facing the camera at planeDistance, one canvas unit (times scaleFactor) the world size of a screen pixel there.
                Transform eye = worldCamera.transform;
                float height = worldCamera.orthographic ? 2.0f * worldCamera.orthographicSize
                    : 2.0f * planeDistance * Mathf.Tan(worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float unit = height / Screen.height * scale;
                rect.rotation = eye.rotation;
                rect.position = eye.position + eye.forward * planeDistance;
                rect.localScale = new Vector3(unit, unit, unit);
            }
        }

        private static Canvas ParentCanvas(Canvas canvas)
        {
            return FindCanvas(canvas.transform.parent);
        }

        /// <summary>The nearest enabled Canvas on from or above it.</summary>
        internal static Canvas FindCanvas(Transform from)
        {
            for (Transform t = from; t != null; t = t.parent)
            {
                foreach (Canvas canvas in t.GetComponents<Canvas>())
                {
                    if (canvas.isActiveAndEnabled)
                    {
                        return canvas;
                    }
                }
            }
            return null;
        }
    }
}
