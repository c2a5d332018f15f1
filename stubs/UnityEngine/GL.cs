// Stands in for Unity's UnityEngine.GL: immediate-mode drawing; nothing is drawn.
namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void Vertex(Vector3 v)
        {
        }

        public static void End()
        {
        }

        /// <summary>Clears the active render target; the stand-in keeps no depth, and a render texture's pixels become the colour.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null)
            {
                RenderTexture.active.Fill(backgroundColor);
            }
        }

        public static void InvalidateState()
        {
        }
    }
}
