/*
 * Holds a texture name, two source textures, an optional render texture and output texture, and
 * two float weights starting at zero.
 */
using UnityEngine;
namespace HDAvatarEditer {
    public class TexesForModAge {
        public string texName;
        public Texture2D modTex;
        public Texture2D orgTex;
        public RenderTexture mainRenderTex = null;
        public Texture2D mainTex = null;
        public float curWeight = 0f;
        public float lastWeight = 0f;
    }
}
