/*
 * Recolours a texture by area ID on the GPU. ColorTube is an AreaTotalCount×2 lookup texture where
 * column ID holds a target colour in row 0 and a middle colour in row 1, and every other column is
 * white. PaintArea fills the tube, then blits MainTexture, AreaTex and the tube through the
 * "Unlit/AreaColor" shader into a new RenderTexture. With bAutoDestroy set, the tube is destroyed
 * after one paint, and later calls return MainTexture unchanged.
 */
using UnityEngine;
using System.Collections.Generic;


namespace HDAvatarEditer
{ 
    public class AreaPaint
    {
        Texture2D ColorTube;

        /// <summary>
        /// IDs are used directly as pixel columns, so they should fall in 0 to AreaTotalCount-1.
        /// </summary>
        readonly int AreaWidthScale;
        const int AreaHeightScale = 2;

        readonly bool bAutoDestroy;//不适应资源重用 预留接口
        public AreaPaint(int AreaTotalCount, bool bAutoDestroy = true)
        {
            this.AreaWidthScale = AreaTotalCount;
            this.ColorTube = CreateColorTube();
            this.bAutoDestroy = bAutoDestroy;
        }
        Texture2D CreateColorTube()
        {
            var ColorTube = new Texture2D(
                                            AreaWidthScale,
                                            AreaHeightScale,
                                            TextureFormat.ARGB32,
                                            false);
            // Point filtering and clamping let the shader read each ID's exact texel without
            // blending it with neighbours.
            ColorTube.filterMode = FilterMode.Point;
            ColorTube.wrapMode = TextureWrapMode.Clamp;
            return ColorTube;
        }

        void PaintColorTube(List<AreaIDColorInfo> Targets)
        {
            // Resetting to white keeps IDs missing from Targets from holding colours left by an
            // earlier paint.
            EmptyFillATexture(ref ColorTube);
            for (int i = 0; i < Targets.Count; ++i)
            {
                var ID = Targets[i].ID;
                var color = Targets[i].color;
                var MiddleColor = Targets[i].AreaMiddleColor;
                ColorTube.SetPixel(ID, 0, color);
                ColorTube.SetPixel(ID, 1, MiddleColor);

            }
            // Uploads the edited pixels to the GPU; the fill above relies on this call as well.
            ColorTube.Apply();
        }

        Shader shader;
        /// <summary>
        /// 填充操作  输入原始 以及 填充目标数据 如果填充区域紧挨着在一起 则不适合平滑  避免色块单一
        /// 填充图应保证按ID填充的每个区域色块相差巨大不然容易诶色块（当前微调）
        /// </summary>
        /// <param name="MainTexture"></param>
        /// <param name="AreaTex"></param>
        /// <param name="Targets"></param>
        /// <returns></returns>
        public Texture PaintArea(Texture MainTexture, Texture AreaTex, List<AreaIDColorInfo> Targets)
        {
            // The shader is found once and cached until OnDestroy clears it.
            if (shader == null)
                shader = Shader.Find("Unlit/AreaColor");
            if (ColorTube == null)
            {
                Debug.Log("[Attention] You Should Init The Area Paint First!! Or You Has Auto Destory it ReInit Plz!");
                return MainTexture;
            }
            return PaintArea(MainTexture, AreaTex,shader,Targets);
        }
        Texture PaintArea(Texture MainTexture, Texture AreaTex,Shader AreaColorShader, List<AreaIDColorInfo> Targets)
        {
            PaintColorTube(Targets);
            var PaintArea = new Material(AreaColorShader);
            PaintArea.SetTexture("_ColorTube", ColorTube);
            PaintArea.SetTexture("_MainTex", MainTexture);
            PaintArea.SetTexture("_AreaTex", AreaTex);
            PaintArea.SetFloat("_AreaScale", AreaWidthScale);
            // The output matches MainTexture's size, is linear rather than sRGB, and is returned
            // unreleased, so the caller owns it.
            RenderTexture render = new RenderTexture(new RenderTextureDescriptor(MainTexture.width, MainTexture.height, RenderTextureFormat.ARGB32){sRGB = false });
            Graphics.Blit(null, render, PaintArea);
            RenderTexture.active = null;
            if (bAutoDestroy) OnDestroy();
            return render;
        }
        void EmptyFillATexture(ref Texture2D tex)
        {
            var w = tex.width;
            var h = tex.height;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    tex.SetPixel(x, y, new Color(1.0f, 1.0f, 1.0f, 1.0f));
                }
            }
        }
        /// <summary>
        /// Once the tube is destroyed, PaintArea logs a warning and returns its input until a new
        /// AreaPaint is made.
        /// </summary>
        public void OnDestroy()
        {
            Object.Destroy( ColorTube);
            shader = null;
        }
    }
}
