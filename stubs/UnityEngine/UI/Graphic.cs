// Stands in for Unity's UnityEngine.UI.Graphic: the base of the drawable UI elements; keeps colour, material and raycast state and answers raycasts (nothing is drawn).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        private Color m_Color = Color.white;

        private bool m_RaycastTarget = true;

        protected Material m_Material;

        protected bool useLegacyMeshGeneration { get; set; }

        [System.NonSerialized]
        private UnityAction m_OnDirtyVertsCallback;

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material != value)
                {
                    m_Material = value;
                    SetMaterialDirty();
                }
            }
        }

        public virtual Texture mainTexture
        {
            get { return Texture2D.whiteTexture; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The nearest enabled Canvas at or above this object.</summary>
        public Canvas canvas
        {
            get { return Canvas.FindCanvas(transform); }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
        }

        /// <summary>Calls the callbacks registered for it (there is no mesh to rebuild).</summary>
        public virtual void SetVerticesDirty()
        {
            if (IsActive() && m_OnDirtyVertsCallback != null)
            {
                m_OnDirtyVertsCallback();
            }
        }

        public void RegisterDirtyVerticesCallback(UnityAction action)
        {
            m_OnDirtyVertsCallback += action;
        }

        /// <summary>The rectangle the graphic is drawn in (no pixel snapping here).</summary>
        public Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        public virtual void SetMaterialDirty()
        {
        }

        /// <summary>Tints the drawn colour (not color); drawing is plain, so nothing is kept.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>Fills the mesh with the rectangle in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0.0f, 0.0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0.0f, 1.0f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1.0f, 1.0f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1.0f, 0.0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Whether a raycast at sp may hit this graphic: every raycast filter above it (masks, image alpha, canvas groups) must let it through, up to a canvas that sorts on its own.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }
            bool ignoreGroups = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (Component component in t.GetComponents<Component>())
                {
                    Canvas sortingCanvas = component as Canvas;
                    if (sortingCanvas != null && sortingCanvas.overrideSorting)
                    {
                        stop = true;
                    }
                    CanvasGroup group = component as CanvasGroup;
                    if (group != null && group.enabled && !ignoreGroups)
                    {
                        if (!group.blocksRaycasts)
                        {
                            return false;
                        }
                        ignoreGroups = group.ignoreParentGroups;
                    }
                    ICanvasRaycastFilter filter = component as ICanvasRaycastFilter;
                    Behaviour behaviour = component as Behaviour;
                    if (filter != null && (behaviour == null || behaviour.enabled) && !filter.IsRaycastLocationValid(sp, eventCamera))
                    {
                        return false;
                    }
                }
                if (stop)
                {
                    return true;
                }
            }
            return true;
        }
    }
}
