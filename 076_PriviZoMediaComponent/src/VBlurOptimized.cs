/*
 * OnEffect is the only entry point. It creates the blur material from blurShader on first use and
 * reuses it afterwards. It chains render-texture temporaries so that each one is released as soon
 * as the next pass has read it, and none is still held when it returns.
 */
using UnityEngine;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Blurs a texture in place with the fast blur shader: a downsampled copy, blurred vertically
    /// and horizontally twice, blitted back.
    /// </summary>
    public class VBlurOptimized : MonoBehaviour
    {
        public Shader blurShader;

        private const int Downsample = 1;
        private const float BlurSize = 3f;
        private const int BlurIterations = 2;

        private Material _blurMaterial;

        public void OnEffect(RenderTexture source)
        {
            if (_blurMaterial == null)
            {
                _blurMaterial = new Material(blurShader);
            }
            // With Downsample 1, widthMod is 0.5, so the first offsets are plus and minus 1.5
            // texels of the half-size copy.
            float widthMod = 1.0f / (1 << Downsample);
            _blurMaterial.SetVector("_Parameter", new Vector4(BlurSize * widthMod, -BlurSize * widthMod, 0, 0));

            // The shift halves each side: a 1920x1080 source gives a 960x540 copy.
            int rtW = source.width >> Downsample;
            int rtH = source.height >> Downsample;
            RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            Graphics.Blit(source, rt, _blurMaterial, 0);

            for (int i = 0; i < BlurIterations; i++)
            {
                // Each iteration widens the spread by one, to plus and minus 1.5 in the first pass
                // and 2.5 in the second.
                _blurMaterial.SetVector("_Parameter", new Vector4(BlurSize * widthMod + i, -BlurSize * widthMod - i, 0, 0));
                RenderTexture vertical = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                Graphics.Blit(rt, vertical, _blurMaterial, 1);
                RenderTexture.ReleaseTemporary(rt);
                RenderTexture horizontal = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
                Graphics.Blit(vertical, horizontal, _blurMaterial, 2);
                RenderTexture.ReleaseTemporary(vertical);
                rt = horizontal;
            }

            Graphics.Blit(rt, source);
            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
