// Stands in for Unity's UnityEngine.Camera: its settings are kept (nothing is drawn); its projection, and the
// conversions between world, viewport and screen points, are computed for real from its transform and settings, as
// the editor picks and places with them.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        /// <summary>Called after a camera renders; the stand-in renders nothing, so it is never called.</summary>
        public static CameraCallback onPostRender;

        private float? m_Aspect;
        private Matrix4x4? m_Projection;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        /// <summary>The first enabled, active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The camera rendering now: set by the frame loop while it calls OnRenderObject for each camera, else none.</summary>
        public static Camera current { get; internal set; }

        /// <summary>The viewport part of the screen (or target texture) the camera covers, 0 to 1.</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax)); }
        }

        private Vector2 TargetSize
        {
            get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); }
        }

        public Rect pixelRect
        {
            get
            {
                Vector2 size = TargetSize;
                return new Rect(m_Rect.x * size.x, m_Rect.y * size.y, m_Rect.width * size.x, m_Rect.height * size.y);
            }
            set
            {
                Vector2 size = TargetSize;
                rect = new Rect(value.x / size.x, value.y / size.y, value.width / size.x, value.height / size.y);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public int scaledPixelWidth
        {
            get { return pixelWidth; }
        }

        public int scaledPixelHeight
        {
            get { return pixelHeight; }
        }

        /// <summary>Width over height of the pixel rect, unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue)
                {
                    return m_Aspect.Value;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>Unity's (OpenGL style) projection from the settings, unless one was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue)
                {
                    return m_Projection.Value;
                }
                Matrix4x4 m = new Matrix4x4();
                float n = nearClipPlane;
                float f = farClipPlane;
                if (orthographic)
                {
                    m[0, 0] = 1f / (orthographicSize * aspect);
                    m[1, 1] = 1f / orthographicSize;
                    m[2, 2] = -2f / (f - n);
                    m[2, 3] = -(f + n) / (f - n);
                    m[3, 3] = 1f;
                }
                else
                {
                    float cot = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                    m[0, 0] = cot / aspect;
                    m[1, 1] = cot;
                    m[2, 2] = -(f + n) / (f - n);
                    m[2, 3] = -2f * f * n / (f - n);
                    m[3, 2] = -1f;
                }
                return m;
            }
            set { m_Projection = value; }
        }

        public void ResetProjectionMatrix()
        {
            m_Projection = null;
        }

        /// <summary>World to camera space, which looks down -z (OpenGL style), as in Unity; the transform's scale is left out.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 flip = Matrix4x4.identity;
                flip[2, 2] = -1f;
                return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        /// <summary>Pixels from the bottom left of the screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(eye.x, eye.y, eye.z, 1f);
            float w = clip.w == 0f ? 1f : clip.w;
            Rect r = pixelRect;
            return new Vector3(r.x + (clip.x / w + 1f) * 0.5f * r.width, r.y + (clip.y / w + 1f) * 0.5f * r.height, -eye.z);
        }

        /// <summary>The world point at the screen position, position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float x = r.width == 0f ? 0f : (position.x - r.x) / r.width * 2f - 1f;
            float y = r.height == 0f ? 0f : (position.y - r.y) / r.height * 2f - 1f;
            Matrix4x4 projection = projectionMatrix;
            Vector3 onNear = projection.inverse.MultiplyPoint(new Vector3(x, y, -1f));
            Vector3 eye;
            if (projection[3, 2] == 0f || onNear.z == 0f)
            {
                eye = new Vector3(onNear.x, onNear.y, -position.z);
            }
            else
            {
                eye = onNear * (position.z / -onNear.z);
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(eye);
        }

        /// <summary>From the near plane through the screen position.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 further = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f));
            return new Ray(near, further - near);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ScreenToWorldPoint(new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z));
        }

        /// <summary>Nothing is drawn: the target texture keeps what it holds.</summary>
        public void Render()
        {
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        /// <summary>Takes the other camera's settings and its transform's position and rotation, as Unity does.</summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            depthTextureMode = other.depthTextureMode;
            allowHDR = other.allowHDR;
            allowMSAA = other.allowMSAA;
            allowDynamicResolution = other.allowDynamicResolution;
            useOcclusionCulling = other.useOcclusionCulling;
            m_Rect = other.m_Rect;
            m_Aspect = other.m_Aspect;
            m_Projection = other.m_Projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }
}
