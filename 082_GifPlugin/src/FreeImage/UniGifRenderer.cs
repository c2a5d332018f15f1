/*
 * Sends a texture to whichever targets are set: the RawImage texture, the MeshRenderer material's
 * main texture, or both. With neither set, it does nothing.
 */
using UnityEngine;
using ND3DPPTCommon;
using UnityEngine.UI;

/**
 *  texture渲染控件
 * */
namespace GifPlugin.FreeImage
{
    public class UniGifRenderer
    {
        public RawImage RImage;

        public MeshRenderer MRenderer;

        /// <summary>
        /// Render the specified texture.
        /// </summary>
        /// <param name="texture">Texture.</param>
        public void Render(Texture texture) {

            if (RImage != null)
            {
                RImage.texture = texture;
            }

            if (MRenderer != null)
            {
                // Reading Renderer.material creates a per-renderer copy of the material the first
                // time it is accessed.
                MRenderer.material.mainTexture = texture;
            }
        }
    }
}
