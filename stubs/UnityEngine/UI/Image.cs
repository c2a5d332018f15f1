// Stands in for Unity's UnityEngine.UI.Image: shows a Sprite (nothing is drawn); keeps the sprite and fill state, sizes itself to the sprite and can refuse raycasts on transparent pixels.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        public enum Type
        {
            Simple,
            Sliced,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial360 = 4
        }

        private Sprite m_Sprite;

        private Sprite m_OverrideSprite;

        private float m_FillAmount = 1.0f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        /// <summary>Shown instead of sprite while set (the sprite-swap transitions use it).</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set
            {
                if (m_OverrideSprite != value)
                {
                    m_OverrideSprite = value;
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        /// These only store the value, where Unity's setters also mark the image's vertices dirty.
        /// </summary>
        public Type type { get; set; }

        public bool preserveAspect { get; set; }

        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin { get; set; }

        public float alphaHitTestMinimumThreshold { get; set; }

        /// <summary>Sprite pixels per canvas unit.</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100.0f;
                Canvas c = canvas;
                float referencePixelsPerUnit = c != null ? c.referencePixelsPerUnit : 100.0f;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                return overrideSprite != null ? overrideSprite.texture : base.mainTexture;
            }
        }

        /// <summary>Sizes the rectangle to the sprite's pixels.</summary>
        public override void SetNativeSize()
        {
            if (overrideSprite == null)
            {
                return;
            }
            float w = overrideSprite.rect.width / pixelsPerUnit;
            float h = overrideSprite.rect.height / pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
            SetAllDirty();
        }

        /// <summary>With a threshold set, a point hits only where the sprite's alpha there reaches it.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (alphaHitTestMinimumThreshold <= 0.0f)
            {
                return true;
            }
            if (alphaHitTestMinimumThreshold > 1.0f)
            {
                return false;
            }
            Sprite active = overrideSprite;
            Vector2 local;
            // A point that cannot be projected onto the rectangle counts as a hit here, where
            // Unity returns false.
            if (active == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out local))
            {
                return true;
            }
            // This maps the local point linearly over the whole rectangle. Unity also accounts for
            // sprite borders on sliced and tiled images.
            Rect r = rectTransform.rect;
            Rect textureRect = active.textureRect;
            float x = (textureRect.x + textureRect.width * (local.x - r.x) / r.width) / active.texture.width;
            float y = (textureRect.y + textureRect.height * (local.y - r.y) / r.height) / active.texture.height;
            try
            {
                return active.texture.GetPixelBilinear(x, y).a >= alphaHitTestMinimumThreshold;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Using alphaHitTestMinimumThreshold greater than 0 on Image whose sprite texture cannot be read. " + e.Message);
                return true;
            }
        }
    }
}
