// Stands in for Unity's UnityEngine.Graphics: nothing is drawn; Blit and CopyTexture copy the source's pixels into the
// target (a material's shader is not run), and SetRenderTarget sets RenderTexture.active.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest != null)
            {
                dest.CopyFrom(source);
            }
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            Blit(source, dest);
        }

        /// <summary>Copies into a render texture; a Texture2D target keeps its pixels (it would be a GPU-side copy).</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            Blit(src, dst as RenderTexture);
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
        }

        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder)
        {
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }
}
