using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Makes the renderer's main texture paintable: a new blank texture (CreateOnAwake) or a copy
    /// of the material's one (DuplicateOnAwake), set up on Start or on first paint so that the
    /// settings made right after AddComponent apply. The texture it began with is kept to clear
    /// back to.
    /// </summary>
    public class P3D_Paintable : MonoBehaviour
    {
        public bool CreateOnAwake;
        public bool DuplicateOnAwake;
        public int CreateWidth = 512;
        public int CreateHeight = 512;
        /// <summary>
        /// Among overlapping boards the higher priority is painted.
        /// </summary>
        public int priority;

        private Texture2D texture;
        private Color32[] defaultPixels;
        private P3D_Painter painter;

        void Start()
        {
            Prepare();
        }

        private void Prepare()
        {
            if (texture != null)
                return;
            Renderer renderer = GetComponent<Renderer>();
            Material material = renderer != null ? renderer.material : null;
            Texture2D source = material != null ? material.mainTexture as Texture2D : null;
            if (CreateOnAwake || source == null)
            {
                texture = new Texture2D(CreateWidth, CreateHeight);
                Color32[] blank = new Color32[CreateWidth * CreateHeight];
                for (int i = 0; i < blank.Length; i++)
                    blank[i] = new Color32(255, 255, 255, 0);
                texture.SetPixels32(blank);
                texture.Apply();
            }
            else if (DuplicateOnAwake)
            {
                texture = new Texture2D(source.width, source.height);
                texture.SetPixels32(source.GetPixels32());
                texture.Apply();
            }
            else
            {
                texture = source;
            }
            if (material != null)
            {
                material.mainTexture = texture;
            }
            CreateWidth = texture.width;
            CreateHeight = texture.height;
            defaultPixels = texture.GetPixels32();
            painter = new P3D_Painter(texture);
        }

        public P3D_Painter GetPainter()
        {
            Prepare();
            return painter;
        }

        /// <summary>
        /// Clears the paint: back to the texture it began with.
        /// </summary>
        public void SetDefaultTexture()
        {
            Prepare();
            texture.SetPixels32(defaultPixels);
            texture.Apply();
        }

        /// <summary>
        /// Takes the PNG or JPG bytes as the painted texture.
        /// </summary>
        public void SetTexture(byte[] data)
        {
            Prepare();
            texture.LoadImage(data);
        }
    }
}
